using System;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// The I/O scanner of a serial line.
    /// </summary>
    [Serializable]
    public class SerialLineIoScannerEntity : IoScannerEntityBase, IDisposable
    {
        private TransmissionMode _transmissionMode;

        /// <summary>
        /// Gets or sets the Modbus transmission mode.
        /// </summary>
        public TransmissionMode TransmissionMode
        {
            get { return _transmissionMode; }
            set
            {
                if (_transmissionMode != value)
                {
                    _transmissionMode = value;
                    RaisePropertyChanged("TransmissionMode");
                }
            }
        }

        /// <summary>
        /// Disposes the objects the scanner exchanges, so their subscribers let go of them.
        /// </summary>
        public void Dispose()
        {
            foreach (BasePlcObject plcObject in DigitalInputsIoScanner.Cast<BasePlcObject>().Concat(DigitalOutputsIoScanner).Concat(RegisterInputsIoScanner)
                                                 .Concat(RegisterOutputsIoScanner).Concat(RegisterInputsStatusIoScanner).Concat(RegisterDeviceStatusIoScanner).Concat(Drives).ToList())
            {
                plcObject.Dispose();
            }
        }

        /// <summary>
        /// Takes the transmission mode, devices and exchanged objects of another scanner (collections shared).
        /// </summary>
        public void Load(SerialLineIoScannerEntity source)
        {
            CopySerializedProperties(source);
        }
    }
}
