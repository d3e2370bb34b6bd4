using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// Report data of the project's pto read parameter blocks: one table row per block.
    /// </summary>
    public class ReportPtoReadParameterCollection : ReportBasePlcObjectCollection
    {
        /// <summary>
        /// Creates the data of <paramref name="objects"/>.
        /// </summary>
        /// <param name="usedOnly">Whether only used blocks get a row.</param>
        /// <param name="objects">The blocks of the project.</param>
        public ReportPtoReadParameterCollection(bool usedOnly, IEnumerable<object> objects)
            : base(usedOnly, objects)
        {
        }

        /// <summary>
        /// Creates the row of one block.
        /// </summary>
        protected override ReportPlcObjectData CreateRow(object plcObject)
        {
            return new ReportPtoReadParameter(plcObject);
        }
    }
}
