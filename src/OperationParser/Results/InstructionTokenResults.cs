/*
 * Token-level result types for each instruction kind; they hold IToken objects rather than
 * strings, and each has an errors list that starts empty.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results
{
    public abstract class InstructionTokenResult : ParseResult
    {
        public List<RuleResult> Errors { get; private set; }

        protected InstructionTokenResult()
        {
            Errors = new List<RuleResult>();
        }
    }

    /// <summary>
    /// Adds nothing beyond the empty Errors list.
    /// </summary>
    public class BasicInstructionTokenResult : InstructionTokenResult {}

    public class UnaryInstructionTokenResult : InstructionTokenResult
    {
        public List<IToken> UnaryTokens { get; private set; }

        public UnaryInstructionTokenResult()
        {
            UnaryTokens = new List<IToken>();
        }
    }

    /// <summary>
    /// The comparison operator is typed as a BinaryInstructionToken, and the operands on either
    /// side of it are kept as token lists.
    /// </summary>
    public class ComparisonInstructionTokenResult : InstructionTokenResult
    {
        public List<IToken> LeftTokens { get; private set; }

        public BinaryInstructionToken ComparisonToken { get; set; }

        public List<IToken> RightTokens { get; private set; }

        public ComparisonInstructionTokenResult()
        {
            LeftTokens = new List<IToken>();
            RightTokens = new List<IToken>();
        }
    }

    /// <summary>
    /// The left side is a single OperandToken, while the right side is a list of tokens.
    /// </summary>
    public class BinaryInstructionTokenResult : InstructionTokenResult
    {
        public OperandToken LeftToken { get; set; }

        public BinaryInstructionToken OperationToken { get; set; }

        public List<IToken> RightTokens { get; private set; }

        public BinaryInstructionTokenResult()
        {
            RightTokens = new List<IToken>();
        }
    }
}
