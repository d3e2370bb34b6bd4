using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
    public partial class ReportRepositoryBase
    {
        /// <summary>
        /// Gets the report data of one high speed counter.
        /// </summary>
        /// <param name="highSpeedCounter">The high speed counter.</param>
        public ReportHighSpeedCounterData GetHighSpeedCounterData(HighSpeedCounter highSpeedCounter)
        {
            return new ReportHighSpeedCounterData(highSpeedCounter);
        }
    }
}
