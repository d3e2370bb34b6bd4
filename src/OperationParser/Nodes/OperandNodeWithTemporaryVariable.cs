/*
 * Wraps a single operand token as a leaf node that can carry a temporary variable and rule
 * results. It has no children, so clearing and collecting rule results touch only its own list.
 */
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Nodes
{
    public class OperandNodeWithTemporaryVariable : NodeWithTemporaryVariable
    {
        #region Properties
        /// <summary>
        /// Token.
        /// </summary>
        public new OperandToken Token
        {
            get
            {
                return base.Token as OperandToken;
            }
        }

        public override List<RuleResult> GetRuleResults
        {
            get
            {
                // Returns the node's own list itself rather than a copy, unlike
                // BinaryInstructionNode, which builds a new list on each read.
                return RuleResults;
            }
        }

        public override bool IsAlone
        {
            get
            {
                // Always false, whatever the token holds.
                return false;
            }
        }

        public SimpleOperandType OperandNodeType
        {
            get
            {
                return Token.SimpleOperand.OperandType;
            }
        }
        #endregion
        public OperandNodeWithTemporaryVariable(OperandToken token)
            : base(token)
        { }

        public override void ClearOldRuleResults()
        {
            RuleResults.Clear();
        }

        public override string ToString()
        {
            // The token's format pattern receives only the token text, as argument 0.
            return string.Format(Token.Format(), Token.ToString());
        }
    }
}
