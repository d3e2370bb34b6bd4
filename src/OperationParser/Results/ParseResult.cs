/*
 * Defines the ParseResult base class with its Success flag, and the result types for instruction
 * lists, tree nodes and tokens.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Nodes;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results
{
    /// <summary>
    /// Success keeps the default false unless a subclass or caller sets it.
    /// </summary>
    public abstract class ParseResult
    {
        public bool Success { get; set; }
    }
    public class InstructionsParseResult : ParseResult
    {
        public List<string> RawInstructions { get; private set; }

        public List<string> Instructions { get; private set; }

        public List<string> CompiledInstructions { get; private set; }

        public List<RuleResult> Errors { get; private set; }

        public InstructionType Type { get; set; }

        public IlLadderPouType PouType { get; set; }

        /// <summary>
        /// New results start out as failures of type Error for a Program POU, with empty lists, so
        /// a caller only needs to set what it actually produced.
        /// </summary>
        public InstructionsParseResult()
        {
            Success = false;
            RawInstructions = new List<string>();
            Instructions = new List<string>();
            CompiledInstructions = new List<string>();
            Errors = new List<RuleResult>();
            Type = InstructionType.Error;
            PouType = IlLadderPouType.Program;
        }
    }

    /// <summary>
    /// Pairs a node with its outcome; ManageTemporaryValues returns the node whose temporary
    /// assignment failed.
    /// </summary>
    public class NodeParseResult : ParseResult
    {
        public Node Node {get;set;}

        public NodeParseResult()
        {
            Success = false;
        }
    }

    /// <summary>
    /// Tokens and Errors start empty, and Success starts false.
    /// </summary>
    public class TokenParseResult : ParseResult
    {
        public List<IToken> Tokens { get; private set; }

        public List<RuleResult> Errors { get; private set; }

        public TokenParseResult()
        {
            Success = false;
            Tokens = new List<IToken>();
            Errors = new List<RuleResult>();
        }
    }
}
