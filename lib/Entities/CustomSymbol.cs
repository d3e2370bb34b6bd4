using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities
{
    /// <summary>
    /// A symbol and comment given to an address, kept in the project's custom symbol list.
    /// </summary>
    [Serializable]
    public class CustomSymbol : BaseEntity
    {
        private string _address;
        private int _index;
        private string _symbol = string.Empty;
        private string _comment = string.Empty;

        /// <summary>
        /// Gets or sets the address the symbol stands for.
        /// </summary>
        public string Address
        {
            get { return _address; }
            set
            {
                if (_address != value)
                {
                    _address = value;
                    RaisePropertyChanged("Address");
                }
            }
        }

        /// <summary>
        /// Gets or sets the index of the addressed object.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    RaisePropertyChanged("Index");
                }
            }
        }

        /// <summary>
        /// Gets or sets the symbol.
        /// </summary>
        public string Symbol
        {
            get { return _symbol; }
            set
            {
                if (_symbol != value)
                {
                    _symbol = value;
                    RaisePropertyChanged("Symbol");
                }
            }
        }

        /// <summary>
        /// Gets or sets the comment.
        /// </summary>
        public string Comment
        {
            get { return _comment; }
            set
            {
                if (_comment != value)
                {
                    _comment = value;
                    RaisePropertyChanged("Comment");
                }
            }
        }
    }
}
