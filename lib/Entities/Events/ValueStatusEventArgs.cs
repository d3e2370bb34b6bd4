using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Events
{
    /// <summary>
    /// Tells that a value typed for an object was checked, and whether it is valid.
    /// </summary>
    public class ValueStatusEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValueStatusEventArgs"/> class.
        /// </summary>
        public ValueStatusEventArgs(string value, bool isValid)
        {
            Value = value;
            IsValid = isValid;
        }

        /// <summary>The value checked.</summary>
        public string Value { get; private set; }

        /// <summary>Whether the value is valid.</summary>
        public bool IsValid { get; private set; }
    }
}
