namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The table row of one block of <see cref="ReportPtoStopCollection"/>.
    /// </summary>
    public class ReportPtoStop : ReportPlcObjectData
    {
        /// <summary>
        /// Creates the row of <paramref name="plcObject"/>.
        /// </summary>
        public ReportPtoStop(object plcObject)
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
