using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Extensions
{
    /// <summary>
    /// Extension methods of the undo manager.
    /// </summary>
    public static class UndoManagerExtensions
    {
        /// <summary>
        /// Empties the undo and redo stacks, unless the transaction manager forbids clearing them
        /// (<see cref="ITransactionManager.CanClearUndoStack"/>).
        /// </summary>
        /// <param name="undoManager">The undo manager.</param>
        public static void ClearStack(this IUndoManager undoManager)
        {
            var transactionManager = ServiceLocator.Current.GetInstance<ITransactionManager>();
            if (transactionManager == null || transactionManager.CanClearUndoStack)
            {
                undoManager.Clear();
            }
        }
    }
}
