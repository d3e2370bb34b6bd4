using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile
{
    /// <summary>
    /// How a zone is displayed and selected.
    /// </summary>
    [Serializable]
    public class DisplayMode
    {
        /// <summary>
        /// Gets or sets the display mode.
        /// </summary>
        public DisplayModeType Mode { get; set; }

        /// <summary>
        /// Gets or sets the selection mode.
        /// </summary>
        public SelectedModeType SelectedMode { get; set; }

        /// <summary>
        /// Gets or sets the horizontal offset.
        /// </summary>
        public int HorizontalOffset { get; set; }

        /// <summary>
        /// Gets or sets the vertical offset.
        /// </summary>
        public int VerticalOffset { get; set; }
    }
}
