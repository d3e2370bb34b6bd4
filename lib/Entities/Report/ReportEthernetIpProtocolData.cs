using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The EtherNet/IP settings of a controller (enabled, assembly instances and sizes).
    /// </summary>
    public class ReportEthernetIpProtocolData
    {
        private readonly List<KeyValueData> _values;

        /// <summary>
        /// Creates the data of <paramref name="entity"/>.
        /// </summary>
        public ReportEthernetIpProtocolData(EthernetIpEntity entity)
        {
            _values = ReportSettings.ToKeyValues(entity);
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
