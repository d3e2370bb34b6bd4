using System;
using System.Collections.ObjectModel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects
{
    /// <summary>
    /// An I/O scanner (serial line or Modbus TCP): its devices and the objects it exchanges with them.
    /// </summary>
    [Serializable]
    public abstract class IoScannerEntityBase : BaseEntity
    {

        /// <summary>
        /// Gets or sets the scanned devices.
        /// </summary>
        public ObservableCollection<SerialLineIoScannerDeviceEntity> Devices { get; set; } = new ObservableCollection<SerialLineIoScannerDeviceEntity>();
        /// <summary>
        /// Gets or sets the bits read from the devices.
        /// </summary>
        public ObservableCollection<DigitalIoScanner> DigitalInputsIoScanner { get; set; } = new ObservableCollection<DigitalIoScanner>();
        /// <summary>
        /// Gets or sets the bits written to the devices.
        /// </summary>
        public ObservableCollection<DigitalIoScanner> DigitalOutputsIoScanner { get; set; } = new ObservableCollection<DigitalIoScanner>();
        /// <summary>
        /// Gets or sets the words read from the devices.
        /// </summary>
        public ObservableCollection<RegisterIoScanner> RegisterInputsIoScanner { get; set; } = new ObservableCollection<RegisterIoScanner>();
        /// <summary>
        /// Gets or sets the words written to the devices.
        /// </summary>
        public ObservableCollection<RegisterIoScanner> RegisterOutputsIoScanner { get; set; } = new ObservableCollection<RegisterIoScanner>();
        /// <summary>
        /// Gets or sets the status words of the channels.
        /// </summary>
        public ObservableCollection<RegisterIoScannerStatus> RegisterInputsStatusIoScanner { get; set; } = new ObservableCollection<RegisterIoScannerStatus>();
        /// <summary>
        /// Gets or sets the status words of the devices.
        /// </summary>
        public ObservableCollection<RegisterIoScannerStatus> RegisterDeviceStatusIoScanner { get; set; } = new ObservableCollection<RegisterIoScannerStatus>();
        /// <summary>
        /// Gets or sets the drives controlled through the scanner.
        /// </summary>
        public ObservableCollection<Drive> Drives { get; set; } = new ObservableCollection<Drive>();

    }
}
