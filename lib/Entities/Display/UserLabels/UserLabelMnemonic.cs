using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels
{
    /// <summary>
    /// The key ("mnemonic") of a user label, e.g. "KS-0001", shared by all its translations.
    /// </summary>
    [Serializable]
    public class UserLabelMnemonic : BaseEntity
    {
        private string _value;

        /// <summary>
        /// Creates an empty mnemonic (used by the serializer).
        /// </summary>
        public UserLabelMnemonic()
        {
        }

        /// <summary>
        /// Creates a mnemonic with its text.
        /// </summary>
        public UserLabelMnemonic(string value)
        {
            _value = value;
        }

        /// <summary>
        /// Gets or sets the mnemonic text.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    RaisePropertyChanged("Value");
                }
            }
        }
    }
}
