/*
 * Presents a device's serial-line display-protocol settings for editing and checks them.
 * Transmission mode, addressing, slave id, response time and time between frames are kept as
 * editable fields, with the numbers held as text. CleanCurrentViewModel loads these fields from
 * the SerialLineEntity, and SaveCurrentViewModel writes them back. The indexer checks each numeric
 * field against its range and reports any error. A change of ModemReference can reset Addressing
 * from the default serial-line values of a catalogue device.
 */
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    public class SerialLineProtocolDisplayViewModel : SerialLineProtocolBaseViewModel
    {
        /// <summary>
        /// Inclusive ranges checked by the indexer: response time 0 to 255, slave id 1 to 247, and
        /// time between frames up to 255.
        /// </summary>
        private const int MinResponseTime = 0;
        private const int MaxResponseTime = 255;
        private const int MinSlaveId = 1;
        private const int MaxSlaveId = 247;
        private const int MaxTimeBetweenFrames = 255;
        /// <summary>
        /// Looked up once in the constructor and used again in ManageDefaultParametersValues
        /// whenever the modem reference changes.
        /// </summary>
        private readonly ICatalogueService _catalogService;
        private readonly Device _catalogItem;

        private TransmissionMode _transmissionMode;
        private Addressing _addressing;
        /// <summary>
        /// The numeric settings are held as strings so that invalid input can sit in the view model
        /// and be reported by the indexer instead of being rejected at once.
        /// </summary>
        private string _slaveId;
        private string _responseTime;
        private string _timeBetweenFrames;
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
        public Addressing Addressing
        {
            get
            {
                return _addressing;
            }
            set
            {
                if (_addressing != value)
                {
                    _addressing = value;
                    // SlaveIdIsRequired is notified before Addressing, so anything listening for
                    // it is refreshed whenever the addressing mode changes.
                    OnCleanPropertyChanged("SlaveIdIsRequired");
                    OnPropertyChanged("Addressing");
                }
            }
        }

        public string SlaveId
        {
            get
            {
                return _slaveId;
            }
            set
            {
                if (_slaveId != value)
                {
                    _slaveId = value;
                    OnPropertyChanged("SlaveId");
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

        #region Constructors

        public SerialLineProtocolDisplayViewModel(DeviceObject device, SerialLineEntity source, ManagementLevel currentManagementLevel)
            : base(device, source, currentManagementLevel, true)
        {
            // The catalogue item for the device's reference decides, in
            // ManageDefaultParametersValues, whether modem or cartridge defaults apply.
            _catalogService = ServiceLocator.Current.GetInstance<ICatalogueService>();
            _catalogItem = _catalogService.GetCatalogueItem(Device.Reference);

            // The handler is subscribed before CleanCurrentViewModel runs, so property changes
            // raised while loading already pass through it.
            PropertyChanged += OnPropertyChanged;

            CleanCurrentViewModel();
        }

        #endregion

        #region Private methods

        private void ManageDefaultParametersValues(bool isFromInitialize)
        {
            Device controllerDevice;
            // A CPU takes its defaults from the catalogue entry of the selected modem, and a
            // cartridge takes them from its own entry. Any other device keeps its values
            // unchanged.
            if (_catalogItem.IsCpu() || _catalogItem.IsXintuCpu())
                controllerDevice = _catalogService.GetCatalogueItem(ModemReference);
            else if (_catalogItem.IsCartridge())
                controllerDevice = _catalogItem;
            else
                return;

            if (controllerDevice != null && controllerDevice.DefaultSerialLineValues.Count > 0)
            {
                foreach (PropertyValueAccess data in controllerDevice.DefaultSerialLineValues)
                {
                    var dataName = data.Name;
                    switch (dataName)
                    {
                        case "Addressing":
                            // During initialization the stored Addressing is kept. Only a later
                            // modem change replaces it with the device default, passing the
                            // current value as the second argument.
                            if (!isFromInitialize)
                            {
                                Addressing = AddressingValueConverter(data.Value, Addressing);
                            }
                            break;
                    }
                }
            }
        }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Only ModemReference changes trigger a reload of the defaults. Every other property
            // change raised on this object is ignored here.
            if (args.PropertyName == "ModemReference")
            {
                ManageDefaultParametersValues(false);
            }
        }
        #endregion

        #region Error management

        public override string this[string columnName]
        {
            get 
            {
                switch (columnName)
                {
                    case "SlaveId":
                        int slaveId;
                        // Empty text, text that does not parse as an integer, and values outside
                        // the range all give the same message. For example, "0" and "248" both
                        // report the range 1 to 247, while "247" returns an empty string.
                        if (string.IsNullOrEmpty(_slaveId) || !int.TryParse(_slaveId, out slaveId) || slaveId > MaxSlaveId || slaveId < MinSlaveId)
                            return string.Format(LocalizationResources.IntegerRangeErrorMsg, MinSlaveId, MaxSlaveId);
                        break;
                    case "ResponseTime":
                        int responseT;
                        if (string.IsNullOrEmpty(_responseTime) || !int.TryParse(_responseTime, out responseT) || responseT > MaxResponseTime || responseT < MinResponseTime)
                            return string.Format(LocalizationResources.IntegerRangeErrorMsg, MinResponseTime, MaxResponseTime);
                        break;
                    case "TimeBetweenFrames":
                        int timeBetweenFrames;
                        if (string.IsNullOrEmpty(_timeBetweenFrames) || !int.TryParse(_timeBetweenFrames, out timeBetweenFrames) || timeBetweenFrames > MaxTimeBetweenFrames || timeBetweenFrames < MinTimeBetweenFrames)
                            return string.Format(LocalizationResources.IntegerRangeErrorMsg, MinTimeBetweenFrames, MaxTimeBetweenFrames);
                        break;
                    default:
                        break;
                }
                // Unknown column names, and fields that pass their check, yield an empty string,
                // which signals no error.
                return string.Empty;
            }
        } 

        public override string Error
        {
            get
            {
                // The three field messages are joined together, so the result is empty only when
                // all three fields are valid.
                return this["SlaveId"] + this["ResponseTime"] + this["TimeBetweenFrames"];
            }
        }
        #endregion

        #region Save/Clean
        public override void SaveCurrentViewModel()
        {
            // When the view model is invalid, nothing is written, neither the base values nor
            // these fields.
            if (!IsValid)
                return;

            base.SaveCurrentViewModel();

            SerialLineEntity.DisplayEntity.TransmissionMode = _transmissionMode;
            SerialLineEntity.DisplayEntity.Addressing = _addressing;
            // The data bits follow from the transmission mode: RTU gives eight bits, and any other
            // mode gives seven.
            SerialLineEntity.DataBits = _transmissionMode == TransmissionMode.RTU ? DataBits.EightBits : DataBits.SevenBits;

            int value;
            // The same slave id is written to both the display entity and the Modbus entity. Any
            // field whose text does not parse is left as it is on the entity.
            if (int.TryParse(_slaveId, out value))
            {
                SerialLineEntity.DisplayEntity.SlaveId = value;
                SerialLineEntity.ModbusEntity.SlaveId = value;
            }
            if (int.TryParse(_responseTime, out value))
            {
                SerialLineEntity.ResponseTime = value;
            }

            if (int.TryParse(_timeBetweenFrames, out value))
            {
                SerialLineEntity.TimeBetweenFrames = value;
            }

            SetClean();
        }

        public override void CleanCurrentViewModel()
        {
            base.CleanCurrentViewModel();

            TransmissionMode = SerialLineEntity.DisplayEntity.TransmissionMode;
            Addressing = SerialLineEntity.DisplayEntity.Addressing;
            // Values are turned into text with the invariant culture, so the same text can be
            // parsed back to an integer by the indexer and by SaveCurrentViewModel.
            SlaveId = SerialLineEntity.DisplayEntity.SlaveId.ToString(CultureInfo.InvariantCulture);
            ResponseTime = SerialLineEntity.ResponseTime.ToString(CultureInfo.InvariantCulture);
            TimeBetweenFrames = SerialLineEntity.TimeBetweenFrames.ToString(CultureInfo.InvariantCulture);

            // Called with true, this finds the controlling device but leaves Addressing as it was
            // loaded above.
            ManageDefaultParametersValues(true);

            // SetClean runs last, after every setter above has raised its change notification.
            SetClean();
        }
        #endregion
    }
}
