/*
 * Represents an operator applied to a list of argument nodes, used to gather validation results
 * and render text. Results and clearing both walk from this node down into its arguments, and text
 * is built from the token's format string with the token first and each argument after it.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Nodes
{
    using System.Collections.Generic;
    using System.Linq;

    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;

    /// <summary>
    /// This node has one argument only.It can be represented like this:
    ///         OP
    ///        +-+
    ///        |A|
    /// </summary>
    public class UnaryNode : NodeWithTemporaryVariable
    {
        /// <summary>
        /// The token casted as UnaryExpression
        /// </summary>
        public UnaryExpressionToken Token
        {
            get
            {
                return base.Token as UnaryExpressionToken;
            }
        }

        public override bool IsAlone
        {
            get
            {
                // An empty argument list counts as alone, since All returns true when there are no
                // elements.
                return this.ArgumentNode.All(node => node is OperandNode);
            }
        }

        public override List<RuleResult> GetRuleResults
        {
            get
            {
                var ret = new List<RuleResult>();
                ret.AddRange(this.RuleResults);

                // Only arguments derived from NodeWithTemporaryVariable add their nested results
                // here, so results held by a plain OperandNode argument are not collected.
                foreach (var node in ArgumentNode)
                {
                    NodeWithTemporaryVariable pNode = node as NodeWithTemporaryVariable;
                    if (pNode != null)
                    {
                        ret.AddRange(pNode.GetRuleResults);
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// Gets the expression.
        /// </summary>
        public List<Node> ArgumentNode { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnaryNode"/> class.
        /// </summary>
        /// <param name="token">The token.</param>
        public UnaryNode(UnaryExpressionToken token) : base(token) 
        {
            // The list is created here and has a private setter, so ArgumentNode is never null for
            // the loops below.
            this.ArgumentNode = new List<Node>();
        }

        public override void ClearOldRuleResults()
        {
            this.RuleResults.Clear();

            foreach (var node in this.ArgumentNode)
            {
                node.ClearOldRuleResults();
            }
        }

        public override string ToString()
        {
            var arg = new List<object>();
            arg.Add(this.Token.ToString());
            // Placeholder {0} gets the token text and {1} onward get the arguments in list order;
            // string.Format renders each Node through its own ToString.
            arg.AddRange(this.ArgumentNode);

            return string.Format(this.Token.Format(), arg.ToArray());
        }
    }
}
