namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The table row of one block of <see cref="ReportComWriteVarBasicCollection"/>.
    /// </summary>
    public class ReportComWriteVarBasic : ReportPlcObjectData
    {
        /// <summary>
        /// Creates the row of <paramref name="plcObject"/>.
        /// </summary>
        public ReportComWriteVarBasic(object plcObject)
            : base(plcObject)
        {
        }

        /// <summary>
        /// Gets the block's address.
        /// </summary>
        public string Address
        {
            get { return System.Convert.ToString(GetValue("Address"), System.Globalization.CultureInfo.InvariantCulture); }
        }
    }
}
