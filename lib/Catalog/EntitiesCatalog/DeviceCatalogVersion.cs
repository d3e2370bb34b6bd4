using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog
{
    /// <summary>
    /// The range of functional levels in which a catalogue device may be used.
    /// </summary>
    public class DeviceCatalogVersion
    {
        /// <summary>Gets or sets the lowest functional level supporting the device.</summary>
        public ManagementLevel MinLevel { get; set; }

        /// <summary>Gets or sets the highest functional level supporting the device.</summary>
        public ManagementLevel MaxLevel { get; set; }
    }
}
