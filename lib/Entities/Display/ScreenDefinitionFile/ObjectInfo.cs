using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile
{
    /// <summary>
    /// Placement of an object in its zone and the widget it is linked to.
    /// </summary>
    [Serializable]
    public class ObjectInfo
    {
        /// <summary>
        /// Creates an empty instance (used by the serializer).
        /// </summary>
        public ObjectInfo()
        {
        }

        /// <summary>
        /// Creates a placement.
        /// </summary>
        public ObjectInfo(int horizontalOffset, int verticalOffset, int objectWidgetLink)
        {
            HorizontalOffset = horizontalOffset;
            VerticalOffset = verticalOffset;
            ObjectWidgetLink = objectWidgetLink;
        }

        /// <summary>
        /// Gets or sets the horizontal offset.
        /// </summary>
        public int HorizontalOffset { get; set; }

        /// <summary>
        /// Gets or sets the vertical offset.
        /// </summary>
        public int VerticalOffset { get; set; }

        /// <summary>
        /// Gets or sets the widget linked (0 for none).
        /// </summary>
        public int ObjectWidgetLink { get; set; }
    }
}
