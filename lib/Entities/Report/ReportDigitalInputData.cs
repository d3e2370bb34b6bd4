namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// A table row showing one digital input of a device: "X" under IsUsed when the program uses it, then its
    /// own properties (Address and its settings), to which the table's columns are bound.
    /// </summary>
    public class ReportDigitalInputData : ReportPlcObjectData
    {
        /// <summary>
        /// Creates the row of <paramref name="io"/>.
        /// </summary>
        public ReportDigitalInputData(object io)
            : base(io)
        {
        }
    }
}
