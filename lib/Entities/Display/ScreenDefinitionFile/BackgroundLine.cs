using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile
{
    /// <summary>
    /// A line drawn in the background of a screen.
    /// </summary>
    [Serializable]
    public class BackgroundLine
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
    }
}
