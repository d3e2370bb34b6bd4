using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile
{
    /// <summary>
    /// A scroll bar of a screen and the zone it scrolls.
    /// </summary>
    [Serializable]
    public class ScrollBar
    {
        /// <summary>
        /// Gets or sets the left position.
        /// </summary>
        public int HorizontalPosition { get; set; }

        /// <summary>
        /// Gets or sets the top position.
        /// </summary>
        public int VerticalPosition { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Gets or sets the zone scrolled.
        /// </summary>
        public int AttachedZoneId { get; set; }

        /// <summary>
        /// Gets or sets the orientation.
        /// </summary>
        public Orientation Orientation { get; set; }
    }
}
