using System.Collections.Generic;
using System.Globalization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// One remote server (scanned device) of a Modbus TCP configuration: its settings, init requests and channels.
    /// </summary>
    public class ReportModbusRemoteServerData : ReportPlcObjectData
    {
        /// <summary>
        /// Creates the data of <paramref name="device"/>.
        /// </summary>
        public ReportModbusRemoteServerData(object device)
            : base(device)
        {
            IoScannerInitRequestData = ReportSettings.InitRequestRows(device);
            IoScannerChannelData = ReportSettings.ChannelRows(device);
        }

        /// <summary>Gets the device's id.</summary>
        public string DeviceId
        {
            get { return System.Convert.ToString(GetValue("DeviceId"), CultureInfo.InvariantCulture); }
        }

        /// <summary>Gets the rows of the device's init requests.</summary>
        public List<IoScannerInitRequestData> IoScannerInitRequestData { get; private set; }

        /// <summary>Gets the rows of the device's channels.</summary>
        public List<IoScannerChannelData> IoScannerChannelData { get; private set; }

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
