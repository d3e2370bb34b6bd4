using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// A row of a scanned device's channels. The row holds copies of the channel's values, so a reader
    /// may rewrite them (offsets normalized for comparison) without touching the project.
    /// </summary>
    public class IoScannerChannelData : TableListData
    {
        /// <summary>
        /// Creates the row of <paramref name="channel"/>.
        /// </summary>
        public IoScannerChannelData(SerialLineIoScannerChannelEntity channel)
        {
            ChannelId = channel.ChannelId.ToString(CultureInfo.InvariantCulture);
            Name = channel.Name;
            AccessType = channel.AccessType.ToString();
            TriggerInfo = channel.Trigger == IoScannerChannelTrigger.Cyclic
                ? string.Format(CultureInfo.InvariantCulture, "{0} ({1} ms)", channel.Trigger, channel.CyclingTime)
                : channel.Trigger == IoScannerChannelTrigger.MemoryBit ? string.Format(CultureInfo.InvariantCulture, "{0} ({1})", channel.Trigger, channel.MemoryBit) : channel.Trigger.ToString();
            ReadOffset = channel.ReadOffset;
            ReadLength = channel.ReadLength.ToString(CultureInfo.InvariantCulture);
            ErrorHandling = channel.ErrorHandling.ToString();
            WriteOffset = channel.WriteOffset;
            WriteLength = channel.WriteLength.ToString(CultureInfo.InvariantCulture);
            Comment = channel.Comment;
        }

        /// <summary>Gets or sets the position of the channel in the device.</summary>
        public string ChannelId { get; set; }

        /// <summary>Gets or sets the name.</summary>
        public string Name { get; set; }

        /// <summary>Gets or sets the Modbus request of the channel.</summary>
        public string AccessType { get; set; }

        /// <summary>Gets or sets what triggers the request (with its cycle or its bit).</summary>
        public string TriggerInfo { get; set; }

        /// <summary>Gets or sets the first object read.</summary>
        public string ReadOffset { get; set; }

        /// <summary>Gets or sets the number of objects read.</summary>
        public string ReadLength { get; set; }

        /// <summary>Gets or sets what the inputs take when the device does not answer.</summary>
        public string ErrorHandling { get; set; }

        /// <summary>Gets or sets the first object written.</summary>
        public string WriteOffset { get; set; }

        /// <summary>Gets or sets the number of objects written.</summary>
        public string WriteLength { get; set; }

        /// <summary>Gets or sets the comment.</summary>
        public string Comment { get; set; }
    }
}
