using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Objects;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services
{
    /// <summary>
    /// Represents the physical controller configuration.
    /// </summary>
    public class PhysicalConfiguration
    {
        #region Fields

        private readonly DeviceType _deviceType;
        private readonly int _index;
        private readonly ushort _hardwareId;
        private readonly string _reference;
        private readonly ushort _version;
        private readonly bool _hasVersion;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the device type.
        /// </summary>
        public DeviceType DeviceType
        {
            get { return _deviceType; }
        }

        /// <summary>
        /// Gets the index of the device. This property is relevant only for expansion modules and cartridges.
        /// </summary>
        public int Index
        {
            get { return _index; }
        }

        /// <summary>
        /// Gets the hardware id.
        /// </summary>
        public ushort HardwareId
        {
            get { return _hardwareId; }
        }

        /// <summary>
        /// Gets the reference.
        /// </summary>
        public string Reference
        {
            get { return _reference; }
        }

        /// <summary>
        /// Gets the hardware version.
        /// </summary>
        public ushort Version
        {
            get { return _version; }
        }

        /// <summary>
        /// Gets a value that indicate whether the hardware version is valid.
        /// </summary>
        public bool HasVersion
        {
            get { return _hasVersion; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PhysicalConfiguration"/> class.
        /// </summary>
        /// <param name="deviceType">The type of the device.</param>
        /// <param name="deviceInfo">An information structure about the physical controller.</param>
        public PhysicalConfiguration(DeviceType deviceType, DeviceInfo deviceInfo)
        {
            // Fields are copied from deviceInfo before the type check, so an unsupported type
            // still throws only after the copy; no partially built instance escapes because the
            // constructor throws.
            _deviceType = deviceType;
            _hardwareId = deviceInfo.HardwareId;
            _version = deviceInfo.Version;
            _hasVersion = deviceInfo.HasVersion;
            // A controller has no position in a chain, so -1 marks "no index"; Index is meaningful
            // only for the module and cartridge constructor.
            _index = -1;

            // This constructor accepts only the CPU type; modules and cartridges must use the
            // overload that takes an index and the CPU hardware id.
            if (_deviceType != DeviceType.Cpu)
            {
                throw new System.NotSupportedException();
            }
            // The reference is looked up once at construction and never refreshed, so a later
            // catalog change is not reflected in this instance.
            _reference = CatalogHelper.GetCpuReferenceByHarwareId(_hardwareId);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PhysicalConfiguration"/> class.
        /// </summary>
        /// <param name="deviceType">The type of the device.</param>
        /// <param name="deviceInfo">An information structure about the physical expansion module.</param>
        /// <param name="index">The index of the expansion module.</param>
        /// <param name="cpuHardwareId">The CPU hardware id.</param>
        public PhysicalConfiguration(DeviceType deviceType, DeviceInfo deviceInfo, int index, ushort cpuHardwareId)
        {
            // Same copy of hardware id, version and version flag as the CPU constructor; Version
            // is only meaningful when HasVersion is true.
            _deviceType = deviceType;
            _hardwareId = deviceInfo.HardwareId;
            _version = deviceInfo.Version;
            _hasVersion = deviceInfo.HasVersion;
            // The index is stored as given, with no range check, so negative or out-of-range
            // values pass through unchanged.
            _index = index;
            
            // The cartridge and module lookups both take the CPU hardware id, so the same
            // expansion hardware id can resolve to different references depending on the
            // controller it is attached to.
            if (DeviceType == DeviceType.Cartridge)
            {
                _reference = CatalogHelper.GetCartridgeReferenceByHarwareId(_hardwareId, cpuHardwareId);
            }
            else if (DeviceType == DeviceType.Module)
            {
                _reference = CatalogHelper.GetModuleReferenceByHarwareId(_hardwareId, cpuHardwareId);
            }
            else
                throw new System.NotSupportedException();
        }

        #endregion
    }
}
