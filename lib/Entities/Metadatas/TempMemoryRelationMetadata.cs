using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Metadatas
{
    /// <summary>
    /// Temporary memory used by a rung, as kept in the controller's metadata.
    /// </summary>
    [Serializable]
    public class TempMemoryRelationMetadata
    {
        /// <summary>Creates empty metadata.</summary>
        public TempMemoryRelationMetadata()
        {
            TempMemoryAddress = new List<string>();
        }

        /// <summary>Addresses of the temporary memory.</summary>
        public List<string> TempMemoryAddress { get; set; }

        /// <summary>Section of the rung.</summary>
        public int SectionNumber { get; set; }

        /// <summary>Index of the rung.</summary>
        public int RungIndex { get; set; }
    }
}
