namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The table row of one block of <see cref="ReportPtoMoveVelocityCollection"/>.
    /// </summary>
    public class ReportPtoMoveVelocity : ReportPlcObjectData
    {
        /// <summary>
        /// Creates the row of <paramref name="plcObject"/>.
        /// </summary>
        public ReportPtoMoveVelocity(object plcObject)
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
