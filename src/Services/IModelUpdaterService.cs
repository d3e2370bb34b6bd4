using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services
{
    /// <summary>
    /// Keeps the local program model in step with the online changes the controller applied.
    /// </summary>
    public interface IModelUpdaterService
    {
        /// <summary>
        /// Undoes locally what was recorded of the online changes of a POU that the controller refused.
        /// </summary>
        void UndoLocally(Guid pouId);
    }
}
