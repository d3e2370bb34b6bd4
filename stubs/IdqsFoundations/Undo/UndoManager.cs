// Stand-in for the maker's undo library (JaldeMex.CustomerSoftware.IdqsFoundations.Undo), which no registry
// serves: a plain undo manager with an undo stack and a redo stack. Written from the program's callers.
using System;
using System.Collections.Generic;

namespace JaldeMex.CustomerSoftware.IdqsFoundations.Undo
{
    /// <summary>
    /// Undo manager: done steps go on the undo stack; undoing one moves it to the redo stack.
    /// </summary>
    public class UndoManager : IUndoManager
    {
        private readonly Stack<IUndoUnit> _undoStack = new Stack<IUndoUnit>();
        private readonly Stack<IUndoUnit> _redoStack = new Stack<IUndoUnit>();

        /// <inheritdoc />
        public event EventHandler StackChanged;

        /// <inheritdoc />
        public UndoStackEntry CurrentUndo => _undoStack.Count == 0 ? null : new UndoStackEntry(this, _undoStack.Peek(), true);

        /// <inheritdoc />
        public UndoStackEntry CurrentRedo => _redoStack.Count == 0 ? null : new UndoStackEntry(this, _redoStack.Peek(), false);

        /// <inheritdoc />
        public bool IsBusy { get; private set; }

        /// <inheritdoc />
        public void Push(IUndoUnit unit)
        {
            if (unit == null)
            {
                throw new ArgumentNullException(nameof(unit));
            }
            _undoStack.Push(unit);
            _redoStack.Clear();
            OnStackChanged();
        }

        /// <inheritdoc />
        public void Clear()
        {
            _undoStack.Clear();
            _redoStack.Clear();
            OnStackChanged();
        }

        internal void Undo(IUndoUnit unit)
        {
            if (_undoStack.Count == 0 || !ReferenceEquals(_undoStack.Peek(), unit))
            {
                throw new InvalidOperationException("Only the top of the undo stack can be undone.");
            }
            IsBusy = true;
            try
            {
                unit.Undo();
            }
            finally
            {
                IsBusy = false;
            }
            _undoStack.Pop();
            _redoStack.Push(unit);
            OnStackChanged();
        }

        internal void Redo(IUndoUnit unit)
        {
            if (_redoStack.Count == 0 || !ReferenceEquals(_redoStack.Peek(), unit))
            {
                throw new InvalidOperationException("Only the top of the redo stack can be redone.");
            }
            IsBusy = true;
            try
            {
                unit.Redo();
            }
            finally
            {
                IsBusy = false;
            }
            _redoStack.Pop();
            _undoStack.Push(unit);
            OnStackChanged();
        }

        private void OnStackChanged()
        {
            StackChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
