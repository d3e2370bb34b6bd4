using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Metadatas
{
    /// <summary>
    /// Name, comment and rung metadata of an IL/ladder POU, as kept in the controller's metadata.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(UserFunctionPouMetadata))]
    [XmlInclude(typeof(GrafcetNodePouMetadata))]
    public class PouMetadata
    {
        /// <summary>Creates empty POU metadata.</summary>
        public PouMetadata()
        {
            Rungs = new List<RungMetadata>();
        }

        /// <summary>Copies <paramref name="source"/>.</summary>
        public PouMetadata(PouMetadata source)
        {
            Id = source.Id;
            Name = source.Name;
            Comment = source.Comment;
            SectionNumber = source.SectionNumber;
            SrNumber = source.SrNumber;
            Rungs = new List<RungMetadata>(source.Rungs);
        }

        /// <summary>Identity of the metadata.</summary>
        public Guid Id { get; set; }

        /// <summary>Name of the POU.</summary>
        public string Name { get; set; }

        /// <summary>Comment of the POU.</summary>
        public string Comment { get; set; }

        /// <summary>Section number of the POU in the compiled program.</summary>
        public int SectionNumber { get; set; }

        /// <summary>Number of the subroutine (SRn) for subroutines.</summary>
        public int SrNumber { get; set; }

        /// <summary>Metadata of the rungs that are not default.</summary>
        public List<RungMetadata> Rungs { get; set; }
    }
}
