using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile
{
    /// <summary>
    /// The screens drawn behind the display pages, each reached by name.
    /// </summary>
    [Serializable]
    public class ScreenDefinition
    {
        private List<ScreenSummary> _screens = new List<ScreenSummary>();

        /// <summary>
        /// Gets or sets the screens.
        /// </summary>
        public List<ScreenSummary> Screens
        {
            get { return _screens; }
            set { _screens = value ?? new List<ScreenSummary>(); }
        }
    }
}
