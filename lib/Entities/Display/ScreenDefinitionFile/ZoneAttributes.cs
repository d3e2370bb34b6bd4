using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile
{
    /// <summary>
    /// The attributes of a zone.
    /// </summary>
    [Serializable]
    public class ZoneAttributes
    {
        private ZoneType _type = new ZoneType();
        private List<AttributeAlignment> _alignments = new List<AttributeAlignment>();
        private List<AttributeFont> _fontsSize = new List<AttributeFont>();
        private List<AttributeOffset> _offsets = new List<AttributeOffset>();

        /// <summary>
        /// Gets or sets the kind of the zone.
        /// </summary>
        public ZoneType Type
        {
            get { return _type; }
            set { _type = value ?? new ZoneType(); }
        }

        /// <summary>
        /// Gets or sets the alignment of each attribute.
        /// </summary>
        public List<AttributeAlignment> Alignments
        {
            get { return _alignments; }
            set { _alignments = value ?? new List<AttributeAlignment>(); }
        }

        /// <summary>
        /// Gets or sets the font of each attribute.
        /// </summary>
        public List<AttributeFont> FontsSize
        {
            get { return _fontsSize; }
            set { _fontsSize = value ?? new List<AttributeFont>(); }
        }

        /// <summary>
        /// Gets or sets the offset of each attribute.
        /// </summary>
        public List<AttributeOffset> Offsets
        {
            get { return _offsets; }
            set { _offsets = value ?? new List<AttributeOffset>(); }
        }
    }
}
