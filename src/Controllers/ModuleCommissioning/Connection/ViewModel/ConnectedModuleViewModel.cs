/*
 * A connected module whose firmware version is a ModuleFirmwareVersion, replaced each time a
 * physical configuration is loaded.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Objects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel
{
    public class ConnectedModuleViewModel : ConnectedDeviceViewModel
    {
        #region Fields

        /// <summary>
        /// Starts as a default ModuleFirmwareVersion from the constructor, so the Equals call in
        /// the setter has an object to run on. The property declared with new hides the base
        /// FirmwareVersion, so code holding a ConnectedDeviceViewModel reference reads the base
        /// property instead.
        /// </summary>
        private ModuleFirmwareVersion _firmwareVersion;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the firmware version of this module.
        /// </summary>
        public new ModuleFirmwareVersion FirmwareVersion
        {
            get
            {
                return _firmwareVersion;
            }

            set
            {
                if (!_firmwareVersion.Equals(value))
                {
                    _firmwareVersion = value;
                    OnPropertyChanged("FirmwareVersion");
                }
            }
        }
        #endregion

        #region Ctor

        public ConnectedModuleViewModel(int index)
            : base(DeviceType.Module, index)
        {
            _firmwareVersion = new ModuleFirmwareVersion();
        }

        #endregion

        #region Methods

        public override void LoadPhysicalConfiguration(PhysicalConfiguration physicalConfiguration)
        {
            base.LoadPhysicalConfiguration(physicalConfiguration);

            // A configuration without a version resets the value to the default, so a version left
            // over from an earlier load does not remain.
            if (physicalConfiguration.HasVersion)
            {
                FirmwareVersion = new ModuleFirmwareVersion(physicalConfiguration.Version, 0);
            }
            else
            {
                FirmwareVersion = new ModuleFirmwareVersion();
            }
        }

        #endregion
    }
}
