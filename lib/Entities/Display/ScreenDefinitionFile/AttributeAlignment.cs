using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile
{
    /// <summary>
    /// Alignment of an attribute of a zone.
    /// </summary>
    [Serializable]
    public class AttributeAlignment
    {
        /// <summary>
        /// Creates an empty instance (used by the serializer).
        /// </summary>
        public AttributeAlignment()
        {
        }

        /// <summary>
        /// Creates an alignment.
        /// </summary>
        public AttributeAlignment(AlignmentType alignment)
        {
            Alignment = alignment;
        }

        /// <summary>
        /// Gets or sets the alignment.
        /// </summary>
        public AlignmentType Alignment { get; set; }
    }
}
