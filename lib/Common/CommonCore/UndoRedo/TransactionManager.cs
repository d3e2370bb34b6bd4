using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo
{
    /// <summary>
    /// Opens the undo/redo transactions and pushes each committed outermost transaction on the undo
    /// manager as one step. Transactions committed while recording is off, or while the undo manager
    /// is undoing or redoing a step, are not recorded.
    /// </summary>
    public class TransactionManager : ITransactionManager
    {
        #region Fields

        private readonly IUndoManager _undoManager;
        private readonly List<UndoRedoTransaction> _openTransactions = new List<UndoRedoTransaction>();

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TransactionManager"/> class.
        /// </summary>
        /// <param name="undoManager">The undo manager that receives the committed transactions.</param>
        public TransactionManager(IUndoManager undoManager)
        {
            _undoManager = undoManager ?? throw new ArgumentNullException(nameof(undoManager));
            IsEnable = true;
            CanClearUndoStack = true;
        }

        #endregion

        #region Properties

        /// <inheritdoc />
        public bool IsEnable { get; set; }

        /// <inheritdoc />
        public bool CanClearUndoStack { get; set; }

        /// <summary>
        /// Gets the innermost open transaction, or null.
        /// </summary>
        public UndoRedoTransaction CurrentTransaction => _openTransactions.LastOrDefault();

        #endregion

        #region Methods

        /// <inheritdoc />
        public UndoRedoTransaction CreateTransaction(string name)
        {
            var transaction = new UndoRedoTransaction(this, name, CurrentTransaction);
            _openTransactions.Add(transaction);
            return transaction;
        }

        /// <inheritdoc />
        public void AddStartChange(Action<ReversibleChange> undoAction, Action<ReversibleChange> redoAction)
        {
            var transaction = CurrentTransaction;
            if (transaction != null)
            {
                transaction.Changes.Insert(0, new ReversibleChange(undoAction, redoAction, null));
            }
        }

        /// <inheritdoc />
        public void AddEndChange(Action<ReversibleChange> undoAction, Action<ReversibleChange> redoAction)
        {
            var transaction = CurrentTransaction;
            if (transaction != null)
            {
                transaction.AddEndChange(new ReversibleChange(undoAction, redoAction, null));
            }
        }

        /// <summary>
        /// Called when a transaction is committed.
        /// </summary>
        internal void OnCommitted(UndoRedoTransaction transaction)
        {
            CloseFrom(transaction);
            if (transaction.Parent != null && !transaction.Parent.IsClosed)
            {
                transaction.Parent.Changes.AddRange(transaction.Changes);
                return;
            }
            if (IsEnable && !_undoManager.IsBusy && transaction.Changes.Count > 0)
            {
                _undoManager.Push(transaction);
            }
        }

        /// <summary>
        /// Called when a transaction is aborted.
        /// </summary>
        internal void OnAborted(UndoRedoTransaction transaction)
        {
            CloseFrom(transaction);
        }

        /// <summary>
        /// Removes the transaction from the open ones, with the transactions opened inside it and left
        /// open.
        /// </summary>
        private void CloseFrom(UndoRedoTransaction transaction)
        {
            var index = _openTransactions.IndexOf(transaction);
            if (index >= 0)
            {
                _openTransactions.RemoveRange(index, _openTransactions.Count - index);
            }
        }

        #endregion
    }
}
