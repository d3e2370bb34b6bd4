namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// A table row showing one digital output of a device: "X" under IsUsed when the program uses it, then its
    /// own properties (Address and its settings), to which the table's columns are bound.
    /// </summary>
    public class ReportDigitalOutputData : ReportPlcObjectData
    {
        /// <summary>
        /// Creates the row of <paramref name="io"/>.
        /// </summary>
        public ReportDigitalOutputData(object io)
            : base(io)
        {
            var plcObject = io as PLCObjects.BasePlcObject;
            AddValue("UsedBy", plcObject == null || plcObject.Usages == null ? string.Empty : string.Join(", ", plcObject.Usages));
        }
    }
}
