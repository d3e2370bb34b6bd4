using System;
using System.Collections.ObjectModel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties
{
    /// <summary>
    /// The modems known by the project (serial line configurations of modems).
    /// </summary>
    [Serializable]
    public class ModemConfigurations : BaseEntity
    {
        /// <summary>
        /// Gets or sets the modem configurations.
        /// </summary>
        public ObservableCollection<SerialLineConfigurationEntity> ModemConfigurationEntities { get; set; } = new ObservableCollection<SerialLineConfigurationEntity>();
    }
}
