using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    /// <summary>
    /// Editor view model for the serial-line scanner. It holds a working copy of the slave devices
    /// and line settings. SaveCurrentViewModel writes that copy back to the serial line entity, and
    /// CleanCurrentViewModel rebuilds it from the entity and drops unsaved edits.
    /// </summary>
    public class SerialLineProtocolIoScannerViewModel : SerialLineProtocolBaseViewModel
    {
        #region Members

        /// <summary>
        /// Keep the slave being copied in memory among all tabs
        /// </summary>
        private const string SerialLineProtocolIoScannerClipboard = "SerialLineProtocolIoScannerClipboard";

        /// <summary>
        /// Flag to know if Serial line is singleton
        /// </summary>
        private bool _isSingleton;

        /// <summary>
        /// Flag to know if Serial line is being triggered for cleanup
        /// </summary>
        private bool _isCleanup;

        /// <summary>
        /// Flag to know if we are bypassing Save, we still need to show Save warning in crucial situation, such as save after remote server access rights are changed,
        /// at this point we only want to save.
        /// </summary>
        private bool _bypassSave;

        /// <summary>
        /// Reference to serial line entity
        /// </summary>
        private readonly SerialLineEntity _serialLineEntity;

        /// <summary>
        /// Reference to associated controller
        /// </summary>
        private readonly SerialLineController _controller;

        /// <summary>
        /// Add device command
        /// </summary>
        private ICommand _addDeviceCommand;

        /// <summary>
        /// Delete device command
        /// </summary>
        private ICommand _deleteDeviceCommand;

        /// <summary>
        /// Copy device command
        /// </summary>
        private ICommand _copyDeviceCommand;

        /// <summary>
        /// Paste device command
        /// </summary>
        private ICommand _pasteDeviceCommand;

        /// <summary>
        /// Current transmission mode
        /// </summary>
        private TransmissionMode _transmissionMode;

        /// <summary>
        /// The maximum timeout in milliseconds that the ScanningEquipment waits for a response from a Slave in reply to an initialization, read or write request.
        /// </summary>
        private string _responseTime;

        /// <summary>
        /// The time in milliseconds added to the end of the received frame before sending the frame to the new Slave.
        /// </summary>
        private string _timeBetweenFrames;

        /// <summary>
        /// New device type
        /// </summary>
        private IoScannerDeviceType _newDeviceType;

        /// <summary>
        /// Drive devices
        /// </summary>
        private readonly ObservableCollection<string> _driveDevices;

        /// <summary>
        /// Other devices
        /// </summary>
        private readonly ObservableCollection<string> _otherDevices;

        /// <summary>
        /// Selected item in device drive
        /// </summary>
        private string _selectedDriveDevice;

        /// <summary>
        /// Selected item in other device
        /// </summary>
        private string _selectedOtherDevice;

        /// <summary>
        /// The devices collection
        /// </summary>
        private readonly ObservableCollection<IoScannerDeviceViewModel> _devices;

        /// <summary>
        /// The selected device
        /// </summary>
        private IoScannerDeviceViewModel _selectedDevice;

        /// <summary>
        /// Technical Configuration
        /// </summary>
        private readonly TechnicalConfiguration _technicalConfiguration;

        /// <summary>
        /// Flag to prevent the property changed events to be clean dirty when cleaning(CleanCurrentViewModel())
        /// </summary>
        private bool _isCleaning;

        /// <summary>
        /// Number of the serial line (1 or 2)
        /// </summary>
        private readonly int _serialLineNumber = 1;
        #endregion

        #region Properties

        /// <summary>
        /// Add Device Command. 
        /// </summary>
        public ICommand AddDeviceCommand
        {
            get
            {
                return _addDeviceCommand ?? (_addDeviceCommand = new RelayCommand(AddDeviceCommandExecute, AddDeviceCommandCanExecute));
            }
        }

        /// <summary>
        /// Delete Device Command. 
        /// </summary>
        public ICommand DeleteDeviceCommand
        {
            get
            {
                return _deleteDeviceCommand ?? (_deleteDeviceCommand = new RelayCommand(DeleteDeviceCommandExecute, DeleteDeviceCommandCanExecute));
            }
        }

        /// <summary>
        /// Copy Device Command. 
        /// </summary>
        public ICommand CopyDeviceCommand
        {
            get
            {
                return _copyDeviceCommand ?? (_copyDeviceCommand = new RelayCommand(CopyDeviceCommandExecute, CopyDeviceCommandCanExecute));
            }
        }

        /// <summary>
        /// Paste Device Command. 
        /// </summary>
        public ICommand PasteDeviceCommand
        {
            get
            {
                return _pasteDeviceCommand ?? (_pasteDeviceCommand = new RelayCommand(PasteDeviceCommandExecute, PasteDeviceCommandCanExecute));
            }
        }

        /// <summary>
        /// TransmissionMode property
        /// </summary>
        public TransmissionMode TransmissionMode
        {
            get
            {
                return _transmissionMode;
            }
            set
            {
                if (_transmissionMode != value)
                {
                    _transmissionMode = value;
                    OnPropertyChanged("TransmissionMode");
                }
            }
        }

        /// <summary>
        /// Gets or Sets the Response Time property
        /// </summary>
        public string ResponseTime
        {
            get
            {
                return _responseTime;
            }
            set
            {
                if (_responseTime != value)
                {
                    _responseTime = value;
                    OnPropertyChanged("ResponseTime");
                }
            }
        }

        /// <summary>
        /// Time Between Frames
        /// </summary>
        public string TimeBetweenFrames
        {
            get
            {
                return _timeBetweenFrames;
            }
            set
            {
                if (_timeBetweenFrames != value)
                {
                    _timeBetweenFrames = value;
                    OnPropertyChanged("TimeBetweenFrames");
                }
            }
        }

        /// <summary>
        /// Gets or sets new device type
        /// Device and bus coupler are grouped in device IoScannerDeviceType.DriveInterface or IoScannerDeviceType.OtherDeviceType
        /// </summary>
        public IoScannerDeviceType NewDeviceType
        {
            get
            {
                return _newDeviceType;
            }
            set
            {
                _newDeviceType = value;
                OnCleanPropertyChanged("NewDeviceType");
                OnCleanPropertyChanged("AddDeviceButtonTooltip");
                OnCleanPropertyChanged("AddBusCouplerTooltip");
            }
        }

        /// <summary>
        /// Gets AddBusCouplerTooltip value <see cref="AddBusCouplerTooltip"/>.        
        /// </summary>
        public string AddBusCouplerTooltip
        {
            get
            {
                // A limit of zero means the hardware cannot take bus couplers at all. This case is
                // reported before the management level is checked.
                if (_technicalConfiguration.ModbusIoScanTM3BCMax == 0)
                {
                    return LocalizationResources.BusCouplerNotSupported;
                }

                if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsBusCoupler(Context.CurrentProject.ManagementLevel))
                {
                    return LocalizationResources.BusCouplerFlRequired;
                }

                // Bus couplers are counted as ChannelInterface devices. When the count reaches the
                // limit, adding is refused.
                if (Devices.Count(r => r.DeviceGeneralType == IoScannerDeviceType.ChannelInterface) >= _technicalConfiguration.ModbusIoScanTM3BCMax)
                {
                    return string.Format(LocalizationResources.BusCouplerMaxBusCouplerReached, _technicalConfiguration.ModbusIoScanTM3BCMax);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets CanAddBusCoupler value <see cref="CanAddBusCoupler"/>.        
        /// </summary>
        public bool CanAddBusCoupler
        {
            // Adding a bus coupler is allowed only when the tooltip comes back empty.
            get { return string.IsNullOrEmpty(AddBusCouplerTooltip); }
        }

        /// <summary>
        /// Gets the Drive Devices
        /// </summary>
        public ObservableCollection<string> DriveDevices
        {
            get
            {
                return _driveDevices;
            }
        }

        /// <summary>
        /// Gets the Other Devices
        /// </summary>
        public ObservableCollection<string> OtherDevices
        {
            get
            {
                return _otherDevices;
            }
        }

        /// <summary>
        /// Gets or sets the selected item in the drive device combobox
        /// </summary>
        public string SelectedDriveDevice
        {
            get
            {
                return _selectedDriveDevice;
            }
            set
            {
                _selectedDriveDevice = value;
                OnCleanPropertyChanged("SelectedDriveDevice");
                OnCleanPropertyChanged("AddDeviceButtonTooltip");
                OnCleanPropertyChanged("AddBusCouplerTooltip");
            }
        }

        /// <summary>
        /// Gets or sets the selected item in the combobox
        /// </summary>
        public string SelectedOtherDevice
        {
            get
            {
                return _selectedOtherDevice;
            }
            set
            {
                _selectedOtherDevice = value;
                OnCleanPropertyChanged("SelectedOtherDevice");
                OnCleanPropertyChanged("AddDeviceButtonTooltip");
                OnCleanPropertyChanged("AddBusCouplerTooltip");
            }
        }

        /// <summary>
        /// Devices auto binding
        /// </summary>
        public ObservableCollection<IoScannerDeviceViewModel> Devices
        {
            get
            {
                return _devices;
            }
        }

        /// <summary>
        /// Selected device auto binding
        /// </summary>
        public IoScannerDeviceViewModel SelectedDevice
        {
            get
            {
                return _selectedDevice;
            }

            set
            {
                if (_selectedDevice != value)
                {
                    _selectedDevice = value;
                    if (!_isCleaning)
                    {
                        OnCleanPropertyChanged("SelectedDevice");
                    }

                    if (_controller != null && _selectedDevice != null && !_isCleanup)
                    {
                        _controller.NotifyReloadView(_selectedDevice);
                    }
                }
            }
        }

        /// <summary>
        /// Gets routing context
        /// </summary>
        public ISoMachineBasicContext Context
        {
            get { return ServiceLocator.Current.GetInstance<ISoMachineBasicContext>(); }
        }

        #endregion

        #region Explicit constructor
        /// <summary>
        /// Explicit constructor.
        /// </summary>
        /// <param name="device">The associated device view model</param>
        /// <param name="source">Serial line entity</param>
        /// <param name="currentManagementLevel">Current product management level.</param>
        /// <param name="technicalConfiguration">Technical Configuration.</param>
        /// <param name="controller">Controller reference that will be used update singleton instance view model when switching between tabs</param>
        /// <param name="isSingleton">Is this instance of the view model a Singleton</param>
        public SerialLineProtocolIoScannerViewModel(DeviceObject device, SerialLineEntity source, ManagementLevel currentManagementLevel, TechnicalConfiguration technicalConfiguration, 
            SerialLineController controller, bool isSingleton = false)
            : base(device, source, currentManagementLevel, false)
        {
            _bypassSave = false;
            _isSingleton = isSingleton;
            _controller = controller;
            _serialLineEntity = source;
            // The number is 1 only when this entity is the controller's main serial line
            // configuration, and 2 for any other entity. New and reloaded devices receive this
            // number.
            _serialLineNumber = Context.CurrentProject.HardwareConfiguration.Plc.SerialLineConfiguration == source ? 1 : 2;
            _technicalConfiguration = technicalConfiguration;
            _newDeviceType = IoScannerDeviceType.DriveInterface;
            _driveDevices = new ObservableCollection<string>();
            _otherDevices = new ObservableCollection<string>();
            
            // This runs before _devices is created, so nothing here may read _devices. Each combo
            // box gets its first catalogue entry, because both selections are still null.
            UpdateDevicesList();

            _devices = new ObservableCollection<IoScannerDeviceViewModel>();
            _devices.CollectionChanged += OnDevicesCollectionChanged;

            // Loads the entity into the working copy. When it finishes, the view model is clean
            // and every device has its handlers attached.
            CleanCurrentViewModel();
        }
        /// <summary>
        /// Method called when devices collection changed.
        /// </summary>
        /// <param name="sender"> Source where the event was raised.</param>
        /// <param name="e"> Event arguments.</param>
        private void OnDevicesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateDevicesList();
            ValidateDeviceNameUnicity();
            ValidateDeviceAddressUnicity();
        }

        /// <summary>
        /// Method called when property of a device changed.
        /// </summary>
        /// <param name="sender"> Source where the event was raised.</param>
        /// <param name="args"> Event arguments.</param>
        private void DeviceOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Name and address uniqueness are checked separately, so a change to one does not
            // recompute the other flag. Any other property is ignored here.
            if (args.PropertyName.Equals("DeviceName"))
            {
                ValidateDeviceNameUnicity();
            }
            else if (args.PropertyName.Equals("SlaveAddress"))
            {
                ValidateDeviceAddressUnicity();
            }
        }

        /// <summary>
        /// Method called when a remote server property changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EntityListOnPropertyChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Runs only on the singleton instance, and only while the main instance exists. Other
            // tabs must not react to remote-server collection changes.
            if (_isSingleton && SerialLineProtocolIoScannerViewModelSingleton.MainInstanceSerialLine != null)
            {
                // CheckModulesOffline must be called before Subscribe (since the collection is changed i.e. the new object is added), it detects the remote server (IoScannerRemoteServer) object)
                // which are added and removed (the ones which had no add/remove after the last Reload are taken).
                ServiceLocator.Current.GetInstance<IHardwareErrorManagementService>().CheckModulesOffline(true);
                // Unsubscribing first and then subscribing again leaves exactly one handler on
                // each item. Items added to the collection get subscribed, and nothing is
                // subscribed twice.
                IoScannerVmHelper.UnSubscribeRemoteServer((ObservableCollection<ModuleExtensionObject>)sender, EntityListOnPropertyChanged, EntityOnPropertyChanged);
                IoScannerVmHelper.SubscribeRemoteServer((ObservableCollection<ModuleExtensionObject>)sender, EntityListOnPropertyChanged, EntityOnPropertyChanged);

                _controller.NotifyReloadHardwareTree();
            }
        }

        /// <summary>
        ///  Method called when a remote server property changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EntityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on a remote-server entity is pushed straight into the model
            // through UpdateModbus. This save skips validation.
            if (_isSingleton && SerialLineProtocolIoScannerViewModelSingleton.MainInstanceSerialLine != null)
            {
                ServiceLocator.Current.GetInstance<IHardwareErrorManagementService>().CheckModulesOffline(true);
                UpdateModbus();
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Fill list of available devices, depending on selected type and hardware.
        /// </summary>
        private void UpdateDevicesList()
        {
            // Clearing the lists below does not touch the stored selections. They are kept here so
            // the previous choice survives the refill, even if that name is no longer in the
            // catalogue.
            string oldDriveValue = SelectedDriveDevice;
            string oldOtherValue = SelectedOtherDevice;

            _driveDevices.Clear();
            _otherDevices.Clear();
            IEnumerable<dynamic> lHardware = ServiceLocator.Current.GetInstance<ICatalogueService>().GetIoScannerDevices(DeviceSupportedConfiguration.SerialLine);
            foreach (var hardware in lHardware.Select(d => d.Device))
            {
                if (!string.IsNullOrEmpty(hardware.DeviceTypeName))
                {
                    // Only entries typed "IoScannerDrive" go to the drive list. Every other
                    // non-empty type name goes to the other-devices list.
                    if (hardware.IoScannerType == "IoScannerDrive")
                    {
                        _driveDevices.Add(hardware.DeviceTypeName);
                    }
                    else
                    {
                        _otherDevices.Add(hardware.DeviceTypeName);
                    }
                }
            }

            // Conserve previous selection value for device and bus coupler device combo boxes
            SelectedDriveDevice = string.IsNullOrEmpty(oldDriveValue) ? _driveDevices.FirstOrDefault() : oldDriveValue;
            // Setting these goes through the property setters, so the tooltip notifications also
            // fire.
            SelectedOtherDevice = string.IsNullOrEmpty(oldOtherValue) ? _otherDevices.FirstOrDefault() : oldOtherValue;
        }

        /// <summary>
        /// Add error message if device name is duplicated
        /// </summary>
        private void ValidateDeviceNameUnicity()
        {
            foreach (var device in _devices)
            {
                // A device with an empty name never gets a uniqueness error, even when several
                // names are empty. Names are compared without regard to case, so "Device 1" and
                // "device 1" clash.
                if (!string.IsNullOrEmpty(device.DeviceName))
                {
                    device.HasDeviceNameUnicityError = _devices.Any(d => d.DeviceId != device.DeviceId &&
                    string.Equals(d.DeviceName, device.DeviceName, StringComparison.OrdinalIgnoreCase));
                }
                else
                {
                    device.HasDeviceNameUnicityError = false;
                }
            }
        }

        /// <summary>
        /// Add error message if device address is duplicated
        /// </summary>
        private void ValidateDeviceAddressUnicity()
        {
            foreach (var device in _devices)
            {
                // Devices are compared by DeviceId, not by reference. Both devices in a clashing
                // pair get flagged, and two empty slave addresses also count as a duplicate.
                device.DuplicateSlaveAddr = _devices.Any(d => (d.DeviceId != device.DeviceId) && string.Equals(d.SlaveAddress, device.SlaveAddress, StringComparison.OrdinalIgnoreCase)); ;
            }
        }

        /// <summary>
        /// Retrieve slave address which is not used by any other device
        /// </summary>
        /// <returns>Result</returns>
        private string GetNextFreeSlaveAddress()
        {
            // Returns the lowest unused address from 1 to 254. When all 254 are taken, it returns
            // an empty string. For example, with addresses "1" and "3" in use, the result is "2".
            string slaveAddress = string.Empty;

            // Parse all slave address and add free one if remains
            for (int i = 1; i < 255 && string.IsNullOrEmpty(slaveAddress); i++)
            {
                // This is an exact string match, so a stored "01" does not block 1. A device with
                // a null SlaveAddress would throw here.
                if (!_devices.Any(d => d.SlaveAddress.Equals(i.ToString())))
                {
                    slaveAddress = i.ToString();
                }
            }

            return slaveAddress;
        }
        #endregion

        #region Command methods
        /// <summary>
        /// AddDeviceButtonTooltip is used in binding
        /// </summary>
        public string AddDeviceButtonTooltip
        {
            get
            {
                // Checks run in priority order: first the device count limit, then a missing combo
                // selection, then the bus coupler rules. The first failing check provides the
                // tooltip, and an empty string means adding is allowed.
                if (_devices.Count >= _technicalConfiguration.ModbusIoScanManagerMax)
                {
                    return LocalizationResources.IoScannerMaxDevice;
                }

                if ((NewDeviceType == IoScannerDeviceType.DriveInterface && string.IsNullOrEmpty(_selectedDriveDevice)) ||
                    (NewDeviceType == IoScannerDeviceType.OtherDeviceType && string.IsNullOrEmpty(_selectedOtherDevice)))
                {
                    return LocalizationResources.InvalidValue;
                }

                // The bus coupler may be disabled if not supported
                if (NewDeviceType == IoScannerDeviceType.OtherDeviceType && IoScannerVmHelper.IsBusCoupler(_selectedOtherDevice))
                {
                    // Gets awaited tooltip msg as when checkbox state is true. 
                    string tooltip = AddBusCouplerTooltip;

                    if (!string.IsNullOrEmpty(tooltip))   
                    {
                        return tooltip;
                    } 
                }

                return string.Empty;
            }
        }

        /// <summary>
        ///  Checks if Add device command can be executed or not. Default can execute is true if not defined.
        /// </summary>
        /// <returns>True if it can be added, otherwise false</returns>
        private bool AddDeviceCommandCanExecute()
        {
            // Editing rights are checked separately from the tooltip, so the tooltip can be empty
            // while the command is still disabled.
            return string.IsNullOrEmpty(AddDeviceButtonTooltip) && Context.ApplicationContext.CanEditConfiguration;
        }

        /// <summary>
        /// When user presses the AddDevice button, ensure that the selected device has been picked from the OFS
        /// and add it to the list
        /// </summary>
        private void AddDeviceCommandExecute()
        {
            // This searches every configuration, not only serial line. The name picked from the
            // serial-line list must still match an entry here.
            IEnumerable<dynamic> lHardwares = ServiceLocator.Current.GetInstance<ICatalogueService>().GetIoScannerDevices(DeviceSupportedConfiguration.All);

            // search for the right family type according to SelectedDevice

            foreach (var hardware in lHardwares.Select(d => d.Device))
            {
                if (hardware.DeviceTypeName == (NewDeviceType == IoScannerDeviceType.DriveInterface ? _selectedDriveDevice : _selectedOtherDevice))
                {
                    // Auto generate a unique printable name
                    string deviceName = LocalizationResources.Device + " " + _devices.Count;
                    int index = _devices.Count;
                    while (_devices.Any(d => string.Equals(d.DeviceName, deviceName, StringComparison.OrdinalIgnoreCase)))
                    {
                        deviceName = LocalizationResources.Device + " " + (++index);
                    }

                    // The new device's index is the current count, because it is appended at the
                    // end.
                    IoScannerDeviceViewModel newDevice = new IoScannerDeviceViewModel(null, _devices.Count, _serialLineNumber, _technicalConfiguration, true)
                    {
                        DeviceName = deviceName,
                        Address = NewDeviceType == IoScannerDeviceType.DriveInterface ? string.Format("%DRV{0}", _devices.Count(d => d.DeviceGeneralType == IoScannerDeviceType.DriveInterface)) : string.Empty,
                        SlaveAddress = GetNextFreeSlaveAddress(),
                        DeviceTypeId = int.Parse(hardware.DeviceTypeId),
                        DeviceTypeName = hardware.DeviceTypeName,
                        DeviceGeneralType = IoScannerVmHelper.ToIoScannerDeviceType(hardware.IoScannerType)
                    };


                    // Fill default initialization Entities
                    newDevice.AddNewDeviceAddresses();
                    IoScannerVmHelper.AddIoScannerDevice(newDevice, hardware);

                    // Register events
                    newDevice.PropertyChanged += DeviceOnPropertyChanged;
                    if (_isSingleton && SerialLineProtocolIoScannerViewModelSingleton.MainInstanceSerialLine != null)
                    {
                        IoScannerVmHelper.SubscribeRemoteServer((ObservableCollection<ModuleExtensionObject>)newDevice.ModuleExtensionObjects, EntityListOnPropertyChanged, EntityOnPropertyChanged);
                    }
                    // Lastly add a new device to the view model		
                    _devices.Add(newDevice);

                    // Only the first catalogue match is added. If nothing matches, the command
                    // does nothing.
                    return;
                }
            }
        }

        /// <summary>
        ///  Checks if CopyDeviceCommandCanExecute command can be executed or not. Default can execute is true if not defined.
        /// </summary>
        /// <returns>True if it can be copied, otherwise false</returns>
        private bool CopyDeviceCommandCanExecute()
        {
            return SelectedDevice != null && Context.ApplicationContext.CanEditConfiguration;
        }

        /// <summary>
        /// When user presses the CopyDevice button, store component type name and all thresholds in clipboard.
        /// </summary>
        void CopyDeviceCommandExecute()
        {
            IoScannerVmHelper.CopyIoScannerDevice(_selectedDevice, SerialLineProtocolIoScannerClipboard);
        }

        /// <summary>
        ///  Checks if DeleteDeviceCommandExecute command can be executed or not. Default can execute is true if not defined.
        /// </summary>
        /// <returns>True if it can be deleted, otherwise false</returns>
        private bool DeleteDeviceCommandCanExecute()
        {
            return SelectedDevice != null && Context.ApplicationContext.CanEditConfiguration;
        }

        /// <summary>
        /// When user presses the DeleteDevice button, remove currently selected device from the list.
        /// </summary>
        void DeleteDeviceCommandExecute()
        {
            // The position is saved before removal so that the device now at that position can be
            // selected. If the deleted device was last, the new last device is selected.
            var currentPos = _selectedDevice.DeviceId;
            _selectedDevice.RemoveDeviceAddresses();

            if (_isSingleton && SerialLineProtocolIoScannerViewModelSingleton.MainInstanceSerialLine != null)
            {
                IoScannerVmHelper.UnSubscribeRemoteServer(_selectedDevice.ModuleExtensionObjects, EntityListOnPropertyChanged, EntityOnPropertyChanged);
            }
            // Removing the device fires OnDevicesCollectionChanged, which revalidates addresses
            // while the remaining devices still have their old ids.
            Devices.Remove(_selectedDevice);

            // Select another device if remaining
            if (_devices.Count > 0)
            {
                SelectedDevice = currentPos >= _devices.Count ? _devices.Last() : _devices[currentPos];
            }

            // After removal, ids, display indexes and %DRV numbers are renumbered so they stay
            // 0-based and without gaps. For example, deleting drive %DRV0 makes the next drive
            // %DRV0.
            for (int i = 0; i < _devices.Count; ++i)
            {
                IoScannerDeviceViewModel device = _devices[i];

                // Set index for display
                device.UpdateDeviceIndex(i);

                //Set device id value
                device.DeviceId = i;

                // Only Drive interface have address
                device.Address = device.DeviceGeneralType == IoScannerDeviceType.DriveInterface ? string.Format("%DRV{0}", _devices.Count(d => d.DeviceGeneralType == IoScannerDeviceType.DriveInterface && d.DeviceId < i)) : string.Empty;
            }

            OnPropertyChanged("Devices");
        }

        /// <summary>
        ///  Checks if PasteDeviceCommand command can be executed or not. Default can execute is true if not defined.
        /// </summary>
        /// <returns>True if it can be paste, otherwise false</returns>
        protected bool PasteDeviceCommandCanExecute()
        {
            // Pasting a bus coupler is blocked whenever a bus coupler could not be added. Like copy
            // and delete, this checks editing rights.
            SerialLineProtocolIoScannerLightViewModel clipboardDevice = IoScannerVmHelper.GetDeviceFromClipboard(SerialLineProtocolIoScannerClipboard);
            return Context.ApplicationContext.CanEditConfiguration && _devices.Count < _technicalConfiguration.ModbusIoScanManagerMax && clipboardDevice != null
                && (!IoScannerVmHelper.IsBusCoupler(clipboardDevice.DeviceTypeName) || CanAddBusCoupler);
        }

        /// <summary>
        /// When user presses the PasteDevice button, create a new device with settings stored in clipboard and add it to the device collection
        /// </summary>
        protected void PasteDeviceCommandExecute()
        {
            SerialLineProtocolIoScannerLightViewModel device = IoScannerVmHelper.GetDeviceFromClipboard(SerialLineProtocolIoScannerClipboard);

            // Auto generate a unique printable name
            string deviceName = LocalizationResources.Device + " " + _devices.Count;
            int index = _devices.Count;
            while (_devices.Any(d => string.Equals(d.DeviceName, deviceName, StringComparison.OrdinalIgnoreCase)))
            {
                deviceName = LocalizationResources.Device + " " + (++index);
            }

            var DeviceGeneralType = IoScannerDeviceType.OtherDeviceType;
                // Type ids 38 and 39 are handled as ChannelInterface, which is the same type that
                // the bus coupler count uses.
                if (device.DeviceTypeId == 38 || device.DeviceTypeId == 39)
                {
                    DeviceGeneralType = IoScannerDeviceType.ChannelInterface;
                }               

            string address = string.Empty;
            // Only drives have an address, so a non-empty address in the copied data marks a
            // drive. This overrides the type chosen above.
            if (!string.IsNullOrEmpty(device.Address))
            {
                address = string.Format("%DRV{0}", _devices.Count(d => d.DeviceGeneralType == IoScannerDeviceType.DriveInterface));
                DeviceGeneralType = IoScannerDeviceType.DriveInterface;
            }

            // Create the new device
            var newDevice = new IoScannerDeviceViewModel(null, _devices.Count, _serialLineNumber, Context.CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration,true)
            {
                DeviceId = _devices.Count,
                DeviceName = deviceName,
                Address = address,
                DeviceTypeName = device.DeviceTypeName,
                SlaveAddress = device.SlaveAddress,
                ResponseTime = device.ResponseTime,
                ResetVariable = device.ResetVariable,
                DeviceGeneralType = DeviceGeneralType,
                DeviceTypeId = device.DeviceTypeId
            };

            // Fill default initialization Entities
            newDevice.AddNewDeviceAddresses();

            // Copy device's garbage
            IoScannerVmHelper.PasteIoScannerDevice(device, newDevice,index,_serialLineNumber);

            //Register events
            newDevice.PropertyChanged += DeviceOnPropertyChanged;
            if (_isSingleton && SerialLineProtocolIoScannerViewModelSingleton.MainInstanceSerialLine != null)
            {
                IoScannerVmHelper.SubscribeRemoteServer((ObservableCollection<ModuleExtensionObject>)newDevice.ModuleExtensionObjects, EntityListOnPropertyChanged, EntityOnPropertyChanged);
            }

            // Lastly add a new device to the view model
            _devices.Add(newDevice);
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Returns a string representation of validity of this view model instance
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                int result;
                switch (columnName)
                {
                    case "ResponseTime":
                        // validate response time
                        if (string.IsNullOrEmpty(_responseTime) || !int.TryParse(_responseTime, out result) || result > 255
                            || result < 0)
                        {
                            return string.Format(LocalizationResources.IntegerRangeErrorMsg, 0, 255);
                        }
                        break;

                    case "TimeBetweenFrames":
                        // validate time between frames
                        if (string.IsNullOrEmpty(_timeBetweenFrames) || !int.TryParse(_timeBetweenFrames, out result) || result < MinTimeBetweenFrames || result > 255)
                        {
                            return string.Format(LocalizationResources.IntegerRangeErrorMsg, MinTimeBetweenFrames, 255);
                        }
                        break;

                    default:
                        break;
                }

                return String.Empty;
            }
        }

        /// <summary>
        /// Gets error
        /// </summary>
        public override string Error
        {
            get
            {
                // The line-level errors come first, followed by each device's Error. An empty
                // result means the whole view model is valid.
                string serialLineProtocolIoScannerError = this["ResponseTime"] + this["TimeBetweenFrames"];

                // Check devices
                return serialLineProtocolIoScannerError + _devices.Aggregate(string.Empty, (s, device) => s + device.Error);
            }
        }

        /// <summary>
        /// Returns true if current dirty property (inherited from view model base), or one of the devices entities is dirty
        /// </summary>
        public override bool DeepDirty
        {
            get
            {
                // This is dirty when the line settings changed or any device reports a deep
                // change.
                return (Dirty || _devices.Any(e => e.DeepDirty));
            }
        }

        /// <summary>
        /// Store device parameters in the model and reset dirty flag
        /// </summary>
        public override void SaveCurrentViewModel()
        {
            // UpdateModbus sets _bypassSave, so its save skips both line validation and device
            // checks.
            if (!_bypassSave)
            {
                if (!IsValid || !IoScannerVmHelper.CheckIoScannerVm(_devices, _technicalConfiguration))
                {
                    return;
                }
            }

            // The transmission mode is written even when the parse calls below fail. Unparsable
            // values leave the entity's previous numbers as they are.
            _serialLineEntity.IoScannerEntity.TransmissionMode = _transmissionMode;
            int value;
            if (int.TryParse(ResponseTime, out value))
            {
                _serialLineEntity.ResponseTime = value;
            }

            if (int.TryParse(TimeBetweenFrames, out value))
            {
                _serialLineEntity.TimeBetweenFrames = value;
            }

            // RTU mode uses 8 data bits, and any other mode uses 7.
            _serialLineEntity.DataBits = _transmissionMode == TransmissionMode.Rtu ? DataBits.Data8 : DataBits.Data7;

            IoScannerVmHelper.SaveIoScannerEntity(_serialLineEntity.IoScannerEntity, _devices,
                _controller.AttachedView as IModuleEditorView, DeviceIoScannerFactory);

            // Force the validation as the save command can occur without validation (i.e. when the validation is called, the save has occured already)
            Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();

            // Reloading from the entity just saved gives fresh device view models and clears the
            // dirty flags.
            CleanCurrentViewModel();
        }

        /// <summary>
        /// Devices factory
        /// </summary>
        /// <param name="device">Device view model</param>
        /// <returns>Entity fill with view model data</returns>
        public static SerialLineIoScannerDeviceEntity DeviceIoScannerFactory(IoScannerDeviceViewModel device)
        {
            SerialLineIoScannerDeviceEntity newConfig = new SerialLineIoScannerDeviceEntity(device.ModuleExtensionObjects)
            {
                DeviceId = device.DeviceId,
                Name = device.DeviceName,
                Address = device.Address,
                DeviceGeneralType = device.DeviceGeneralType,
                DeviceTypeName = device.DeviceTypeName,
                DeviceTypeId = device.DeviceTypeId,
                SlaveAddress = device.SlaveAddress,
                ResponseTime = device.ResponseTime,
                ResetVariable = device.ResetVariable
            };
          
            return newConfig;
        }

        /// <summary>
        /// Clean view model with configuration settings from model
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            // While cleaning, SelectedDevice changes do not raise notifications.
            _isCleaning = true;
            TransmissionMode = _serialLineEntity.IoScannerEntity.TransmissionMode;
            ResponseTime = _serialLineEntity.ResponseTime.ToString(CultureInfo.InvariantCulture);

            TimeBetweenFrames = _serialLineEntity.TimeBetweenFrames.ToString(CultureInfo.InvariantCulture);

            foreach (var device in Devices)
            {
                // Handlers are detached from the old devices before the collection is cleared.
                // Without this, the discarded view models would still trigger validation and
                // saves.
                device.PropertyChanged -= DeviceOnPropertyChanged;
                if (_isSingleton && SerialLineProtocolIoScannerViewModelSingleton.MainInstanceSerialLine != null)
                {
                    IoScannerVmHelper.UnSubscribeRemoteServer(device.ModuleExtensionObjects, EntityListOnPropertyChanged, EntityOnPropertyChanged);
                }
            }
            // Each Clear and Add fires OnDevicesCollectionChanged, which refreshes the combo lists
            // and name and address validation during the reload.
            Devices.Clear();

            foreach (SerialLineIoScannerDeviceEntity deviceConfig in _serialLineEntity.IoScannerEntity.Devices)
            {
                var deviceViewModel = new IoScannerDeviceViewModel(deviceConfig, deviceConfig.DeviceId, _serialLineNumber, _technicalConfiguration, true)
                {
                    DeviceName = deviceConfig.Name,
                    Address = deviceConfig.Address,
                    DeviceGeneralType = deviceConfig.DeviceGeneralType,
                    DeviceTypeName = deviceConfig.DeviceTypeName,
                    DeviceTypeId = deviceConfig.DeviceTypeId,
                    SlaveAddress = deviceConfig.SlaveAddress,
                    ResponseTime = deviceConfig.ResponseTime,
                    ResetVariable = deviceConfig.ResetVariable
                };

                deviceViewModel.PropertyChanged += DeviceOnPropertyChanged;

                // Init requests
                foreach (SerialLineIoScannerInitRequestEntity requestEntity in deviceConfig.InitRequests)
                {
                    var requestViewModel = new IoScannerInitRequestViewModel
                    {
                        RequestId = requestEntity.RequestId,
                        AccessType = requestEntity.AccessType,
                        Offset = requestEntity.Offset,
                        Length = requestEntity.Length.ToString(CultureInfo.InvariantCulture),
                        InitializationValue = requestEntity.InitializationValue.ToString(CultureInfo.InvariantCulture),
                        Comment = requestEntity.Comment,
                        CanEditInitRequest = requestEntity.CanEditInitRequest
                    };

                    // Rebuilt children are marked clean one at a time, so loading values does not
                    // count as an edit.
                    requestViewModel.SetClean();

                    deviceViewModel.InitRequestsAssistantViewModel.InitRequests.Add(requestViewModel);
                }

                // Channels
                foreach (SerialLineIoScannerChannelEntity channelEntity in deviceConfig.Channels)
                {
                    // Fill advanced assistant VM with data from entity
                    var channelAdvancedAssistantViewModel = new IoScannerChannelAdvancedAssistantViewModel
                    {
                        Name = channelEntity.Name,
                        AccessType = channelEntity.AccessType,
                        Trigger = channelEntity.Trigger,
                        CyclingTime = channelEntity.CyclingTime.ToString(CultureInfo.InvariantCulture),
                        MemoryBit = channelEntity.MemoryBit,
                        Comment = channelEntity.Comment,
                        ReadOffset = channelEntity.ReadOffset.ToString(CultureInfo.InvariantCulture),
                        ReadLength = channelEntity.ReadLength.ToString(CultureInfo.InvariantCulture),
                        WriteOffset = channelEntity.WriteOffset.ToString(CultureInfo.InvariantCulture),
                        WriteLength = channelEntity.WriteLength.ToString(CultureInfo.InvariantCulture),
                        CanEditChannel = channelEntity.CanEditChannel,
                        ErrorHandling = channelEntity.ErrorHandling
                    };

                    var channelViewModel = new IoScannerChannelViewModel(channelEntity.ChannelId, channelAdvancedAssistantViewModel);

                    channelAdvancedAssistantViewModel.SetClean();
                    channelViewModel.SetClean();
                    deviceViewModel.ChannelsAssistantViewModel.Channels.Add(channelViewModel);
                }

                // Create addresses
                deviceViewModel.InitializeAddresses(_serialLineEntity.IoScannerEntity);

                deviceViewModel.InitRequestsAssistantViewModel.SetClean();
                deviceViewModel.ChannelsAssistantViewModel.SetClean();
                deviceViewModel.SetClean();

                if (_isSingleton && SerialLineProtocolIoScannerViewModelSingleton.MainInstanceSerialLine != null)
                {
                    IoScannerVmHelper.SubscribeRemoteServer((ObservableCollection<ModuleExtensionObject>)deviceViewModel.ModuleExtensionObjects, EntityListOnPropertyChanged, EntityOnPropertyChanged);
                }

                // Lastly add a new device to the view model		
                Devices.Add(deviceViewModel);
            }

            // The address flags are refreshed once more after all devices are loaded.
            ValidateDeviceAddressUnicity();
            _isCleaning = false;
            // SetClean comes last so that the property sets above leave no dirty state.
            SetClean();
        }

        /// <summary>
        /// Returns true if current Serial line view model has no validation errors
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return string.IsNullOrEmpty(Error);
            }
        }

        /// <summary>
        /// Unsubscribes all events attached to child elements
        /// </summary>
        public override void UnsubscribeEvent()
        {
            base.UnsubscribeEvent();
            // Only the collection handler is removed here. Device and remote-server handlers are
            // removed in CleanCurrentViewModel and Cleanup.
            _devices.CollectionChanged -= OnDevicesCollectionChanged;
        }

        #endregion

        /// <summary>
        /// Update Singleton instance with the new configuration.
        /// </summary>
        internal void UpdateModbus()
        {
            // When IoScannerVmHelper.ongoing is set, the update is skipped entirely. There is no
            // queue and no retry.
            if (!IoScannerVmHelper.ongoing)
            {
                IoScannerVmHelper.UpdateLine(this._devices, this._serialLineEntity.IoScannerEntity.Devices);

                //call save command
                _bypassSave = true;
                this.SaveCurrentViewModel();
                _bypassSave = false;

                // It is required to call CheckHardwareConfigurationOffline only for only Ethernet specific Slaves Variable (Variable Name,Mapped Variable, I/O Mapping Comment, Enable 
                // Parameters Variable, Monitoring timeout Variable, Configuration Variable)
                // Privilege and AccessRight modification will not generate Invalid Hardware error  where as MonitoringTimeout(range check validation) and Other Remote variables will result in 
                // Invalid Hardware State.
                ServiceLocator.Current.GetInstance<IHardwareErrorManagementService>().CheckHardwareConfigurationOffline();
            }
        }

        /// <summary>
        /// Unsubscribes all events attached to child elements
        /// </summary>
        internal void Cleanup()
        {
            // Once this flag is set, SelectedDevice stops asking the controller to reload the
            // view. The flag is never cleared.
            _isCleanup = true;
            foreach (IoScannerDeviceViewModel device in Devices)
            {
                // Remote-server handlers are removed from every device without checking the
                // singleton condition.
                IoScannerVmHelper.UnSubscribeRemoteServer(device.ModuleExtensionObjects, EntityListOnPropertyChanged, EntityOnPropertyChanged);
            }
        }
    }
}
