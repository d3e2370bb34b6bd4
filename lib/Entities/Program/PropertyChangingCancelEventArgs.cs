using System.ComponentModel;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program
{
    /// <summary>
    /// Data of a property about to change: the listeners may cancel the change.
    /// </summary>
    public class PropertyChangingCancelEventArgs : CancelEventArgs
    {
        /// <summary>A change to <paramref name="newValue"/>.</summary>
        public PropertyChangingCancelEventArgs(string newValue)
            : this(newValue, null)
        {
        }

        /// <summary>A change from <paramref name="oldValue"/> to <paramref name="newValue"/>.</summary>
        public PropertyChangingCancelEventArgs(string newValue, string oldValue)
        {
            NewValue = newValue;
            OldValue = oldValue;
        }

        /// <summary>Value after the change.</summary>
        public string NewValue { get; private set; }

        /// <summary>Value before the change.</summary>
        public string OldValue { get; private set; }
    }
}
