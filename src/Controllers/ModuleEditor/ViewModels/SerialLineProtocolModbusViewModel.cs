/*
 * Holds an editable copy of a serial line's Modbus settings, checks them as text and writes them
 * back to the SerialLineEntity only when they pass validation. The constructor fetches the
 * device's catalog entry, subscribes to its own PropertyChanged and then loads values from the
 * entity through CleanCurrentViewModel. The indexer and Error report range problems for the typed
 * strings, and SaveCurrentViewModel parses them and also derives polarization and data bits. A
 * change notification for ModemReference reapplies the catalog's Addressing default and whether
 * Addressing may be edited.
 */
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using CatalogDevice = JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog.Device;
using CatalogHelper = JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog.CatalogHelper;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    public class SerialLineProtocolModbusViewModel : SerialLineProtocolBaseViewModel
    {
        private readonly ICatalogueService _catalogService;
        /// <summary>
        /// Catalog entry for Device.Reference, fetched once in the constructor; it decides where
        /// modem defaults come from and supplies SupportedPolarizations when saving.
        /// </summary>
        private readonly CatalogDevice _catalogItem;

        private TransmissionMode _transmissionMode;
        private Addressing _addressing;
        /// <summary>
        /// Numeric settings are kept as strings so invalid input stays visible and the indexer can
        /// report it instead of the setter rejecting it.
        /// </summary>
        private string _slaveId;
        private string _responseTime;
        private string _timeBetweenFrames;
        private bool _isAddressingEnabled;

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
                    // SlaveIdIsRequired is computed from _addressing, so it is notified here,
                    // before Addressing itself.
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

        public bool SlaveIdIsRequired
        {
            get
            {
                // Only the Slave role needs a slave ID; for example Master yields false.
                return _addressing == Addressing.Slave;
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

        public bool IsAddressingEnabled
        {
            get
            {
                return _isAddressingEnabled;
            }
            set
            {
                if (_isAddressingEnabled != value)
                {
                    _isAddressingEnabled = value;
                    OnCleanPropertyChanged("IsAddressingEnabled");
                }
            }
        }

        public SerialLineProtocolModbusViewModel(DeviceObject device, SerialLineEntity source, ManagementLevel currentManagementLevel)
            : base(device, source, currentManagementLevel, false)
        {
            _catalogService = ServiceLocator.Current.GetInstance<ICatalogueService>();
            _catalogItem = _catalogService.GetCatalogueItem(Device.Reference);

            // Subscribed before CleanCurrentViewModel runs, so notifications raised while loading
            // also reach the handler, which reacts only to ModemReference.
            PropertyChanged += OnPropertyChanged;

            CleanCurrentViewModel();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "ModemReference")
            {
                // InitializeFromCatalog must run first: it re-enables Addressing, and the catalog
                // may then disable it again. Passing false lets the catalog's Addressing value
                // overwrite the current one.
                InitializeFromCatalog();
                ManageDefaultParametersValues(false);
            }
        }

        private void InitializeFromCatalog()
        {
            IsAddressingEnabled = true;
        }

        private void ManageDefaultParametersValues(bool isFromInitialize)
        {
            CatalogDevice modemCatalogItem;

            // CPUs look up the modem's catalog entry by ModemReference, while cartridges use their
            // own entry. Any other device type returns with nothing changed, as does a null modem
            // entry or one without default values.
            if (CatalogHelper.IsCpu(_catalogItem) || CatalogHelper.IsXintuCpu(_catalogItem))
            {
                modemCatalogItem = _catalogService.GetCatalogueItem(ModemReference);
            }
            else if (CatalogHelper.IsCartridge(_catalogItem))
            {
                modemCatalogItem = _catalogItem;
            }
            else
            {
                return;
            }

            if (modemCatalogItem != null && modemCatalogItem.DefaultSerialLineValues.Count > 0)
            {
                foreach (var serialLineValue in modemCatalogItem.DefaultSerialLineValues)
                {
                    switch (serialLineValue.Name)
                    {
                        case "Addressing":
                            // While loading, the stored Addressing is kept and only its
                            // editability is taken from the catalog.
                            if (!isFromInitialize)
                            {
                                // The current Addressing is passed to AddressingValueConverter
                                // along with the catalog's value.
                                Addressing = AddressingValueConverter(serialLineValue.Value, Addressing);
                            }
                            IsAddressingEnabled = IsValueEditable(serialLineValue.Access);
                            break;
                    }
                }
            }
        }

        public override string this[string columnName]
        {
            get
            {
                // A base error takes precedence; the Modbus checks run only when the base reports
                // nothing.
                string errorMessage = base[columnName];

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return errorMessage;
                }

                int temp;
                switch (columnName)
                {
                    case "SlaveId":
                        // An empty or non-numeric string fails, as do out-of-range numbers: for
                        // example "0" and "248" fail, while "1" through "247" pass. This check
                        // applies even when SlaveIdIsRequired is false.
                        if (string.IsNullOrEmpty(_slaveId) || !int.TryParse(_slaveId, out temp) || temp > 247 || temp < 1)
                        {
                            return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 1, 247);
                        }
                        break;

                    case "ResponseTime":
                        if (string.IsNullOrEmpty(_responseTime) || !int.TryParse(_responseTime, out temp) || temp > 255 || temp < 0)
                        {
                            return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, 0, 255);
                        }
                        break;

                    case "TimeBetweenFrames":
                        // The lower bound comes from MinTimeBetweenFrames on the base view model,
                        // so the message and the check always share it.
                        if (string.IsNullOrEmpty(_timeBetweenFrames) || !int.TryParse(_timeBetweenFrames, out temp) || temp < MinTimeBetweenFrames || temp > 255)
                        {
                            return string.Format(Resources.LocalizationResources.IntegerRangeErrorMsg, MinTimeBetweenFrames, 255);
                        }
                        break;
                }

                return string.Empty;
            }
        }

        public override string Error
        {
            get
            {
                // Each field check returns string.Empty when valid, so only failing fields add
                // text to the base message.
                return base.Error + this["SlaveId"] + this["ResponseTime"] + this["TimeBetweenFrames"];
            }
        }

        public override void SaveCurrentViewModel()
        {
            // An invalid view model leaves the entity untouched and is not marked clean.
            if (!IsValid)
            {
                return;
            }

            base.SaveCurrentViewModel();

            SerialLineEntity.ModbusEntity.TransmissionMode = _transmissionMode;

            // Polarization is recomputed only when the stored addressing actually changes;
            // otherwise it is left as stored. For example, a modem medium with two or more
            // supported polarizations switched to Master gets OneStar, and every other case gets
            // TwoStar. FirstOrDefault gives null if that value is not in the list.
            if (SerialLineEntity.ModbusEntity.Addressing != _addressing)
            {
                List<DynamiqueEnumType> polarizations = _catalogItem.SupportedPolarizations;
                if (SerialLineEntity.PhysicalMedium == PhysicalMedium.Modem && polarizations.Count > 1 && _addressing == Addressing.Master)
                {
                    SerialLineEntity.Polarization = polarizations.FirstOrDefault(p => p.Value == (int)Polarization.OneStar);
                }
                else
                {
                    SerialLineEntity.Polarization = polarizations.FirstOrDefault(p => p.Value == (int)Polarization.TwoStar);
                }
            }

            // Written only after the comparison above, which needs the previously stored value.
            SerialLineEntity.ModbusEntity.Addressing = _addressing;
            // ASCII mode forces seven data bits; any other mode gets eight.
            SerialLineEntity.DataBits = _transmissionMode == TransmissionMode.Ascii ? DataBits.SevenBits : DataBits.EightBits;

            int temp;
            // A string that fails to parse leaves the stored number unchanged. The slave ID is
            // copied to both the Modbus and the display entity.
            if (int.TryParse(_slaveId, out temp))
            {
                SerialLineEntity.ModbusEntity.SlaveId = temp;
                SerialLineEntity.DisplayEntity.SlaveId = temp;
            }

            if (int.TryParse(_responseTime, out temp))
            {
                SerialLineEntity.ResponseTime = temp;
            }

            if (int.TryParse(_timeBetweenFrames, out temp))
            {
                SerialLineEntity.TimeBetweenFrames = temp;
            }

            SetClean();
        }

        public override void CleanCurrentViewModel()
        {
            // The base restores its own fields before the Modbus values below are read from the
            // entity.
            base.CleanCurrentViewModel();

            TransmissionMode = SerialLineEntity.ModbusEntity.TransmissionMode;
            Addressing = SerialLineEntity.ModbusEntity.Addressing;
            // Invariant formatting gives plain digits, so 5 becomes "5", which the indexer and
            // SaveCurrentViewModel parse back.
            SlaveId = SerialLineEntity.ModbusEntity.SlaveId.ToString(CultureInfo.InvariantCulture);
            ResponseTime = SerialLineEntity.ResponseTime.ToString(CultureInfo.InvariantCulture);
            TimeBetweenFrames = SerialLineEntity.TimeBetweenFrames.ToString(CultureInfo.InvariantCulture);

            InitializeFromCatalog();
            // Passing true keeps the Addressing just loaded and only refreshes IsAddressingEnabled
            // from the catalog.
            ManageDefaultParametersValues(true);

            // Called last, so the values loaded above become the clean state even though their
            // setters raised change notifications.
            SetClean();
        }
    }
}
