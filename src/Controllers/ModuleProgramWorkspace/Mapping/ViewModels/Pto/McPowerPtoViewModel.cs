using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto
{
    /// <summary>
    /// Pto view models for pto FBs
    /// </summary>
    public class McPowerPtoViewModel : FbPtoViewModelBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mcPowerPto">Mc Power pto</param>
        public McPowerPtoViewModel(McPowerPto mcPowerPto)
            : base(mcPowerPto)
        {
        }
    }
}
