using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile
{
    /// <summary>
    /// What a screen holds: its zones, widgets, scroll bars, background objects and the lines and foreground zones of its configuration.
    /// </summary>
    [Serializable]
    public class Screen
    {
        private List<Zone> _zones = new List<Zone>();
        private List<Widget> _widgets = new List<Widget>();
        private List<ScrollBar> _scrollBars = new List<ScrollBar>();
        private List<BackgroundLine> _backgroundObjects = new List<BackgroundLine>();
        private Configuration _configuration = new Configuration();

        /// <summary>
        /// Gets or sets the zones; a zone's index is its ZoneId.
        /// </summary>
        public List<Zone> Zones
        {
            get { return _zones; }
            set { _zones = value ?? new List<Zone>(); }
        }

        /// <summary>
        /// Gets or sets the widgets.
        /// </summary>
        public List<Widget> Widgets
        {
            get { return _widgets; }
            set { _widgets = value ?? new List<Widget>(); }
        }

        /// <summary>
        /// Gets or sets the scroll bars.
        /// </summary>
        public List<ScrollBar> ScrollBars
        {
            get { return _scrollBars; }
            set { _scrollBars = value ?? new List<ScrollBar>(); }
        }

        /// <summary>
        /// Gets or sets the background objects.
        /// </summary>
        public List<BackgroundLine> BackgroundObjects
        {
            get { return _backgroundObjects; }
            set { _backgroundObjects = value ?? new List<BackgroundLine>(); }
        }

        /// <summary>
        /// Gets or sets the lines and foreground zones.
        /// </summary>
        public Configuration Configuration
        {
            get { return _configuration; }
            set { _configuration = value ?? new Configuration(); }
        }
    }
}
