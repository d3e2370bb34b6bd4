using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Objects;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel
{
    /// <summary>
    /// ViewModel that represents a connected device
    /// </summary>
    public abstract class ConnectedCpuViewModel : ConnectedDeviceViewModel
    {
        #region Attributes

        /// <summary>
        /// Collections of Slices of display expansion
        /// </summary>
        private readonly ObservableCollection<ConnectedModuleViewModel> _slices;

        /// <summary>
        /// First cartridge.
        /// </summary>
        private readonly ConnectedCartridgeViewModel _cartridge1;

        /// <summary>
        /// Second cartridge.
        /// </summary>
        private readonly ConnectedCartridgeViewModel _cartridge2;

        /// <summary>
        /// name of the project
        /// </summary>
        private string _projectName;

        /// <summary>
        /// firwmare version
        /// </summary>
        private CpuFirmwareVersion _firmwareVersion;

        /// <summary>
        /// Is this a global configuration
        /// </summary>
        private bool _isGlobal;

        /// <summary>
        /// Is this configuration existing in the current project
        /// </summary>
        private bool _isInProject;

        /// <summary>
        /// Is the configuration coherent compared to the last expert information sent by the device
        /// </summary>
        private bool _isConfigurationConsistent;

        /// <summary>
        /// Tooltip message on the display 
        /// </summary>
        private string _tooltipMessage;

        /// <summary>
        /// Max Level of the PLC
        /// </summary>
        private ManagementLevel _levelMaxPlc;
        #endregion

        /// <summary>
        /// Name exposed for the device
        /// </summary>
        public abstract string ExposedName { get; }

        #region Constructor

        /// <summary>
        /// Constructor of the class
        /// </summary>
        protected ConnectedCpuViewModel()
        {
            // The view model listens to its own notifications too, so a change of its own Exists
            // re-raises DisplayHeader.
            PropertyChanged += ModuleViewModelOnPropertyChanged;

            // Create all slices
            _slices = new ObservableCollection<ConnectedModuleViewModel>();

            // Slot numbers run from 1 to 14; the slices are created once here and the collection
            // is never replaced, so bindings to Slices stay valid.
            for (var i = 1; i <= 14; i++)
            {
                // Each slice gets its 1-based slot number, so Slices[0] is slot 1.
                var module = new ConnectedModuleViewModel(i);
                // Subscribing each slice lets a change of its Exists refresh the derived flags
                // below, which have no setter of their own.
                module.PropertyChanged += ModuleViewModelOnPropertyChanged;
                _slices.Add(module);
            }

            // Create cartridges
            _cartridge1 = new ConnectedCartridgeViewModel(1);
            // Both cartridges are wired to the same handler as the slices, since
            // HasPhysicalCartridge depends on them.
            _cartridge1.PropertyChanged += ModuleViewModelOnPropertyChanged;
            _cartridge2 = new ConnectedCartridgeViewModel(2);
            _cartridge2.PropertyChanged += ModuleViewModelOnPropertyChanged;

            // A fresh controller starts as not global, not in the project and consistent, so no
            // inconsistency is shown before any data arrives.
            _isGlobal = false;
            _isInProject = false;
            _isConfigurationConsistent = true;
            // The version starts as a default instance instead of null, because the
            // FirmwareVersion setter calls Equals on the current value.
            _firmwareVersion = new CpuFirmwareVersion();
        }

        /// <summary>
        /// Event handler for the PropertyChanged event for all Slices and cartridges
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModuleViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Exists feeds HasPhysicalModule, HasPhysicalCartridge and DisplayHeader; the
            // names are raised by hand and must match those properties.
            if (e.PropertyName.Equals("Exists"))
            {
                OnPropertyChanged("HasPhysicalModule");
                OnPropertyChanged("HasPhysicalCartridge");
                OnPropertyChanged("DisplayHeader");
            }
        }

        /// <summary>
        /// Base answer is false; only the simulator variant overrides it.
        /// </summary>
        public virtual bool IsSimulator
        {
            get { return false; }
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Set or get the ProjectName on the ConnectedCpuViewModel
        /// </summary>
        public string ProjectName
        {
            get { return _projectName; }
            set
            {
                _projectName = value;
                OnPropertyChanged("ProjectName");
            }
        }

        /// <summary>
        /// Collections of Slices for the display expansion
        /// </summary>
        public ObservableCollection<ConnectedModuleViewModel> Slices
        {
            get { return _slices; }
        }

        /// <summary>
        /// first cartridge.
        /// </summary>
        public ConnectedCartridgeViewModel Cartridge1
        {
            get { return _cartridge1; }
        }

        /// <summary>
        /// second cartridge.
        /// </summary>
        public ConnectedCartridgeViewModel Cartridge2
        {
            get { return _cartridge2; }
        }

        /// <summary>
        /// Gets or sets the firmware version.
        /// </summary>
        public CpuFirmwareVersion FirmwareVersion
        {
            get
            {
                return _firmwareVersion;
            }
            set
            {
                // A value equal to the current one keeps the existing instance, yet the
                // notification is raised either way, so bindings refresh on every set.
                if (!_firmwareVersion.Equals(value))
                {
                    _firmwareVersion = value;
                }
                // A null value passes the Equals check and is stored, after which the next set
                // throws in Equals.
                OnPropertyChanged("FirmwareVersion");
            }
        }

        /// <summary>
        /// Gets or sets the level max of the PLC
        /// </summary>
        public ManagementLevel LevelMaxPlc
        {
            get { return _levelMaxPlc; }
            set
            {
                // This setter, like ProjectName, notifies on every set, even when the value is
                // unchanged.
                _levelMaxPlc = value;
                OnPropertyChanged("LevelMaxPlc");
            }
        }

        /// <summary>
        /// Is this a global configuration
        /// </summary>
        public bool IsGlobal
        {
            get { return _isGlobal; }
            set
            {
                if (_isGlobal != value)
                {
                    _isGlobal = value;
                    OnPropertyChanged("IsGlobal");
                }
            }
        }

        /// <summary>
        /// Is this configuration existing in the current project
        /// </summary>
        public bool IsInProject
        {
            get { return _isInProject; }
            set
            {
                if (_isInProject != value)
                {
                    _isInProject = value;
                    OnPropertyChanged("IsInProject");
                }
            }
        }

        /// <summary>
        /// Is the configuration coherent compared to the last expert information sent by the device
        /// </summary>
        public bool IsConfigurationConsistent
        {
            get { return _isConfigurationConsistent; }
            // Only derived classes decide consistency; the view can read it but not set it.
            protected set
            {
                if (_isConfigurationConsistent != value)
                {
                    _isConfigurationConsistent = value;
                    OnPropertyChanged("IsConfigurationConsistent");
                }
            }
        }

        /// <summary>
        /// Tooltip message of the display information
        /// </summary>
        public string TooltipMessage
        {
            get { return _tooltipMessage; }
            protected set
            {
                if (_tooltipMessage != value)
                {
                    _tooltipMessage = value;
                    OnPropertyChanged("TooltipMessage");
                }
            }
        }

        /// <summary>
        /// Specify if the controller should be displayed 
        /// </summary>
        public bool HasPhysicalModule
        {
            // True as soon as any of the 14 slices exists; false when none does.
            get { return _slices.Any(m => m.Exists); }
        }

        /// <summary>
        /// Specify if the cartridge should be displayed
        /// </summary>
        public bool HasPhysicalCartridge
        {
            get { return _cartridge1.Exists || _cartridge2.Exists; }
        }

        /// <summary>
        /// Specify if group header should be displayed
        /// </summary>
        public bool DisplayHeader
        {
            // The header shows when the controller itself, a cartridge or any slice exists; it is
            // refreshed through the Exists handler.
            get { return Exists || HasPhysicalCartridge || HasPhysicalModule; }
        }

        #endregion Properties

        #region BlinkInterface

        /// <summary>
        /// Gets or sets a value indicating whether the module must be blinking on the display.
        /// </summary>
        public virtual bool IsBlinking
        {
            // The base never blinks and ignores writes; derived classes override both accessors to
            // support blinking.
            get
            {
                return false;
            }

            set
            {
            }
        }

        #endregion BlinkInterface
    }
}
