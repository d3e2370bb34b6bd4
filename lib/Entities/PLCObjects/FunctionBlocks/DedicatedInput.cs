/*
 * Holds the state of one dedicated input of a high speed counter: its index and whether it is
 * editable, activated and available. Each setter stores a new value and raises a property change
 * named after the property, and skips both when the value is unchanged, so listeners see one
 * notification per real change.
 */
using JaldeMex.Automation.SoMachineBasic.Entities;
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Dedicated input of a high speed counter.
    /// </summary>
    [Serializable]
    public class DedicatedInput : BaseEntity
    {
        #region Fields

        private uint _index;
        /// <summary>
        /// New inputs start editable and available but not activated, with index 0.
        /// </summary>
        private bool _editable = true;
        private bool _activated;
        private bool _isAvailable = true;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        public uint Index
        {
            get { return _index; }
            set
            {
                // Equals compares the boxed values, so assigning the current index again raises
                // nothing.
                if (!Equals(_index, value))
                {
                    _index = value;
                    RaisePropertyChanged("Index");
                }
            }
        }

        /// <summary>
        /// Gets or sets the editable.
        /// </summary>
        public bool Editable
        {
            get { return _editable; }
            set
            {
                if (!Equals(_editable, value))
                {
                    _editable = value;
                    RaisePropertyChanged("Editable");
                }
            }
        }

        /// <summary>
        /// Gets or sets the activated.
        /// </summary>
        public bool Activated
        {
            get { return _activated; }
            set
            {
                // Same guard: setting the flag to its current value sends no notification.
                if (!Equals(_activated, value))
                {
                    _activated = value;
                    RaisePropertyChanged("Activated");
                }
            }
        }

        /// <summary>
        /// Gets or sets the is available.
        /// </summary>
        public bool IsAvailable
        {
            get { return _isAvailable; }
            set
            {
                if (!Equals(_isAvailable, value))
                {
                    _isAvailable = value;
                    RaisePropertyChanged("IsAvailable");
                }
            }
        }

        #endregion
    }
}
