/*
 * Edits the settings of one serial-line port of a device and holds the pending baud, parity, data
 * bits, stop bits, medium, polarization and protocol in fields. SaveCurrentViewModel copies those
 * fields into the SerialLineEntity, and CleanCurrentViewModel reloads them from it. After each
 * load, InitializeFromCatalog and ManageDefaultParametersValues derive the enable flags from the
 * device's catalog entry and from the defaults of the modem or cartridge. Changing Protocol sets
 * off a chain of steps: data bits, catalog enables, modem defaults and then forced polarization.
 * The view model listens to the entity for PhysicalMedium changes, ignores them while
 * _isSavingPhysicalMedium is set, and stops listening in UnsubscribeEvent. Whether Display and
 * IoScanner can be chosen is computed from the current project on each read.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    #region Using

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;

    using Microsoft.Practices.Prism;
    using Microsoft.Practices.ServiceLocation;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers;
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
    using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
    using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

    using BaseSerialLineEntity = Entities.PLCObjects.SerialLine.BaseSerialLineEntity;
    using Device = JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog.Device;

    #endregion

    /// <summary>
    /// SerialLine ViewModel
    /// </summary>
    public class SerialLineViewModel : SerialLineProtocolBaseViewModel, IReleaseEvent
    {
        #region Private Members

        private Baud _baud;

        private Parity _parity;

        private DataBits _dataBits;

        private StopBits _stopBits;

        private PhysicalMedium _physicalMedium;

        private Protocol _protocol;

        /// <summary>
        /// Polarization options copied from the device's catalog entry in the constructor. The
        /// setter and converters only pick items from this list, so a value the catalog lacks ends
        /// up as null.
        /// </summary>
        private readonly ObservableCollection<DynamiqueEnumType> _polarizations;

        private DynamiqueEnumType _selectedPolarization;

        private bool _dataBitEnabled;

        private bool _isRs485ButtonEnabled;

        private bool _isRs232ButtonEnabled;

        private bool _isPolarizationEnabled;

        private bool _isBaudEnabled;

        private bool _isParityEnabled;

        private bool _isStopBitsEnabled;

        private bool _isTransmissionModeEnabled;

        /// <summary>
        /// Device whose port is edited. It is compared by reference with the project's CPU and
        /// cartridges to tell which serial line this panel is.
        /// </summary>
        private readonly DeviceObject _device;

        private readonly SerialLineEntity _serialLineEntity;

        /// <summary>
        /// Port index on the device. The code treats ports 1 and 2 specially and compares the index
        /// with the catalog's serial-line count.
        /// </summary>
        private readonly int _portNumber;

        private readonly ICatalogueService _catalogService;

        /// <summary>
        /// Catalog entry for the device's reference, looked up once in the constructor. It drives
        /// the enable flags, the default values and the medium rules.
        /// </summary>
        private readonly Device _catalogItem;

        /// <summary>
        /// Modem references offered when Protocol is Display, filled by UpdateDisplaysList. Its
        /// first entry becomes the default display.
        /// </summary>
        private readonly ObservableCollection<string> _displaysList;

        /// <summary>
        /// True only while SaveCurrentViewModel writes PhysicalMedium to the entity, so
        /// OnSerialLinePropertyChanged skips that write.
        /// </summary>
        private bool _isSavingPhysicalMedium;

        public ObservableCollection<string> DisplaysList
        {
            get
            {
                return _displaysList;
            }
        }

        /// <summary>
        /// Gets or sets for the Baud property
        /// </summary>
        public Baud Baud
        {
            get
            {
                return _baud;
            }
            set
            {
                if (_baud != value)
                {
                    _baud = value;
                    OnPropertyChanged("Baud");
                }
            }
        }

        /// <summary>
        /// Gets or sets for the Parity property
        /// </summary>
        public Parity Parity
        {
            get
            {
                return _parity;
            }
            set
            {
                if (_parity != value)
                {
                    _parity = value;
                    OnPropertyChanged("Parity");
                }
            }
        }

        /// <summary>
        /// Gets or sets for the DataBits property
        /// </summary>
        public DataBits DataBits
        {
            get
            {
                return _dataBits;
            }
            set
            {
                if (_dataBits != value)
                {
                    _dataBits = value;
                    OnPropertyChanged("DataBits");
                }
            }
        }

        /// <summary>
        /// Gets or sets for the StopBits property
        /// </summary>
        public StopBits StopBits
        {
            get
            {
                return _stopBits;
            }
            set
            {
                if (_stopBits != value)
                {
                    _stopBits = value;
                    OnPropertyChanged("StopBits");
                }
            }
        }

        /// <summary>
        /// Gets or sets for the PhysicalMedium property
        /// </summary>
        public PhysicalMedium PhysicalMedium
        {
            get
            {
                return _physicalMedium;
            }

            set
            {
                // RS-232 pins polarization to the option whose Value is 0 and locks it. Any other
                // medium re-enables the choice only when the catalog offers more than one option.
                // Setting the current medium again does nothing.
                if (_physicalMedium != value)
                {
                    _physicalMedium = value;

                    if (_physicalMedium == PhysicalMedium.Rs232)
                    {
                        SelectedPolarization = _polarizations.FirstOrDefault(p => p.Value == 0);

                        IsPolarizationEnabled = false;
                    }
                    else
                    {
                        IsPolarizationEnabled = _polarizations.Count > 1;
                    }

                    OnPropertyChanged("PhysicalMedium");
                }
            }
        }

        /// <summary>
        /// Gets or sets for the Protocol property
        /// </summary>
        public Protocol Protocol
        {
            get
            {
                return _protocol;
            }

            set
            {
                if (_protocol != value)
                {
                    _protocol = value;
                    OnPropertyChanged("Protocol");
                }

                // Unlike the other setters, everything from here runs on every assignment, even of
                // the current value. Re-selecting a protocol therefore re-applies data bits,
                // catalog enables, defaults and polarization.
                switch (_protocol)
                {
                    case Protocol.ModbusRtu:
                        // Data bits follow the transmission mode already stored in the entity, not
                        // a pending one. ModbusRtu with stored mode Ascii gives D7, any other mode
                        // gives D8, and either way the field is locked.
                        DataBits = _serialLineEntity.ModbusEntity.TransmissionMode == TransmissionMode.Ascii
                                       ? DataBits.D7
                                       : DataBits.D8;

                        DatabitEnabled = false;
                        break;
                    // ASCII is the only protocol that lets the user pick the data bits, starting
                    // from D8.
                    case Protocol.Ascii:
                        DataBits = DataBits.D8;
                        DatabitEnabled = true;
                        break;
                    case Protocol.Display:
                        DataBits = DataBits.D8;
                        DatabitEnabled = false;
                        break;
                    case Protocol.IoScanner:
                        DataBits = _serialLineEntity.IoScannerEntity.TransmissionMode == TransmissionMode.Ascii
                                       ? DataBits.D7
                                       : DataBits.D8;

                        DatabitEnabled = false;
                        break;
                }

                // Resets every enable flag to its catalog state first, so the access rules applied
                // by the next call start from the same base each time.
                InitializeFromCatalog();

                // Defaults come from the first display entry for Display and from the first
                // ModemList entry otherwise, not from the stored modem; First throws on an empty
                // list. If those defaults name a different Protocol, this setter is re-entered
                // once with it, and the inner pass finds the protocol equal and does not recurse
                // again.
                ManageDefaultParametersValues(
                    false,
                    value == Protocol.Display
                        ? _displaysList.First()
                        : ModemList.First());

                // Runs last, so the forced polarization overrides any Polarization default applied
                // just before.
                ForcePolarization();
            }
        }

        /// <summary>
        /// Gets for the Polarizations property
        /// </summary>
        public ObservableCollection<DynamiqueEnumType> Polarizations
        {
            get
            {
                return _polarizations;
            }
        }

        /// <summary>
        /// Gets or sets for the SelectedPolarization property
        /// </summary>
        public DynamiqueEnumType SelectedPolarization
        {
            get
            {
                return _selectedPolarization;
            }

            set
            {
                if (_selectedPolarization != value)
                {
                    // Swaps the incoming object for the list item with the same Name, so bindings
                    // always see an element of Polarizations. Null, or a name not in the list,
                    // stores null. For example, a value named "Yes" maps to the catalog's own
                    // "Yes" item.
                    _selectedPolarization = value == null ? null : Polarizations.Any(s => s.Name == value.Name) ? Polarizations.FirstOrDefault(s => s.Name == value.Name) : null;
                    OnPropertyChanged("SelectedPolarization");
                }
            }
        }

        /// <summary>
        /// Gets or sets the display dataBit enable
        /// </summary>
        public bool DatabitEnabled
        {
            get
            {
                return _dataBitEnabled;
            }

            set
            {
                if (_dataBitEnabled != value)
                {
                    // The enable flags raise OnCleanPropertyChanged, while the edited values above
                    // raise OnPropertyChanged.
                    _dataBitEnabled = value;
                    OnCleanPropertyChanged("DatabitEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets Radio Button Rs232 Enable / Disable.
        /// </summary>
        public bool IsRs232ButtonEnabled
        {
            get
            {
                return _isRs232ButtonEnabled;
            }

            set
            {
                if (value != _isRs232ButtonEnabled)
                {
                    _isRs232ButtonEnabled = value;
                    OnCleanPropertyChanged("IsRs232ButtonEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets Radio Button Rs485 Enable / Disable.
        /// </summary>
        public bool IsRs485ButtonEnabled
        {
            get
            {
                return _isRs485ButtonEnabled;
            }

            set
            {
                if (value != _isRs485ButtonEnabled)
                {
                    _isRs485ButtonEnabled = value;
                    OnCleanPropertyChanged("IsRs485ButtonEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets polarization Enable / Disable.
        /// </summary>
        public bool IsPolarizationEnabled
        {
            get
            {
                return _isPolarizationEnabled;
            }

            set
            {
                if (_isPolarizationEnabled != value)
                {
                    _isPolarizationEnabled = value;
                    OnCleanPropertyChanged("IsPolarizationEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets Baud Enable / Disable
        /// </summary>
        public bool IsBaudEnabled
        {
            get
            {
                return _isBaudEnabled;
            }

            set
            {
                if (value != _isBaudEnabled)
                {
                    _isBaudEnabled = value;
                    OnCleanPropertyChanged("IsBaudEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets Parity Enable / Disable
        /// </summary>
        public bool IsParityEnabled
        {
            get
            {
                return _isParityEnabled;
            }

            set
            {
                if (value != _isParityEnabled)
                {
                    _isParityEnabled = value;
                    OnCleanPropertyChanged("IsParityEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets StopBits Enable / Disable
        /// </summary>
        public bool IsStopBitsEnabled
        {
            get
            {
                return _isStopBitsEnabled;
            }

            set
            {
                if (value != _isStopBitsEnabled)
                {
                    _isStopBitsEnabled = value;
                    OnCleanPropertyChanged("IsStopBitsEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets for the IsTransmissionModeEnabled property
        /// </summary>
        public bool IsTransmissionModeEnabled
        {
            get
            {
                return _isTransmissionModeEnabled;
            }
            set
            {
                if (_isTransmissionModeEnabled != value)
                {
                    _isTransmissionModeEnabled = value;
                    OnCleanPropertyChanged("IsTransmissionModeEnabled");
                }
            }
        }

        /// <summary>
        /// Gets for the EnableDisplayProtocolString property
        /// </summary>
        public string EnableDisplayProtocolString
        {
            get
            {
                // Returns the first reason Display is unavailable, checked in this order: the
                // management level lacks modem support, the device is not the project CPU or the
                // port is not 1, or the CPU entry is Xintu. An empty string means allowed; for
                // example, CPU port 2 gives DisplaySupportedSL1's message DisplayNotSupportedSL1.
                if (!Supports.SupportsModem(
                    SoMachineBasicContext.Instance.CurrentProject.ManagementLevel))
                {
                    return LocalizationResources.DisplayNotSupportedFuncLevel;
                }

                if (_device != SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu ||
                    _portNumber != 1)
                {
                    return LocalizationResources.DisplayNotSupportedSL1;
                }

                if (_catalogItem.IsXintuCpu())
                {
                    return LocalizationResources.DisplayNotSupportedXintu;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets for the EnableDisplayProtocol property
        /// </summary>
        public bool EnableDisplayProtocol
        {
            get
            {
                // Display is offered exactly when the reason string is empty, and the string is
                // recomputed from the project on every read.
                return string.IsNullOrEmpty(EnableDisplayProtocolString);
            }
        }

        /// <summary>
        /// Gets for the EnableIoScannerProtocolString property
        /// </summary>
        public string EnableIoScannerProtocolString
        {
            get
            {
                var projectDescriptor = SoMachineBasicContext.Instance.CurrentProject;
                if (!Supports.SupportsSerialIoScanner(projectDescriptor.ManagementLevel)) 
                {
                    return LocalizationResources.IoScannerNotSupportedFuncLevel;
                }

                var plcEntity = projectDescriptor.HardwareConfiguration.Plc;
                var isCpuSl1IoScannable = plcEntity.SerialLineConfiguration.Protocol ==
                    Protocol.IoScanner;
                var isCpuSl2IoScannable = plcEntity.Cpu.AdditionalSerialLineConfiguration != null &&
                    plcEntity.Cpu.AdditionalSerialLineConfiguration.Protocol == Protocol.IoScanner;
                var isCartrige1Iscannable = plcEntity.Cartridge1 != null &&
                    plcEntity.Cartridge1.AdditionalSerialLineConfiguration != null &&
                    plcEntity.Cartridge1.AdditionalSerialLineConfiguration.Protocol ==
                        Protocol.IoScanner;
                var isCartrige2IsScannable = plcEntity.Cartridge2 != null &&
                    plcEntity.Cartridge2.AdditionalSerialLineConfiguration != null &&
                    plcEntity.Cartridge2.AdditionalSerialLineConfiguration.Protocol ==
                        Protocol.IoScanner;

                // EthernetConfiguration is read only when the CPU has Ethernet, because &&
                // short-circuits.
                var isEthernetNetworkScanned = plcEntity.Cpu.HasEthernet &&
                    plcEntity.Cpu.EthernetConfiguration.ModbusTcpSlave.IsIoScanner;

                var isAllowedToPerformASerialLineIoScan =
                    (_device == plcEntity.Cpu && _portNumber == 1
                    && !(isCpuSl2IoScannable || isCartrige1Iscannable
                    || isCartrige2IsScannable) && !isEthernetNetworkScanned)
                    || (_device == plcEntity.Cpu && _portNumber == 2
                    && !(isCpuSl1IoScannable || isCartrige1Iscannable
                    || isCartrige2IsScannable) && !isEthernetNetworkScanned)
                    || (_device == plcEntity.Cartridge1
                    && !(isCpuSl1IoScannable || isCpuSl2IoScannable
                    || isCartrige2IsScannable) && !isEthernetNetworkScanned)
                    || (_device == plcEntity.Cartridge2
                    && !(isCpuSl1IoScannable || isCpuSl2IoScannable
                    || isCartrige1Iscannable) && !isEthernetNetworkScanned);

                if (!isAllowedToPerformASerialLineIoScan)
                {
                    return LocalizationResources.IoScannerAlreadyExists;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets for the EnableIoScannerProtocol property
        /// </summary>
        public bool EnableIoScannerProtocol
        {
            get
            {
                return string.IsNullOrEmpty(EnableIoScannerProtocolString);
            }
        }

        #endregion
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the SerialLineViewModel class.
        /// </summary>
        /// <param name="device">The device</param>
        /// <param name="source">seriallineEntity source</param>
        /// <param name="portNumber">portNumber</param>
        /// <param name="currentManagementLevel">The management level</param>
        public SerialLineViewModel(DeviceObject device, SerialLineEntity source, int portNumber, ManagementLevel currentManagementLevel)
            : base(device, source, currentManagementLevel, false)
        {
            // These fields are assigned before UpdateDisplaysList and CleanCurrentViewModel
            // because both read _device, _catalogItem, _polarizations and _serialLineEntity.
            _device = device;
            _serialLineEntity = source;
            _portNumber = portNumber;
            _polarizations = new ObservableCollection<DynamiqueEnumType>();
            _catalogService = ServiceLocator.Current.GetInstance<ICatalogueService>();
            _catalogItem = _catalogService.GetCatalogueItem(_device.Reference);
            _polarizations.Clear();
            _polarizations.AddRange(_catalogItem.SupportedPolarizations);
            _displaysList = new ObservableCollection<string>();
            UpdateDisplaysList(currentManagementLevel);
            // Loads the pending values from the entity before the handler is attached, so medium
            // writes made during this first load do not reach OnSerialLinePropertyChanged.
            CleanCurrentViewModel();
            ((INotifyPropertyChanged)_serialLineEntity).PropertyChanged += OnSerialLinePropertyChanged;
        }

        /// <summary>
        /// A medium change on the entity, for example from UpdateSerialLinePhysicalMedium,
        /// re-applies the default values of the stored modem and overwrites the panel values.
        /// The copy of the panel medium during save does not re-apply them.
        /// </summary>
        private void OnSerialLinePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PhysicalMedium" && !_isSavingPhysicalMedium)
            {
                // Passes false so the stored modem's defaults overwrite the values, not only the
                // enable flags.
                ManageDefaultParametersValues(false, _serialLineEntity.ModemReference);
            }
        }
        #endregion

        #region Public Methods

        public bool HasChangedFromDisplayProtocolToOther()
        {
            // Compares the saved protocol with the pending one. It is true only when the entity
            // holds Display and the panel has picked something else, so it is meaningful before
            // SaveCurrentViewModel.
            return _serialLineEntity.Protocol == Protocol.Display && !(_protocol == Protocol.Display);
        }

        public bool HasChangedFromIoScannerProtocolToOther()
        {
            // Also requires an IoScannerEntity with at least one device. A null entity or an empty
            // device list gives false even when leaving IoScanner.
            return _serialLineEntity.Protocol == Protocol.IoScanner
                && _protocol != Protocol.IoScanner && (_serialLineEntity.IoScannerEntity != null &&
                _serialLineEntity.IoScannerEntity.Devices.Count > 0);
        }

        #endregion

        #region Private Methods

        private void UpdateDisplaysList(ManagementLevel currentManagementLevel)
        {
            // Rebuilt in place, so anything bound to DisplaysList keeps the same collection
            // instance.
            _displaysList.Clear();
            _displaysList.AddRange(PlcHelper.GetModemReferences(currentManagementLevel, _device.Reference, true));
        }

        /// <summary>
        /// initialization based upon catalog definitions
        /// </summary>
        private void InitializeFromCatalog()
        {
            // Every flag first goes back to enabled. Baud, Parity, StopBits and TransmissionMode
            // stay enabled here and are narrowed only by ManageDefaultParametersValues.
            IsBaudEnabled = true;
            IsParityEnabled = true;
            IsStopBitsEnabled = true;
            IsPolarizationEnabled = true;
            IsRs232ButtonEnabled = true;
            IsRs485ButtonEnabled = true;
            IsTransmissionModeEnabled = true;

            int colSerialLinesNumber = _catalogItem.GetSerialLineNumber();
            bool enableRs232 = true;
            bool enableRs485 = true;

            // The medium checks apply only when the port is within the catalog's serial-line
            // count. A medium stays offered when some supported medium's name contains "232" or
            // "485". Example: port 1 on an entry that lists only an RS-485 medium disables the
            // RS-232 button.
            if (_portNumber <= colSerialLinesNumber)
            {
                if (_catalogItem.SupportedPhysicalMediums.Find(pm => pm.Name.Contains("232")) == null)
                {
                    enableRs232 = false;
                }

                if (_catalogItem.SupportedPhysicalMediums.Find(pm => pm.Name.Contains("485")) == null)
                {
                    enableRs485 = false;
                }
            }

            // Port 2 replaces the RS-232 result: it is allowed only when the catalog lists exactly
            // one serial line. With two lines, port 2 loses RS-232 even if it is supported. With
            // one line, RS-232 is on, since the check above was skipped because 2 > 1.
            if (_portNumber == 2)
            {
                enableRs232 = colSerialLinesNumber == 1;
            }

            IsRs232ButtonEnabled = enableRs232;
            IsRs485ButtonEnabled = enableRs485;

            // Polarization is a choice only when the catalog has at least two options; callers
            // lock it again for RS-232.
            IsPolarizationEnabled = _polarizations.Count > 1;
        }

        /// <summary>
        ///  Manage the connection representation.
        /// </summary>
        /// <param name="isFromInitialize">
        /// to specify If its from initialize.
        /// </param>
        /// <param name="modemReference">
        /// get the modem reference.
        /// </param>
        private void ManageDefaultParametersValues(bool isFromInitialize, string modemReference)
        {
            Device connectionDevice;

            // Defaults come from three places. A CPU port other than 2 uses the modem's catalog
            // entry, and a cartridge uses its own entry. Any other device returns at once, leaving
            // values and flags as they are.
            if ((_catalogItem.IsCpu() || _catalogItem.IsXintuCpu()) && _portNumber != 2)
            {
                connectionDevice = _catalogService.GetCatalogueItem(modemReference);
            }
            else if (_catalogItem.IsCartridge())
            {
                connectionDevice = _catalogItem;
            }
            else
            {
                return;
            }

            // A modem reference with no catalog entry, or an entry with no defaults, changes
            // nothing.
            if (connectionDevice != null && connectionDevice.DefaultSerialLineValues.Count > 0)
            {
                // Entries are applied in list order and unknown names are ignored. With
                // isFromInitialize true only the enable flags change, which keeps the values
                // CleanCurrentViewModel loaded from the entity. Each flag follows IsValueEditable
                // on the entry's Access.
                foreach (PropertyValueAccess propertyValueAccess in connectionDevice.DefaultSerialLineValues)
                {
                    switch (propertyValueAccess.Name)
                    {
                        case "Bauds":
                            if (!isFromInitialize)
                            {
                                Baud = BaudValueConverter(propertyValueAccess.Value);
                            }

                            IsBaudEnabled = IsValueEditable(propertyValueAccess.Access);
                            break;
                        case "Parity":
                            if (!isFromInitialize)
                            {
                                Parity = ParityValueConverter(propertyValueAccess.Value);
                            }

                            IsParityEnabled = IsValueEditable(propertyValueAccess.Access);
                            break;
                        case "StopBit":
                            if (!isFromInitialize)
                            {
                                StopBits = StopBitsValueConverter(propertyValueAccess.Value);
                            }

                            IsStopBitsEnabled = IsValueEditable(propertyValueAccess.Access);
                            break;
                        case "Polarization":
                            if (!isFromInitialize)
                            {
                                SelectedPolarization = PolarizationValueConvert(propertyValueAccess.Value);
                            }

                            IsPolarizationEnabled = IsValueEditable(propertyValueAccess.Access);
                            break;
                        case "PhysicalMedium":
                            var physicalMedium = PhysicalMediumValueConverter(propertyValueAccess.Value);
                            if (!isFromInitialize)
                            {
                                // Going through the setter also applies the RS-232 polarization
                                // rule, so a later Polarization entry in the list wins over it,
                                // while an earlier one is overridden.
                                PhysicalMedium = physicalMedium;
                            }

                            // A non-editable medium default locks both radio buttons, so the
                            // medium cannot be switched. An unrecognized medium string falls back
                            // to the current medium here.
                            if (physicalMedium == PhysicalMedium.Rs232)
                            {
                                IsRs232ButtonEnabled = IsValueEditable(propertyValueAccess.Access);
                                if (!IsRs232ButtonEnabled)
                                {
                                    IsRs485ButtonEnabled = false;
                                }
                            }
                            else if (physicalMedium == PhysicalMedium.Rs485)
                            {
                                IsRs485ButtonEnabled = IsValueEditable(propertyValueAccess.Access);
                                if (!IsRs485ButtonEnabled)
                                {
                                    IsRs232ButtonEnabled = false;
                                }
                            }

                            break;
                        case "Protocol":
                            var protocol = ProtocolValueConverter(propertyValueAccess.Value);
                            // The inequality check keeps the Protocol setter from being re-entered
                            // when the default already matches. When it differs, the setter's full
                            // chain runs in the middle of this loop.
                            if (!isFromInitialize && protocol != _protocol)
                            {
                                Protocol = protocol;
                            }

                            // The Protocol entry's access controls the transmission-mode field,
                            // not the protocol selector.
                            IsTransmissionModeEnabled = IsValueEditable(propertyValueAccess.Access);

                            break;
                    }
                }
            }
        }

        /// <summary>
        ///   Convert string value to Baud enumurater
        /// </summary>
        /// <param name = "baudValue"></param>
        /// <returns></returns>
        private Baud BaudValueConverter(string baudValue)
        {
            // An unrecognized string returns the current Baud, so the caller's assignment changes
            // nothing. For example, "19200" gives Rs_19200, while "300" keeps the current rate.
            switch (baudValue)
            {
                case "1200":
                    return Baud.Rs_1200;

                case "2400":
                    return Baud.Rs_2400;

                case "4800":
                    return Baud.Rs_4800;

                case "9600":
                    return Baud.Rs_9600;

                case "19200":
                    return Baud.Rs_19200;

                case "38400":
                    return Baud.Rs_38400;

                case "57600":
                    return Baud.Rs_57600;

                case "115200":
                    return Baud.Rs_115200;

                default:
                    return Baud;
            }
        }

        /// <summary>
        /// Convert string value to Parity enumurater
        /// </summary>
        /// <param name="parityValue"></param>
        /// <returns></returns>
        private Parity ParityValueConverter(string parityValue)
        {
            // Matching is exact and case-sensitive; "even" falls through to the current Parity.
            switch (parityValue)
            {
                case "Even":
                    return Parity.Even;

                case "None":
                    return Parity.None;

                case "Odd":
                    return Parity.Odd;
            }

            return Parity;
        }

        /// <summary>
        /// Convert string value to StopBits enumurater
        /// </summary>
        /// <param name="stopBitsValue"></param>
        /// <returns></returns>
        private StopBits StopBitsValueConverter(string stopBitsValue)
        {
            // Only "1" and "2" are mapped; any other string keeps the current StopBits.
            switch (stopBitsValue)
            {
                case "1":
                    return StopBits.One;

                case "2":
                    return StopBits.Two;
            }

            return StopBits;
        }

        /// <summary>
        /// Convert string value to PhysicalMedium enumurater
        /// </summary>
        /// <param name="physicalValue"></param>
        /// <returns></returns>
        private PhysicalMedium PhysicalMediumValueConverter(string physicalValue)
        {
            // Only "Rs232" and "Rs485" are mapped; any other string keeps the current medium.
            switch (physicalValue)
            {
                case "Rs232":
                    return PhysicalMedium.Rs232;

                case "Rs485":
                    return PhysicalMedium.Rs485;
            }

            return PhysicalMedium;
        }

        /// <summary>
        /// Convert BitEnumValue to Polarization enumurater
        /// </summary>
        /// <param name="polarizationValue"></param>
        /// <returns></returns>
        private DynamiqueEnumType PolarizationValueConvert(string polarizationValue)
        {
            // "Yes" and "No" are looked up by Name among the catalog options, and a catalog
            // without that name yields null. Any other string returns the current selection
            // unchanged.
            switch (polarizationValue)
            {
                case "Yes":
                case "No":
                    return _polarizations.FirstOrDefault(p => p.Name == polarizationValue);
            }

            return SelectedPolarization;
        }

        /// <summary>
        /// Convert Bit Enum value to Protocol enumurater
        /// </summary>
        /// <param name="protocol"></param>
        /// <returns></returns>
        private Protocol ProtocolValueConverter(string protocol)
        {
            // "ModbusAscii" also maps to ModbusRtu, and no transmission mode is set here. Display,
            // IoScanner or unknown strings keep the current protocol.
            switch (protocol)
            {
                case "ModbusRtu":
                case "ModbusAscii":
                    return Protocol.ModbusRtu;

                case "Ascii":
                    return Protocol.Ascii;
            }

            return Protocol;
        }

        /// <summary>
        /// Force the polarisation to no if protocol is ascii or addressing is gateway if it's modbus, otherwise to yes
        /// </summary>
        private void ForcePolarization()
        {
            // Only controller devices get a forced polarization; other devices keep what the
            // defaults set.
            if (_device is ControllerBaseObject)
            {
                // When the choice is locked, polarization is always set to "No". When it is
                // enabled, ASCII or Modbus with Gateway addressing gets "No" and everything else
                // gets "Yes". For example, ModbusRtu with non-Gateway addressing and two options
                // gives "Yes".
                if (IsPolarizationEnabled)
                {
                    if (_protocol == Protocol.Ascii ||
                        (_protocol == Protocol.ModbusRtu &&
                         _serialLineEntity.ModbusEntity.Addressing == Addressing.Gateway))
                    {
                        SelectedPolarization = PolarizationValueConvert("No");
                        return;
                    }

                    SelectedPolarization = PolarizationValueConvert("Yes");
                    return;
                }

                SelectedPolarization = PolarizationValueConvert("No");
            }
        }

        /// <summary>
        /// Update serialLine Physic Medium Parameter
        /// </summary>
        private void UpdateSerialLinePhysicalMedium()
        {
            // Finds the stored modem by its default name, ignoring case. SingleOrDefault throws if
            // two catalog modems share that name.
            var catalogService = ServiceLocator.Current.GetInstance<ICatalogueService>();
            var modemDevices = catalogService.GetCatalogueModemItems();
            Device selectedModem = modemDevices.SingleOrDefault(modem => modem.Informations.Name.Default.Equals(
                                                          _serialLineEntity.ModemReference,
                                                          StringComparison.InvariantCultureIgnoreCase));
            if (selectedModem != null && selectedModem.DefaultSerialLineValues.Count > 0)
            {
                // Only the modem's PhysicalMedium default is used here.
                var serialLinePhysicalMediumParameter = selectedModem.DefaultSerialLineValues.SingleOrDefault(
                                                            d => d.Name.Equals("PhysicalMedium"));
                if (serialLinePhysicalMediumParameter != null)
                {
                    var serialLinePhysicalMedium = PhysicalMediumValueConverter(
                                                        serialLinePhysicalMediumParameter.Value);

                    var colSerialLinesNumber = _catalogItem.GetSerialLineNumber();
                    // Port 2 of a device with more than one serial line never takes RS-232 from
                    // the modem, which matches InitializeFromCatalog's rule for that port.
                    if (_portNumber == 2 && colSerialLinesNumber > 1 && serialLinePhysicalMedium == PhysicalMedium.Rs232)
                    {
                        return;
                    }

                    // The entity is written only when the default is ReadWrite and differs from
                    // the current medium. This write happens outside the _isSavingPhysicalMedium
                    // window.
                    if (serialLinePhysicalMediumParameter.Access == Access.ReadWrite
                        && serialLinePhysicalMedium != SerialLineEntity.PhysicalMedium)
                    {
                        SerialLineEntity.PhysicalMedium = serialLinePhysicalMedium;
                    }
                }
            }
        }

        #endregion

        #region implement IDataErrorInfo

        /// <summary>
        /// Get the error message for the property with the given name.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public override string this[string columnName]
        {
            get
            {
                // Every column reports an empty message, so no property of this panel is flagged
                // as invalid through this indexer.
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        public override string Error
        {
            get
            {
                // Always empty, so the object as a whole reports no error here.
                return string.Empty;
            }
        }

        #endregion

        #region base overrides

        /// <summary>
        /// Called when the object is released.
        /// </summary>
        public override void UnsubscribeEvent()
        {
            // Detaching removes the reference the entity's event holds to this view model, so a
            // released panel stops reacting to medium changes.
            base.UnsubscribeEvent();
            ((INotifyPropertyChanged)_serialLineEntity).PropertyChanged -= OnSerialLinePropertyChanged;
        }

        /// <summary>
        /// Save current viewModel value into PLC Settings
        /// </summary>
        public override void SaveCurrentViewModel()
        {
            // if the view model is not valid, return directly
            if (!IsValid)
            {
                return;
            }

            // Frame spacing is computed from the pending baud before the baud itself is written;
            // both come from the same field.
            _serialLineEntity.UpdateTimeBetweenFrames(_baud);

            _serialLineEntity.Baud = Baud;
            _serialLineEntity.DataBits = DataBits;
            _serialLineEntity.Parity = Parity;
            // The flag brackets only the medium write, so the handler does not re-apply modem
            // defaults over the values being saved.
            _isSavingPhysicalMedium = true;
            _serialLineEntity.PhysicalMedium = PhysicalMedium;
            _isSavingPhysicalMedium = false;
            _serialLineEntity.StopBits = StopBits;
            // Stores the selected option object, which is null when no catalog option matched.
            _serialLineEntity.Polarization = SelectedPolarization;

            // Modem side effects happen only when the protocol differs from the stored one.
            if (_serialLineEntity.Protocol != Protocol)
            {
                Protocol oldProtocol = _serialLineEntity.Protocol;
                _serialLineEntity.Protocol = Protocol;

                if (_protocol == Protocol.ModbusRtu || _protocol == Protocol.Ascii)
                {
                    // Switching between ModbusRtu and Ascii keeps the modem and its init command.
                    // Entering either from any other protocol resets to the first ModemList entry
                    // and its init command.
                    if (oldProtocol != Protocol.ModbusRtu && oldProtocol != Protocol.Ascii)
                    {
                        _serialLineEntity.ModemReference = ModemList.First();


                        _serialLineEntity.InitCommand = PlcHelper.GetModemInitCommand(ModemList.First());
                    }
                }
                else if (_protocol == Protocol.Display)
                {
                    // Display takes the first display entry and no init command; First throws if
                    // the list is empty.
                    _serialLineEntity.ModemReference = _displaysList.First();

                    _serialLineEntity.InitCommand = string.Empty;
                }
                else
                {
                    // Every other protocol, such as IoScanner, clears the modem to "No Modem".
                    _serialLineEntity.ModemReference = "No Modem";

                    _serialLineEntity.InitCommand = string.Empty;
                }
            }

            // Runs after the modem reference is settled, so the new modem's medium default can
            // still replace the medium just saved.
            UpdateSerialLinePhysicalMedium();

            SetClean();
        }

        /// <summary>
        /// Clean current viewModel value, return to old value
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            // Backing fields are written directly so that the setter chains (data bits, defaults,
            // forced polarization) do not run while reloading. The notifications at the end
            // announce the new values instead.
            _protocol = _serialLineEntity.Protocol;
            _baud = _serialLineEntity.Baud;
            _parity = _serialLineEntity.Parity;
            _dataBits = _serialLineEntity.DataBits;
            _stopBits = _serialLineEntity.StopBits;
            _physicalMedium = _serialLineEntity.PhysicalMedium;
            // The entity's polarization is matched by Value here, not by Name as in the setter; no
            // match gives null.
            _selectedPolarization = _polarizations.FirstOrDefault(p => p.Value == _serialLineEntity.Polarization.Value);

            InitializeFromCatalog();
            // Passing true applies only the stored modem's access rules to the enable flags and
            // keeps the values loaded from the entity.
            ManageDefaultParametersValues(true, _serialLineEntity.ModemReference);

            // Repeats the PhysicalMedium setter's RS-232 rule, because writing the field directly
            // bypassed that setter.
            if (_physicalMedium == PhysicalMedium.Rs232)
            {
                SelectedPolarization = _polarizations.FirstOrDefault(p => p.Value == 0);

                IsPolarizationEnabled = false;
            }
            else
            {
                IsPolarizationEnabled = _polarizations.Count > 1;
            }

            // Data bits stay as stored; only the enable flag is derived, and it is editable for
            // ASCII alone.
            switch (_protocol)
            {
                case Protocol.ModbusRtu:
                case Protocol.Display:
                case Protocol.IoScanner:
                    DatabitEnabled = false;
                    break;
                case Protocol.Ascii:
                    DatabitEnabled = true;
                    break;
            }

            // May write the entity's medium from the stored modem's ReadWrite default after the
            // fields above were loaded.
            UpdateSerialLinePhysicalMedium();

            // Raised for every reloaded value, because the fields were set without their setters.
            OnCleanPropertyChanged("Protocol");
            OnCleanPropertyChanged("Baud");
            OnCleanPropertyChanged("Parity");
            OnCleanPropertyChanged("DataBits");
            OnCleanPropertyChanged("StopBits");
            OnCleanPropertyChanged("PhysicalMedium");
            OnCleanPropertyChanged("Polarization");
            OnCleanPropertyChanged("SelectedPolarization");

            SetClean();
        }

        #endregion
    }
}
