using System.Collections.ObjectModel;
using System.Drawing;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleHardwareTree.HardwareTreeEntities
{
    /// <summary>
    /// A node of the hardware tree: a device, port, protocol, I/O kind or scanned device, with the
    /// device view model it stands for. A name typed while the node is in renaming mode renames the
    /// device.
    /// </summary>
    public class HardwareTreeItemViewModel : ViewModelBase
    {
        #region Fields

        private readonly ObservableCollection<HardwareTreeItemViewModel> _children = new ObservableCollection<HardwareTreeItemViewModel>();
        private readonly ModuleHardwareTreeItemType _type;
        private readonly HardwareDeviceViewModel<DeviceObject> _deviceViewModel;
        private readonly HardwareTreeItemViewModel _parent;
        private readonly SerialLineIoScannerDeviceEntity _selectedModbusIOScannerDevice;
        private string _name;
        private string _defaultName;
        private string _nonEditableName;
        private Bitmap _icon;
        private int _portNumber;
        private bool _isSelected;
        private bool _renamingMode;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new node.
        /// </summary>
        public HardwareTreeItemViewModel(ModuleHardwareTreeItemType type, HardwareDeviceViewModel<DeviceObject> deviceViewModel, HardwareTreeItemViewModel parent = null, SerialLineIoScannerDeviceEntity selectedModbusIOScannerDevice = null)
        {
            _type = type;
            _deviceViewModel = deviceViewModel;
            _parent = parent;
            _selectedModbusIOScannerDevice = selectedModbusIOScannerDevice;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the kind of the node.
        /// </summary>
        public ModuleHardwareTreeItemType Type
        {
            get { return _type; }
        }

        /// <summary>
        /// Gets the device view model the node stands for.
        /// </summary>
        public HardwareDeviceViewModel<DeviceObject> DeviceViewModel
        {
            get { return _deviceViewModel; }
        }

        /// <summary>
        /// Gets the parent node.
        /// </summary>
        public HardwareTreeItemViewModel Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// Gets the scanned device under which the node stands, if any.
        /// </summary>
        public SerialLineIoScannerDeviceEntity SelectedModbusIOScannerDevice
        {
            get { return _selectedModbusIOScannerDevice; }
        }

        /// <summary>
        /// Gets the child nodes.
        /// </summary>
        public ObservableCollection<HardwareTreeItemViewModel> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Gets or sets the shown name. While renaming, the name is given to the device; an empty
        /// name gives back the default name.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (_renamingMode && _deviceViewModel != null && _deviceViewModel.DeviceObject != null)
                {
                    bool isDefault = string.IsNullOrWhiteSpace(value) || value == _defaultName;
                    _deviceViewModel.DeviceObject.Name = isDefault ? null : value;
                    if (isDefault && _defaultName != null)
                    {
                        value = _defaultName;
                    }
                }

                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets or sets the generated name shown when the device has no name of its own.
        /// </summary>
        public string DefaultName
        {
            get { return _defaultName; }
            set
            {
                _defaultName = value;
                OnPropertyChanged("DefaultName");
            }
        }

        /// <summary>
        /// Gets or sets the part of the label that can't be renamed (the reference).
        /// </summary>
        public string NonEditableName
        {
            get { return _nonEditableName; }
            set
            {
                _nonEditableName = value;
                OnPropertyChanged("NonEditableName");
            }
        }

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        public Bitmap Icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                OnPropertyChanged("Icon");
            }
        }

        /// <summary>
        /// Gets or sets the port (serial line number, 0 for the controller bus, 3 for the Modbus TCP scanner).
        /// </summary>
        public int PortNumber
        {
            get { return _portNumber; }
            set
            {
                _portNumber = value;
                OnPropertyChanged("PortNumber");
            }
        }

        /// <summary>
        /// Gets or sets whether the node is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the name is being edited.
        /// </summary>
        public bool RenamingMode
        {
            get { return _renamingMode; }
            set
            {
                if (_renamingMode != value)
                {
                    _renamingMode = value;
                    OnPropertyChanged("RenamingMode");
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Releases the node and its children.
        /// </summary>
        public void UnsubscribeEvent()
        {
            foreach (var child in _children)
            {
                child.UnsubscribeEvent();
            }
        }

        #endregion
    }
}
