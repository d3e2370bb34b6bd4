/*
 * Edits one serial-line IO scanner device, such as a bus coupler, and checks it through
 * IDataErrorInfo. It keeps a pending map of status registers to addresses. It also keeps two
 * assistant view models, one for init requests and one for channels, and writes all of these back
 * to an IoScannerEntityBase when saved. DeviceIndex comes from a base number for the serial line
 * plus DeviceId, and the status addresses and channel addresses are built from it. It follows the
 * device entity's expansion-module list to keep a matching list of module view models and to
 * recompute IO bus consumption.
 */
#region

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using Microsoft.Practices.ServiceLocation;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    public class IoScannerDeviceViewModel : DirtyViewModelBase, IDataErrorInfo, IDirtyViewModel, IIoBusManager
    {
        /// <summary>
        /// Resolved once from the service locator when the type is first used, so the locator must
        /// be set up before any instance is created.
        /// </summary>
        private static readonly ICatalogueService CatalogueService = ServiceLocator.Current.GetInstance<ICatalogueService>();

        private readonly SerialLineIoScannerDeviceEntity _serialLineIoScannerDeviceEntity;
        private readonly int _serialLineIndex;

        private int _deviceId;
        private string _deviceName;
        private string _address;
        private IoScannerDeviceType _deviceGeneralType;
        private string _deviceTypeName;
        private int _deviceTypeId;
        private bool _duplicateSlaveAddr;
        private string _slaveAddress;
        private string _responseTime;
        private string _resetVariable;

        /// <summary>
        /// When false, the SlaveAddress check in the indexer always passes.
        /// </summary>
        private readonly bool _validateSlaveAddress;
        private readonly IoScannerInitRequestsAssistantViewModel _initRequestsAssistantViewModel;
        private readonly IoScannerChannelsAssistantViewModel _channelsAssistantViewModel;
        /// <summary>
        /// Mirrors _moduleExtensionObjects item for item. It is only created when the constructor
        /// gets a device entity.
        /// </summary>
        private readonly ObservableCollection<ModuleDeviceViewModel> _moduleDeviceViewModels;
        /// <summary>
        /// When a device entity is given, this is the entity's own ModulesExtensionObject
        /// collection, not a copy, so changes made through either reference are seen by both.
        /// </summary>
        private readonly ObservableCollection<ModuleExtensionObject> _moduleExtensionObjects;
        private bool _hasDeviceNameUnicityError;
        /// <summary>
        /// Maps each status register object to the address it should get. The values are only
        /// pushed onto the entity's registers by SaveDeviceAddresses.
        /// </summary>
        private readonly Dictionary<RegisterIoScannerStatus, string> _registerDeviceStatusIoScanner;

        public SerialLineIoScannerDeviceEntity SerialLineIoScannerDeviceEntity
        {
            get
            {
                return _serialLineIoScannerDeviceEntity;
            }
        }

        /// <summary>
        /// Lower bound for ResponseTime in the indexer. It is virtual so a derived view model can
        /// widen or narrow the range.
        /// </summary>
        protected virtual int TimeoutMinValue
        {
            get
            {
                return 0;
            }
        }

        protected virtual int TimeoutMaxValue
        {
            get
            {
                return 255;
            }
        }

        public Dictionary<RegisterIoScannerStatus, string> RegisterDeviceStatusIoScanner
        {
            get
            {
                return _registerDeviceStatusIoScanner;
            }
        }

        public int DeviceIndex

        {
            get
            {
                return _serialLineIndex + _deviceId;
            }
        }

        public int DeviceId
        {
            get { return _deviceId; }
            set
            {
                if (_deviceId != value)
                {
                    _deviceId = value;
                    OnPropertyChanged("DeviceId");
                }
            }
        }

        public string DeviceName
        {
            get
            {
                return _deviceName;
            }
            set
            {
                if (_deviceName != value)
                {
                    _deviceName = value;
                    // Passes the new name to the channels assistant and then calls SetClean on it,
                    // so the passed-on name does not count as an edit there.
                    if (_channelsAssistantViewModel != null)
                    {
                        _channelsAssistantViewModel.DeviceName = value;
                        _channelsAssistantViewModel.SetClean();
                    }
                    OnPropertyChanged("DeviceName");
                }
            }
        }

        public string Address
        {
            get { return _address; }
            set
            {
                if (_address != value)
                {
                    _address = value;
                    OnPropertyChanged("Address");
                }
            }
        }

        public IoScannerDeviceType DeviceGeneralType
        {
            get { return _deviceGeneralType; }
            set
            {
                if (_deviceGeneralType != value)
                {
                    _deviceGeneralType = value;
                    OnPropertyChanged("DeviceGeneralType");
                }
            }
        }

        public string DeviceTypeName
        {
            get { return _deviceTypeName; }
            set
            {
                if (_deviceTypeName != value)
                {
                    _deviceTypeName = value;
                    OnPropertyChanged("DeviceTypeName");
                }
            }
        }

        public int DeviceTypeId
        {
            get { return _deviceTypeId; }
            set
            {
                if (_deviceTypeId != value)
                {
                    _deviceTypeId = value;
                    // Only device types 38 and 39 reload their 5 V and 24 V capacities from the
                    // catalogue. Other types keep whatever capacities were set before.
                    if (_deviceTypeId == 38 || _deviceTypeId == 39)
                    {
                        dynamic appSD = ServiceLocator.Current.GetInstance<ICatalogueService>().GetIoScannerDeviceFromDeviceTypeId(_deviceTypeId);
                        if (appSD != null)
                        {
                            // The catalogue entry is dynamic and its capacities are strings.
                            // int.Parse throws if a string is not numeric.
                            Capacity5V = int.Parse(appSD.Capacity5V);
                            Capacity24V = int.Parse(appSD.Capacity24V);
                            // Consumption is recomputed because it depends on the capacities just
                            // loaded.
                            this.UpdateConsumption();
                        }
                    }
                    OnPropertyChanged("DeviceTypeId");
                }
            }
        }

        public bool DuplicateSlaveAddr
        {
            get { return _duplicateSlaveAddr; }
            set
            {
                if (_duplicateSlaveAddr != value)
                {
                    _duplicateSlaveAddr = value;
                    // SlaveAddress is notified too, so bindings on that field refresh when the
                    // duplicate flag changes.
                    OnCleanPropertyChanged("DuplicateSlaveAddr");
                    OnCleanPropertyChanged("SlaveAddress");
                }
            }
        }

        public string SlaveAddress
        {
            get
            {
                return _slaveAddress;
            }
            set
            {
                if (_slaveAddress != value)
                {
                    // Trims the value before storing it, so " 5 " is stored as "5". The change
                    // check above compares the untrimmed value.
                    _slaveAddress = value.Trim();
                    OnPropertyChanged("SlaveAddress");
                }
            }
        }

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

        public string ResetVariable
        {
            get
            {
                return _resetVariable;
            }
            set
            {
                if (_resetVariable != value)
                {
                    _resetVariable = value;
                    OnPropertyChanged("ResetVariable");
                }
            }
        }

        public IoScannerInitRequestsAssistantViewModel InitRequestsAssistantViewModel
        {
            get
            {
                return _initRequestsAssistantViewModel;
            }
        }

        public IoScannerChannelsAssistantViewModel ChannelsAssistantViewModel
        {
            get
            {
                return _channelsAssistantViewModel;
            }
        }

        public bool HasDeviceNameUnicityError
        {
            get
            {
                return _hasDeviceNameUnicityError;
            }
            set
            {
                if (_hasDeviceNameUnicityError != value)
                {
                    _hasDeviceNameUnicityError = value;
                    OnCleanPropertyChanged("HasDeviceNameUnicityError");
                    // The indexer's DeviceName case reads this flag, so raising DeviceName makes
                    // WPF query that validation again.
                    OnPropertyChanged("DeviceName");
                }
            }
        }

        public ObservableCollection<ModuleDeviceViewModel> ModuleDeviceViewModels
        {
            get
            {
                return _moduleDeviceViewModels;
            }
        }

        public ObservableCollection<ModuleExtensionObject> ModuleExtensionObjects
        {
            get
            {
                return _moduleExtensionObjects;
            }
        }

        public string ImagePath
        {
            get
            {
                var deviceName = _serialLineIoScannerDeviceEntity.DeviceTypeName;
                // A device of type "TM3BCEIP" uses the "TM3BCMDBTCP" image folder and file name.
                if(deviceName == "TM3BCEIP")
                {
                    deviceName = "TM3BCMDBTCP";
                }
                // Builds ResourcePath/BusCoupler/<name>/DeviceDescription/<name>.png.
                return Path.Combine(CatalogueService.ResourcePath, "BusCoupler", deviceName, "DeviceDescription", deviceName + ".png");
            }
        }

        /// <summary>
        /// Recomputed by UpdateConsumption from this device and its expansion-module list.
        /// </summary>
        public IoBusConsumption LocalIoBusConsumption { get; private set; }
        public int Capacity5V { get; private set; }
        public int Capacity24V { get; private set; }

        public IoScannerDeviceViewModel(SerialLineIoScannerDeviceEntity serialLineIoScannerDeviceEntity, int deviceId, int serialLineNumber, TechnicalConfiguration technicalConfiguration, bool validateSlaveAddress = true)
        {
            _serialLineIoScannerDeviceEntity = serialLineIoScannerDeviceEntity;
            _serialLineIndex = 100;
            _deviceId = deviceId;
            _validateSlaveAddress = validateSlaveAddress;
            if (serialLineNumber == 5)
            {
                _serialLineIndex = 300;
            }
            else if (serialLineNumber != 1)
            {
                _serialLineIndex = 200;
            }

            // The assistants are created after _serialLineIndex and _deviceId are set, because the
            // channels assistant receives DeviceIndex, which is computed from both.
            _initRequestsAssistantViewModel = new IoScannerInitRequestsAssistantViewModel(technicalConfiguration, this);
            _channelsAssistantViewModel = new IoScannerChannelsAssistantViewModel(this.DeviceIndex, technicalConfiguration, this);
            _registerDeviceStatusIoScanner = new Dictionary<RegisterIoScannerStatus, string>();
            // Defaults for a new device: slave address 1 and response time 10, both inside their
            // valid ranges.
            _slaveAddress = "1";
            _responseTime = "10";
            LocalIoBusConsumption = new IoBusConsumption();
            if (_serialLineIoScannerDeviceEntity != null)
            {
                // Subscribed only when an entity exists. UnsubscribeEvents detaches this handler
                // under the same condition.
                _serialLineIoScannerDeviceEntity.ModulesExtensionObject.CollectionChanged += OnExtensionsCollectionChanged;
                _moduleDeviceViewModels = new ObservableCollection<ModuleDeviceViewModel>();
                foreach (var moduleExtension in _serialLineIoScannerDeviceEntity.ModulesExtensionObject)
                {
                    var vm = new ModuleDeviceViewModel(moduleExtension);
                    _moduleDeviceViewModels.Add(vm);
                }
                _moduleExtensionObjects = _serialLineIoScannerDeviceEntity.ModulesExtensionObject;
                this.UpdateConsumption();
            }
            else
            {
                _moduleExtensionObjects = new ObservableCollection<ModuleExtensionObject>();
            }

            // Clears the dirty state left by building the view model, so a freshly loaded device
            // does not count as edited.
            CleanCurrentViewModel();
        }

        /// <summary>
        /// Returns an error message for a field, or an empty string when it is valid. The
        /// SlaveAddress, ResponseTime and ResetVariable cases also write back a normalized form of
        /// a valid value.
        /// </summary>
        public virtual string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "DeviceName":                
                        if (string.IsNullOrEmpty(_deviceName))
                        {
                            // An empty name is allowed only for device type 23, and only while it
                            // has no channels and no init requests.
                            if ((_deviceTypeId != 23) || ((_deviceTypeId == 23) && ((_channelsAssistantViewModel.Channels.Count > 0) || (_initRequestsAssistantViewModel.InitRequests.Count > 0))))
                            {
                                return LocalizationResources.RequiredFieldEmpty;
                            }
                        }

                        if (_deviceName != null && _deviceName.Length > 32)
                        {
                            return string.Format(LocalizationResources.FieldCannotExceedMaxValue, 32);
                        }

                        if (HasDeviceNameUnicityError)
                        {
                            return LocalizationResources.NameAlreadyExistingError;
                        }

                        break;
                    case "SlaveAddress":
                        {
                            if (!_validateSlaveAddress)
                            {
                                return string.Empty;
                            }

                            int tmpValue;

                            // Empty, non-numeric, or outside 1 to 247 all produce the same range
                            // message.
                            if (string.IsNullOrEmpty(_slaveAddress) || !int.TryParse(_slaveAddress, out tmpValue) || (tmpValue < 1) || (tmpValue > 247))
                            {
                                return string.Format(LocalizationResources.IntegerRangeErrorMsg, 1, 247);
                            }

                            // Writes back the parsed form, so "05" becomes "5". The setter ignores
                            // an equal value, so asking again does not loop.
                            SlaveAddress = tmpValue.ToString(CultureInfo.InvariantCulture);
                        }
                        break;
                    case "ResponseTime":
                        {
                            int tmpValue;

                            // The range comes from TimeoutMinValue and TimeoutMaxValue, which are
                            // 0 and 255 unless a derived class overrides them.
                            if (string.IsNullOrEmpty(_responseTime) || !int.TryParse(_responseTime, out tmpValue) || (tmpValue < TimeoutMinValue) || (tmpValue > TimeoutMaxValue))
                            {
                                return string.Format(LocalizationResources.IntegerRangeErrorMsg, TimeoutMinValue, TimeoutMaxValue);
                            }

                            ResponseTime = tmpValue.ToString(CultureInfo.InvariantCulture);
                        }
                        break;
                    case "ResetVariable":
                        // An empty reset variable is valid.
                        if (string.IsNullOrEmpty(_resetVariable))
                        {
	                        break;
                        }

                        // Upper-casing lets "%m12" pass the same checks as "%M12".
                        var address = _resetVariable.ToUpperInvariant();

                        bool isUsedAddress;

                        // Check if address is syntactically supported.
                        // Check if address exists from configuration
                        // Check if address is located in %MW, %MD or %MF.
                        if (!AddressParser.MemoryBit.IsMatch(address) ||
                            !SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(address, out isUsedAddress) ||
                            !Business.Controllers.ModuleProgramWorkspace.Mapping.MappingValidationHelper.IsAddressPresentInMemoryBit(address))
                        {
                            return LocalizationResources.FieldShouldBeAMemoryBit;
                        }

                        // Check if the address is located in project boundaries
                        int index;
                        // Skips the two-character "%M" prefix, so "%M12" gives index 12.
                        if (!int.TryParse(address.Substring(2), out index))
                        {
	                        // Should never fail since AddressParse.MemoryBit.IsMatch is ok with address.
	                        break;
                        }

                        // The index must be below the number of memory bits in the project's
                        // software configuration. For example, with 512 memory bits, "%M512" is
                        // rejected.
                        if (index < 0 || index >= SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.MemoryBits.Count)
                        {
                            return string.Format(LocalizationResources.InvalidAddress, _resetVariable);
                        }

                        // Stores the canonical form, so "%m012" becomes "%M12".
                        ResetVariable = "%M" + index;
                        break;
                    case "InitRequestsAssistantViewModel":
                        return _initRequestsAssistantViewModel.Error;
                    case "ChannelsAssistantViewModel":
                        // Device types 38 and 39 limit the third channel to 120 for both read and
                        // write length. A length that is not numeric is left to the channels assistant.
                        if ((DeviceTypeId == 38) || (DeviceTypeId == 39))
                        {
                            if (_channelsAssistantViewModel.Channels.Count >= 3)
                            {
                                int readLength, writeLength;
                                if ((int.TryParse(_channelsAssistantViewModel.Channels[2].ChannelAdvancedAssistantViewModel.ReadLength, out readLength) && readLength > 120)
                                    || (int.TryParse(_channelsAssistantViewModel.Channels[2].ChannelAdvancedAssistantViewModel.WriteLength, out writeLength) && writeLength > 120))
                                {
                                    return LocalizationResources.BusCouplerChannelToolargeErrorMsg;
                                }
                            }
                        }
                        // Any other channel errors come from the channels assistant.
                        return _channelsAssistantViewModel.Error;
                }

                return string.Empty;
            }
        }

        public string Error
        {
            get
            {
                // Concatenates the message of every field. An empty result means no field reported
                // an error.
                return this["DeviceName"] + this["SlaveAddress"] + this["ResponseTime"] +
                       this["InitRequestsAssistantViewModel"] + this["ChannelsAssistantViewModel"] + this["ResetVariable"];
            }
        }

        public virtual bool DeepDirty
        {
            get
            {
                // The device counts as edited if it or either of its assistants has changes.
                return Dirty || _initRequestsAssistantViewModel.DeepDirty || _channelsAssistantViewModel.DeepDirty;
            }
        }

        public void SaveCurrentViewModel()
        {
            // An invalid device keeps its dirty state, so its edits are not treated as saved.
            if (!IsValid)
            {
                return;
            }

            OnCleanPropertyChanged("InitRequestsAssistantViewModel");
            OnCleanPropertyChanged("ChannelsAssistantViewModel");

            SetClean();
        }

        public void CleanCurrentViewModel()
        {
            SetClean();
        }

        public bool IsValid
        {
            get
            {
                // Requires both the combined field errors to be empty and both assistants to
                // report themselves valid.
                return string.IsNullOrEmpty(Error) && _initRequestsAssistantViewModel.IsValid && _channelsAssistantViewModel.IsValid;
            }
        }

        public void RaiseDirty()
        {
            // Goes through OnPropertyChanged with the method's own name, which is not a property
            // of this class.
            OnPropertyChanged("RaiseDirty");
        }

        public void InitializeAddresses(IoScannerEntityBase ioScannerEntity)
        {
            // Rebuilds the pending map from scratch, so registers from an earlier load do not
            // remain.
            _registerDeviceStatusIoScanner.Clear();

            // Keeps only the registers whose address starts with "%IWNS" followed by this device's
            // index. Each register is used as the key, with its current address as the value.
            foreach (
                var rpd in
                    ioScannerEntity.RegisterDeviceStatusIoScanner.Where(
                        d => d.Address.StartsWith(string.Concat("%IWNS", DeviceIndex))))
            {
                _registerDeviceStatusIoScanner.Add(rpd, rpd.Address);
            }
            _channelsAssistantViewModel.InitializeAddresses(ioScannerEntity);
        }

        public void AddNewDeviceAddresses()
        {
            var address = string.Format("%IWNS{0}", DeviceIndex);
            // Checks by address, so repeated calls for the same DeviceIndex add only one status
            // register.
            if (!RegisterDeviceStatusIoScanner.ContainsValue(address))
            {
                // The new register takes DeviceId as its Index and the address built from
                // DeviceIndex.
                RegisterDeviceStatusIoScanner.Add(new RegisterIoScannerStatus {Index = DeviceId, Address = address}, address);
            }
        }

        public void UpdateDeviceIndex(int newIndex)
        {
            // Nothing happens when the new index would give the same DeviceIndex as the current
            // one.
            if (_serialLineIndex + newIndex != DeviceIndex)
            {
                // Replaces the old index text inside each pending address. For example, going from
                // 203 to 205 turns "%IWNS203" into "%IWNS205". DeviceId itself is not changed
                // here.
                for (var i = 0; i < RegisterDeviceStatusIoScanner.Count; i++)
                {
                    RegisterDeviceStatusIoScanner[RegisterDeviceStatusIoScanner.ElementAt(i).Key] = RegisterDeviceStatusIoScanner[RegisterDeviceStatusIoScanner.ElementAt(i).Key].Replace(DeviceIndex.ToString(CultureInfo.InvariantCulture), (_serialLineIndex + newIndex).ToString(CultureInfo.InvariantCulture));
                }

                // The channels assistant gets both the old and the new device index so it can
                // rewrite its own addresses the same way.
                _channelsAssistantViewModel.UpdateDeviceIndex(this.DeviceIndex, _serialLineIndex + newIndex);
            }
        }

        public void SaveDeviceAddresses(IoScannerEntityBase ioScannerEntity)
        {
            if (!string.IsNullOrEmpty(Address)) // Adress has no default value, SoMachineBasic does not know which instances are used and then we can't set a free one here.
            {
                // A Drive is added and registered with the PLC objects only when no drive on the
                // scanner already has this address.
                if (ioScannerEntity.Drives.All(d => d.Address != Address))
                {
                    var drive = new Drive {Address = Address};
                    ioScannerEntity.Drives.Add(drive);
                    ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.CreateIoScannerAddress(drive);
                }
            }

            // Each pending register is written to the scanner entity. An entry that matches the
            // key has its address updated. A new register is added when its address is free. If
            // another entry holds that address, that entry is removed and the new register takes
            // its place.
            foreach (var rpd in RegisterDeviceStatusIoScanner)
            {
                // The comparison is d == rpd.Key.
                var tmpDevice = ioScannerEntity.RegisterDeviceStatusIoScanner.FirstOrDefault(d => d == rpd.Key);
                if (tmpDevice != null)
                {
                    tmpDevice.Address = rpd.Value;
                }
                else
                {
                    if (ioScannerEntity.RegisterDeviceStatusIoScanner.All(r => r.Address != rpd.Value))
                    {
                        // The register gets its pending address before it is added and registered
                        // with the PLC objects.
                        rpd.Key.Address = rpd.Value;
                        ioScannerEntity.RegisterDeviceStatusIoScanner.Add(rpd.Key);
                        ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.CreateIoScannerAddress(rpd.Key);
                    }
                    else
                    {
                        var addrToRemove = ioScannerEntity.RegisterDeviceStatusIoScanner.FirstOrDefault(r => r.Address == rpd.Value);
                        if (addrToRemove != null)
                        {
                            ioScannerEntity.RegisterDeviceStatusIoScanner.Remove(addrToRemove);
                            // The displaced register is unregistered from the PLC objects before
                            // the new one is registered under the same address.
                            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.RemoveIoScannerAddress(addrToRemove);
                            rpd.Key.Address = rpd.Value;
                            ioScannerEntity.RegisterDeviceStatusIoScanner.Add(rpd.Key);
                            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.CreateIoScannerAddress(rpd.Key);
                        }
                        else
                        {
                            throw new System.InvalidOperationException();
                        }
                    }
                }
            }

            // Channel addresses are saved after the status registers, using the same scanner
            // entity.
            _channelsAssistantViewModel.SaveChannelAddresses(ioScannerEntity);
        }

        public void RemoveDeviceAddresses()
        {
            // Only the local pending map and the channel addresses are cleared. Entries already
            // written to a scanner entity are not touched here.
            RegisterDeviceStatusIoScanner.Clear();
            _channelsAssistantViewModel.RemoveAllChannelAddresses();
        }

        private void OnExtensionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reset drops all module view models without rebuilding them. The source list is
            // expected to be empty at that point.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                _moduleDeviceViewModels.Clear();
            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {
                // Move repeats the same index change, so both lists stay in the same order.
                _moduleDeviceViewModels.Move(e.OldStartingIndex, e.NewStartingIndex);
            }
            else
            {
                // Remove old items
                if (e.OldItems != null)
                {
                    foreach (var obj in e.OldItems)
                    {
                        var oldExtension = obj as ModuleExtensionObject;
                        if (oldExtension != null)
                        {
                            // A removed extension is matched to its view model by Index and by
                            // whether it is an expander.
                            var item = _moduleDeviceViewModels.FirstOrDefault(vm => vm.Index == oldExtension.Index && vm.DeviceObject.IsExpander == oldExtension.IsExpander);
                            if (item != null)
                            {
                                _moduleDeviceViewModels.Remove(item);
                            }
                        }
                    }
                }

                // Add new items
                if (e.NewItems != null)
                {
                    foreach (var obj in e.NewItems)
                    {
                        var newExtension = obj as ModuleExtensionObject;
                        if (newExtension != null)
                        {
                            var item = new ModuleDeviceViewModel(newExtension);
                            // Inserts at the extension's Index, which assumes Index equals the
                            // item's position in the list.
                            _moduleDeviceViewModels.Insert(newExtension.Index, item);
                        }
                    }
                }
            }

            // Runs after every kind of change, so consumption always reflects the current module
            // list.
            this.UpdateConsumption();
        }

        private void UpdateConsumption()
        {
            // Passes this device and the shared expansion-module list to the consumption object.
            this.LocalIoBusConsumption.UpdateConsumption(this, this._moduleExtensionObjects);
        }

        /// <summary>
        /// Detaches the handler on the device's expansion list, so a removed device stops following it.
        /// </summary>
        public void UnsubscribeEvents()
        {
            if (_serialLineIoScannerDeviceEntity != null)
            {
                _serialLineIoScannerDeviceEntity.ModulesExtensionObject.CollectionChanged -= OnExtensionsCollectionChanged;
            }
        }
    }
}
