using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Metadatas
{
    /// <summary>
    /// Metadata of the POU of a grafcet step or transition, with the place of the node.
    /// </summary>
    [Serializable]
    public class GrafcetNodePouMetadata : PouMetadata
    {
        /// <summary>For the serializer.</summary>
        public GrafcetNodePouMetadata()
        {
        }

        /// <summary>The node metadata holding the POU metadata <paramref name="pouMetadata"/>.</summary>
        public GrafcetNodePouMetadata(PouMetadata pouMetadata)
            : base(pouMetadata)
        {
        }

        /// <summary>Index of the node (step index, or rung index of the transition).</summary>
        public int Index { get; set; }

        /// <summary>True for a transition, false for a step.</summary>
        public bool IsTransition { get; set; }

        /// <summary>Row of the node.</summary>
        public int Row { get; set; }

        /// <summary>Column of the node.</summary>
        public int Column { get; set; }
    }
}
