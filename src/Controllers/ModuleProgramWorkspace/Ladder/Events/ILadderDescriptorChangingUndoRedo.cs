using System;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.Events
{
    /// <summary>
    /// Interface used to undo changes made to the descriptor
    /// </summary>
    public interface ILadderDescriptorChangingUndoRedo
    {
        /// <summary>
        /// Called when LdRung's descriptor was changed
        /// </summary>
        event EventHandler<OldValueNewValueChangingEventArgs<string>> LadderDescriptorChanging;
    }
}
