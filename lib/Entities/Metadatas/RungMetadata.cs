using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Metadatas
{
    /// <summary>
    /// Name and comments of a rung, as kept in the controller's metadata.
    /// </summary>
    [Serializable]
    public class RungMetadata
    {
        /// <summary>Creates empty rung metadata.</summary>
        public RungMetadata()
        {
            Comments = new List<ObjectMetadata>();
        }

        /// <summary>Position of the rung in its POU.</summary>
        public int RungIndex { get; set; }

        /// <summary>Name of the rung.</summary>
        public string Name { get; set; }

        /// <summary>Main comment of the rung.</summary>
        public string MainComment { get; set; }

        /// <summary>Comments of the IL lines.</summary>
        public List<ObjectMetadata> Comments { get; set; }

        /// <summary>
        /// True when the metadata hold nothing a default rung would not have (no name, no
        /// comment), so they need not be stored.
        /// </summary>
        public bool IsDefault()
        {
            return string.IsNullOrEmpty(Name) && string.IsNullOrEmpty(MainComment) && (Comments == null || Comments.Count == 0);
        }
    }
}
