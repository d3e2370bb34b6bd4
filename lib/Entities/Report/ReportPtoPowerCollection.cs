using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// Report data of the project's pto power blocks: one table row per block.
    /// </summary>
    public class ReportPtoPowerCollection : ReportBasePlcObjectCollection
    {
        /// <summary>
        /// Creates the data of <paramref name="objects"/>.
        /// </summary>
        /// <param name="usedOnly">Whether only used blocks get a row.</param>
        /// <param name="objects">The blocks of the project.</param>
        public ReportPtoPowerCollection(bool usedOnly, IEnumerable<object> objects)
            : base(usedOnly, objects)
        {
        }
    }
}
