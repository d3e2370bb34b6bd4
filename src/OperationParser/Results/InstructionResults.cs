/*
 * Result types that carry the pieces of a parsed instruction as plain strings, each with its own
 * list of rule errors.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results
{
    /// <summary>
    /// Errors always starts as an empty list and is never null, so callers can add to it directly.
    /// </summary>
    public abstract class InstructionResult : ParseResult
    {
        public List<RuleResult> Errors { get; private set; }

        protected InstructionResult()
        {
            Errors = new List<RuleResult>();
        }
    }
    public class BasicInstructionResult : InstructionResult
    {
        public string Instruction { get; private set; }

        public BasicInstructionResult(string instruction)
        {
            Instruction = instruction;
        }
    }

    public class UnaryInstructionResult : InstructionResult
    {
        public List<string> ArgumentTokens { get; private set; }

        public UnaryInstructionResult()
        {
            ArgumentTokens = new List<string>();
        }
    }

    /// <summary>
    /// Holds the left operand tokens, the comparison operator and the right operand tokens as
    /// separate strings.
    /// </summary>
    public class ComparisonInstructionResult : InstructionResult
    {
        public List<string> LeftTokens { get; private set; }

        public string ComparisonToken { get; set; }

        public List<string> RightTokens { get; private set; }

        public ComparisonInstructionResult()
        {
            LeftTokens = new List<string>();
            RightTokens = new List<string>();
        }
    }

    /// <summary>
    /// Holds a single left token and an operator, with the right side kept as a list because it can
    /// span several tokens.
    /// </summary>
    public class BinaryInstructionResult : InstructionResult
    {
        public string LeftToken { get; set; }

        public string OperationToken { get; set; }

        public List<string> RightTokens { get; private set; }

        public BinaryInstructionResult()
        {
            RightTokens = new List<string>();
        }
    }
}
