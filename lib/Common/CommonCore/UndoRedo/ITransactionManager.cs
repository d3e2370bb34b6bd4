using System;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo
{
    /// <summary>
    /// Creates the undo/redo transactions; a committed outermost transaction becomes one step of the
    /// undo manager.
    /// </summary>
    public interface ITransactionManager
    {
        /// <summary>
        /// Gets or sets a value indicating whether committed transactions are recorded.
        /// </summary>
        bool IsEnable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the undo stack may be cleared.
        /// </summary>
        bool CanClearUndoStack { get; set; }

        /// <summary>
        /// Opens a transaction. While another transaction is open, the new one is nested in it and its
        /// changes join the parent when committed.
        /// </summary>
        /// <param name="name">The name of the undo step.</param>
        UndoRedoTransaction CreateTransaction(string name);

        /// <summary>
        /// Adds a change at the start of the open transaction.
        /// </summary>
        /// <param name="undoAction">The action that reverts the change.</param>
        /// <param name="redoAction">The action that applies the change again.</param>
        void AddStartChange(Action<ReversibleChange> undoAction, Action<ReversibleChange> redoAction);

        /// <summary>
        /// Adds a change that stays at the end of the open transaction.
        /// </summary>
        /// <param name="undoAction">The action that reverts the change.</param>
        /// <param name="redoAction">The action that applies the change again.</param>
        void AddEndChange(Action<ReversibleChange> undoAction, Action<ReversibleChange> redoAction);
    }
}
