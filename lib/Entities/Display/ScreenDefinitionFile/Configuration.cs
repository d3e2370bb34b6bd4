using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile
{
    /// <summary>
    /// The drawing configuration of a screen: the lines drawn in the background and the rectangles of its foreground zones.
    /// </summary>
    [Serializable]
    public class Configuration
    {
        private List<ForegroundZone> _foregroundZones = new List<ForegroundZone>();
        private List<BackgroundLine> _backgroundLines = new List<BackgroundLine>();

        /// <summary>
        /// Gets or sets the foreground zones.
        /// </summary>
        public List<ForegroundZone> ForegroundZones
        {
            get { return _foregroundZones; }
            set { _foregroundZones = value ?? new List<ForegroundZone>(); }
        }

        /// <summary>
        /// Gets or sets the background lines.
        /// </summary>
        public List<BackgroundLine> BackgroundLines
        {
            get { return _backgroundLines; }
            set { _backgroundLines = value ?? new List<BackgroundLine>(); }
        }
    }
}
