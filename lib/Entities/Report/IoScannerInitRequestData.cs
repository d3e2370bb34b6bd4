using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// A row of a scanned device's init requests. The row holds copies of the request's values, so a
    /// reader may rewrite them (an offset normalized for comparison) without touching the project.
    /// </summary>
    public class IoScannerInitRequestData : TableListData
    {
        /// <summary>
        /// Creates the row of <paramref name="request"/>.
        /// </summary>
        public IoScannerInitRequestData(SerialLineIoScannerInitRequestEntity request)
        {
            RequestId = request.RequestId.ToString(CultureInfo.InvariantCulture);
            AccessType = request.AccessType.ToString();
            Offset = request.Offset;
            Length = request.Length.ToString(CultureInfo.InvariantCulture);
            InitializationValue = request.InitializationValue;
            Comment = request.Comment;
        }

        /// <summary>Gets or sets the position of the request.</summary>
        public string RequestId { get; set; }

        /// <summary>Gets or sets the Modbus request.</summary>
        public string AccessType { get; set; }

        /// <summary>Gets or sets the first object written.</summary>
        public string Offset { get; set; }

        /// <summary>Gets or sets the number of objects written.</summary>
        public string Length { get; set; }

        /// <summary>Gets or sets the values written.</summary>
        public string InitializationValue { get; set; }

        /// <summary>Gets or sets the comment.</summary>
        public string Comment { get; set; }
    }
}
