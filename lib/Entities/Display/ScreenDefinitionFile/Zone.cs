using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile
{
    /// <summary>
    /// A zone of a screen: its attributes (kind, alignments, fonts, offsets), how it is displayed, the placement of its objects and the size of one object.
    /// </summary>
    [Serializable]
    public class Zone
    {
        private ZoneAttributes _attributes = new ZoneAttributes();
        private List<ObjectInfo> _objectsInfo = new List<ObjectInfo>();

        /// <summary>
        /// Gets or sets the id (index in the screen).
        /// </summary>
        public int ZoneId { get; set; }

        /// <summary>
        /// Gets or sets the attributes.
        /// </summary>
        public ZoneAttributes Attributes
        {
            get { return _attributes; }
            set { _attributes = value ?? new ZoneAttributes(); }
        }

        /// <summary>
        /// Gets or sets how the zone is displayed.
        /// </summary>
        public DisplayMode DisplayMode { get; set; }

        /// <summary>
        /// Gets or sets the placement of each object.
        /// </summary>
        public List<ObjectInfo> ObjectsInfo
        {
            get { return _objectsInfo; }
            set { _objectsInfo = value ?? new List<ObjectInfo>(); }
        }

        /// <summary>
        /// Gets or sets the size of one object.
        /// </summary>
        public ObjectZone ObjectZone { get; set; }
    }
}
