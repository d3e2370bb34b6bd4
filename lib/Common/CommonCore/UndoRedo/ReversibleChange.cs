using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo
{
    /// <summary>
    /// One change of an undo/redo transaction: the action that reverts it, the action that applies it
    /// again, and the values both actions read from its context.
    /// </summary>
    public class ReversibleChange
    {
        #region Fields

        private readonly Action<ReversibleChange> _undoAction;
        private readonly Action<ReversibleChange> _redoAction;
        private readonly Dictionary<string, object> _context = new Dictionary<string, object>();

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ReversibleChange"/> class.
        /// </summary>
        /// <param name="undoAction">The action that reverts the change.</param>
        /// <param name="redoAction">The action that applies the change again.</param>
        /// <param name="context">The values the actions read.</param>
        public ReversibleChange(Action<ReversibleChange> undoAction, Action<ReversibleChange> redoAction, IDictionary<string, object> context)
        {
            _undoAction = undoAction;
            _redoAction = redoAction;
            AddToContext(context);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets a value stored in the context of the change.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="key">The key of the value.</param>
        /// <returns>The value, or the default of <typeparamref name="T"/> when the key is absent.</returns>
        public T GetFromContext<T>(string key)
        {
            object value;
            if (_context.TryGetValue(key, out value) && value != null)
            {
                return (T)value;
            }
            return default(T);
        }

        /// <summary>
        /// Adds values to the context of the change; a key already present takes the new value.
        /// </summary>
        /// <param name="context">The values to add.</param>
        public void AddToContext(IDictionary<string, object> context)
        {
            if (context == null)
            {
                return;
            }
            foreach (var pair in context)
            {
                _context[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// Reverts the change.
        /// </summary>
        public void Undo()
        {
            _undoAction?.Invoke(this);
        }

        /// <summary>
        /// Applies the change again.
        /// </summary>
        public void Redo()
        {
            _redoAction?.Invoke(this);
        }

        #endregion
    }
}
