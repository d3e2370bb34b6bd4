/*
 * Assembles instruction-matching regular expressions from named parts. A subclass's BuildRegex
 * adds parts through AddPart and the brace, parenthesis and comma helpers, and each MemorizeRegex
 * call freezes the parts added so far as one alternative. InvalidateAll then joins the
 * alternatives into three patterns: one anchored to the whole input, one unanchored, and an
 * anchored symbol variant that can also accept identifiers. After that it rebuilds the operator
 * entities. Group names met while building are gathered in FormatName.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    public abstract class InstructionsBaseFactory : IInstructionsBaseFactory
    {
        public const string OnlyOneOperator = "n_Operator1";

        public const string UnaryOperator = "v_Operator1";

        public const string UnaryOperator2 = "v_Operator2";

        public const string Operator1 = "s_Operator1";

        public const string Operator2 = "s_Operator2";

        public const string UnaryOperand = "n_Operand1";

        public const string Operand = "s_Operand";

        public const string Operand1 = "s_Operand1";

        public const string Operand2 = "s_Operand2";

        public const string Operand3 = "s_Operand3";

        // OpenBrace means the "[" token
        public const string OpenBrace = "s_OpenBrace";

        //Close brace means the "]" token
        public const string CloseBrace = "n_CloseBrace";

        // OpenParenthesis means the "(" token
        public const string OpenParenthesis = "s_OpenBrace2";

        // CloseParenthesis means the ")" token
        public const string CloseParenthesis = "s_CloseBrace2";

        // CloseParenthesisFor means the ")" token in FOR instruction
        public const string CloseParenthesisFor = "n_CloseBrace2";

        // Comma means the "," token
        public const string Comma = "s_Comma";

        // Label means the label
        public const string Label = "n_Label";

        /// <summary>
        /// Joins both the alternatives inside one named group and the memorized alternatives of the
        /// whole pattern.
        /// </summary>
        public const string Delimiter = "|";

        private const string OpenBraceChar = @"\[";

        private const string CloseBraceChar = @"\]";

        private const string OpenParenthesisChar = @"\(";

        private const string CloseParenthesisChar = @"\)";

        public const string CommaChar = @",";

        /// <summary>
        /// Parts of the alternative now being built, keyed by group name; each key's list becomes
        /// alternatives within that group.
        /// </summary>
        private readonly Dictionary<string, List<string>> _dictionary;

        private readonly Dictionary<string, List<string>> _symbolDictionary;

        /// <summary>
        /// One dictionary per MemorizeRegex call; each becomes one top-level alternative.
        /// </summary>
        private readonly List<Dictionary<string, List<string>>> _regexes;

        private readonly List<Dictionary<string, List<string>>> _symbolRegexes;

        private Regex _regex;

        private Regex _symbolRegex;

        /// <summary>
        /// Built without anchors, so it can match part of an input.
        /// </summary>
        private Regex _regexNotWhole;

        protected abstract void BuildRegex();

        protected abstract void BuildOperatorEntities();

        /// <summary>
        /// No patterns are built here: BuildRegex is abstract and would run before the subclass has
        /// set its own state, so a subclass calls InvalidateAll at the end of its own constructor.
        /// </summary>
        protected InstructionsBaseFactory()
        {
            FormatName = new List<string>();
            OperatorEntities = new List<IBaseOperatorEntity>();
            _dictionary = new Dictionary<string, List<string>>();
            _regexes = new List<Dictionary<string, List<string>>>();
            _symbolDictionary = new Dictionary<string, List<string>>();
            _symbolRegexes = new List<Dictionary<string, List<string>>>();
        }

        public IList<string> FormatName { get; private set; }

        public List<IBaseOperatorEntity> OperatorEntities { get; private set; }

        /// <summary>
        /// Null until InvalidateAll has run once.
        /// </summary>
        public Regex GetRegex()
        {
            return _regex;
        }

        public Regex GetSymbolRegex()
        {
            return _symbolRegex;
        }

        public Regex GetRegexNotWholeInput()
        {
            return _regexNotWhole;
        }

        protected void InvalidateAll()
        {
            RebuildRegex();
            RebuildOperatorEntities();
        }

        /// <summary>
        /// Every part is wrapped so that whitespace is allowed around it. When isOptional is true,
        /// only the symbol pattern also accepts an optional identifier, such as Name, Name.Field,
        /// Name:Bit or Name[Idx].
        /// </summary>
        protected void AddPart(string formatName, string rawText, bool isOptional = false)
        {
            if (!_dictionary.ContainsKey(formatName))
            {
                _dictionary.Add(formatName, new List<string>());
            }

            // A second AddPart under the same formatName before MemorizeRegex adds an alternative
            // inside that group, not a new group in sequence.
            _dictionary[formatName].Add(AllowSpace(rawText));

            if (!_symbolDictionary.ContainsKey(formatName))
            {
                _symbolDictionary.Add(formatName, new List<string>());
            }

            _symbolDictionary[formatName].Add(AllowSpace(rawText));
            if (isOptional)
            {
                // Matches a letter followed by letters, digits or underscores, with an optional
                // .X, :X or [X] suffix, and as a whole may match nothing, e.g. Motor, Motor.Q,
                // Tab[3] or an empty part.
                _symbolDictionary[formatName].Add(@"([\p{L}]{1}([\p{L}0-9_]*)?([\.:][\p{L}0-9_]+|[\[][\p{L}0-9_]+[\]])?)?");
            }
        }

        protected void AddPart(string formatName, ObjectType objectType, ObjectAccessType accessRight)
        {
            // Null or empty entries from InstructionPatterns are dropped before each remaining
            // pattern is wrapped in optional whitespace.
            var rawTexts = InstructionPatterns.GetAllowedInstructions(objectType, accessRight).Where(i => !string.IsNullOrEmpty(i)).Select(AllowSpace).ToList();

            if (!_dictionary.ContainsKey(formatName))
            {
                _dictionary.Add(formatName, new List<string>());
            }

            _dictionary[formatName].AddRange(rawTexts);

            if (!_symbolDictionary.ContainsKey(formatName))
            {
                _symbolDictionary.Add(formatName, new List<string>());
            }

            _symbolDictionary[formatName].AddRange(rawTexts);
            // Unlike the string overload, the identifier alternative is always added here, so
            // object-type parts accept a symbol name in the symbol pattern.
            _symbolDictionary[formatName].Add(@"([\p{L}]{1}([\p{L}0-9_]*)?([\.:][\p{L}0-9_]+|[\[][\p{L}0-9_]+[\]])?)?");
        }

        protected void AddOpenBrace()
        {
            AddPart(OpenBrace, OpenBraceChar);
        }

        protected void AddCloseBrace()
        {
            AddPart(CloseBrace, CloseBraceChar);
        }

        protected void AddOpenParenthesis()
        {
            AddPart(OpenParenthesis, OpenParenthesisChar);
        }

        protected void AddCloseParenthesis()
        {
            AddPart(CloseParenthesis, CloseParenthesisChar);
        }

        protected void AddCloseParenthesisFor()
        {
            AddPart(CloseParenthesisFor, CloseParenthesisChar);
        }

        protected void AddComma(int index = 0)
        {
            // An index of 0 or below gives plain s_Comma and 2 gives s_Comma2, so one instruction
            // can carry several separate comma groups.
            var sign = index > 0 ? index.ToString(CultureInfo.InvariantCulture) : string.Empty;
            AddPart(Comma + sign, CommaChar);
        }

        protected void MemorizeRegex()
        {
            // The copy shares the part lists, but Clear drops the keys, so later AddPart calls
            // create fresh lists and the memorized alternative stays unchanged.
            _regexes.Add(new Dictionary<string, List<string>>(_dictionary));
            _dictionary.Clear();

            _symbolRegexes.Add(new Dictionary<string, List<string>>(_symbolDictionary));
            _symbolDictionary.Clear();
        }

        private string GetSymbolRegexStr()
        {
            var subRegex = _symbolRegexes.Select(r => GetSubRegex(r));
            var regexStr = string.Format(@"({0})", string.Join(Delimiter, subRegex));
            return regexStr;
        }

        private string GetRegexStr()
        {
            var subRegex =  _regexes.Select(GetSubRegex);
            var regexStr = string.Format(@"({0})", string.Join(Delimiter, subRegex.Select(r => r.ToString(CultureInfo.InvariantCulture))));
            return regexStr;
        }

        private string GetSubRegex(Dictionary<string, List<string>> regex)
        {
            var regexStr = string.Empty;
            foreach (var element in regex)
            {
                var formatName = element.Key;
                var format = element.Value;

                // Each group name is collected once, in first-seen order, from both the plain and
                // the symbol sets.
                if (!FormatName.Contains(formatName))
                {
                    FormatName.Add(formatName);
                }

                // Groups are concatenated in the order the dictionary enumerates its keys, e.g.
                // v_Operator1 holding LD and n_Operand1 holding A1 give
                // (?<v_Operator1>\s*LD\s*)(?<n_Operand1>\s*A1\s*). Aggregate needs at least one
                // entry, so an empty list, which the object-type AddPart leaves in the plain
                // dictionary when no pattern survives filtering, throws InvalidOperationException.
                regexStr += string.Format(@"(?<{0}>{1})", formatName, format.Aggregate((i, j) => i + Delimiter + j));
            }

            return string.Format(@"{0}", regexStr);
        }

        private void RebuildRegex()
        {
            _regexes.Clear();
            // BuildRegex must end each alternative with MemorizeRegex, because parts still in the
            // working dictionaries are left out of every pattern.
            BuildRegex();

            // Each set becomes (A|B|...) over its memorized alternatives; the anchored forms must
            // match the whole input, and .NET accepts the same group name in several alternatives.
            _symbolRegex = new Regex(string.Format(@"^{0}$", GetSymbolRegexStr()));
            _regex = new Regex(string.Format(@"^{0}$", GetRegexStr()));
            _regexNotWhole = new Regex(string.Format(@"{0}", GetRegexStr()));
        }

        private void RebuildOperatorEntities()
        {
            // Cleared first so BuildOperatorEntities starts from an empty list on every rebuild.
            OperatorEntities.Clear();
            BuildOperatorEntities();
        }

        private static string AllowSpace(string rawInstruction)
        {
            return string.Format(@"\s*{0}\s*", rawInstruction);
        }
    }
}
