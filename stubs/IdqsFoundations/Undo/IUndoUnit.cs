// Stand-in for the maker's undo library (JaldeMex.CustomerSoftware.IdqsFoundations.Undo), which no registry
// serves: one step the undo manager can undo and redo. Written from the program's callers.
namespace JaldeMex.CustomerSoftware.IdqsFoundations.Undo
{
    /// <summary>
    /// One step of the undo history.
    /// </summary>
    public interface IUndoUnit
    {
        /// <summary>
        /// Gets the name shown for the step.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Reverts the step.
        /// </summary>
        void Undo();

        /// <summary>
        /// Applies the step again.
        /// </summary>
        void Redo();
    }
}
