/*
 * Represents a ladder comparison as a graph node whose expression is kept with every space
 * character removed. The name is built from that stripped expression. Two comparison nodes are
 * equivalent when their stripped expressions match ignoring case, so "A > 5" and "a>5" are
 * equivalent. Only space characters are removed; tabs and other whitespace remain.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.Graph.Node
{
    /// <summary>
    /// Node which represent a comparison
    /// </summary>
    public class ComparisonNode : ProgramNode
    {
        private readonly string _comparisonExpression;
        private readonly string _name;

        /// <summary>
        /// Gets the comparison expression
        /// </summary>
        public string ComparisonExpression
        {
            get { return _comparisonExpression; }
        }

        public override string Name
        {
            get { return _name; }
        }

        public override bool IsEquivalentTo(ProgramNode anotherNode)
        {
            // Any node that is not a ComparisonNode, including null, is never equivalent.
            var node = anotherNode as ComparisonNode;
            if (node == null)
            {
                return false;
            }

            return string.Equals(_comparisonExpression, node.ComparisonExpression, StringComparison.OrdinalIgnoreCase);
        }

        public ComparisonNode(string id, string comparisonExpression)
            : base(id)
        {
            // Remove all blank spaces
            _comparisonExpression = comparisonExpression.Replace(" ", string.Empty);
            _name = "Comparison : " + ComparisonExpression;
            // The type is fixed here rather than passed in.
            _type = ProgramElementTypes.COMPARISON;
        }
    }
}
