/*
 * Defines the base types of the operation tree. Every node keeps the token it was built from and
 * its own list of rule results. Nodes that can stand for an intermediate value also carry a
 * temporary variable name and a list of operand types.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Nodes
{
    public abstract class Node
    {
        /// <summary>
        /// Created once in the constructor and never replaced; RuleResults hands out this same
        /// instance, so callers add to it and clear it directly.
        /// </summary>
        private readonly List<RuleResult> _ruleResultsError;

        public abstract List<RuleResult> GetRuleResults
        {
            get;
        }

        public abstract bool IsAlone
        {
            get;
        }

        public abstract void ClearOldRuleResults();

        public IToken Token
        {
            get;
            private set;
        }

        public List<RuleResult> RuleResults
        {
            get
            {
                return _ruleResultsError;
            }
        }
        protected Node(IToken token)
        {
            Token = token;
            _ruleResultsError = new List<RuleResult>();
        }
    }

    public abstract class NodeWithTemporaryVariable : Node
    {
        private readonly List<SimpleOperandType> _operandTypes;
        /// <summary>
        /// Public field that stays null until other code assigns it.
        /// </summary>
        public string TemporaryVariable;
        public List<SimpleOperandType> OperandTypes
        {
            get
            {
                return _operandTypes;
            }
        }

        public SimpleOperandType OperandType
        {
            get
            {
                // Returns the first listed type, or the enum's default value when the list is
                // empty.
                return _operandTypes.FirstOrDefault();
            }
        }

        protected NodeWithTemporaryVariable(IToken token)
            : base(token)
        {
            _operandTypes = new List<SimpleOperandType>();
        }
    }
}
