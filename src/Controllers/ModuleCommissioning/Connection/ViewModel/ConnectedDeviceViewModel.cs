using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Objects;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel
{
    /// <summary>
    /// Base for devices attached to a controller; the name comes from the device type and index.
    /// </summary>
    public abstract class ConnectedDeviceViewModel : ViewModelBase
    {
        #region Fields

        private readonly DeviceType _deviceType;
        private readonly int _index;
        private string _reference;
        private ushort _hardwareId;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the device, corresponding to the index.
        /// </summary>
        /// <value>
        /// The name of the device.
        /// </value>
        public string Name
        {
            get
            {
                if (_deviceType == DeviceType.Module)
                {
                    return string.Format(Resources.LocalizationResources.ModuleIndexName, _index);
                }

                if (_deviceType == DeviceType.Cartridge)
                {
                    return string.Format(Resources.LocalizationResources.CartridgeIndexName, _index);
                }

                // Devices that are neither modules nor cartridges have no display name.
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the index of the device.
        /// </summary>
        public int Index
        {
            get
            {
                return _index;
            }
        }

        /// <summary>
        /// Gets or sets the reference of the device.
        /// </summary>
        public string Reference
        {
            get
            {
                return _reference;
            }

            set
            {
                if (_reference != value)
                {
                    _reference = value;

                    OnPropertyChanged("Reference");
                    // Exists depends on Reference, so a change to the reference also notifies
                    // Exists.
                    OnPropertyChanged("Exists");
                }
            }
        }

        /// <summary>
        /// Gets  or sets the hardware id of the device.
        /// </summary>
        public ushort HardwareId
        {
            get
            {
                return _hardwareId;
            }

            private set
            {
                if (_hardwareId != value)
                {
                    _hardwareId = value;
                    OnPropertyChanged("HardwareId");
                }
            }
        }

        /// <summary>
        /// Gets or sets the firmware version of the device.
        /// </summary>
        public virtual FirmwareVersion FirmwareVersion { get; set; }

        /// <summary>
        /// Gets a boolean value which indicates if this device exists.
        /// </summary>
        public bool Exists
        {
            get
            {
                // A device exists only when its reference is set and is not the localized Unknown
                // text.
                return !string.IsNullOrEmpty(_reference) && !_reference.Equals(Resources.LocalizationResources.Unknown);
            }
        }
        #endregion

        #region Ctor

        protected ConnectedDeviceViewModel(DeviceType deviceType, int index)
        {
            _deviceType = deviceType;
            _index = index;
        }

        /// <summary>
        /// Used for the CPU; it starts with the Unknown reference, so Exists is false until a
        /// configuration is loaded.
        /// </summary>
        protected ConnectedDeviceViewModel()
        {
            _deviceType = DeviceType.Cpu;
            Reference = LocalizationResources.Unknown;
        }

        #endregion

        #region Methods

        public void Reset()
        {
            // After a reset Exists is false, because Reference is null.
            HardwareId = 255; // This value means that the HardwareId was not found
            Reference = null;
        }

        public virtual void LoadPhysicalConfiguration(PhysicalConfiguration physicalConfiguration)
        {
            HardwareId = physicalConfiguration.HardwareId;
            Reference = physicalConfiguration.Reference;
        }

        #endregion
    }
}
