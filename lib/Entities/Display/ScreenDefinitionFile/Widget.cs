using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile
{
    /// <summary>
    /// A widget drawn on a screen (bar, curve, line).
    /// </summary>
    [Serializable]
    public class Widget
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
        /// Gets or sets the kind of widget.
        /// </summary>
        public WidgetType WidgetType { get; set; }
    }
}
