// Stand-in for the maker's undo library (JaldeMex.CustomerSoftware.IdqsFoundations.Undo), which no registry
// serves: the undo and redo stacks of the application. Written from the program's callers.
using System;

namespace JaldeMex.CustomerSoftware.IdqsFoundations.Undo
{
    /// <summary>
    /// Holds the undo and redo stacks.
    /// </summary>
    public interface IUndoManager
    {
        /// <summary>
        /// Raised when the undo or redo stack changed.
        /// </summary>
        event EventHandler StackChanged;

        /// <summary>
        /// Gets the step that the next undo reverts, or null when there is none.
        /// </summary>
        UndoStackEntry CurrentUndo { get; }

        /// <summary>
        /// Gets the step that the next redo applies again, or null when there is none.
        /// </summary>
        UndoStackEntry CurrentRedo { get; }

        /// <summary>
        /// Gets a value indicating whether a step is being undone or redone.
        /// </summary>
        bool IsBusy { get; }

        /// <summary>
        /// Pushes a done step on the undo stack and empties the redo stack.
        /// </summary>
        void Push(IUndoUnit unit);

        /// <summary>
        /// Empties both stacks.
        /// </summary>
        void Clear();
    }
}
