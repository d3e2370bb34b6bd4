namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// A table row showing one network object: the table's columns are bound to the object's properties.
    /// </summary>
    public class ReportIoScannerData : ReportPlcObjectData
    {
        /// <summary>
        /// Creates the row of <paramref name="networkObject"/>.
        /// </summary>
        public ReportIoScannerData(object networkObject)
            : base(networkObject)
        {
        }
    }
}
