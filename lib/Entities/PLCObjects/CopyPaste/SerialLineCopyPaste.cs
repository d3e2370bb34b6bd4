using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.CopyPaste
{
    /// <summary>
    /// A serial line and its I/O scanner on the clipboard.
    /// </summary>
    [Serializable]
    public class SerialLineCopyPaste : BaseEntity
    {
        private SerialLineEntity _serialLineEntity;
        private string _reference;
        private SerialLineIoScannerEntity _serialLineIoScannerEntity;

        /// <summary>
        /// Gets or sets the serial line.
        /// </summary>
        public SerialLineEntity SerialLineEntity
        {
            get { return _serialLineEntity; }
            set
            {
                if (!Equals(_serialLineEntity, value))
                {
                    _serialLineEntity = value;
                    RaisePropertyChanged("SerialLineEntity");
                }
            }
        }

        /// <summary>
        /// Gets or sets the I/O scanner.
        /// </summary>
        public SerialLineIoScannerEntity SerialLineIoScannerEntity
        {
            get { return _serialLineIoScannerEntity; }
            set
            {
                if (!Equals(_serialLineIoScannerEntity, value))
                {
                    _serialLineIoScannerEntity = value;
                    RaisePropertyChanged("SerialLineIoScannerEntity");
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
