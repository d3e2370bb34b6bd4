/*
 * Keeps an editable copy of an EthernetIpEntity's enable flag and its input/output assembly
 * instance and size values, with the min/max limits for each read from the CPU's technical
 * configuration. The constructor subscribes to the entity, the technical configuration and the
 * CPU's Ethernet configuration: entity changes are copied in and the model is marked clean, while
 * technical configuration changes refresh single limits. Whenever EthernetIpConfigurationEnabled
 * is announced, the class's own PropertyChanged handler reloads all eight limits and resets the
 * four values from the entity, from defaults or to zero. The IDataErrorInfo indexer range-checks
 * values, and SaveCurrentViewModel writes them back only when Error is empty, then updates the
 * CPU's EtherNet/IP objects.
 */
using System;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    public class EthernetIpViewModel : DirtyViewModelBase, IDataErrorInfo,IDirtyViewModel, IReleaseEvent
    {
        /// <summary>
        /// Persisted entity that this view model edits; it is read on load and reset and written
        /// only by SaveCurrentViewModel.
        /// </summary>
        private readonly EthernetIpEntity _source;
        /// <summary>
        /// Taken from the CPU device in the constructor; it supplies the support flag, the min/max
        /// limits and the default values used when the protocol is first enabled.
        /// </summary>
        private readonly TechnicalConfiguration _technicalConfiguration;
        /// <summary>
        /// Kept so that WarnProtocolDisabled can read the CPU's Ethernet adapter flag and so that
        /// SaveCurrentViewModel can pass the device to PlcHelper.
        /// </summary>
        private readonly CpuDeviceObject _cpuDevice;

        private bool _supportEthernetIp; //support EthernetIpConfiguration feature
        /// <summary>
        /// Working copies of the entity's values; they differ from _source only between user edits
        /// and a save or reset.
        /// </summary>
        private bool _ethernetIpEnabled;
        private int _outputAssemblyInstance;
        private int _outputAssemblySize;
        private int _inputAssemblyInstance;
        private int _inputAssemblySize;

        /// <summary>
        /// The eight limit fields hold the technical configuration's values while
        /// EthernetIpConfigurationEnabled is true and 0 otherwise; only the indexer's range checks
        /// read them.
        /// </summary>
        private int _minOutputAssemblySize;

        private int _maxOutputAssemblySize;

        private int _minInputAssemblySize;

        private int _maxInputAssemblySize;

        private int _minOutputAssemblyInstance;

        private int _maxOutputAssemblyInstance;

        private int _minInputAssemblyInstance;

        private int _maxInputAssemblyInstance;

        public bool SupportEthernetIp
        {
            get { return _supportEthernetIp; }
            set
            {
                if (_supportEthernetIp != value)
                {
                    _supportEthernetIp = value;
                    OnPropertyChanged("SupportEthernetIp");
                    // The derived flag depends on this value, and its notification is what makes
                    // OnPropertyChanged reload limits and values.
                    OnPropertyChanged("EthernetIpConfigurationEnabled");
                }

            }
        }

        public bool EthernetIpEnabled 
        {
            get { return _ethernetIpEnabled; }
            set 
            {
                if (_ethernetIpEnabled != value)
                {
                    _ethernetIpEnabled = value;
                    OnPropertyChanged("EthernetIpEnabled");
                    // Raised whenever the flag changes, even if support is off and the derived
                    // value stays false, so the reload in OnPropertyChanged runs on every toggle.
                    OnPropertyChanged("EthernetIpConfigurationEnabled");
                    // The warning is true only when this flag is set, so it must be re-evaluated
                    // too.
                    OnPropertyChanged("WarnProtocolDisabled");
                }
            }
        }

        /// <summary>
        /// Validation applies only while this is true; when it is false the indexer reports no
        /// errors and the limits are 0.
        /// </summary>
        public bool EthernetIpConfigurationEnabled
        {
            get
            {
                return _ethernetIpEnabled && _supportEthernetIp;
            }
        }

        public int OutputAssemblyInstance
        {
            get { return _outputAssemblyInstance; }
            set
            {
                if (_outputAssemblyInstance != value)
                {
                    _outputAssemblyInstance = value;
                    // Both instance names are raised because the indexer rejects equal input and
                    // output instances, so the other field's error must be re-evaluated as well.
                    OnPropertyChanged("InputAssemblyInstance");
                    OnPropertyChanged("OutputAssemblyInstance");

                }
            }
        }

        public int OutputAssemblySize
        {
            get { return _outputAssemblySize; }
            set
            {
                if (_outputAssemblySize != value)
                {
                    _outputAssemblySize = value;
                    OnPropertyChanged("OutputAssemblySize");
                }
            }
        }

        public int InputAssemblySize
        {
            get { return _inputAssemblySize; }
            set
            {
                if (_inputAssemblySize != value)
                {
                    _inputAssemblySize = value;
                    OnPropertyChanged("InputAssemblySize");
                }
            }
        }

        public int InputAssemblyInstance
        {
            get { return _inputAssemblyInstance; }
            set
            {
                if (_inputAssemblyInstance != value)
                {
                    _inputAssemblyInstance = value;
                    // Same paired notification as in OutputAssemblyInstance, so that the equality
                    // check reaches both bound fields.
                    OnPropertyChanged("OutputAssemblyInstance");
                    OnPropertyChanged("InputAssemblyInstance");
                }
            }
        }

        public int MinOutputAssemblySize
        {
            get
            {
                return _minOutputAssemblySize;
            }
            set
            {
                if (_minOutputAssemblySize != value)
                {
                    _minOutputAssemblySize = value;
                    OnPropertyChanged("MinOutputAssemblySize");
                }
            }
        }

        public int MaxOutputAssemblySize 
        {
            get
            {
                return _maxOutputAssemblySize;
            }
            set
            {
                if (_maxOutputAssemblySize != value)
                {
                    _maxOutputAssemblySize = value;
                    OnPropertyChanged("MaxOutputAssemblySize");
                }
            }
        }

        public int MinInputAssemblySize
        {
            get
            {
                return _minInputAssemblySize;
            }
            set
            {
                if (_minInputAssemblySize != value)
                {
                    _minInputAssemblySize = value;
                    OnPropertyChanged("MinInputAssemblySize");
                }
            }
        }

        public int MaxInputAssemblySize 
        {
            get
            {
                return _maxInputAssemblySize;
            }
            set
            {
                if (_maxInputAssemblySize != value)
                {
                    _maxInputAssemblySize = value;
                    OnPropertyChanged("MaxInputAssemblySize");
                }
            }
        }
        

        public int MinOutputAssemblyInstance
        {
            get
            {
                return _minOutputAssemblyInstance;
            }
            set
            {
                if (_minOutputAssemblyInstance != value)
                {
                    _minOutputAssemblyInstance = value;
                    OnPropertyChanged("MinOutputAssemblyInstance");
                }
            }
        }

        public int MaxOutputAssemblyInstance 
        {
            get
            {
                return _maxOutputAssemblyInstance;
            }
            set
            {
                if (_maxOutputAssemblyInstance != value)
                {
                    _maxOutputAssemblyInstance = value;
                    OnPropertyChanged("MaxOutputAssemblyInstance");
                }
            }
        }

        public int MinInputAssemblyInstance
        {
            get
            {
                return _minInputAssemblyInstance;
            }
            set
            {
                if (_minInputAssemblyInstance != value)
                {
                    _minInputAssemblyInstance = value;
                    OnPropertyChanged("MinInputAssemblyInstance");
                }
            }
        }

	    public int MaxInputAssemblyInstance 
        {
            get
            {
                return _maxInputAssemblyInstance;
            }
            set
            {
                if (_maxInputAssemblyInstance != value)
                {
                    _maxInputAssemblyInstance = value;
                    OnPropertyChanged("MaxInputAssemblyInstance");
                }
            }
        }
        
        /// <summary>
        /// True when EtherNet/IP is enabled in this model but the CPU's Ethernet configuration has
        /// its adapter flag off; OnEthernetEntityPropertyChanged refreshes it when that flag
        /// changes.
        /// </summary>
        public bool WarnProtocolDisabled
        {
            get
            {
                return EthernetIpEnabled && (!_cpuDevice.EthernetConfiguration.EthernetIpAdapterEnabled);
            }
        }


        /// <summary>
        /// Subscriptions come first: setting SupportEthernetIp raises the derived flag, and
        /// OnPropertyChanged must already be attached for the limits to load. If SupportEthIp is
        /// false, the setter sees no change and the limits keep their default of 0.
        /// CleanCurrentViewModel then loads the entity's values and marks the model clean.
        /// </summary>
        public EthernetIpViewModel(EthernetIpEntity source, CpuDeviceObject cpuDevice)
        {
            _source = source;

            _cpuDevice = cpuDevice;

            _technicalConfiguration = cpuDevice.TechnicalConfiguration;

            _source.PropertyChanged  += OnSourcePropertyChanged;

            _technicalConfiguration.PropertyChanged += OnTechnicalConfigurationPropertyChanged;

            _cpuDevice.EthernetConfiguration.PropertyChanged += OnEthernetEntityPropertyChanged;

            // Listens to its own notifications so that changes of EthernetIpConfigurationEnabled,
            // announced by two different setters, are handled in one place.
            this.PropertyChanged += this.OnPropertyChanged;

            SupportEthernetIp = _technicalConfiguration.SupportEthIp;

            // Must run after SupportEthernetIp is set, because enabling may run the reload, and
            // the explicit assignments in CleanCurrentViewModel then overwrite whatever that
            // reload set.
            this.CleanCurrentViewModel();//init value
        }

        /// <summary>
        /// when technicalconfiguration changed ,the ethernetip configuration should be changed
        /// </summary>
        private void OnTechnicalConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each branch copies one technical configuration value into the matching property, or
            // 0 when the configuration is disabled, so a change of a single limit does not reload
            // the rest.
            var currentValue = sender as TechnicalConfiguration;

            if (currentValue != null)
            {
                if (e.PropertyName.Equals("SupportEthIp"))
                {
                    // Going through the setter raises EthernetIpConfigurationEnabled, which
                    // reloads every limit and resets the values in OnPropertyChanged.
                    SupportEthernetIp = currentValue.SupportEthIp;
                }
                else if (e.PropertyName.Equals("MinOutputAssemblySize"))
                {
                    MinOutputAssemblySize = EthernetIpConfigurationEnabled ? currentValue.MinOutputAssemblySize : 0;
                }
                else if (e.PropertyName.Equals("MaxOutputAssemblySize"))
                {
                    MaxOutputAssemblySize = EthernetIpConfigurationEnabled ? currentValue.MaxOutputAssemblySize : 0;
                }
                else if (e.PropertyName.Equals("MinInputAssemblySize"))
                {
                    MinInputAssemblySize = EthernetIpConfigurationEnabled ? currentValue.MinInputAssemblySize : 0;
                }
                else if (e.PropertyName.Equals("MaxInputAssemblySize"))
                {
                    MaxInputAssemblySize = EthernetIpConfigurationEnabled ? currentValue.MaxInputAssemblySize : 0;
                }
                else if (e.PropertyName.Equals("MinOutputAssemblyInstance"))
                {
                    MinOutputAssemblyInstance = EthernetIpConfigurationEnabled ? currentValue.MinOutputAssemblyInstance : 0;
                }
                else if (e.PropertyName.Equals("MaxOutputAssemblyInstance"))
                {
                    MaxOutputAssemblyInstance = EthernetIpConfigurationEnabled ? currentValue.MaxOutputAssemblyInstance : 0;
                }
                else if (e.PropertyName.Equals("MinInputAssemblyInstance"))
                {
                    MinInputAssemblyInstance = EthernetIpConfigurationEnabled ? currentValue.MinInputAssemblyInstance : 0;
                }
                else if (e.PropertyName.Equals("MaxInputAssemblyInstance"))
                {
                    MaxInputAssemblyInstance = EthernetIpConfigurationEnabled ? currentValue.MaxInputAssemblyInstance : 0;
                }
            }

            // Called after every notification, including names that match no branch and senders of
            // another type, so the model is marked clean even when nothing was copied.
            this.SetClean();
        }

        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Mirrors an external change to the entity into this model; the setters raise their
            // own notifications, and the model is then marked clean because it again matches the
            // entity.
            var currentValue = sender as EthernetIpEntity;

            if (currentValue != null)
            {
                if (e.PropertyName.Equals("EthernetIpEnabled"))
                {
                    // Changing this runs the reload in OnPropertyChanged; the entity still holds
                    // its current values, so the four values are taken from it.
                    EthernetIpEnabled = currentValue.EthernetIpEnabled;    
                }
                else if (e.PropertyName.Equals("InputAssemblyInstance"))
                {
                    InputAssemblyInstance = currentValue.InputAssemblyInstance;    
                }
                else if (e.PropertyName.Equals("OutputAssemblyInstance"))
                {
                    OutputAssemblyInstance = currentValue.OutputAssemblyInstance;    
                }
                else if (e.PropertyName.Equals("InputAssemblySize"))
                {
                    InputAssemblySize = currentValue.InputAssemblySize;    
                }
                else if (e.PropertyName.Equals("OutputAssemblySize"))
                {
                    OutputAssemblySize = currentValue.OutputAssemblySize;    
                }
            }

            this.SetClean();
        }

        /// <summary>
        /// Handles only EthernetIpConfigurationEnabled; other property names fall through.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("EthernetIpConfigurationEnabled"))
            {
                // Limits follow the derived flag: with support and enable both true they come from
                // the technical configuration, otherwise each is 0.
                MinOutputAssemblySize = EthernetIpConfigurationEnabled ? _technicalConfiguration.MinOutputAssemblySize : 0;
                MaxOutputAssemblySize = EthernetIpConfigurationEnabled ? _technicalConfiguration.MaxOutputAssemblySize : 0;
                MinInputAssemblySize = EthernetIpConfigurationEnabled ? _technicalConfiguration.MinInputAssemblySize : 0;
                MaxInputAssemblySize = EthernetIpConfigurationEnabled ? _technicalConfiguration.MaxInputAssemblySize : 0;
                MinOutputAssemblyInstance = EthernetIpConfigurationEnabled ? _technicalConfiguration.MinOutputAssemblyInstance : 0;
                MaxOutputAssemblyInstance = EthernetIpConfigurationEnabled ? _technicalConfiguration.MaxOutputAssemblyInstance : 0;
                MinInputAssemblyInstance = EthernetIpConfigurationEnabled ? _technicalConfiguration.MinInputAssemblyInstance : 0;
                MaxInputAssemblyInstance = EthernetIpConfigurationEnabled ? _technicalConfiguration.MaxInputAssemblyInstance : 0;
                
                // This branch checks only the enable flag, not support. With support off and
                // enable on, values still come from the entity or the defaults while every limit
                // is 0; the indexer skips checks in that state, so no error is shown.
                if (_ethernetIpEnabled)
                {
                    // An entity that is already enabled keeps its saved values. One that is still
                    // disabled gets the technical configuration defaults, so that first enabling
                    // the protocol starts from usable numbers.
                    if (_source.EthernetIpEnabled)
                    {
                        InputAssemblyInstance = _source.InputAssemblyInstance;

                        InputAssemblySize = _source.InputAssemblySize;

                        OutputAssemblyInstance = _source.OutputAssemblyInstance;

                        OutputAssemblySize = _source.OutputAssemblySize;
                    }
                    else
                    {
                        InputAssemblyInstance = _technicalConfiguration.DefaultInputAssemblyInstance;
                        InputAssemblySize = _technicalConfiguration.DefaultInputAssemblySize;
                        OutputAssemblyInstance = _technicalConfiguration.DefaultOutputAssemblyInstance;
                        OutputAssemblySize = _technicalConfiguration.DefaultOutputAssemblySize;
                    }
                }
                else
                {
                    // Disabling clears all four values to 0; the entity is unchanged until
                    // SaveCurrentViewModel writes these zeros.
                    InputAssemblyInstance = 0;
                    InputAssemblySize = 0;
                    OutputAssemblyInstance = 0;
                    OutputAssemblySize = 0;
                }

            }
        }

        /// <summary>
        /// Only the adapter flag matters here, since it is the one CPU-side input to
        /// WarnProtocolDisabled.
        /// </summary>
        private void OnEthernetEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "EthernetIpAdapterEnabled")
            {
                OnCleanPropertyChanged("WarnProtocolDisabled");
            }
        }

        #region IDirtyViewModel Members

        /// <summary>
        /// This view model holds no child view models, so deep dirtiness is the same as its own
        /// Dirty flag.
        /// </summary>
        public bool DeepDirty
        {
            get { return this.Dirty; }
        }
        #endregion

        #region IEditableViewModel Members

        /// <summary>
        /// Detaches the handlers that the constructor attached to this object, the entity and the
        /// technical configuration, with null checks on the two external objects.
        /// </summary>
        public void UnsubscribeEvent()
        {
            this.PropertyChanged -= this.OnPropertyChanged;

            if (_source != null)
            {
                _source.PropertyChanged  -= OnSourcePropertyChanged;
            }

            if (_technicalConfiguration != null)
            {
                _technicalConfiguration.PropertyChanged -= OnTechnicalConfigurationPropertyChanged;
            }
        }


        public void SaveCurrentViewModel()
        {
            // An invalid model is not saved and stays dirty; nothing is written and no error is
            // raised.
            if (this.IsValid)
            {
                // Fields are written rather than properties, so no notifications are raised here;
                // any PropertyChanged the entity raises for these writes is copied back by
                // OnSourcePropertyChanged with unchanged values.
                this._source.EthernetIpEnabled = _ethernetIpEnabled;

                this._source.InputAssemblyInstance = _inputAssemblyInstance;

                this._source.InputAssemblySize = _inputAssemblySize;

                this._source.OutputAssemblyInstance = _outputAssemblyInstance;

                this._source.OutputAssemblySize = _outputAssemblySize;

                // Runs after the entity holds the new values, so the CPU's EtherNet/IP objects are
                // rebuilt from the saved configuration.
                PlcHelper.UpdateEthernetIpObjects(_cpuDevice);

                this.SetClean();
            }
        }

        public void CleanCurrentViewModel()
        {
            // The enable flag is assigned first because its setter can run the reload, which
            // resets the four values; assigning them afterwards makes the entity's values win.
            EthernetIpEnabled = this._source.EthernetIpEnabled;

            InputAssemblyInstance = this._source.InputAssemblyInstance;

            InputAssemblySize = this._source.InputAssemblySize;

            OutputAssemblyInstance = this._source.OutputAssemblyInstance;

            OutputAssemblySize = this._source.OutputAssemblySize;

            // After the reset the model matches the entity, so it is marked clean even though the
            // setters have raised change notifications.
            this.SetClean();
        }

        public bool IsValid
        {
            get
            {
                // True only when all four indexer checks return an empty string.
                return string.IsNullOrEmpty(this.Error);
            }
        }

        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// Each field is checked against its min/max limits first and then, for the two instance
        /// fields, against equality with the other instance. For example, with an input instance
        /// range of 100 to 150, a value of 99 yields the range message formatted with 100 and 150.
        /// Names not listed and every name while the configuration is disabled return an empty
        /// string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (EthernetIpConfigurationEnabled)
                {
                    switch (columnName)
                    {
                        case "InputAssemblyInstance":
                            if (_inputAssemblyInstance < _minInputAssemblyInstance || _inputAssemblyInstance > _maxInputAssemblyInstance)
                            {
                                  return string.Format(LocalizationResources.IntegerRangeErrorMsg,_minInputAssemblyInstance,_maxInputAssemblyInstance);
                            }

                            // Input and output assemblies must use different instance numbers; the
                            // same check appears under OutputAssemblyInstance so that both fields
                            // show the error.
                            if (_inputAssemblyInstance == _outputAssemblyInstance)
                            {
                                return LocalizationResources.InputOutputInstanceEquals;
                            }

                            break;
                        case "InputAssemblySize":
                            if (_inputAssemblySize < _minInputAssemblySize || _inputAssemblySize > _maxInputAssemblySize)
                            {
                                return string.Format(LocalizationResources.IntegerRangeErrorMsg, _minInputAssemblySize, _maxInputAssemblySize);
                            }

                            break;
                        case "OutputAssemblyInstance":
                            if (_outputAssemblyInstance < _minOutputAssemblyInstance || _outputAssemblyInstance > _maxOutputAssemblyInstance)
                            {
                                return string.Format(LocalizationResources.IntegerRangeErrorMsg, _minOutputAssemblyInstance, _maxOutputAssemblyInstance);
                            }

                            if (_inputAssemblyInstance == _outputAssemblyInstance)
                            {
                                return LocalizationResources.InputOutputInstanceEquals;
                            }

                            break;
                        case "OutputAssemblySize":
                            if (_outputAssemblySize < _minOutputAssemblySize || _outputAssemblySize > _maxOutputAssemblySize)
                            {
                                return string.Format(LocalizationResources.IntegerRangeErrorMsg, _minOutputAssemblySize, _maxOutputAssemblySize);
                            }

                            break;
                        default:
                            break;
                    }
                }
                return string.Empty;
            }
        }

        public string Error
        {
            get
            {
                // Concatenates the four per-field messages, so it is empty only when every field
                // passes; equal in-range instances, for example, produce the equality message
                // twice.
                return this["InputAssemblyInstance"] + this["InputAssemblySize"] + this["OutputAssemblyInstance"] + this["OutputAssemblySize"];
            }
        }

        #endregion

    }
}
