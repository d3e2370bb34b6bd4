using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.Graph.Node
{
    /// <summary>
    /// Base class of a node
    /// </summary>
    public abstract class ProgramNode
    {
        /// <summary>
        /// The input and output lists are returned directly, so callers add and remove links on
        /// them in place.
        /// </summary>
        private readonly IList<ProgramNode> _inputs;
        private readonly IList<ProgramNode> _outputs;
        private readonly IDictionary<string, object> _metadata;

        protected ProgramElementTypes _type;

        /// <summary>
        /// Gets the input nodes
        /// </summary>
        public IList<ProgramNode> Inputs
        {
            get { return _inputs; }
        }

        /// <summary>
        /// Gets the output nodes
        /// </summary>
        public IList<ProgramNode> Outputs
        {
            get { return _outputs; }
        }

        /// <summary>
        /// Gets the node metadata
        /// </summary>
        public IDictionary<string, object> Metadata
        {
            get { return _metadata; }
        }

        /// <summary>
        /// Gets the unique node identifier
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Gets the node name
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Gets a value indicating the <see cref="ProgramElementTypes"/> of the entity which created this node
        /// </summary>
        public ProgramElementTypes Type
        {
            get { return _type; }
        }

        /// <summary>
        /// Each derived constructor must set _type, because Type only returns that field.
        /// </summary>
        protected ProgramNode(string id)
        {
            _inputs = new List<ProgramNode>();
            _outputs = new List<ProgramNode>();
            _metadata = new Dictionary<string, object>();
            // Id is set only here and cannot change after construction.
            Id = id;
        }

        /// <summary>
        /// Each node type decides equivalence by its own content. A node of another type is never
        /// equivalent.
        /// </summary>
        public abstract bool IsEquivalentTo(ProgramNode anotherNode);
    }
}
