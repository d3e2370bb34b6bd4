namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// A table row showing one analog output of a device: "X" under IsUsed when the program uses it, then its
    /// own properties (Address and its settings), to which the table's columns are bound.
    /// </summary>
    public class ReportAnalogOutputData : ReportPlcObjectData
    {
        /// <summary>
        /// Creates the row of <paramref name="io"/>.
        /// </summary>
        public ReportAnalogOutputData(object io)
            : base(io)
        {
            AddValue("Range", string.Format("{0} - {1}", GetValue("Minimum"), GetValue("Maximum")));
        }
    }
}
