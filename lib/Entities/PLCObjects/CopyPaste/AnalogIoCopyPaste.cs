using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.CopyPaste
{
    /// <summary>
    /// An analog channel on the clipboard.
    /// </summary>
    [Serializable]
    public class AnalogIoCopyPaste : BaseEntity
    {
        private AnalogIO _analogIo;

        /// <summary>
        /// Gets or sets the channel.
        /// </summary>
        public AnalogIO AnalogIo
        {
            get { return _analogIo; }
            set
            {
                if (!Equals(_analogIo, value))
                {
                    _analogIo = value;
                    RaisePropertyChanged("AnalogIo");
                }
            }
        }
    }
}
