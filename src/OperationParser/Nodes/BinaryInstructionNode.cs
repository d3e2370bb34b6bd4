/*
 * Represents an instruction with a left and a right operand in the parsed operation tree, and
 * renders it back to instruction text. Rule results are gathered recursively: the node's own list
 * is combined with those of any child that also carries a temporary variable. Clearing walks both
 * children the same way. When rendering, a child that is a BinaryExpressionNode with a temporary
 * variable name is written as that name instead of its full text.
 */
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Nodes
{
    public class BinaryInstructionNode : NodeWithTemporaryVariable
    {
        #region Properties

        /// <summary>
        /// Token.
        /// </summary>
        public new BinaryInstructionToken Token
        {
            get
            {
                // The constructor only accepts a BinaryInstructionToken, so this cast yields the
                // same token unless null was passed.
                return base.Token as BinaryInstructionToken;
            }
        }

        public override bool IsAlone
        {
            get
            {
                // True only when both sides are OperandNode instances; a null child or any nested
                // node makes it false, because the is check fails on null.
                return LeftNode is OperandNode
                    && RightNode is OperandNode;
            }
        }

        public override List<RuleResult> GetRuleResults
        {
            get
            {
                // A new list is built on each read, so callers get a snapshot, and adding to it
                // does not change this node's own RuleResults.
                var ruleResults = new List<RuleResult>();
                ruleResults.AddRange(RuleResults);
                // Children of other node types contribute nothing here, even if they hold rule
                // results of their own.
                if (LeftNode is NodeWithTemporaryVariable)
                {
                    ruleResults.AddRange((LeftNode as NodeWithTemporaryVariable).GetRuleResults);
                }

                if (RightNode is NodeWithTemporaryVariable)
                {
                    ruleResults.AddRange((RightNode as NodeWithTemporaryVariable).GetRuleResults);
                }
                return ruleResults;
            }
        }

        public BinaryInstructionNode(BinaryInstructionToken token)
            : base(token)
        {
        }

        /// <summary>
        /// Left node.
        /// </summary>
        public Node LeftNode { get; set; }

        /// <summary>
        /// Right node.
        /// </summary>
        public Node RightNode { get; set; }
        #endregion

        #region Methods

        public override void ClearOldRuleResults()
        {
            RuleResults.Clear();
            // The null checks allow clearing a node whose sides have not been assigned yet.
            if (LeftNode != null) LeftNode.ClearOldRuleResults();
            if (RightNode != null) RightNode.ClearOldRuleResults();
        }

        #endregion

        public override string ToString()
        {
            string leftValue = string.Empty;
            string rightValue = string.Empty;
            if (LeftNode != null)
            {
                var binaryExpressionNode = LeftNode as BinaryExpressionNode;
                if (binaryExpressionNode != null)
                {
                    // A null or empty temporary variable means the sub-expression has no name, so
                    // its full text is inlined instead.
                    leftValue = string.IsNullOrEmpty(binaryExpressionNode.TemporaryVariable)
                                    ? LeftNode.ToString()
                                    : binaryExpressionNode.TemporaryVariable;
                }
                else
                {
                    leftValue = LeftNode.ToString();
                }
            }

            if (RightNode != null)
            {
                var binaryExpressionNode = RightNode as BinaryExpressionNode;
                if (binaryExpressionNode != null)
                {
                    rightValue = string.IsNullOrEmpty(binaryExpressionNode.TemporaryVariable)
                                     ? RightNode.ToString()
                                     : binaryExpressionNode.TemporaryVariable;
                }
                else
                {
                    rightValue = RightNode.ToString();
                }
            }
            // Token.Format() supplies the pattern: argument 0 is the instruction text, 1 the left
            // side and 2 the right side. A missing side renders as an empty string.
            return string.Format(Token.Format(), Token.ToString(), leftValue, rightValue);
        }
    }
}
