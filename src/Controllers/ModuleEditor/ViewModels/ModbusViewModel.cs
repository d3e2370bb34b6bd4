/*
 * Backs the editor for an Ethernet Modbus module. It copies a ModbusEntity into editable
 * properties, validates them through IDataErrorInfo and writes them back when saved.
 * CleanCurrentViewModel loads the entity and rebuilds one RemoteServerViewModel per stored remote
 * server. SaveCurrentViewModel runs the device check, writes the fields and devices back through
 * IoScannerVmHelper with DeviceIoScannerFactory, revalidates the program and then reloads
 * everything by calling CleanCurrentViewModel. Add, copy, paste and delete commands edit the
 * remote-server list, and its CollectionChanged handler refreshes the catalog combos,
 * name-uniqueness flags and tooltips. Handlers on the entity, the CPU technical configuration and
 * its Ethernet configuration keep ranges and warnings in step and call SetClean, so those updates
 * do not count as edits.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Input;
    using Business.Helpers;
    using Catalog.BusinessCatalog;
    using Catalog.ServicesCatalog;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
    using Entities;
    using Entities.Helpers;
    using Entities.PLCObjects;
    using Entities.PLCObjects.DeviceEntities;
    using Entities.PLCObjects.Network;
    using Entities.PLCObjects.SerialLine;
    using Entities.Events;
    using Microsoft.Practices.ServiceLocation;
    using Services;
    using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
    using Resources;

    /// <summary>
    /// View model for modbus module
    /// </summary>
    public class ModbusViewModel : DirtyViewModelBase, IDataErrorInfo, Controllers.Common.IDirtyViewModel, IReleaseEvent
    {
        /// <summary>
        /// The max number of devices per IO scanner service #29990
        /// </summary>
        public const int MaxDevices = 16;

        /// <summary>
        /// Key for the clipboard.
        /// </summary>
        private const string SerialLineProtocolIoScannerClipboard = "EthernetProtocolIoScannerClipboard";

        /// <summary>
        /// Flag a deleted address.
        /// </summary>
        private const string DeletedMark = "@";

        /// <summary>
        /// Default value for the sub-module unit ID.
        /// </summary>
        private const string UnitIdDefaultValue = "255";

        #region fields
        /// <summary>
        /// Flag to prevent saving from external call (used when view in edition)
        /// </summary>
        private bool _bypassSave;

        /// <summary>
        /// Is the view model is singleton or not ?
        /// </summary>
        private bool _isSingleton;
        /// <summary>
        /// Set by Cleanup. Once it is true, selecting a remote server no longer asks the controller
        /// to reload its view. Nothing in this class sets it back to false.
        /// </summary>
        private bool _isCleanup;

        /// <summary>
        /// Modbus module entity
        /// </summary>
        private readonly ModbusEntity _source;

        /// <summary>
        /// Technical configuration
        /// </summary>
        private readonly TechnicalConfiguration _technicalConfiguration;

        /// <summary>
        /// Cpu device tied to module
        /// </summary>
        private readonly CpuDeviceObject _cpuDevice;

        /// <summary>
        /// Editor controller
        /// </summary>
        private readonly EthernetController _controller;

        #region Field associated with public properties

        /// <summary>
        /// Ip address of the master
        /// </summary>
        private string _ipMasterAddress;

        /// <summary>
        /// Flag to enable or disable the timeout
        /// </summary>
        private bool _useTimeout;

        /// <summary>
        /// The slave port
        /// </summary>
        private int _slavePort;

        /// <summary>
        /// The timeout
        /// </summary>
        private int _timeout;

        /// <summary>
        /// Collection for remote servers (modbus io scanner)
        /// </summary>
        public ObservableCollection<RemoteServerViewModel> _remoteServers;

        /// <summary>
        /// Selected remote server
        /// </summary>
        private RemoteServerViewModel _selectedRemoteServer;

        /// <summary>
        /// Remote address
        /// </summary>
        private string _remoteAddress;

        /// <summary>
        /// Define if the view model is valid or not
        /// </summary>
        private bool _isRemoteValid;

        /// <summary>
        /// Does modbus mapping is enabled
        /// </summary>
        private bool _modbusMappingEnabled;

        /// <summary>
        /// Does target support modbus mapping
        /// </summary>
        private bool _supportModbusMapping;

        /// <summary>
        /// Value for unitId 
        /// </summary>
        private string _unitId;

        /// <summary>
        /// Value for holding register
        /// </summary>
        private int _holdingRegister;

        /// <summary>
        /// Value for the input register
        /// </summary>
        private int _inputRegister;

        /// <summary>
        /// Minimum value for the holding register address
        /// </summary>
        private int _minHoldingRegister;

        /// <summary>
        /// Maximum value for the holding register address
        /// </summary>
        private int _maxHoldingRegister;

        /// <summary>
        /// Minimum value for the holding register address
        /// </summary>
        private int _minInputRegister;

        /// <summary>
        /// Maximum value for the holding register address
        /// </summary>
        private int _maxInputRegister;

        /// <summary>
        /// this is used to detect if the control is being cleaned, to avoid a recursive clean call
        /// </summary>
        bool _isCleaning;

        /// <summary>
        /// The type of the new device to add
        /// </summary>
        private RemoteServerDeviceType _newDeviceType;

        /// <summary>
        /// The list of drive devices
        /// </summary>
        private readonly ObservableCollection<string> _driveDevices;

        /// <summary>
        /// The list of other devices
        /// </summary>
        private readonly ObservableCollection<string> _otherDevices;

        /// <summary>
        /// The selected element in the drive device combo.
        /// </summary>
        private string _selectedDriveDevice;

        /// <summary>
        /// The selected element in the generic device combo.
        /// </summary>
        private string _selectedOtherDevice;

        /// <summary>
        /// True if TCP IOScanner is enabled, false otherwise.
        /// </summary>
        private bool _isTcpIoScanner;

        #endregion

        /// <summary>
        /// Backing fields for the four device commands. Each RelayCommand is created on the first
        /// read of its property and reused afterwards, so every binding sees the same instance.
        /// </summary>
        private ICommand _addDeviceCommand;
        private ICommand _deleteDeviceCommand;
        private ICommand _copyDeviceCommand;
        private ICommand _pasteDeviceCommand;
        #endregion

        #region properties
        /// <summary>
        /// Source module entity
        /// </summary>
        public ModbusEntity Source
        {
            get { return this._source; }
        }

        /// <summary>
        /// The SoMachine basic context
        /// </summary>
        public ISoMachineBasicContext Context
        {
            get
            {
                // Resolved from the service locator on every read rather than stored, so the
                // result is whatever context the locator holds at that moment.
                return ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
            }
        }


        /// <summary>
        /// Ip address of the master
        /// </summary>
        public string IpMasterAddress
        {
            get
            {
                return this._ipMasterAddress;
            }
            set
            {
                // No validation happens here. The value is only copied into the entity's
                // IpMasterAddress by SaveCurrentViewModel.
                _ipMasterAddress = value;
                OnPropertyChanged("IpMasterAddress");
            }
        }

        /// <summary>
        /// Flag to enabled or disable timeout
        /// </summary>
        public bool UseTimeout
        {
            get
            {
                return this._useTimeout;
            }
            set
            {
                // Trigger data validation to refresh validity warning and command activations.
                if (_useTimeout != value)
                {
                    // When the flag really changes, the stored timeout is reset to 0 when timeout
                    // is turned off and to 2 when it is turned on. The reset writes the field
                    // directly, so it skips the Timeout setter's range check, and Timeout,
                    // UseTimeout and TimeoutEnabled are then announced.
                    _useTimeout = value;
                    // [0- 2-255]
                    if (!_useTimeout)
                    {
                        _timeout = 0;
                    }
                    else
                    {
                        _timeout = 2;
                    }

                    OnPropertyChanged("Timeout");
                    OnPropertyChanged("UseTimeout");
                    // TimeoutEnabled also depends on the mapping flag, so it has to be
                    // re-announced whenever UseTimeout changes.
                    OnPropertyChanged("TimeoutEnabled");
                }
            }
        }

        /// <summary>
        /// Integer specifying the timeout of the client request in secs.
        /// </summary>
        public int Timeout
        {
            get
            {
                return this._timeout;
            }
            set
            {
                // Accepted values are 1 through 255, and 0 only while UseTimeout is off. Any other
                // value is dropped silently, with no change notification, and the stored value
                // stays as it was. Example: with UseTimeout on, setting 0 is ignored; with it off,
                // 0 is stored.
                if ((value >= 1 && value <= 255) || (value == 0 && !UseTimeout))
                {
                    this._timeout = value;
                    // Only accepted values are announced.
                    OnPropertyChanged("Timeout");
                }
            }
        }

        /// <summary>
        /// The slave port
        /// </summary>
        public int SlavePort
        {
            get
            {
                return this._slavePort;
            }
            set
            {
                // Stored without a range check. It is copied to the entity's SlavePort on save.
                _slavePort = value;
                OnPropertyChanged("SlavePort");
            }
        }

        /// <summary>
        /// Collection of remote server (modbus io scanner)
        /// </summary>
        public ObservableCollection<RemoteServerViewModel> RemoteServers
        {
            get { return this._remoteServers; }
            set
            {
                this._remoteServers = value;
                this.OnPropertyChanged("RemoteServers");
            }
        }
        /// <summary>
        /// Remote address
        /// </summary>
        public string RemoteAddress
        {
            get { return this._remoteAddress; }
            set
            {
                // The value must not be null, because Trim is called on it. Leading and trailing
                // whitespace is removed before storage. The add-device tooltip is re-announced
                // because its checks read this address.
                _remoteAddress = value.Trim();
                this.OnCleanPropertyChanged("RemoteAddress");
                this.OnCleanPropertyChanged("AddDeviceButtonTooltip");
            }
        }

        /// <summary>
        /// Selected remote server
        /// </summary>
        public RemoteServerViewModel SelectedRemoteServer
        {
            get { return this._selectedRemoteServer; }
            set
            {
                this._selectedRemoteServer = value;
                // While CleanCurrentViewModel rebuilds the list, _isCleaning suppresses this
                // notification. The field is still assigned in that case.
                if (!this._isCleaning)
                    this.OnCleanPropertyChanged("SelectedRemoteServer");

                // The controller is null for instances built without one, and the reload is also
                // skipped after Cleanup. In every other case, each non-null selection asks the
                // controller to reload the view for that device.
                if (_controller != null && _selectedRemoteServer != null && !_isCleanup)
                {
                    _controller.NotifyReloadView(_selectedRemoteServer);
                }
            }
        }

        /// <summary>
        /// Define if the view model is valid or not
        /// </summary>
        public bool IsRemoteValid
        {
            get { return this._isRemoteValid; }
            set
            {
                // IsRemoteValid is only stored and announced here. Nothing else in this class
                // reads or sets it.
                this._isRemoteValid = value;
                this.OnCleanPropertyChanged("IsRemoteValid");
            }
        }


        /// <summary>
        /// Does timeout properties is enabled (disabled if modbus is disabled)
        /// </summary>
        public bool TimeoutEnabled
        {
            get
            {
                // Both flags are required. For example, UseTimeout on with mapping off gives
                // false, so the timeout stays disabled whenever mapping is off.
                return this._useTimeout && this._modbusMappingEnabled;
            }
        }

        /// <summary>
        /// Does target support modbus mapping property
        /// </summary>
        public bool SupportModbusMapping
        {
            get
            {
                return this._supportModbusMapping;
            }
            set
            {
                // Only a real change is announced. ModbusMappingConfigurationEnabled is announced
                // as well because it combines this flag with ModbusMappingEnabled, and that name
                // drives the range reset in the OnPropertyChanged handler.
                if (this._supportModbusMapping != value)
                {
                    this._supportModbusMapping = value;
                    OnCleanPropertyChanged("SupportModbusMapping");
                    OnCleanPropertyChanged("ModbusMappingConfigurationEnabled");
                }
            }
        }

        /// <summary>
        /// Does modbus mapping is enabled
        /// </summary>
        public bool ModbusMappingEnabled
        {
            get
            {
                return this._modbusMappingEnabled;
            }
            set
            {
                if (this._modbusMappingEnabled != value)
                {

                    // The unit ID is overwritten every time this flag changes. Any caller that
                    // loads a stored unit ID, as CleanCurrentViewModel does, must therefore set
                    // UnitId after this property, or the stored value is lost. The value 247 is
                    // the top of the 1–247 range that the indexer accepts.
                    this._modbusMappingEnabled = value;

                    // Reset the unit ID to default value if modbus mapping is enabled. Let it empty otherwise.
                    this._unitId = this._modbusMappingEnabled ? 247.ToString(CultureInfo.InvariantCulture) : null;

                    OnCleanPropertyChanged("ModbusMappingEnabled");
                    OnCleanPropertyChanged("ModbusMappingConfigurationEnabled");
                    OnCleanPropertyChanged("UnitId");
                    // The protocol warning reads this flag, so it is refreshed together with it.
                    OnPropertyChanged("WarnProtocolDisabled");
                }
            }
        }

        /// <summary>
        /// Does modbus mapping configuration is enabled
        /// </summary>
        public bool ModbusMappingConfigurationEnabled
        {
            get
            {
                // True only when the module has mapping switched on and the technical
                // configuration supports it. The indexer checks the unit ID and the register
                // ranges only in that case.
                return this._modbusMappingEnabled && this._supportModbusMapping;
            }
        }

        /// <summary>
        /// Value for unitId 
        /// </summary>
        public string UnitId
        {
            get
            {
                return _unitId;
            }
            set
            {
                // No parsing or range check happens here. The indexer reports non-numeric text or
                // values outside 1–247, and SaveCurrentViewModel stores null for text that does
                // not parse as an integer.
                _unitId = value;
                OnPropertyChanged("UnitId");
            }
        }

        /// <summary>
        /// Value for holding register
        /// </summary>
        public int HoldingRegister
        {
            get
            {
                return this._holdingRegister;
            }
            set
            {
                // Equal values are ignored, so reassigning the same register from a handler raises
                // no notification.
                if (value != this._holdingRegister)
                {
                    this._holdingRegister = value;
                    OnPropertyChanged("HoldingRegister");
                }
            }
        }

        /// <summary>
        /// Value for input register
        /// </summary>
        public int InputRegister
        {
            get
            {
                return this._inputRegister;
            }
            set
            {
                if (value != this._inputRegister)
                {
                    this._inputRegister = value;

                    OnPropertyChanged("InputRegister");
                }
            }
        }

        /// <summary>
        /// Minimum value for the holding register address
        /// </summary>
        public int MinHoldingRegister
        {
            get
            {
                return this._minHoldingRegister;
            }
            set
            {
                // The bounds are not checked against each other or against the current register.
                // They only feed the indexer's range check and its message. They are 0 while
                // mapping configuration is off.
                if (this._minHoldingRegister != value)
                {
                    this._minHoldingRegister = value;
                    OnCleanPropertyChanged("MinHoldingRegister");
                }
            }
        }

        /// <summary>
        /// Maximum value for the holding register address
        /// </summary>
        public int MaxHoldingRegister
        {
            get
            {
                return this._maxHoldingRegister;
            }
            set
            {
                if (this._maxHoldingRegister != value)
                {
                    this._maxHoldingRegister = value;
                    OnCleanPropertyChanged("MaxHoldingRegister");
                }
            }
        }

        /// <summary>
        /// Minimum value for the holding register address
        /// </summary>
        public int MinInputRegister
        {
            get
            {
                return this._minInputRegister;
            }
            set
            {
                if (this._minInputRegister != value)
                {
                    this._minInputRegister = value;
                    OnCleanPropertyChanged("MinInputRegister");
                }
            }
        }

        /// <summary>
        /// Maximum value for the holding register address
        /// </summary>
        public int MaxInputRegister
        {
            get
            {
                return this._maxInputRegister;
            }
            set
            {
                if (this._maxInputRegister != value)
                {
                    this._maxInputRegister = value;
                    OnCleanPropertyChanged("MaxInputRegister");
                }
            }
        }

        /// <summary>
        /// Determine if current cpu is a xintu controller
        /// </summary>
        public bool IsXintuCpu
        {
            get
            {
                // Delegates to CatalogHelper with the reference of the CPU given to the
                // constructor, read again on each access.
                return CatalogHelper.IsXintuCpu(this._cpuDevice.Reference);
            }
        }

        /// <summary>
        /// Command to add a new remote device
        /// </summary>
        public ICommand AddDeviceCommand
        {
            get
            {
                // Created on first access. Its CanExecute is AddDeviceCommandCanExecute, which
                // evaluates the tooltip checks again on each query.
                return _addDeviceCommand ?? (_addDeviceCommand = new RelayCommand(AddDeviceCommandExecute, AddDeviceCommandCanExecute));
            }
        }

        /// <summary>
        /// Command to delete the selected remote device
        /// </summary>
        public ICommand DeleteDeviceCommand
        {
            get
            {
                return _deleteDeviceCommand ?? (_deleteDeviceCommand = new RelayCommand(DeleteDeviceCommandExecute, DeleteDeviceCommandCanExecute));
            }
        }

        /// <summary>
        /// Command to duplicate the selected remote device
        /// </summary>
        public ICommand CopyDeviceCommand
        {
            get
            {
                // Copy needs a selected device and editing rights. It does not check the device
                // count; paste checks that instead.
                return _copyDeviceCommand ?? (_copyDeviceCommand = new RelayCommand(CopyDeviceCommandExecute, CopyDeviceCommandCanExecute));
            }
        }

        /// <summary>
        /// Command to paste a selected remote device
        /// </summary>
        public ICommand PasteDeviceCommand
        {
            get
            {
                // Paste availability depends on the clipboard content, which
                // PasteDeviceCommandCanExecute reads on each query.
                return _pasteDeviceCommand ?? (_pasteDeviceCommand = new RelayCommand(PasteDeviceCommandExecute, PasteDeviceCommandCanExecute));
            }
        }

        /// <summary>
        /// The type of the new device to add
        /// </summary>
        public RemoteServerDeviceType NewDeviceType
        {
            get { return _newDeviceType; }
            set
            {
                // The device type decides which combo the add command reads and whether the
                // bus-coupler limits apply, so both tooltips are re-announced.
                _newDeviceType = value;
                OnCleanPropertyChanged("NewDeviceType");
                OnCleanPropertyChanged("AddDeviceButtonTooltip");
                OnCleanPropertyChanged("AddBusCouplerTooltip");
            }
        }

        /// <summary>
        /// Give a tooltip on why BusCoupler cannot be added
        /// </summary>
        public string AddBusCouplerTooltip
        {
            get
            {
                // The checks run in order and the first failing one supplies the message: first
                // whether the technical configuration allows any bus coupler, then the project's
                // management level, then the count limit. An empty string means a bus coupler may
                // be added.
                if (this._technicalConfiguration.ModbusIoScanTM3BCMax == 0)
                {
                    return LocalizationResources.BusCouplerNotSupported;
                }

                // The management level comes from the current project and is read on every access,
                // so the answer changes with the project's level.
                if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsBusCoupler(this.Context.CurrentProject.ManagementLevel))
                {
                    return LocalizationResources.BusCouplerFlRequired;
                }

                // Example: with ModbusIoScanTM3BCMax set to 2 and two devices of general type
                // EtherNetIPBusCoupler already listed, the count of 2 reaches the limit and the
                // message is formatted with 2.
                if (this.RemoteServers.Count(r => r.DeviceGeneralType == IoScannerDeviceType.EtherNetIPBusCoupler)
                        >= this._technicalConfiguration.ModbusIoScanTM3BCMax)
                {
                    return string.Format(LocalizationResources.BusCouplerMaxBusCouplerReached, this._technicalConfiguration.ModbusIoScanTM3BCMax);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Define if we can add a BusCoupler or not
        /// </summary>
        public bool CanAddBusCoupler
        {
            get
            {
                // Derived from the tooltip, so the yes/no answer and the message shown to the user
                // always agree.
                return (string.IsNullOrEmpty(this.AddBusCouplerTooltip));
            }
        }

        /// <summary>
        /// The list of drive devices
        /// </summary>
        public ObservableCollection<string> DriveDevices
        {
            get { return this._driveDevices; }
        }

        /// <summary>
        /// The list of other devices
        /// </summary>
        public ObservableCollection<string> OtherDevices
        {
            get { return this._otherDevices; }
        }

        /// <summary>
        /// The selected element in the drive device combo.
        /// </summary>
        public string SelectedDriveDevice
        {
            get { return _selectedDriveDevice; }
            set
            {
                // A new drive selection can change whether adding is allowed, so the tooltips that
                // read it are re-announced.
                _selectedDriveDevice = value;
                OnCleanPropertyChanged("SelectedDriveDevice");
                OnCleanPropertyChanged("AddDeviceButtonTooltip");
                OnCleanPropertyChanged("AddBusCouplerTooltip");
            }
        }

        /// <summary>
        /// The selected element in the generic device combo.
        /// </summary>
        public string SelectedOtherDevice
        {
            get { return _selectedOtherDevice; }
            set
            {
                _selectedOtherDevice = value;
                OnCleanPropertyChanged("SelectedOtherDevice");
                OnCleanPropertyChanged("AddDeviceButtonTooltip");
                OnCleanPropertyChanged("AddBusCouplerTooltip");
            }
        }

        /// <summary>
        /// Indicates if TCP IOScanner is enabled or disabled.
        /// </summary>
        public bool IsTcpIoScanner
        {
            get
            {
                return _isTcpIoScanner;
            }

            set
            {
                // If Error reports anything, the editor refuses the toggle. Re-announcing the
                // unchanged value makes bindings read the old state back.
                if(!this.IsValid)
                {
                    this.OnCleanPropertyChanged("IsTcpIoScanner");
                    return;
                }
                if (_isTcpIoScanner != value)
                {
                    // When scanning is turned off and any device holds a reset variable, channels
                    // or init requests, the user is asked first. Any answer other than Yes cancels
                    // before anything changes.
                    if (!value)
                    {
                        if (_remoteServers.Any(r => !string.IsNullOrEmpty(r.ResetVariable)
                                || r.ChannelsAssistantViewModel.Channels.Any()
                                || r.InitRequestsAssistantViewModel.InitRequests.Any()))
                        {
                            var ret = ServiceLocator.Current.GetInstance<INotifyUser>()
                                .Ask(LocalizationResources.AskRemoveTcpIoScanner, QuestionResponses.Yes | QuestionResponses.No, 0);
                            // The RemoveTcpIoScanner name is announced only after the user
                            // confirms with Yes.
                            if (ret != QuestionResponses.Yes)
                                return;
                            else
                                this.OnCleanPropertyChanged("RemoveTcpIoScanner");
                        }
                        // After confirmation, ModbusViewModelSingleton.Cleanup runs first.
                        // RemoveIoScannerDevices then deletes every device whose type id is not 23
                        // and strips the scanning data from the rest, and the next device to add
                        // defaults to the generic type.
                        ModbusViewModelSingleton.Cleanup();
                        this.RemoveIoScannerDevices();
                        this.NewDeviceType = RemoteServerDeviceType.GenericDevice;
                    }
                    else
                    {
                        // When scanning is turned on, each existing device gets its new addresses
                        // allocated, and the whole view model is then saved. Both steps happen
                        // before the new flag is stored in the field or in the entity.
                        foreach (RemoteServerViewModel remoteServer in _remoteServers)
                        {
                            remoteServer.AddNewDeviceAddresses();
                        }
                        this.SaveCurrentViewModel();
                    }

                    // The new state goes to the field and directly into the entity's IsIoScanner.
                    // RaiseTcpIoScanner is then called on the current project's PLC entity.
                    this._isTcpIoScanner = value;
                    this._source.IsIoScanner = this._isTcpIoScanner;
                    SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.RaiseTcpIoScanner();
                    OnCleanPropertyChanged("IsTcpIoScanner");
                }
            }
        }

        /// <summary>
        /// Checks if we can switch to TCP.
        /// </summary>
        public bool EnableIoScannerProtocol
        {
            get
            {
                // Scanning can be enabled only when the reason string is empty.
                return string.IsNullOrEmpty(this.EnableIoScannerProtocolString);
            }
        }

        /// <summary>
        /// Gives a tooltip on why switch to TCP is not available.
        /// </summary>
        public string EnableIoScannerProtocolString
        {
            get
            {
                // The checks run in order. First, the project's management level must support TCP
                // IO scanning. Then neither the PLC's serial line configuration nor the SL2
                // entity, when SerialLineHelper returns one, may already use the IoScanner
                // protocol. Example: a serial line already set to IoScanner returns
                // IoScannerAlreadyExists even when the level allows scanning.
                if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsTcpIoScanner(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel))
                {
                    return LocalizationResources.TcpIoScannerFuncLevel;
                }

                PlcEntity plcEntity = SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc;
                if (plcEntity.SerialLineConfiguration.Protocol == Protocol.IoScanner)
                {
                    return LocalizationResources.IoScannerAlreadyExists;
                }

                SerialLineEntity sl2 = SerialLineHelper.GetSL2Entity(plcEntity);
                if (sl2 != null && sl2.Protocol == Protocol.IoScanner)
                {
                    return LocalizationResources.IoScannerAlreadyExists;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// true to indicate that the user requested to warn him that the protocol is disabled
        /// </summary>
        public bool WarnProtocolDisabled
        {
            get
            {
                // This is a warning, not an error: mapping is on in this editor while the CPU
                // Ethernet configuration has its Modbus server off.
                // OnEthernetEntityPropertyChanged re-announces it when the CPU flag changes.
                return this.ModbusMappingEnabled &&
                       !this._cpuDevice.EthernetConfiguration.ModbusServerEnabled;
            }
        }
        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ModbusViewModel"/> class.
        /// </summary>
        /// <param name="source">Modbus entity</param>
        /// <param name="cpuDevice">Related cpu device</param>
        /// <param name="controller">Editor controller</param>
        public ModbusViewModel(ModbusEntity source, CpuDeviceObject cpuDevice, EthernetController controller)
        {
            this._bypassSave = false;
            // Only instances built with a controller count as the singleton. Those instances
            // notify the controller, and they watch device entity changes while
            // ModbusViewModelSingleton.MainInstance is set.
            this._isSingleton = (controller != null);
            this._controller = controller;
            this._source = source;
            // This subscription and the two below are released in UnsubscribeEvent. Until that
            // call, the entities hold references to this instance through these handlers.
            this._source.PropertyChanged += this.OnSourcePropertyChanged;

            this._cpuDevice = cpuDevice;
            this._technicalConfiguration = cpuDevice.TechnicalConfiguration;

            this._technicalConfiguration.PropertyChanged += this.OnTechnicalConfigurationPropertyChanged;
            // This handler only refreshes the protocol warning; it does not change any stored
            // value.
            cpuDevice.EthernetConfiguration.PropertyChanged += this.OnEthernetEntityPropertyChanged;

            // By default, we want a generic device
            this._newDeviceType = RemoteServerDeviceType.GenericDevice;

            this._driveDevices = new ObservableCollection<string>();
            this._otherDevices = new ObservableCollection<string>();

            // The view model listens to its own PropertyChanged so that announcing
            // ModbusMappingConfigurationEnabled resets the register ranges and values in one
            // place.
            this.PropertyChanged += this.OnPropertyChanged;

            this._remoteServers = new ObservableCollection<RemoteServerViewModel>();
            // Every add, remove or clear on the list passes through the CollectionChanged handler,
            // which rebuilds the catalog combos and checks name uniqueness again.
            this._remoteServers.CollectionChanged += this.CollectionChanged;

            // The reload handler is released in UnsubscribeEvent along with the other
            // subscriptions.
            this.Context.CurrentProject.NewProjectReLoaded += this.CurrentProjectOnNewProjectReLoaded;
            // Assigned through the property so the change is announced. UpdateDevicesList then
            // fills both combos before the entity is loaded.
            this.SupportModbusMapping = this._technicalConfiguration.SupportEthModbusMapping;
            this.UpdateDevicesList();

            // Loads all values and devices from the entity and marks the instance clean, so a
            // freshly built editor has no pending changes.
            this.CleanCurrentViewModel();
        }
        #endregion

        #region methods

        #region Events Subscribers
        /// <summary>
        /// Subscribes to the collection changed event
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event arguments</param>
        private void CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The combos are rebuilt on each list change. Non-empty current selections are kept,
            // because UpdateDevicesList writes them back.
            UpdateDevicesList();
            this.ValidateDeviceNameUnicity();
            OnPropertyChanged("RemoteServers");
            OnPropertyChanged("AddDeviceButtonTooltip");
            OnPropertyChanged("AddBusCouplerTooltip");
        }

        /// <summary>
        /// Subscriber to current project new project re-loaded
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="projectLoadedEventArgs">New project re-loaded event args</param>
        private void CurrentProjectOnNewProjectReLoaded(object sender, ProjectLoadedEventArgs projectLoadedEventArgs)
        {
            // After a project reload, a CPU without Ethernet cannot keep TCP scanning. The flag is
            // cleared directly in the field and in the entity, which skips the property setter's
            // validity check and user prompt, and the devices used only for scanning are removed.
            if (this.IsTcpIoScanner &&
                !Context.CurrentProject.HardwareConfiguration.Plc.Cpu.HasEthernet)
            {
                this._isTcpIoScanner = false;
                this._source.IsIoScanner = false;
                this.RemoveIoScannerDevices();
            }
        }

        /// <summary>
        /// Reacts when LCD HMI protocol is organized with modbus mapping
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event parameters</param>
        private void OnTechnicalConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a TechnicalConfiguration sender is handled. Each range bound takes the new
            // value only while mapping configuration is enabled, and is 0 otherwise. Example: a
            // change to MaxHoldingRegister while mapping is off leaves MaxHoldingRegister at 0.
            var technicalConfiguration = sender as TechnicalConfiguration;
            if (technicalConfiguration != null)
            {
                if (e.PropertyName.Equals("SupportEthModbusMapping"))
                {
                    this.SupportModbusMapping = technicalConfiguration.SupportEthModbusMapping;
                }
                else if (e.PropertyName.Equals(@"MinHoldingRegister"))
                {
                    this.MinHoldingRegister = this.ModbusMappingConfigurationEnabled ? technicalConfiguration.MinHoldingRegister : 0;
                }
                else if (e.PropertyName.Equals(@"MaxHoldingRegister"))
                {
                    this.MaxHoldingRegister = this.ModbusMappingConfigurationEnabled ? technicalConfiguration.MaxHoldingRegister : 0;
                }
                else if (e.PropertyName.Equals(@"MinInputRegister"))
                {
                    this.MinInputRegister = this.ModbusMappingConfigurationEnabled ? technicalConfiguration.MinInputRegister : 0;
                }
                else if (e.PropertyName.Equals(@"MaxInputRegister"))
                {
                    this.MaxInputRegister = this.ModbusMappingConfigurationEnabled ? technicalConfiguration.MaxInputRegister : 0;
                }
            }
            // Runs for every notification, including names that match no branch, so updates coming
            // from the configuration do not mark the editor dirty.
            this.SetClean();
        }

        /// <summary>
        /// Reacts when Modbus entity is modified
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event parameters</param>
        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var modbus = sender as ModbusEntity;
            if (modbus != null)
            {
                if (e.PropertyName.Equals("ModbusServerEnabled"))
                {
                    // Goes through the property, so the unit ID is also reset to 247 or null when
                    // the server flag changes in the entity.
                    this.ModbusMappingEnabled = modbus.ModbusServerEnabled;
                }
                else if (e.PropertyName.Equals("HoldingRegister"))
                {
                    this.HoldingRegister = modbus.HoldingRegister;
                }
                else if (e.PropertyName.Equals("InputRegister"))
                {
                    this.InputRegister = modbus.InputRegister;
                }
            }
            // Changes coming from the entity are not user edits, so the instance is marked clean
            // afterwards.
            this.SetClean();
        }

        /// <summary>
        /// Reacts when modbus mapping property changed
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event parameters</param>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the combined mapping-configuration name is handled. The four bounds take the
            // technical configuration's values when it is enabled, and 0 otherwise. With mapping
            // on, the registers come from the entity if its server is already enabled, and from
            // the configuration defaults if not. With mapping off, both registers go to 0 and the
            // unit ID to null.
            if (e.PropertyName.Equals("ModbusMappingConfigurationEnabled"))
            {
                this.MinHoldingRegister = this.ModbusMappingConfigurationEnabled ? this._technicalConfiguration.MinHoldingRegister : 0;
                this.MaxHoldingRegister = this.ModbusMappingConfigurationEnabled ? this._technicalConfiguration.MaxHoldingRegister : 0;
                this.MinInputRegister = this.ModbusMappingConfigurationEnabled ? this._technicalConfiguration.MinInputRegister : 0;
                this.MaxInputRegister = this.ModbusMappingConfigurationEnabled ? this._technicalConfiguration.MaxInputRegister : 0;
                if (this._modbusMappingEnabled)
                {
                    // Example: turning mapping on for an entity whose ModbusServerEnabled is still
                    // false loads DefaultHoldingRegister and DefaultInputRegister, not the
                    // registers stored in the entity.
                    if (this._source.ModbusServerEnabled)
                    {
                        this.HoldingRegister = this._source.HoldingRegister;
                        this.InputRegister = this._source.InputRegister;
                    }
                    else
                    {
                        this.HoldingRegister = this._technicalConfiguration.DefaultHoldingRegister;
                        this.InputRegister = this._technicalConfiguration.DefaultInputRegister;
                    }
                }
                else
                {
                    this.HoldingRegister = 0;
                    this.InputRegister = 0;
                    // Cleared through the property, so the UnitId change is announced.
                    this.UnitId = null;
                }
            }
        }

        /// <summary>
        /// Reacts when ModbusServerEnabled attribute of EthernetConfiguration entity is modified.
        /// Refreshes Warning in the editor
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event parameters</param>
        private void OnEthernetEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only this property name is handled. The warning compares it with this editor's
            // mapping flag.
            if (e.PropertyName == "ModbusServerEnabled")
            {
                OnCleanPropertyChanged("WarnProtocolDisabled");
            }
        }
        #endregion

        /// <summary>
        /// Removes all the IoScanner devices
        /// </summary>
        private void RemoveIoScannerDevices()
        {
            // Devices of type 23 are kept. All other devices are first copied into a separate
            // list, because each delete removes an item from the collection itself.
            List<RemoteServerViewModel> deviceList = _remoteServers.Where(r => r.DeviceTypeId != 23).ToList();
            foreach (RemoteServerViewModel remoteServer in deviceList)
            {
                // The delete routine works on the selected device. Each device is made the
                // selection through the field, which skips the setter's notification and
                // controller reload at this step.
                this._selectedRemoteServer = remoteServer;
                this.DeleteDeviceCommandExecute();
            }

            // The remaining devices stay in the list but lose every scanning setting: reset
            // variable, status registers, channels and init requests.
            foreach (RemoteServerViewModel remoteServer in this._remoteServers)
            {
                remoteServer.ResetVariable = string.Empty;
                remoteServer.RegisterDeviceStatusIoScanner.Clear();
                // The loop runs over a copy because removing from Channels while enumerating it
                // would throw. Channel addresses are released before each channel is removed.
                foreach (IoScannerChannelViewModel channel in remoteServer.ChannelsAssistantViewModel.Channels.ToList())
                {
                    remoteServer.ChannelsAssistantViewModel.RemoveAllChannelAddresses();
                    remoteServer.ChannelsAssistantViewModel.Channels.Remove(channel);
                }
                foreach (IoScannerInitRequestViewModel init in remoteServer.InitRequestsAssistantViewModel.InitRequests.ToList())
                {
                    remoteServer.InitRequestsAssistantViewModel.InitRequests.Remove(init);
                }
            }
            // Saves at once so the entity matches the stripped device list.
            this.SaveCurrentViewModel();
        }

        /// <summary>
        /// Updates the lists of drive devices and other remote devices
        /// </summary>
        private void UpdateDevicesList()
        {
            // The current selections are captured before the lists are cleared and written back
            // afterwards. An empty previous selection falls back to the first entry of the rebuilt
            // list, or to null when that list is empty.
            string driveDevice = SelectedDriveDevice;
            string otherDevice = SelectedOtherDevice;
            this._driveDevices.Clear();
            this._otherDevices.Clear();

            // Get the devices from the catalog
            var catalogService = ServiceLocator.Current.GetInstance<ICatalogueService>();
            // Only Ethernet catalog devices with a non-empty type name are listed. Drive types go
            // to the drive combo, and every other named type except "Generic device" goes to the
            // other combo.
            foreach (var device in catalogService.GetIoScannerDevices(DeviceSupportedConfiguration.Ethernet).Select(d => d.Device))
            {
                if (!string.IsNullOrEmpty(device.DeviceTypeName))
                {
                    if (device.IoScannerType == "IoScannerDrive")
                    {
                        this._driveDevices.Add(device.DeviceTypeName);
                    }
                    else if (device.DeviceTypeName != "Generic device")
                    {
                        this._otherDevices.Add(device.DeviceTypeName);
                    }
                }
            }

            SelectedDriveDevice = string.IsNullOrEmpty(driveDevice) ? this._driveDevices.FirstOrDefault() : driveDevice;
            SelectedOtherDevice = string.IsNullOrEmpty(otherDevice) ? this._otherDevices.FirstOrDefault() : otherDevice;
        }

        private void DeviceOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Renaming any device checks all devices again, because one rename can create or
            // resolve a clash on another device.
            if (args.PropertyName.Equals("DeviceName"))
            {
                this.ValidateDeviceNameUnicity();
            }
        }

        /// <summary>
        /// Event handler when DeviceIOScannerEntitiesList is modified
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event parameter</param>
        private void EntityListOnPropertyChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Reacts only for the singleton while a main instance exists. Hardware modules are
            // checked for offline state, then the controller reloads the hardware tree.
            if (this._isSingleton && ModbusViewModelSingleton.MainInstance != null)
            {
                ServiceLocator.Current.GetInstance<IHardwareErrorManagementService>().CheckModulesOffline(true);
                this._controller.NotifyReloadHardwareTree();
            }
        }

        /// <summary>
        /// Event handler when DeviceIOScannerEntities is modified
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event parameter</param>
        private void EntityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Same gate as the list handler. A property change on an entity triggers the offline
            // check, then UpdateModbus writes this view model back into the entity.
            if (this._isSingleton && ModbusViewModelSingleton.MainInstance != null)
            {
                ServiceLocator.Current.GetInstance<IHardwareErrorManagementService>().CheckModulesOffline(true);
                this.UpdateModbus();
            }
        }

        /// <summary>
        /// Checks that no device has the same name
        /// </summary>
        private void ValidateDeviceNameUnicity()
        {
            // Names are compared ignoring case, and devices are told apart by DeviceId, so a
            // device never clashes with itself. Example: "Device 1" and "device 1" both get the
            // error flag. An empty name never does.
            foreach (var device in this._remoteServers)
            {
                if (!string.IsNullOrEmpty(device.DeviceName))
                {
                    bool hasError = this._remoteServers.Any(d => d.DeviceId != device.DeviceId && string.Equals(d.DeviceName, device.DeviceName, StringComparison.OrdinalIgnoreCase));
                    device.HasDeviceNameUnicityError = hasError;
                }
                else
                {
                    device.HasDeviceNameUnicityError = false;
                }
            }
        }

        /// <summary>
        /// Gives a tooltip on why we cannot add a device
        /// </summary>
        public string AddDeviceButtonTooltip
        {
            get
            {
                // Check that remote address field is valid
                if (string.IsNullOrEmpty(this.RemoteAddress))
                {
                    // An empty address is reported as required only here. The indexer treats an
                    // empty address as no error.
                    return
                        string.Format(
                            LocalizationResources.Required, LocalizationResources.IpAddress);
                }
                // If address is not valid, then return the tip
                var text = this[@"RemoteAddress"];
                // Any format error from the indexer's RemoteAddress check blocks adding and is
                // shown as the reason.
                if (!string.IsNullOrEmpty(text))
                {
                    return text;
                }

                // Example: with 16 devices already listed, adding is refused even when the address
                // is valid.
                if (this._remoteServers.Count >= ModbusViewModel.MaxDevices)
                {
                    return LocalizationResources.IoScannerMaxDevice;
                }

                // If no device is selected
                if ((this._newDeviceType == RemoteServerDeviceType.DriveDevice && string.IsNullOrEmpty(this._selectedDriveDevice))
                    || (this._newDeviceType == RemoteServerDeviceType.PredefinedDevice && string.IsNullOrEmpty(this._selectedOtherDevice)))
                {
                    // Drive and predefined types need a selection in their combo. The generic type
                    // needs none.
                    return LocalizationResources.InvalidValue;
                }

                // Check BusCoupler
                if (this._newDeviceType == RemoteServerDeviceType.PredefinedDevice && IoScannerVmHelper.IsBusCoupler(this._selectedOtherDevice))
                {
                    // Only a predefined selection that IoScannerVmHelper recognises as a bus
                    // coupler is subject to the bus-coupler limits.
                    text = this.AddBusCouplerTooltip;
                    if (!string.IsNullOrEmpty(text))
                        return text;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Checks if we can add a device or not
        /// </summary>
        /// <returns>true if we can add a device</returns>
        private bool AddDeviceCommandCanExecute()
        {
            // Besides passing every tooltip check, the application must currently allow
            // configuration editing.
            return string.IsNullOrEmpty(this.AddDeviceButtonTooltip) && Context.ApplicationContext.CanEditConfiguration;
        }

        /// <summary>
        /// Adds a new device to the list if possible
        /// </summary>
        private void AddDeviceCommandExecute()
        {
            // Redundant zeros are stripped from the address. The cleaned form is written back
            // through the property only when it differs, so the field and the new device show the
            // same text.
            string slave = IpAddressHelper.RemoveUnwantedZeroOnIpAddressString(this.RemoteAddress);
            if (!string.Equals(slave, this.RemoteAddress))
                this.RemoteAddress = slave;
            var catalogService = ServiceLocator.Current.GetInstance<ICatalogueService>();

            // The first catalog entry that matches wins, and the loop stops after adding it. A
            // catalog entry matches when its name equals the combo selection for the chosen type,
            // or, for the generic type, when its id is 23.
            foreach (var device in catalogService.GetIoScannerDevices(0).Select(d => d.Device))
            {
                // The catalog id is text and must parse as an integer. If it does not, int.Parse
                // throws and no device is added.
                int deviceTypeID = int.Parse(device.DeviceTypeId);
                if (device.DeviceTypeName == (this._newDeviceType == RemoteServerDeviceType.DriveDevice ? this._selectedDriveDevice : this._selectedOtherDevice) ||
                    (this._newDeviceType == RemoteServerDeviceType.GenericDevice && deviceTypeID == 23))
                {
                    // The default name is the resource text plus the current count, and the number
                    // goes up until no existing name matches, ignoring case. Example: with three
                    // devices named "Device 0", "Device 1" and "Device 3", the first candidate
                    // "Device 3" is taken, so "Device 4" is used.
                    string deviceName = LocalizationResources.Device + @" " + this._remoteServers.Count;
                    int countDevices = this._remoteServers.Count;
                    while (this._remoteServers.Any(d => string.Equals(d.DeviceName, deviceName, StringComparison.OrdinalIgnoreCase)))
                    {
                        deviceName = LocalizationResources.Device + @" " + (++countDevices);
                    }

                    // The current count becomes the new device's index. A drive gets %DRV followed
                    // by the number of drives already listed; for example, two existing drives
                    // give %DRV2. Other types get an empty address. The response time starts at
                    // "10".
                    RemoteServerViewModel remoteServer = new RemoteServerViewModel(null, this._remoteServers.Count, this._technicalConfiguration)
                    {
                        DeviceName = deviceName,
                        Address = this._newDeviceType == RemoteServerDeviceType.DriveDevice
                            ? string.Format(@"%DRV{0}", this._remoteServers.Count(d => d.DeviceGeneralType == IoScannerDeviceType.EtherNetIPDrive))
                            : string.Empty,
                        DeviceTypeId = int.Parse(device.DeviceTypeId),
                        DeviceTypeName = device.DeviceTypeName,
                        DeviceGeneralType = IoScannerVmHelper.ToIoScannerDeviceType(device.IoScannerType),
                        ResponseTime = "10",
                        SlaveAddress = this.RemoteAddress
                    };

                    // The catalog entry is dynamic, so the optional flag is read only when the
                    // property exists. Its text must parse as a boolean.
                    if (ReflectionHelper.IsPropertyExist(device, "NeedSoMove"))
                    {
                        remoteServer.NeedSoMove = bool.Parse(device.NeedSoMove);
                    }

                    // Catalog entries whose IsEthernet text is true start with an init-request
                    // unit ID of "0".
                    if (ReflectionHelper.IsPropertyExist(device, "IsEthernet") && bool.Parse(device.IsEthernet))
                    {
                        remoteServer.InitRequestUnitId = "0";
                    }

                    // Addresses are allocated only while TCP scanning is on. Turning scanning on
                    // later allocates them for all listed devices at that time.
                    if (IsTcpIoScanner)
                    {
                        remoteServer.AddNewDeviceAddresses();
                    }

                    IoScannerVmHelper.AddIoScannerDevice(remoteServer, device);
                    // Subscribed before the device joins the list, so later renames trigger the
                    // uniqueness check.
                    remoteServer.PropertyChanged += DeviceOnPropertyChanged;

                    // Entity change handlers are attached only while the singleton's
                    // main instance exists.
                    if (this._isSingleton && ModbusViewModelSingleton.MainInstance != null)
                    {
                        // Entity handlers are attached only under the same gate that
                        // CleanCurrentViewModel, paste and delete use, so attach and detach stay
                        // paired.
                        IoScannerVmHelper.SubscribeRemoteServer(remoteServer.ModuleExtensionObjects, EntityListOnPropertyChanged, EntityOnPropertyChanged);
                    }

                    // Adding raises CollectionChanged, which refreshes the combos, the name checks
                    // and the tooltips.
                    this._remoteServers.Add(remoteServer);
                    break;
                }
            }


        }

        /// <summary>
        /// Checks whether or not the selected device can be copied
        /// </summary>
        /// <returns>true if the selected device can be copied</returns>
        private bool CopyDeviceCommandCanExecute()
        {
            // Like delete, copy needs a selected device and the right to edit the configuration.
            return this._selectedRemoteServer != null && Context.ApplicationContext.CanEditConfiguration;
        }


        /// <summary>
        /// Duplicates the selected device
        /// </summary>
        private void CopyDeviceCommandExecute()
        {
            // The device is stored under this view model's clipboard key.
            // PasteDeviceCommandCanExecute and PasteDeviceCommandExecute read it back with the
            // same key.
            IoScannerVmHelper.CopyIoScannerDevice(this._selectedRemoteServer, SerialLineProtocolIoScannerClipboard);
        }

        /// <summary>
        /// Check if DeleteDeviceCommand can be executed
        /// </summary>
        /// <returns>true if the selected device can be deleted</returns>
        private bool DeleteDeviceCommandCanExecute()
        {
            // Delete is blocked when no device is selected, because the routine dereferences the
            // selection right away.
            return this._selectedRemoteServer != null && Context.ApplicationContext.CanEditConfiguration;
        }

        /// <summary>
        /// Deletes the selected device
        /// </summary>
        private void DeleteDeviceCommandExecute()
        {
            // The position is remembered before removal so the selection can move to the device
            // that takes its place. Example: deleting device 1 of 3 selects the former device 2,
            // now at index 1. Deleting the last device selects the new last one.
            int index = this._selectedRemoteServer.DeviceId;
            // Addresses are released and entity handlers detached while the device still holds its
            // module extension objects.
            this._selectedRemoteServer.RemoveDeviceAddresses();
            if (this._isSingleton && ModbusViewModelSingleton.MainInstance != null)
            {
                IoScannerVmHelper.UnSubscribeRemoteServer(this._selectedRemoteServer.ModuleExtensionObjects, this.EntityListOnPropertyChanged, this.EntityOnPropertyChanged);
            }

            // The device drops its own subscriptions before it leaves the list.
            this._selectedRemoteServer.UnsubscribeEvents();
            this._remoteServers.Remove(this._selectedRemoteServer);

            if (this._remoteServers.Count > 0)
            {
                // Assigned through the property, so for a singleton with a controller the view is
                // reloaded for the new selection.
                this.SelectedRemoteServer = index >= this._remoteServers.Count ? this._remoteServers.Last() : this._remoteServers[index];
            }

            // Every remaining device is renumbered to its new index, and drives get consecutive
            // %DRV numbers. Example: drives at positions 0, 2 and 3 after removal become %DRV0,
            // %DRV1 and %DRV2. Each drive counts the drives whose DeviceId is below its own, and
            // the earlier devices have already been renumbered in this loop.
            for (int i = 0; i < this._remoteServers.Count; i++)
            {
                RemoteServerViewModel remoteServer = this._remoteServers[i];
                remoteServer.UpdateDeviceIndex(i);
                remoteServer.DeviceId = i;
                remoteServer.Address = remoteServer.DeviceGeneralType == IoScannerDeviceType.EtherNetIPDrive ?
                    string.Format(@"%DRV{0}", this._remoteServers.Count(d => d.DeviceGeneralType == IoScannerDeviceType.EtherNetIPDrive && d.DeviceId < i)) : string.Empty;
            }

            // Announces a "Devices" change after the list has been renumbered.
            this.OnPropertyChanged("Devices");
        }

        /// <summary>
        /// Checks whether or not the clipboard device can be pasted
        /// </summary>
        /// <returns>true if the clipboard device can be pasted</returns>
        protected bool PasteDeviceCommandCanExecute()
        {
            // The clipboard is read on every CanExecute query, so availability follows whatever
            // device was last copied under this key.
            var remoteServer = IoScannerVmHelper.GetDeviceFromClipboard(SerialLineProtocolIoScannerClipboard);

            // The type check lets every paste through when IO scanning is on, and otherwise only
            // type 23. A bus coupler that gets past it is also limited by the bus-coupler rules.
            // Like copy and delete, this checks editing rights.
            if (Context.ApplicationContext.CanEditConfiguration && this._remoteServers.Count < ModbusViewModel.MaxDevices &&
                remoteServer != null)
            {
                // BusCouplers are pasted only with Ethernet modbus IOScanning
                if ((!this.IsTcpIoScanner && remoteServer.DeviceTypeId == 23) || this.IsTcpIoScanner)
                {
                    // Example: pasting a bus coupler when two are allowed and two are already
                    // listed is refused, because CanAddBusCoupler is false.
                    return !IoScannerVmHelper.IsBusCoupler(remoteServer.DeviceTypeName) || this.CanAddBusCoupler;
                }
            }

            return false;
        }

        /// <summary>
        /// Pastes the clipboard device if possible
        /// </summary>
        protected void PasteDeviceCommandExecute()
        {
            var remoteServer = IoScannerVmHelper.GetDeviceFromClipboard(SerialLineProtocolIoScannerClipboard);

            // Without TCP scanning, a type 23 device is pasted without channels, init requests or
            // reset variable. These are cleared on the object read from the clipboard before its
            // values are copied.
            if (!this.IsTcpIoScanner && remoteServer.DeviceTypeId == 23)
            {
                remoteServer.Channels.Clear();
                remoteServer.InitRequests.Clear();
                remoteServer.ResetVariable = string.Empty;
            }

            // Uses the same naming rule as adding: the resource text plus the count, increased
            // until the name is free, ignoring case.
            string deviceName = LocalizationResources.Device + @" " + this._remoteServers.Count;
            int countDevices = this._remoteServers.Count;
            while (this._remoteServers.Any(d => string.Equals(d.DeviceName, deviceName, StringComparison.OrdinalIgnoreCase)))
            {
                deviceName = LocalizationResources.Device + @" " + (++countDevices);
            }

            string address = string.Empty;
            IoScannerDeviceType type = IoScannerDeviceType.Unknown;
            // The general type is rebuilt from the clipboard data. Type ids 38 and 39 become a bus
            // coupler. Any device that carries an address becomes a drive, numbered after the
            // drives already listed. Everything else is Unknown. Example: with one drive present,
            // a pasted drive gets %DRV1.
            if (remoteServer.DeviceTypeId == 38 || remoteServer.DeviceTypeId == 39)
            {
                type = IoScannerDeviceType.EtherNetIPBusCoupler;
            }
            if (!string.IsNullOrEmpty(remoteServer.Address))
            {
                address = string.Format(@"%DRV{0}", this._remoteServers.Count(d => d.DeviceGeneralType == IoScannerDeviceType.EtherNetIPDrive));
                type = IoScannerDeviceType.EtherNetIPDrive;
            }
            // Built against the technical configuration of the CPU in the current project, read
            // through the context, not against the field set by the constructor.
            RemoteServerViewModel remoteServerViewModel = new RemoteServerViewModel(null, this._remoteServers.Count, Context.CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration)
                         {
                             DeviceId = this._remoteServers.Count,
                             DeviceName = deviceName,
                             Address = address,
                             DeviceTypeName = remoteServer.DeviceTypeName,
                             SlaveAddress = remoteServer.SlaveAddress,
                             ResponseTime = remoteServer.ResponseTime,
                             ResetVariable= remoteServer.ResetVariable,
                             DeviceGeneralType = type,
                             DeviceTypeId = remoteServer.DeviceTypeId,
                             InitRequestUnitId = remoteServer.InitRequestUnitId,
                             ChannelUnitId = remoteServer.ChannelUnitId
                         };

            // The catalog lookup may return null for an unknown type id. In that case the
            // NeedSoMove flag keeps its default.
            dynamic device = ServiceLocator.Current.GetInstance<ICatalogueService>().GetIoScannerDeviceFromDeviceTypeId(remoteServer.DeviceTypeId);
            if (device != null && ReflectionHelper.IsPropertyExist(device, "NeedSoMove"))
            {
                remoteServerViewModel.NeedSoMove = bool.Parse(device.NeedSoMove);
            }

            // As with adding, addresses are allocated only while TCP scanning is on.
            if (this.IsTcpIoScanner)
            {
                remoteServerViewModel.AddNewDeviceAddresses();
            }

            // The clipboard object, the new view model and the final name counter go to
            // IoScannerVmHelper.PasteIoScannerDevice before the device gets its handlers.
            IoScannerVmHelper.PasteIoScannerDevice(remoteServer, remoteServerViewModel, countDevices, 3);
            remoteServerViewModel.PropertyChanged += DeviceOnPropertyChanged;

            if (this._isSingleton && ModbusViewModelSingleton.MainInstance != null)
            {
                IoScannerVmHelper.SubscribeRemoteServer(remoteServerViewModel.ModuleExtensionObjects, EntityListOnPropertyChanged, EntityOnPropertyChanged);
            }

            // Adding raises CollectionChanged, as it does for a newly added device.
            this._remoteServers.Add(remoteServerViewModel);
        }
        #endregion

        #region IDataErrorInfo
        /// <summary>
        /// Return error text associated with given property
        /// (implements IDataErrorInfo)
        /// </summary>
        /// <param name="columnName">Property name</param>
        /// <returns>Error text</returns>
        public string this[string columnName]
        {
            get
            {
                // The Modbus mapping fields are checked only while mapping configuration is on.
                // With it off, these names fall through to the second switch and report no error.
                if (this.ModbusMappingConfigurationEnabled)
                {
                    int intValue;
                    switch (columnName)
                    {
                        case "UnitId":
                            // The unit ID must be integer text from 1 to 247. Examples: "0",
                            // "248", empty text and "abc" all give the range message, while "247"
                            // passes.
                            if (string.IsNullOrEmpty(this._unitId) || !int.TryParse(this._unitId, out intValue) || intValue < 1 || intValue > 247)
                            {
                                return string.Format(LocalizationResources.IntegerRangeErrorMsg, 1, 247);
                            }
                            break;
                        case "HoldingRegister":
                            // The bounds come from the min and max properties, which follow the
                            // technical configuration. Example: bounds of 100 and 199 reject 99
                            // and 200 and accept 150.
                            if (this._holdingRegister < this._minHoldingRegister || this._holdingRegister > this._maxHoldingRegister)
                            {
                                return string.Format(LocalizationResources.IntegerRangeErrorMsg, this._minHoldingRegister, this._maxHoldingRegister);
                            }
                            break;
                        case "InputRegister":
                            if (this._inputRegister < this._minInputRegister || this._inputRegister > this._maxInputRegister)
                            {
                                return string.Format(LocalizationResources.IntegerRangeErrorMsg, this._minInputRegister, this._maxInputRegister);
                            }
                            break;
                    }
                }

                switch (columnName)
                {
                    case "RemoteAddress":
                        // An empty remote address is not an error here. AddDeviceButtonTooltip
                        // reports it as required instead.
                        if (string.IsNullOrEmpty(this.RemoteAddress))
                        {
                            return string.Empty;
                        }
                        // Any non-empty result from the helper, which is called with true as its
                        // second argument, is replaced by one fixed format message.
                        if (!string.IsNullOrEmpty(IpAddressHelper.GetErrorOnIpAddress(RemoteAddress, true)))
                        {
                            return LocalizationResources.RemoteAddressInvalidFormat;
                        }
                        break;
                    // Every other property name has no checks outside the mapping block.
                    default:
                        return string.Empty;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets an error message indicating what is wrong with this object (implements IDataErrorInfo)
        /// </summary>
        public string Error
        {
            get
            {
                // Joins the three mapping messages and each device's own Error text. The
                // remote-address check is not included, so text typed in the address field does
                // not make the editor invalid.
                return this["UnitId"] + this["HoldingRegister"] + this["InputRegister"] + this._remoteServers.Aggregate(string.Empty, (s, remoteServer) => s + remoteServer.Error);
            }
        }
        #endregion

        /// <summary>
        /// Is this view model has pending change
        /// </summary>
        public bool DeepDirty
        {
            // The view model counts as dirty if it is dirty itself or any of its devices is.
            get { return base.Dirty || this._remoteServers.Any(e => e.DeepDirty); }
        }

        /// <summary>
        /// Method to save view model into modules (called by entities controller)
        /// </summary>
        public void SaveCurrentViewModel()
        {
            var rs = this._remoteServers.Cast<IoScannerDeviceViewModel>();
            // The device check is skipped only while UpdateModbus saves. A normal save that fails
            // the check returns without writing anything and without reloading.
            if (!this._bypassSave)
            {
                // The check receives every device together with the technical configuration, so
                // limits that span several devices can block the save.
                if (!IoScannerVmHelper.CheckIoScannerVm(rs, this._technicalConfiguration))
                {
                    return;
                }
            }


            // Save module entity
            this._source.ModbusServerEnabled = this._modbusMappingEnabled;
            // The editor values are copied into the entity field by field. No range check is
            // repeated here.
            this._source.HoldingRegister = this._holdingRegister;
            this._source.InputRegister = this._inputRegister;
            this._source.IpMasterAddress = this._ipMasterAddress;
            this._source.SlavePort = this._slavePort;
            this._source.Timeout = this._timeout;
            int testInt;
            // Unit ID text that is empty or not an integer is stored as null. Example: "12" is
            // stored as 12, and empty text as null.
            if (int.TryParse(_unitId, out testInt))
            {
                this._source.UnitId = testInt;
            }
            else
            {
                this._source.UnitId = null;
            }

            this._source.UseTimeout = this._useTimeout;
            // Devices are written with DeviceIoScannerFactory building each entity. The
            // controller's attached view is passed as an IModuleEditorView when a controller
            // exists, and null otherwise.
            IoScannerVmHelper.SaveIoScannerEntity(this._source, rs, this._controller != null ? this._controller.AttachedView as IModuleEditorView : null, this.DeviceIoScannerFactory);

            // Update modbus mapping objects in PLC
            PlcHelper.UpdateModbusMappingObjects(this._cpuDevice);
            // The program is validated after the PLC mapping objects are updated, so validation
            // sees the new configuration.
            ServiceLocator.Current.GetInstance<Services.Program.IProgramValidationService>().RunMainValidation();

            // Set instance clean
            CleanCurrentViewModel();
        }

        /// <summary>
        /// Converts one device view model into a RemoteServer entity for SaveIoScannerEntity. The
        /// argument must be a RemoteServerViewModel. Its slave address is normalised and written
        /// back to the view model before the fields are copied.
        /// </summary>
        public Entities.PLCObjects.SerialLine.SerialLineIoScannerDeviceEntity DeviceIoScannerFactory(IoScannerDeviceViewModel device)
        {
            var remoteServer = device as RemoteServerViewModel;
            remoteServer.SlaveAddress = IpAddressHelper.RemoveUnwantedZeroOnIpAddressString(remoteServer.SlaveAddress);
            // Device
            RemoteServer deviceSerial = new RemoteServer(device.ModuleExtensionObjects)
                    {
                        DeviceId = remoteServer.DeviceId,
                        Name = remoteServer.DeviceName,
                        Address = remoteServer.Address,
                        DeviceGeneralType = remoteServer.DeviceGeneralType,
                        DeviceTypeName = remoteServer.DeviceTypeName,
                        DeviceTypeId = remoteServer.DeviceTypeId,
                        SlaveAddress = remoteServer.SlaveAddress,
                        ResponseTime = remoteServer.ResponseTime,
                        ResetVariable = remoteServer.ResetVariable,
                        InitRequestUnitId = remoteServer.InitRequestUnitId,
                        ChannelUnitId = remoteServer.ChannelUnitId
                    };
            return deviceSerial;
        }

        /// <summary>
        /// Exit edit environment without saving change
        /// </summary>
        public void CleanCurrentViewModel()
        {
            // While this flag is set, SelectedRemoteServer does not notify as the list is torn
            // down and rebuilt.
            this._isCleaning = true;
            // Loaded first because its setter overwrites the unit ID. UnitId is loaded further
            // down, so the stored value wins.
            this.ModbusMappingEnabled = this._source.ModbusServerEnabled;
            this.HoldingRegister = this._source.HoldingRegister;
            this.InputRegister = this._source.InputRegister;
            this.IpMasterAddress = this._source.IpMasterAddress;
            this.SlavePort = this._source.SlavePort;
            // This first assignment can be rejected by the range check, for example 0 while
            // UseTimeout is still on. The assignment after UseTimeout covers that case.
            this.Timeout = this._source.Timeout;
            // A missing unit ID becomes empty text. The indexer reports empty text as out of range
            // when mapping configuration is on.
            this.UnitId = this._source.UnitId.HasValue ? this._source.UnitId.ToString() : string.Empty;
            this.UseTimeout = this._source.UseTimeout;
            // The UseTimeout setter resets the timeout to 0 or 2 when the flag changes, so this
            // second assignment restores the stored value. Example: with UseTimeout true and
            // Timeout 5 stored while the editor had timeout off, the setter writes 2 and this line
            // brings back 5.
            this.Timeout = this._source.Timeout;
            // The field is written directly, so none of the setter's validity check, prompt or
            // device removal runs while loading.
            this._isTcpIoScanner = this._source.IsIoScanner;
            // The handlers of the old device view models are detached before the list is cleared,
            // so those objects stop calling into this instance.
            foreach (var item in this._remoteServers)
            {
                item.PropertyChanged -= this.DeviceOnPropertyChanged;
                if (this._isSingleton && ModbusViewModelSingleton.MainInstance != null)
                {
                    IoScannerVmHelper.UnSubscribeRemoteServer(item.ModuleExtensionObjects, this.EntityListOnPropertyChanged, this.EntityOnPropertyChanged);
                }
            }
            // Clearing raises CollectionChanged once, and each Add below raises it again.
            this._remoteServers.Clear();

            var cManager = ServiceLocator.Current.GetInstance<Catalog.ServicesCatalog.ICatalogueService>();
            // Only RemoteServer entities among the stored devices are rebuilt. Each keeps its
            // stored DeviceId as its index.
            foreach (var device in this._source.Devices.OfType<RemoteServer>())
            {
                var remoteServer = new RemoteServerViewModel(device, device.DeviceId, this._technicalConfiguration)
                {
                    DeviceName = device.Name,
                    Address = device.Address,
                    DeviceGeneralType = device.DeviceGeneralType,
                    DeviceTypeName = device.DeviceTypeName,
                    DeviceTypeId = device.DeviceTypeId,
                    SlaveAddress = device.SlaveAddress,
                    ResponseTime = device.ResponseTime,
                    ResetVariable = device.ResetVariable,
                    InitRequestUnitId = device.InitRequestUnitId,
                    ChannelUnitId = device.ChannelUnitId
                };

                // Reads the same optional catalog flag as adding does. The lookup may return null
                // when the catalog does not know the type id.
                dynamic serialDevice = cManager.GetIoScannerDeviceFromDeviceTypeId(device.DeviceTypeId);
                if (serialDevice != null && ReflectionHelper.IsPropertyExist(serialDevice, "NeedSoMove"))
                {
                    remoteServer.NeedSoMove = bool.Parse(serialDevice.NeedSoMove);
                }

                remoteServer.PropertyChanged += this.DeviceOnPropertyChanged;

                // Numeric entity fields become invariant-culture text for editing. Each rebuilt
                // item is marked clean, so loading does not count as a change.
                foreach (var initRequestEntity in device.InitRequests)
                {
                    var initRequest = new IoScannerInitRequestViewModel()
                                      {
                                          RequestId = initRequestEntity.RequestId,
                                          AccessType = initRequestEntity.AccessType,
                                          Offset = initRequestEntity.Offset,
                                          Length = initRequestEntity.Length.ToString(CultureInfo.InvariantCulture),
                                          InitializationValue = initRequestEntity.InitializationValue,
                                          Comment = initRequestEntity.Comment,
                                          CanEditInitRequest = initRequestEntity.CanEditInitRequest
                                      };
                    initRequest.SetClean();
                    remoteServer.InitRequestsAssistantViewModel.InitRequests.Add(initRequest);
                }

                foreach (var channelEntity in device.Channels)
                {
                    var channelViewModel = new IoScannerChannelAdvancedAssistantViewModel()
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
                    // The channel wrapper and its assistant view model are both marked clean. The
                    // wrapper takes the stored channel id.
                    var channel = new IoScannerChannelViewModel(channelEntity.ChannelId, channelViewModel);
                    channelViewModel.SetClean();
                    channel.SetClean();
                    remoteServer.ChannelsAssistantViewModel.Channels.Add(channel);
                }

                // Addresses are set up from the entity only after the channels and init requests
                // exist. The device and its two assistants are then marked clean.
                remoteServer.InitializeAddresses(this._source);

                remoteServer.InitRequestsAssistantViewModel.SetClean();
                remoteServer.ChannelsAssistantViewModel.SetClean();
                remoteServer.SetClean();

                // Entity handlers are attached only for the singleton while a main instance
                // exists, the same rule that adding and pasting follow.
                if (this._isSingleton && ModbusViewModelSingleton.MainInstance != null)
                {
                    IoScannerVmHelper.SubscribeRemoteServer(remoteServer.ModuleExtensionObjects, EntityListOnPropertyChanged, EntityOnPropertyChanged);
                }

                this._remoteServers.Add(remoteServer);
            }

            // Cleared before SetClean, so later selection changes notify again.
            this._isCleaning = false;

            // Set instance clean
            SetClean();
        }

        /// <summary>
        /// Gets a value indicating whether this object is valid or not.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // Valid when Error is empty, meaning no mapping range error and no device error.
                // The remote-address check does not count.
                return string.IsNullOrEmpty(this.Error);
            }
        }

        #region IReleaseEvent Members

        /// <summary>
        /// Unsubscribe property changed event
        /// </summary>
        public void UnsubscribeEvent()
        {
            // Detaches each handler the constructor attached, plus each device's rename handler.
            // Device entity handlers are detached by Cleanup instead.
            if (this._source != null)
            {
                this._source.PropertyChanged -= OnSourcePropertyChanged;
            }

            if (this._technicalConfiguration != null)
            {
                this._technicalConfiguration.PropertyChanged -= OnTechnicalConfigurationPropertyChanged;
            }

            if (this._cpuDevice != null)
            {
                this._cpuDevice.EthernetConfiguration.PropertyChanged -= this.OnEthernetEntityPropertyChanged;
            }

            // After this, list changes no longer refresh the combos or the name checks.
            this._remoteServers.CollectionChanged -= CollectionChanged;

            foreach (var d in this._remoteServers)
            {
                d.PropertyChanged -= this.DeviceOnPropertyChanged;
            }
            this.Context.CurrentProject.NewProjectReLoaded -= this.CurrentProjectOnNewProjectReLoaded;
            this.PropertyChanged -= this.OnPropertyChanged;
        }

        #endregion

        /// <summary>
        /// Called by the entity property handler to push this view model back into the entity.
        /// Nothing happens while IoScannerVmHelper.ongoing is set.
        /// </summary>
        internal void UpdateModbus()
        {
            if (!IoScannerVmHelper.ongoing)
            {
                var rs = this._remoteServers.Cast<IoScannerDeviceViewModel>();
                // The devices are first matched against the entity's device list. They are then
                // saved with the device check bypassed, so the write is not refused, and
                // _bypassSave is reset right after.
                IoScannerVmHelper.UpdateLine(rs, this._source.Devices);

                this._bypassSave = true;
                this.SaveCurrentViewModel();
                this._bypassSave = false;
                // After saving, the whole hardware configuration is checked for offline state.
                ServiceLocator.Current.GetInstance<IHardwareErrorManagementService>().CheckHardwareConfigurationOffline();
            }
        }

        /// <summary>
        /// Detaches the entity handlers from every device and sets _isCleanup, after which
        /// selecting a device no longer asks the controller to reload.
        /// </summary>
        internal void Cleanup()
        {
            this._isCleanup = true;
            foreach (var rs in this._remoteServers)
            {
                IoScannerVmHelper.UnSubscribeRemoteServer(rs.ModuleExtensionObjects, this.EntityListOnPropertyChanged, this.EntityOnPropertyChanged);
            }
        }
    }
}
