using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The Ethernet settings of a controller.
    /// </summary>
    public class ReportEthernetData
    {
        private readonly List<KeyValueData> _values;

        /// <summary>
        /// Creates the data of the Ethernet configuration of <paramref name="controller"/>.
        /// </summary>
        public ReportEthernetData(ControllerBaseObject controller)
        {
            _values = ReportSettings.ToKeyValues(controller == null ? null : controller.EthernetConfiguration);
        }

        /// <summary>
        /// Returns the settings as label/value rows.
        /// </summary>
        public IEnumerable<KeyValueData> ToValues()
        {
            return _values;
        }
    }
}
