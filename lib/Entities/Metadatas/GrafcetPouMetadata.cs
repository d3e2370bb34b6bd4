using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Metadatas
{
    /// <summary>
    /// Name, comment and node metadata of a grafcet POU, as kept in the controller's metadata.
    /// </summary>
    [Serializable]
    public class GrafcetPouMetadata
    {
        /// <summary>Creates empty grafcet metadata.</summary>
        public GrafcetPouMetadata()
        {
            GrafcetNodePouMetadatas = new List<GrafcetNodePouMetadata>();
        }

        /// <summary>Number of the grafcet (1-based).</summary>
        public int GrafcetNumber { get; set; }

        /// <summary>Name of the grafcet.</summary>
        public string Name { get; set; }

        /// <summary>Comment of the grafcet.</summary>
        public string Comment { get; set; }

        /// <summary>Section number of the grafcet.</summary>
        public int SectionNumber { get; set; }

        /// <summary>Metadata of the steps and transitions.</summary>
        public List<GrafcetNodePouMetadata> GrafcetNodePouMetadatas { get; set; }
    }
}
