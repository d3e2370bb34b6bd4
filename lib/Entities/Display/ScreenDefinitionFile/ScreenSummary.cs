using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile
{
    /// <summary>
    /// A named screen.
    /// </summary>
    [Serializable]
    public class ScreenSummary
    {
        private Screen _screen = new Screen();

        /// <summary>
        /// Gets or sets the screen name (the BackgroundName of the pages drawn on it).
        /// </summary>
        public string ScreenName { get; set; }

        /// <summary>
        /// Gets or sets the screen.
        /// </summary>
        public Screen Screen
        {
            get { return _screen; }
            set { _screen = value ?? new Screen(); }
        }
    }
}
