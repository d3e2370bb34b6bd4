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
        private string _reference;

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

        /// <summary>
        /// Gets or sets the catalogue reference of the device the configuration was copied from.
        /// </summary>
        public string Reference
        {
            get { return _reference; }
            set
            {
                if (_reference != value)
                {
                    _reference = value;
                    RaisePropertyChanged("Reference");
                }
            }
        }
    }
}
