using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Metadatas
{
    /// <summary>
    /// Label of a loop or condition, as kept in the controller's metadata.
    /// </summary>
    [Serializable]
    public class LoopCondLabelRelationMetadata
    {
        /// <summary>Kind of the loop or condition element.</summary>
        public ProgramElementTypes Type { get; set; }

        /// <summary>Index of the loop or condition.</summary>
        public int Index { get; set; }

        /// <summary>Label it is compiled to.</summary>
        public int Label { get; set; }
    }
}
