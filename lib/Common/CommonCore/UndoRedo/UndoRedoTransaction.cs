using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo
{
    /// <summary>
    /// A group of reversible changes undone and redone as one step. Disposing a transaction that was
    /// neither committed nor aborted commits it.
    /// </summary>
    public class UndoRedoTransaction : IUndoUnit, IDisposable
    {
        #region Fields

        private readonly TransactionManager _manager;
        private readonly List<ReversibleChange> _endChanges = new List<ReversibleChange>();

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UndoRedoTransaction"/> class.
        /// </summary>
        /// <param name="manager">The manager that opened the transaction.</param>
        /// <param name="name">The name of the undo step.</param>
        /// <param name="parent">The open transaction this one is nested in, or null.</param>
        internal UndoRedoTransaction(TransactionManager manager, string name, UndoRedoTransaction parent)
        {
            _manager = manager;
            Name = name;
            Parent = parent;
            Changes = new List<ReversibleChange>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the undo step.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the transaction this one is nested in, or null for an outermost transaction.
        /// </summary>
        public UndoRedoTransaction Parent { get; }

        /// <summary>
        /// Gets the changes, in the order they were made.
        /// </summary>
        public List<ReversibleChange> Changes { get; }

        /// <summary>
        /// Gets a value indicating whether the transaction was committed or aborted.
        /// </summary>
        public bool IsClosed { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a change to the transaction.
        /// </summary>
        /// <param name="undoAction">The action that reverts the change.</param>
        /// <param name="redoAction">The action that applies the change again.</param>
        /// <param name="context">The values the actions read.</param>
        /// <returns>The change added.</returns>
        public ReversibleChange AddChange(Action<ReversibleChange> undoAction, Action<ReversibleChange> redoAction, IDictionary<string, object> context = null)
        {
            var change = new ReversibleChange(undoAction, redoAction, context);
            Changes.Add(change);
            return change;
        }

        /// <summary>
        /// Adds a change that stays after every other change of the transaction.
        /// </summary>
        internal void AddEndChange(ReversibleChange change)
        {
            _endChanges.Add(change);
        }

        /// <summary>
        /// Renames the undo step.
        /// </summary>
        /// <param name="name">The new name.</param>
        public void RenameTransaction(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Closes the transaction: a nested one hands its changes to its parent, an outermost one
        /// becomes one step of the undo manager.
        /// </summary>
        public void Commit()
        {
            if (IsClosed)
            {
                return;
            }
            Changes.AddRange(_endChanges);
            _endChanges.Clear();
            IsClosed = true;
            _manager.OnCommitted(this);
        }

        /// <summary>
        /// Closes the transaction without recording its changes.
        /// </summary>
        public void Abort()
        {
            if (IsClosed)
            {
                return;
            }
            IsClosed = true;
            _manager.OnAborted(this);
        }

        /// <summary>
        /// Reverts every change, the last one first.
        /// </summary>
        public void Undo()
        {
            foreach (var change in Changes.AsEnumerable().Reverse().ToList())
            {
                change.Undo();
            }
        }

        /// <summary>
        /// Applies every change again, in the order they were made.
        /// </summary>
        public void Redo()
        {
            foreach (var change in Changes.ToList())
            {
                change.Redo();
            }
        }

        /// <summary>
        /// Commits the transaction if it is still open.
        /// </summary>
        public void Dispose()
        {
            Commit();
        }

        #endregion
    }
}
