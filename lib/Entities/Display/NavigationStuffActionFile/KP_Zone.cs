using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile
{
    /// <summary>
    /// A zone of a page: its objects, how it scrolls and how many objects are visible at once.
    /// Its Id is the index of the matching zone of the page's screen.
    /// </summary>
    [Serializable]
    public class KP_Zone
    {
        private List<KP_Object> _objects = new List<KP_Object>();

        /// <summary>
        /// Gets or sets the id (index of the screen zone).
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets how the zone scrolls.
        /// </summary>
        public ScrollType Type { get; set; }

        /// <summary>
        /// Gets or sets the number of objects shown at once.
        /// </summary>
        public int NbVisibleElements { get; set; }

        /// <summary>
        /// Gets or sets the memory space the zone's data lives in.
        /// </summary>
        public MemorySpace Memory { get; set; }

        /// <summary>
        /// Gets or sets the objects.
        /// </summary>
        public List<KP_Object> Objects
        {
            get { return _objects; }
            set { _objects = value ?? new List<KP_Object>(); }
        }
    }
}
