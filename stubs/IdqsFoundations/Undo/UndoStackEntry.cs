// Stand-in for the maker's undo library (JaldeMex.CustomerSoftware.IdqsFoundations.Undo), which no registry
// serves: the top entry of an undo or redo stack, as the program's callers use it.
namespace JaldeMex.CustomerSoftware.IdqsFoundations.Undo
{
    /// <summary>
    /// The top entry of the undo or of the redo stack.
    /// </summary>
    public class UndoStackEntry
    {
        private readonly UndoManager _manager;

        internal UndoStackEntry(UndoManager manager, IUndoUnit unit, bool isUndo)
        {
            _manager = manager;
            Unit = unit;
            CanUndo = isUndo;
            CanRedo = !isUndo;
        }

        /// <summary>
        /// Gets the step.
        /// </summary>
        public IUndoUnit Unit { get; }

        /// <summary>
        /// Gets the name of the step.
        /// </summary>
        public string Name => Unit.Name;

        /// <summary>
        /// Gets a value indicating whether this entry is on the undo stack.
        /// </summary>
        public bool CanUndo { get; }

        /// <summary>
        /// Gets a value indicating whether this entry is on the redo stack.
        /// </summary>
        public bool CanRedo { get; }

        /// <summary>
        /// Reverts the step and moves it to the redo stack.
        /// </summary>
        public void Undo()
        {
            _manager.Undo(Unit);
        }

        /// <summary>
        /// Applies the step again and moves it back to the undo stack.
        /// </summary>
        public void Redo()
        {
            _manager.Redo(Unit);
        }
    }
}
