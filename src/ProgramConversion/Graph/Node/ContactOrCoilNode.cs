using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.Graph.Node
{
    /// <summary>
    /// Node which represent a contact or a coil
    /// </summary>
    public class ContactOrCoilNode : ProgramNode
    {
        private readonly string _name;

        public string Symbol { get; internal set; }
        
        /// <summary>
        /// Gets contact or coil descriptor
        /// </summary>
        public string Descriptor { get; internal set; }

        public override string Name
        {
            get { return _name; }
        }
        
        public override bool IsEquivalentTo(ProgramNode anotherNode)
        {
            var node = anotherNode as ContactOrCoilNode;
            if (node == null)
            {
                return false;
            }

            // Same descriptor
            bool isEquals = string.Equals(Descriptor, node.Descriptor, StringComparison.OrdinalIgnoreCase);

            // Equivalent types
            isEquals = isEquals && ProgramConverter.AreProgramTypesEquivalent(_type, node.Type);

            return isEquals;
        }

        /// <summary>
        /// Creates a new instance of <see cref="ContactOrCoilNode"/>
        /// </summary>
        public ContactOrCoilNode(string id, string symbol, string descriptor, ProgramElementTypes type)
            : base(id)
        {
            _type = type;
            // A null symbol or descriptor is stored as an empty string, so the comparison and name
            // never see null.
            Symbol = symbol ?? string.Empty;
            Descriptor = descriptor ?? string.Empty;
            _name = _type + " : " + Descriptor;
        }
    }
}
