using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities
{
    /// <summary>
    /// Symbol and comment a catalogue gives to an I/O in advance.
    /// </summary>
    [Serializable]
    public class IoPrenaming : BaseEntity
    {
        private string _symbol;
        private string _comment;

        /// <summary>
        /// Gets or sets the symbol.
        /// </summary>
        public string Symbol
        {
            get { return _symbol; }
            set
            {
                if (!Equals(_symbol, value))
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
                if (!Equals(_comment, value))
                {
                    _comment = value;
                    RaisePropertyChanged("Comment");
                }
            }
        }
    }
}
