using System.Collections.Generic;
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The settings of a serial line: physical settings, protocol settings and, for an I/O scanner, its devices.
    /// </summary>
    public class ReportSerialLineData
    {
        private readonly SerialLineEntity _entity;

        /// <summary>
        /// Creates the data of <paramref name="entity"/>.
        /// </summary>
        public ReportSerialLineData(SerialLineEntity entity)
        {
            _entity = entity;
            if (entity.Protocol == Protocol.IoScanner)
            {
                ProtocolSettings = new IoScannerProtocolSettingsData(entity);
            }
        }

        /// <summary>
        /// Gets the settings of the I/O scanner the line runs (null when it runs another protocol).
        /// </summary>
        public object ProtocolSettings { get; set; }

        /// <summary>
        /// Returns the physical settings (medium, baud rate, parity, data and stop bits, polarization; the modem's
        /// when <paramref name="withModem"/>).
        /// </summary>
        public IEnumerable<KeyValueData> ToPhysicalSettingsValues(bool withModem)
        {
            var names = new List<string> { "PhysicalMedium", "Baud", "Parity", "DataBits", "StopBits", "Polarization" };
            if (withModem)
            {
                names.AddRange(new[] { "ModemReference", "InitCommand" });
            }
            return ReportSettings.ToKeyValues(_entity, names.ToArray());
        }

        /// <summary>
        /// Returns the protocol settings: the protocol, its timings and the settings of its Modbus or ASCII configuration.
        /// </summary>
        public IEnumerable<KeyValueData> ToProtocolSettingsValues()
        {
            List<KeyValueData> values = ReportSettings.ToKeyValues(_entity, "Protocol", "ResponseTime", "TimeBetweenFrames");
            values.AddRange(ReportSettings.ToKeyValues(_entity.ModbusEntity != null ? (object)_entity.ModbusEntity : _entity.AsciiEntity));
            return values;
        }

        /// <summary>
        /// The settings of an I/O scanner: its devices.
        /// </summary>
        public class IoScannerProtocolSettingsData
        {
            /// <summary>
            /// Creates the settings listing the devices the I/O scanner of <paramref name="entity"/> scans.
            /// </summary>
            public IoScannerProtocolSettingsData(SerialLineEntity entity)
            {
                IoScannerDeviceData = new List<IoScannerDeviceData>();
                if (entity == null || entity.IoScannerEntity == null || entity.IoScannerEntity.Devices == null)
                {
                    return;
                }
                foreach (object device in entity.IoScannerEntity.Devices)
                {
                    IoScannerDeviceData.Add(new IoScannerDeviceData(device));
                }
            }

            /// <summary>Gets the devices scanned.</summary>
            public List<IoScannerDeviceData> IoScannerDeviceData { get; private set; }
        }

        /// <summary>
        /// One device an I/O scanner scans.
        /// </summary>
        public class IoScannerDeviceData : ReportPlcObjectData
        {
            /// <summary>
            /// Creates the data of <paramref name="device"/>.
            /// </summary>
            public IoScannerDeviceData(object device)
                : base(device)
            {
                IoScannerInitRequestData = ReportSettings.InitRequestRows(device);
                IoScannerChannelData = ReportSettings.ChannelRows(device);
            }

            /// <summary>Gets the rows of the device's init requests.</summary>
            public List<IoScannerInitRequestData> IoScannerInitRequestData { get; private set; }

            /// <summary>Gets the rows of the device's channels.</summary>
            public List<IoScannerChannelData> IoScannerChannelData { get; private set; }

            /// <summary>Gets the device's id.</summary>
            public string DeviceId
            {
                get { return System.Convert.ToString(GetValue("DeviceId"), CultureInfo.InvariantCulture); }
            }

            /// <summary>
            /// Returns the device's settings as label/value rows.
            /// </summary>
            public IEnumerable<KeyValueData> ToValues(bool withAddress)
            {
                List<KeyValueData> values = ReportSettings.ToKeyValues(PlcObject);
                if (!withAddress)
                {
                    values.RemoveAll(v => v.Key == "Address");
                }
                return values;
            }
        }
    }
}
