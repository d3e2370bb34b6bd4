/*
 * Represents a ladder operation as a graph node whose expression is kept with every space
 * character removed. The name is built from that stripped expression. Two operation nodes are
 * equivalent when their stripped expressions match ignoring case, so "X := Y + 1" and "x:=y+1" are
 * equivalent. Only space characters are removed; tabs and other whitespace remain.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.Graph.Node
{
    /// <summary>
    /// Node which represent a operation
    /// </summary>
    public class OperationNode : ProgramNode
    {
        private readonly string _operationExpression;
        private readonly string _name;

        /// <summary>
        /// Gets the operation expression
        /// </summary>
        public string OperationExpression
        {
            get { return _operationExpression; }
        }

        public override string Name
        {
            get { return _name; }
        }

        public override bool IsEquivalentTo(ProgramNode anotherNode)
        {
            // Any node that is not an OperationNode, including null, is never equivalent.
            var node = anotherNode as OperationNode;
            if (node == null)
            {
                return false;
            }

            return string.Equals(_operationExpression, node.OperationExpression, StringComparison.OrdinalIgnoreCase);
        }

        public OperationNode(string id, string operationExpression)
            : base(id)
        {
            // Remove all blank spaces
            _operationExpression = operationExpression.Replace(" ", string.Empty);
            _name = "Operation : " + OperationExpression;
            // The type is fixed here rather than passed in.
            _type = ProgramElementTypes.OPERATION;
        }
    }
}
