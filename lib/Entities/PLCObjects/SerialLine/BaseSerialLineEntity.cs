using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// What every serial line has: the modem it may go through.
    /// </summary>
    [Serializable]
    public abstract class BaseSerialLineEntity : BaseEntity
    {
        private string _modemReference;

        /// <summary>
        /// Gets or sets the reference of the modem on the line, if any.
        /// </summary>
        public string ModemReference
        {
            get { return _modemReference; }
            set
            {
                if (!Equals(_modemReference, value))
                {
                    _modemReference = value;
                    RaisePropertyChanged("ModemReference");
                }
            }
        }
    }
}
