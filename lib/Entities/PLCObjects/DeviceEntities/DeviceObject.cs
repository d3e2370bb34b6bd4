using System;
using System.Collections.ObjectModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities
{
    /// <summary>
    /// A hardware device of the configuration (controller, cartridge or extension module) with its I/O and blocks.
    /// </summary>
    [Serializable]
    public class DeviceObject : BaseEntity, IDisposable
    {
        private string _reference;
        private string _name;
        private int _index;
        private ushort _hardwareId;
        private string _imagePath;
        private bool _isExpander;
        private bool _isBehindBusCoupler;
        private TechnicalConfiguration _technicalConfiguration = new TechnicalConfiguration();
        private int _consumption5V;
        private int _consumption24V;
        private int _capacity5V;
        private int _capacity24V;
        private int _anaInTranslationX;
        private int _anaInTranslationY;
        private int _anaInSizeX;
        private int _anaInSizeY;
        private int _anaOutTranslationX;
        private int _anaOutTranslationY;
        private int _anaOutSizeX;
        private int _anaOutSizeY;
        private int _digitalInTranslationX;
        private int _digitalInTranslationY;
        private int _digitalInSizeX;
        private int _digitalInSizeY;
        private int _digitalOutTranslationX;
        private int _digitalOutTranslationY;
        private int _digitalOutSizeX;
        private int _digitalOutSizeY;
        private int _sl1TranslationX;
        private int _sl1TranslationY;
        private int _sl1SizeX;
        private int _sl1SizeY;
        private DynamiqueEnumType _inputModule;
        private DynamiqueEnumType _outputModule;

        /// <summary>
        /// Gets or sets the catalogue reference.
        /// </summary>
        public string Reference
        {
            get { return _reference; }
            set
            {
                if (!Equals(_reference, value))
                {
                    _reference = value;
                    RaisePropertyChanged("Reference");
                }
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (!Equals(_name, value))
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets or sets the position of the device.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    RaisePropertyChanged("Index");
                }
            }
        }

        /// <summary>
        /// Gets or sets the hardware type id.
        /// </summary>
        public ushort HardwareId
        {
            get { return _hardwareId; }
            set
            {
                if (_hardwareId != value)
                {
                    _hardwareId = value;
                    RaisePropertyChanged("HardwareId");
                }
            }
        }

        /// <summary>
        /// Gets or sets the path of the device picture.
        /// </summary>
        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                if (!Equals(_imagePath, value))
                {
                    _imagePath = value;
                    RaisePropertyChanged("ImagePath");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the device is an expansion module.
        /// </summary>
        public bool IsExpander
        {
            get { return _isExpander; }
            set
            {
                if (_isExpander != value)
                {
                    _isExpander = value;
                    RaisePropertyChanged("IsExpander");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the device is behind a bus coupler.
        /// </summary>
        public bool IsBehindBusCoupler
        {
            get { return _isBehindBusCoupler; }
            set
            {
                if (_isBehindBusCoupler != value)
                {
                    _isBehindBusCoupler = value;
                    RaisePropertyChanged("IsBehindBusCoupler");
                }
            }
        }

        /// <summary>
        /// Gets or sets the technical limits of the device.
        /// </summary>
        public TechnicalConfiguration TechnicalConfiguration
        {
            get { return _technicalConfiguration; }
            set
            {
                if (!Equals(_technicalConfiguration, value))
                {
                    _technicalConfiguration = value;
                    RaisePropertyChanged("TechnicalConfiguration");
                }
            }
        }

        /// <summary>
        /// Gets or sets the current drawn on the 5 V supply (mA).
        /// </summary>
        public int Consumption5V
        {
            get { return _consumption5V; }
            set
            {
                if (_consumption5V != value)
                {
                    _consumption5V = value;
                    RaisePropertyChanged("Consumption5V");
                }
            }
        }

        /// <summary>
        /// Gets or sets the current drawn on the 24 V supply (mA).
        /// </summary>
        public int Consumption24V
        {
            get { return _consumption24V; }
            set
            {
                if (_consumption24V != value)
                {
                    _consumption24V = value;
                    RaisePropertyChanged("Consumption24V");
                }
            }
        }

        /// <summary>
        /// Gets or sets the current the device supplies on 5 V (mA).
        /// </summary>
        public int Capacity5V
        {
            get { return _capacity5V; }
            set
            {
                if (_capacity5V != value)
                {
                    _capacity5V = value;
                    RaisePropertyChanged("Capacity5V");
                }
            }
        }

        /// <summary>
        /// Gets or sets the current the device supplies on 24 V (mA).
        /// </summary>
        public int Capacity24V
        {
            get { return _capacity24V; }
            set
            {
                if (_capacity24V != value)
                {
                    _capacity24V = value;
                    RaisePropertyChanged("Capacity24V");
                }
            }
        }

        /// <summary>
        /// Gets or sets the translation X of the AnaIn area on the device picture.
        /// </summary>
        public int AnaInTranslationX
        {
            get { return _anaInTranslationX; }
            set
            {
                if (_anaInTranslationX != value)
                {
                    _anaInTranslationX = value;
                    RaisePropertyChanged("AnaInTranslationX");
                }
            }
        }

        /// <summary>
        /// Gets or sets the translation Y of the AnaIn area on the device picture.
        /// </summary>
        public int AnaInTranslationY
        {
            get { return _anaInTranslationY; }
            set
            {
                if (_anaInTranslationY != value)
                {
                    _anaInTranslationY = value;
                    RaisePropertyChanged("AnaInTranslationY");
                }
            }
        }

        /// <summary>
        /// Gets or sets the size X of the AnaIn area on the device picture.
        /// </summary>
        public int AnaInSizeX
        {
            get { return _anaInSizeX; }
            set
            {
                if (_anaInSizeX != value)
                {
                    _anaInSizeX = value;
                    RaisePropertyChanged("AnaInSizeX");
                }
            }
        }

        /// <summary>
        /// Gets or sets the size Y of the AnaIn area on the device picture.
        /// </summary>
        public int AnaInSizeY
        {
            get { return _anaInSizeY; }
            set
            {
                if (_anaInSizeY != value)
                {
                    _anaInSizeY = value;
                    RaisePropertyChanged("AnaInSizeY");
                }
            }
        }

        /// <summary>
        /// Gets or sets the translation X of the AnaOut area on the device picture.
        /// </summary>
        public int AnaOutTranslationX
        {
            get { return _anaOutTranslationX; }
            set
            {
                if (_anaOutTranslationX != value)
                {
                    _anaOutTranslationX = value;
                    RaisePropertyChanged("AnaOutTranslationX");
                }
            }
        }

        /// <summary>
        /// Gets or sets the translation Y of the AnaOut area on the device picture.
        /// </summary>
        public int AnaOutTranslationY
        {
            get { return _anaOutTranslationY; }
            set
            {
                if (_anaOutTranslationY != value)
                {
                    _anaOutTranslationY = value;
                    RaisePropertyChanged("AnaOutTranslationY");
                }
            }
        }

        /// <summary>
        /// Gets or sets the size X of the AnaOut area on the device picture.
        /// </summary>
        public int AnaOutSizeX
        {
            get { return _anaOutSizeX; }
            set
            {
                if (_anaOutSizeX != value)
                {
                    _anaOutSizeX = value;
                    RaisePropertyChanged("AnaOutSizeX");
                }
            }
        }

        /// <summary>
        /// Gets or sets the size Y of the AnaOut area on the device picture.
        /// </summary>
        public int AnaOutSizeY
        {
            get { return _anaOutSizeY; }
            set
            {
                if (_anaOutSizeY != value)
                {
                    _anaOutSizeY = value;
                    RaisePropertyChanged("AnaOutSizeY");
                }
            }
        }

        /// <summary>
        /// Gets or sets the translation X of the DigitalIn area on the device picture.
        /// </summary>
        public int DigitalInTranslationX
        {
            get { return _digitalInTranslationX; }
            set
            {
                if (_digitalInTranslationX != value)
                {
                    _digitalInTranslationX = value;
                    RaisePropertyChanged("DigitalInTranslationX");
                }
            }
        }

        /// <summary>
        /// Gets or sets the translation Y of the DigitalIn area on the device picture.
        /// </summary>
        public int DigitalInTranslationY
        {
            get { return _digitalInTranslationY; }
            set
            {
                if (_digitalInTranslationY != value)
                {
                    _digitalInTranslationY = value;
                    RaisePropertyChanged("DigitalInTranslationY");
                }
            }
        }

        /// <summary>
        /// Gets or sets the size X of the DigitalIn area on the device picture.
        /// </summary>
        public int DigitalInSizeX
        {
            get { return _digitalInSizeX; }
            set
            {
                if (_digitalInSizeX != value)
                {
                    _digitalInSizeX = value;
                    RaisePropertyChanged("DigitalInSizeX");
                }
            }
        }

        /// <summary>
        /// Gets or sets the size Y of the DigitalIn area on the device picture.
        /// </summary>
        public int DigitalInSizeY
        {
            get { return _digitalInSizeY; }
            set
            {
                if (_digitalInSizeY != value)
                {
                    _digitalInSizeY = value;
                    RaisePropertyChanged("DigitalInSizeY");
                }
            }
        }

        /// <summary>
        /// Gets or sets the translation X of the DigitalOut area on the device picture.
        /// </summary>
        public int DigitalOutTranslationX
        {
            get { return _digitalOutTranslationX; }
            set
            {
                if (_digitalOutTranslationX != value)
                {
                    _digitalOutTranslationX = value;
                    RaisePropertyChanged("DigitalOutTranslationX");
                }
            }
        }

        /// <summary>
        /// Gets or sets the translation Y of the DigitalOut area on the device picture.
        /// </summary>
        public int DigitalOutTranslationY
        {
            get { return _digitalOutTranslationY; }
            set
            {
                if (_digitalOutTranslationY != value)
                {
                    _digitalOutTranslationY = value;
                    RaisePropertyChanged("DigitalOutTranslationY");
                }
            }
        }

        /// <summary>
        /// Gets or sets the size X of the DigitalOut area on the device picture.
        /// </summary>
        public int DigitalOutSizeX
        {
            get { return _digitalOutSizeX; }
            set
            {
                if (_digitalOutSizeX != value)
                {
                    _digitalOutSizeX = value;
                    RaisePropertyChanged("DigitalOutSizeX");
                }
            }
        }

        /// <summary>
        /// Gets or sets the size Y of the DigitalOut area on the device picture.
        /// </summary>
        public int DigitalOutSizeY
        {
            get { return _digitalOutSizeY; }
            set
            {
                if (_digitalOutSizeY != value)
                {
                    _digitalOutSizeY = value;
                    RaisePropertyChanged("DigitalOutSizeY");
                }
            }
        }

        /// <summary>
        /// Gets or sets the translation X of the Sl1 area on the device picture.
        /// </summary>
        public int Sl1TranslationX
        {
            get { return _sl1TranslationX; }
            set
            {
                if (_sl1TranslationX != value)
                {
                    _sl1TranslationX = value;
                    RaisePropertyChanged("Sl1TranslationX");
                }
            }
        }

        /// <summary>
        /// Gets or sets the translation Y of the Sl1 area on the device picture.
        /// </summary>
        public int Sl1TranslationY
        {
            get { return _sl1TranslationY; }
            set
            {
                if (_sl1TranslationY != value)
                {
                    _sl1TranslationY = value;
                    RaisePropertyChanged("Sl1TranslationY");
                }
            }
        }

        /// <summary>
        /// Gets or sets the size X of the Sl1 area on the device picture.
        /// </summary>
        public int Sl1SizeX
        {
            get { return _sl1SizeX; }
            set
            {
                if (_sl1SizeX != value)
                {
                    _sl1SizeX = value;
                    RaisePropertyChanged("Sl1SizeX");
                }
            }
        }

        /// <summary>
        /// Gets or sets the size Y of the Sl1 area on the device picture.
        /// </summary>
        public int Sl1SizeY
        {
            get { return _sl1SizeY; }
            set
            {
                if (_sl1SizeY != value)
                {
                    _sl1SizeY = value;
                    RaisePropertyChanged("Sl1SizeY");
                }
            }
        }

        /// <summary>
        /// Gets or sets the operating mode of the analog inputs (a module type of the catalogue).
        /// </summary>
        public DynamiqueEnumType InputModule
        {
            get { return _inputModule; }
            set
            {
                if (!Equals(_inputModule, value))
                {
                    _inputModule = value;
                    RaisePropertyChanged("InputModule");
                }
            }
        }

        /// <summary>
        /// Gets or sets the operating mode of the analog outputs (a module type of the catalogue).
        /// </summary>
        public DynamiqueEnumType OutputModule
        {
            get { return _outputModule; }
            set
            {
                if (!Equals(_outputModule, value))
                {
                    _outputModule = value;
                    RaisePropertyChanged("OutputModule");
                }
            }
        }

        /// <summary>
        /// Gets or sets the digital inputs.
        /// </summary>
        public ObservableCollection<DiscretInput> DigitalInputs { get; set; } = new ObservableCollection<DiscretInput>();
        /// <summary>
        /// Gets or sets the digital outputs.
        /// </summary>
        public ObservableCollection<DiscretOutput> DigitalOutputs { get; set; } = new ObservableCollection<DiscretOutput>();
        /// <summary>
        /// Gets or sets the analog inputs.
        /// </summary>
        public ObservableCollection<AnalogIO> AnalogInputs { get; set; } = new ObservableCollection<AnalogIO>();
        /// <summary>
        /// Gets or sets the analog outputs.
        /// </summary>
        public ObservableCollection<AnalogIO> AnalogOutputs { get; set; } = new ObservableCollection<AnalogIO>();
        /// <summary>
        /// Gets or sets the status words of the analog inputs.
        /// </summary>
        public ObservableCollection<AnalogIoStatus> AnalogInputsStatus { get; set; } = new ObservableCollection<AnalogIoStatus>();
        /// <summary>
        /// Gets or sets the status words of the analog outputs.
        /// </summary>
        public ObservableCollection<AnalogIoStatus> AnalogOutputsStatus { get; set; } = new ObservableCollection<AnalogIoStatus>();
        /// <summary>
        /// Gets or sets the high speed counters.
        /// </summary>
        public ObservableCollection<HighSpeedCounter> HighSpeedCounters { get; set; } = new ObservableCollection<HighSpeedCounter>();
        /// <summary>
        /// Gets or sets the pulse generators.
        /// </summary>
        public ObservableCollectionExtended<PulseTrainOutput> PulseTrainOutputs { get; set; } = new ObservableCollectionExtended<PulseTrainOutput>();
        /// <summary>
        /// Removes the device's objects from use: every I/O and block is disposed so its
        /// subscribers let go of it.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (var plcObject in DigitalInputs.Cast<BasePlcObject>().Concat(DigitalOutputs).Concat(AnalogInputs).Concat(AnalogOutputs)
                                                   .Concat(AnalogInputsStatus).Concat(HighSpeedCounters).Concat(PulseTrainOutputs).Concat(AnalogOutputsStatus).ToList())
            {
                plcObject.Dispose();
            }
        }

    }
}
