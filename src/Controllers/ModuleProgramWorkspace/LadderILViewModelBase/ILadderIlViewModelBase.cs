using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.LadderILViewModelBase
{
    /// <summary>
    /// Common interface for ld and Il viewmodel
    /// </summary>
    public interface ILadderIlViewModelBase
    {
        /// <summary>
        /// Gets the parent rung
        /// </summary>
        IRungController ParentRung { get; }

        /// <summary>
        /// Gets the entity id
        /// </summary>
        EntityId EntityId { get; }
    }
}
