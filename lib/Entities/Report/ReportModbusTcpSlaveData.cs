using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The Modbus TCP settings of a controller and the remote servers it scans.
    /// </summary>
    public class ReportModbusTcpSlaveData
    {
        private readonly ModbusEntity _entity;

        /// <summary>
        /// Creates the data of <paramref name="entity"/>.
        /// </summary>
        public ReportModbusTcpSlaveData(ModbusEntity entity)
        {
            _entity = entity;
            RemoteServers = ReportSettings.Rows(entity, "Devices").Cast<ReportPlcObjectData>()
                .Select(r => new ReportModbusRemoteServerData(r.PlcObject)).ToList();
        }

        /// <summary>Gets the remote servers scanned.</summary>
        public IList<ReportModbusRemoteServerData> RemoteServers { get; private set; }

        /// <summary>
        /// Returns the settings as label/value rows.
        /// </summary>
        public IEnumerable<KeyValueData> ToValues()
        {
            return ReportSettings.ToKeyValues(_entity);
        }

        /// <summary>
        /// Returns one row per remote server.
        /// </summary>
        public IEnumerable<TableListData> RemoteServersValues()
        {
            return RemoteServers.Cast<TableListData>().ToList();
        }
    }
}
