using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonControls;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// Report data of the project's PID blocks: one table row per block, and the data of each block.
    /// </summary>
    public class ReportPidsCollectionData : ReportBasePlcObjectCollection
    {
        /// <summary>
        /// Creates the data of <paramref name="pids"/>.
        /// </summary>
        /// <param name="usedOnly">Whether only used blocks are printed.</param>
        /// <param name="pids">The PID blocks of the project.</param>
        public ReportPidsCollectionData(bool usedOnly, Pid[] pids)
            : base(usedOnly, pids)
        {
            PIDs = (pids ?? new Pid[0]).Where(p => !usedOnly || p.Used).Select(p => new ReportPidData(p)).ToList();
        }

        /// <summary>
        /// Gets the data of each block printed.
        /// </summary>
        public IList<ReportPidData> PIDs { get; private set; }
    }
}
