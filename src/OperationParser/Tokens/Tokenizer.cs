/*
 * A cursor over a list of tokens, whose move methods return the same tokenizer so that calls can
 * be chained.
 */
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens
{
    public class Tokenizer
    {
        /// <summary>
        /// Keeps the caller's list rather than a copy, so later changes to that list show up here.
        /// </summary>
        private readonly List<IToken> _tokens;

        private int _currentPosition;

        public List<IToken> Tokens
        {
            get { return _tokens; }
        }

        public int Count
        {
            get { return this.Tokens.Count; }
        }

        public IToken CurrentToken
        {
            // Reads without a bounds check, so it throws when EndOfList is true or the position is
            // negative.
            get { return _tokens[_currentPosition]; }
        }

        public int CurrentPosition
        {
            get { return _currentPosition; }
        }

        public bool EndOfList
        {
            // True once the position reaches or passes the end, which also covers an empty list at
            // position 0.
            get { return _currentPosition >= _tokens.Count; }
        }

        public Tokenizer(List<IToken> tokens)
        {
            _tokens = tokens;
            _currentPosition = 0;
        }

        /// <summary>
        /// Neither direction clamps the position, so a move can go past either end; check EndOfList
        /// before reading CurrentToken.
        /// </summary>
        public Tokenizer MoveForward(int length = 1)
        {
            _currentPosition += length;
            return this;
        }

        public Tokenizer MoveBackward(int length = 1)
        {
            _currentPosition -= length;
            return this;
        }

        public Tokenizer MoveFirst()
        {
            _currentPosition = 0;
            return this;
        }

        public Tokenizer MoveLast()
        {
            // On an empty list this sets the position to -1.
            _currentPosition = Count - 1;
            return this;
        }
    }
}
