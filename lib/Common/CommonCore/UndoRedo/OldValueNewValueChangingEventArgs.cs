using System;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo
{
    /// <summary>
    /// Event data of a value about to change: the value before and the value after.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    public class OldValueNewValueChangingEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OldValueNewValueChangingEventArgs{T}"/> class.
        /// </summary>
        /// <param name="oldValue">The value before the change.</param>
        /// <param name="newValue">The value after the change.</param>
        public OldValueNewValueChangingEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>
        /// Gets the value before the change.
        /// </summary>
        public T OldValue { get; }

        /// <summary>
        /// Gets the value after the change.
        /// </summary>
        public T NewValue { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the change is to rebuild the IL of the program
        /// (true unless the sender says otherwise).
        /// </summary>
        public bool DoBuildIl { get; set; } = true;
    }
}
