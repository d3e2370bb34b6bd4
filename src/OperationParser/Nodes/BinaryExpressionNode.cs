namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Nodes
{
    using System.Collections.Generic;

    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;

    /// <summary>
    /// An expression is a combination of value, variables, operators and functions that evaluates to a value. 
    /// This object represents a binary expression like A + B where A and B can each evaluate to a value and + is the operator.    
    /// </summary>
    public class BinaryExpressionNode : NodeWithTemporaryVariable
    {
        /// <summary>
        /// The token, casted as BinaryExpressionToken
        /// </summary>
        public BinaryExpressionToken Token
        {
            get
            {
                return base.Token as BinaryExpressionToken;
            }
        }

        /// <summary>
        /// Unlike OperandNode, this does not check whether the operands use an index, so two
        /// indexed operands still count as alone.
        /// </summary>
        public override bool IsAlone
        {
            get
            {
                // True only when both children are operand nodes; a null child or any nested
                // expression makes this node not alone.
                return this.LeftNode is OperandNode && this.RightNode is OperandNode;
            }
        }

        public override List<RuleResult> GetRuleResults
        {
            get
            {
                // Results are copied into a new list, so adding to the returned list never changes
                // this node's own RuleResults.
                var ret = new List<RuleResult>();
                ret.AddRange(this.RuleResults);

                // Only children deriving from NodeWithTemporaryVariable are walked; operand
                // children contribute no results here.
                var pLeftNode = this.LeftNode as NodeWithTemporaryVariable;
                if (pLeftNode != null)
                {
                    ret.AddRange(((NodeWithTemporaryVariable)this.LeftNode).GetRuleResults);
                }

                var pRightNode = this.RightNode as NodeWithTemporaryVariable;
                if (pRightNode != null)
                {
                    ret.AddRange(((NodeWithTemporaryVariable)this.RightNode).GetRuleResults);
                }

                return ret;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryExpressionNode"/> class.
        /// </summary>
        /// <param name="token">The token.</param>
        public BinaryExpressionNode(BinaryExpressionToken token) : base(token)
        {
        }

        /// <summary>
        /// Gets the left node.
        /// </summary>
        public Node LeftNode { get; set; }

        /// <summary>
        /// Gets the right node.
        /// </summary>
        public Node RightNode { get; set; }

        /// <summary>
        /// Clears this node first, then each child that is set, so a whole tree can be reset from
        /// its root before checking again.
        /// </summary>
        public override void ClearOldRuleResults()
        {
            this.RuleResults.Clear();

            if (this.LeftNode != null)
            {
                this.LeftNode.ClearOldRuleResults();
            }

            if (this.RightNode != null)
            {
                this.RightNode.ClearOldRuleResults();
            }
        }

        public override string ToString()
        {
            string left = string.Empty;
            string right = string.Empty;

            // if the node is an alone binary expression node then return the needed temporary variable
            if (this.LeftNode != null)
            {
                var p = this.LeftNode as BinaryExpressionNode;
                if (p != null)
                {
                    // A nested binary expression that already has a temporary variable is printed
                    // by that variable's name instead of its full text; an empty name falls back
                    // to the expanded form.
                    left = string.IsNullOrEmpty(p.TemporaryVariable) ? this.LeftNode.ToString() : p.TemporaryVariable;
                }
                else
                {
                    left = this.LeftNode.ToString();
                }
            }

            // if the node is an alone binary expression node then return the needed temporary variable
            if (this.RightNode != null)
            {
                var p = this.RightNode as BinaryExpressionNode;
                if (p != null)
                {
                    right = string.IsNullOrEmpty(p.TemporaryVariable) ? this.RightNode.ToString() : p.TemporaryVariable;
                }
                else
                {
                    right = this.RightNode.ToString();
                }
            }

            // The token's format receives the operator as {0}, the left text as {1} and the right
            // text as {2}; a missing child prints as an empty string.
            return string.Format(this.Token.Format(), this.Token.ToString(), left, right);
        }
    }
}
