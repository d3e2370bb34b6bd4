using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel
{
    /// <summary>
    /// A default value of a device property and whether the user may change it.
    /// </summary>
    public class PropertyValueAccess
    {
        /// <summary>The property's name.</summary>
        public string Name { get; set; }

        /// <summary>The default value, as text.</summary>
        public string Value { get; set; }

        /// <summary>Whether the user may change it.</summary>
        public Access Access { get; set; }
    }
}
