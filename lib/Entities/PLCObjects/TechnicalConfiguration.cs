using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects
{
    /// <summary>
    /// Technical limits and capabilities of a device (object counts, register ranges, supported services).
    /// </summary>
    [Serializable]
    public class TechnicalConfiguration : BaseEntity
    {
        private int _udfbInstanceMax;
        private int _memoryWordsMax;
        private int _memoryConstantWordsMax;
        private int _internalBitsMax;
        private int _grafcetBitsMax;
        private int _subroutinesMax;
        private int _plcNumberSysWords;
        private int _plcNumberSysBits;
        private int _metadataAreaSize;
        private int _numRelays;
        private int _numberOf1MsTimerBase;
        private int _defaultAllocatedMemoryWord;
        private int _defaultAllocatedMemoryBit;
        private int _ptoMax;
        private int _plsPwmMax;
        private int _freqGenMax;
        private int _modbusIoScanTM3BCMax;
        private int _modbusIoScanDigitalInputMax;
        private int _modbusIoScanDigitalOutputMax;
        private int _modbusIoScanRegisterInputMax;
        private int _modbusIoScanRegisterOutputMax;
        private int _modbusIoScanManagerMax;
        private int _modbusIoScanChannelMax;
        private int _modbusIoScanInitRequestMax;
        private int _minHoldingRegister;
        private int _maxHoldingRegister;
        private int _defaultHoldingRegister;
        private int _minInputRegister;
        private int _maxInputRegister;
        private int _defaultInputRegister;
        private int _minOutputAssemblySize;
        private int _maxOutputAssemblySize;
        private int _defaultOutputAssemblySize;
        private int _minInputAssemblySize;
        private int _maxInputAssemblySize;
        private int _defaultInputAssemblySize;
        private int _minOutputAssemblyInstance;
        private int _maxOutputAssemblyInstance;
        private int _defaultOutputAssemblyInstance;
        private int _minInputAssemblyInstance;
        private int _maxInputAssemblyInstance;
        private int _defaultInputAssemblyInstance;
        private bool _internalRtc;
        private bool _supportEthModbusMapping;
        private bool _supportEthIp;
        private bool _allowStartWithAutoRunForced;

        /// <summary>
        /// Gets or sets the udfb instance max.
        /// </summary>
        public int UdfbInstanceMax
        {
            get { return _udfbInstanceMax; }
            set
            {
                if (_udfbInstanceMax != value)
                {
                    _udfbInstanceMax = value;
                    RaisePropertyChanged("UdfbInstanceMax");
                }
            }
        }

        /// <summary>
        /// Gets or sets the memory words max.
        /// </summary>
        public int MemoryWordsMax
        {
            get { return _memoryWordsMax; }
            set
            {
                if (_memoryWordsMax != value)
                {
                    _memoryWordsMax = value;
                    RaisePropertyChanged("MemoryWordsMax");
                }
            }
        }

        /// <summary>
        /// Gets or sets the memory constant words max.
        /// </summary>
        public int MemoryConstantWordsMax
        {
            get { return _memoryConstantWordsMax; }
            set
            {
                if (_memoryConstantWordsMax != value)
                {
                    _memoryConstantWordsMax = value;
                    RaisePropertyChanged("MemoryConstantWordsMax");
                }
            }
        }

        /// <summary>
        /// Gets or sets the internal bits max.
        /// </summary>
        public int InternalBitsMax
        {
            get { return _internalBitsMax; }
            set
            {
                if (_internalBitsMax != value)
                {
                    _internalBitsMax = value;
                    RaisePropertyChanged("InternalBitsMax");
                }
            }
        }

        /// <summary>
        /// Gets or sets the grafcet bits max.
        /// </summary>
        public int GrafcetBitsMax
        {
            get { return _grafcetBitsMax; }
            set
            {
                if (_grafcetBitsMax != value)
                {
                    _grafcetBitsMax = value;
                    RaisePropertyChanged("GrafcetBitsMax");
                }
            }
        }

        /// <summary>
        /// Gets or sets the subroutines max.
        /// </summary>
        public int SubroutinesMax
        {
            get { return _subroutinesMax; }
            set
            {
                if (_subroutinesMax != value)
                {
                    _subroutinesMax = value;
                    RaisePropertyChanged("SubroutinesMax");
                }
            }
        }

        /// <summary>
        /// Gets or sets the plc number sys words.
        /// </summary>
        public int PlcNumberSysWords
        {
            get { return _plcNumberSysWords; }
            set
            {
                if (_plcNumberSysWords != value)
                {
                    _plcNumberSysWords = value;
                    RaisePropertyChanged("PlcNumberSysWords");
                }
            }
        }

        /// <summary>
        /// Gets or sets the plc number sys bits.
        /// </summary>
        public int PlcNumberSysBits
        {
            get { return _plcNumberSysBits; }
            set
            {
                if (_plcNumberSysBits != value)
                {
                    _plcNumberSysBits = value;
                    RaisePropertyChanged("PlcNumberSysBits");
                }
            }
        }

        /// <summary>
        /// Gets or sets the metadata area size.
        /// </summary>
        public int MetadataAreaSize
        {
            get { return _metadataAreaSize; }
            set
            {
                if (_metadataAreaSize != value)
                {
                    _metadataAreaSize = value;
                    RaisePropertyChanged("MetadataAreaSize");
                }
            }
        }

        /// <summary>
        /// Gets or sets the num relays.
        /// </summary>
        public int NumRelays
        {
            get { return _numRelays; }
            set
            {
                if (_numRelays != value)
                {
                    _numRelays = value;
                    RaisePropertyChanged("NumRelays");
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of1 ms timer base.
        /// </summary>
        public int NumberOf1MsTimerBase
        {
            get { return _numberOf1MsTimerBase; }
            set
            {
                if (_numberOf1MsTimerBase != value)
                {
                    _numberOf1MsTimerBase = value;
                    RaisePropertyChanged("NumberOf1MsTimerBase");
                }
            }
        }

        /// <summary>
        /// Gets or sets the default allocated memory word.
        /// </summary>
        public int DefaultAllocatedMemoryWord
        {
            get { return _defaultAllocatedMemoryWord; }
            set
            {
                if (_defaultAllocatedMemoryWord != value)
                {
                    _defaultAllocatedMemoryWord = value;
                    RaisePropertyChanged("DefaultAllocatedMemoryWord");
                }
            }
        }

        /// <summary>
        /// Gets or sets the default allocated memory bit.
        /// </summary>
        public int DefaultAllocatedMemoryBit
        {
            get { return _defaultAllocatedMemoryBit; }
            set
            {
                if (_defaultAllocatedMemoryBit != value)
                {
                    _defaultAllocatedMemoryBit = value;
                    RaisePropertyChanged("DefaultAllocatedMemoryBit");
                }
            }
        }

        /// <summary>
        /// Gets or sets the pto max.
        /// </summary>
        public int PtoMax
        {
            get { return _ptoMax; }
            set
            {
                if (_ptoMax != value)
                {
                    _ptoMax = value;
                    RaisePropertyChanged("PtoMax");
                }
            }
        }

        /// <summary>
        /// Gets or sets the pls pwm max.
        /// </summary>
        public int PlsPwmMax
        {
            get { return _plsPwmMax; }
            set
            {
                if (_plsPwmMax != value)
                {
                    _plsPwmMax = value;
                    RaisePropertyChanged("PlsPwmMax");
                }
            }
        }

        /// <summary>
        /// Gets or sets the freq gen max.
        /// </summary>
        public int FreqGenMax
        {
            get { return _freqGenMax; }
            set
            {
                if (_freqGenMax != value)
                {
                    _freqGenMax = value;
                    RaisePropertyChanged("FreqGenMax");
                }
            }
        }

        /// <summary>
        /// Gets or sets the modbus io scan t m3 b c max.
        /// </summary>
        public int ModbusIoScanTM3BCMax
        {
            get { return _modbusIoScanTM3BCMax; }
            set
            {
                if (_modbusIoScanTM3BCMax != value)
                {
                    _modbusIoScanTM3BCMax = value;
                    RaisePropertyChanged("ModbusIoScanTM3BCMax");
                }
            }
        }

        /// <summary>
        /// Gets or sets the modbus io scan digital input max.
        /// </summary>
        public int ModbusIoScanDigitalInputMax
        {
            get { return _modbusIoScanDigitalInputMax; }
            set
            {
                if (_modbusIoScanDigitalInputMax != value)
                {
                    _modbusIoScanDigitalInputMax = value;
                    RaisePropertyChanged("ModbusIoScanDigitalInputMax");
                }
            }
        }

        /// <summary>
        /// Gets or sets the modbus io scan digital output max.
        /// </summary>
        public int ModbusIoScanDigitalOutputMax
        {
            get { return _modbusIoScanDigitalOutputMax; }
            set
            {
                if (_modbusIoScanDigitalOutputMax != value)
                {
                    _modbusIoScanDigitalOutputMax = value;
                    RaisePropertyChanged("ModbusIoScanDigitalOutputMax");
                }
            }
        }

        /// <summary>
        /// Gets or sets the modbus io scan register input max.
        /// </summary>
        public int ModbusIoScanRegisterInputMax
        {
            get { return _modbusIoScanRegisterInputMax; }
            set
            {
                if (_modbusIoScanRegisterInputMax != value)
                {
                    _modbusIoScanRegisterInputMax = value;
                    RaisePropertyChanged("ModbusIoScanRegisterInputMax");
                }
            }
        }

        /// <summary>
        /// Gets or sets the modbus io scan register output max.
        /// </summary>
        public int ModbusIoScanRegisterOutputMax
        {
            get { return _modbusIoScanRegisterOutputMax; }
            set
            {
                if (_modbusIoScanRegisterOutputMax != value)
                {
                    _modbusIoScanRegisterOutputMax = value;
                    RaisePropertyChanged("ModbusIoScanRegisterOutputMax");
                }
            }
        }

        /// <summary>
        /// Gets or sets the modbus io scan manager max.
        /// </summary>
        public int ModbusIoScanManagerMax
        {
            get { return _modbusIoScanManagerMax; }
            set
            {
                if (_modbusIoScanManagerMax != value)
                {
                    _modbusIoScanManagerMax = value;
                    RaisePropertyChanged("ModbusIoScanManagerMax");
                }
            }
        }

        /// <summary>
        /// Gets or sets the modbus io scan channel max.
        /// </summary>
        public int ModbusIoScanChannelMax
        {
            get { return _modbusIoScanChannelMax; }
            set
            {
                if (_modbusIoScanChannelMax != value)
                {
                    _modbusIoScanChannelMax = value;
                    RaisePropertyChanged("ModbusIoScanChannelMax");
                }
            }
        }

        /// <summary>
        /// Gets or sets the modbus io scan init request max.
        /// </summary>
        public int ModbusIoScanInitRequestMax
        {
            get { return _modbusIoScanInitRequestMax; }
            set
            {
                if (_modbusIoScanInitRequestMax != value)
                {
                    _modbusIoScanInitRequestMax = value;
                    RaisePropertyChanged("ModbusIoScanInitRequestMax");
                }
            }
        }

        /// <summary>
        /// Gets or sets the min holding register.
        /// </summary>
        public int MinHoldingRegister
        {
            get { return _minHoldingRegister; }
            set
            {
                if (_minHoldingRegister != value)
                {
                    _minHoldingRegister = value;
                    RaisePropertyChanged("MinHoldingRegister");
                }
            }
        }

        /// <summary>
        /// Gets or sets the max holding register.
        /// </summary>
        public int MaxHoldingRegister
        {
            get { return _maxHoldingRegister; }
            set
            {
                if (_maxHoldingRegister != value)
                {
                    _maxHoldingRegister = value;
                    RaisePropertyChanged("MaxHoldingRegister");
                }
            }
        }

        /// <summary>
        /// Gets or sets the default holding register.
        /// </summary>
        public int DefaultHoldingRegister
        {
            get { return _defaultHoldingRegister; }
            set
            {
                if (_defaultHoldingRegister != value)
                {
                    _defaultHoldingRegister = value;
                    RaisePropertyChanged("DefaultHoldingRegister");
                }
            }
        }

        /// <summary>
        /// Gets or sets the min input register.
        /// </summary>
        public int MinInputRegister
        {
            get { return _minInputRegister; }
            set
            {
                if (_minInputRegister != value)
                {
                    _minInputRegister = value;
                    RaisePropertyChanged("MinInputRegister");
                }
            }
        }

        /// <summary>
        /// Gets or sets the max input register.
        /// </summary>
        public int MaxInputRegister
        {
            get { return _maxInputRegister; }
            set
            {
                if (_maxInputRegister != value)
                {
                    _maxInputRegister = value;
                    RaisePropertyChanged("MaxInputRegister");
                }
            }
        }

        /// <summary>
        /// Gets or sets the default input register.
        /// </summary>
        public int DefaultInputRegister
        {
            get { return _defaultInputRegister; }
            set
            {
                if (_defaultInputRegister != value)
                {
                    _defaultInputRegister = value;
                    RaisePropertyChanged("DefaultInputRegister");
                }
            }
        }

        /// <summary>
        /// Gets or sets the min output assembly size.
        /// </summary>
        public int MinOutputAssemblySize
        {
            get { return _minOutputAssemblySize; }
            set
            {
                if (_minOutputAssemblySize != value)
                {
                    _minOutputAssemblySize = value;
                    RaisePropertyChanged("MinOutputAssemblySize");
                }
            }
        }

        /// <summary>
        /// Gets or sets the max output assembly size.
        /// </summary>
        public int MaxOutputAssemblySize
        {
            get { return _maxOutputAssemblySize; }
            set
            {
                if (_maxOutputAssemblySize != value)
                {
                    _maxOutputAssemblySize = value;
                    RaisePropertyChanged("MaxOutputAssemblySize");
                }
            }
        }

        /// <summary>
        /// Gets or sets the default output assembly size.
        /// </summary>
        public int DefaultOutputAssemblySize
        {
            get { return _defaultOutputAssemblySize; }
            set
            {
                if (_defaultOutputAssemblySize != value)
                {
                    _defaultOutputAssemblySize = value;
                    RaisePropertyChanged("DefaultOutputAssemblySize");
                }
            }
        }

        /// <summary>
        /// Gets or sets the min input assembly size.
        /// </summary>
        public int MinInputAssemblySize
        {
            get { return _minInputAssemblySize; }
            set
            {
                if (_minInputAssemblySize != value)
                {
                    _minInputAssemblySize = value;
                    RaisePropertyChanged("MinInputAssemblySize");
                }
            }
        }

        /// <summary>
        /// Gets or sets the max input assembly size.
        /// </summary>
        public int MaxInputAssemblySize
        {
            get { return _maxInputAssemblySize; }
            set
            {
                if (_maxInputAssemblySize != value)
                {
                    _maxInputAssemblySize = value;
                    RaisePropertyChanged("MaxInputAssemblySize");
                }
            }
        }

        /// <summary>
        /// Gets or sets the default input assembly size.
        /// </summary>
        public int DefaultInputAssemblySize
        {
            get { return _defaultInputAssemblySize; }
            set
            {
                if (_defaultInputAssemblySize != value)
                {
                    _defaultInputAssemblySize = value;
                    RaisePropertyChanged("DefaultInputAssemblySize");
                }
            }
        }

        /// <summary>
        /// Gets or sets the min output assembly instance.
        /// </summary>
        public int MinOutputAssemblyInstance
        {
            get { return _minOutputAssemblyInstance; }
            set
            {
                if (_minOutputAssemblyInstance != value)
                {
                    _minOutputAssemblyInstance = value;
                    RaisePropertyChanged("MinOutputAssemblyInstance");
                }
            }
        }

        /// <summary>
        /// Gets or sets the max output assembly instance.
        /// </summary>
        public int MaxOutputAssemblyInstance
        {
            get { return _maxOutputAssemblyInstance; }
            set
            {
                if (_maxOutputAssemblyInstance != value)
                {
                    _maxOutputAssemblyInstance = value;
                    RaisePropertyChanged("MaxOutputAssemblyInstance");
                }
            }
        }

        /// <summary>
        /// Gets or sets the default output assembly instance.
        /// </summary>
        public int DefaultOutputAssemblyInstance
        {
            get { return _defaultOutputAssemblyInstance; }
            set
            {
                if (_defaultOutputAssemblyInstance != value)
                {
                    _defaultOutputAssemblyInstance = value;
                    RaisePropertyChanged("DefaultOutputAssemblyInstance");
                }
            }
        }

        /// <summary>
        /// Gets or sets the min input assembly instance.
        /// </summary>
        public int MinInputAssemblyInstance
        {
            get { return _minInputAssemblyInstance; }
            set
            {
                if (_minInputAssemblyInstance != value)
                {
                    _minInputAssemblyInstance = value;
                    RaisePropertyChanged("MinInputAssemblyInstance");
                }
            }
        }

        /// <summary>
        /// Gets or sets the max input assembly instance.
        /// </summary>
        public int MaxInputAssemblyInstance
        {
            get { return _maxInputAssemblyInstance; }
            set
            {
                if (_maxInputAssemblyInstance != value)
                {
                    _maxInputAssemblyInstance = value;
                    RaisePropertyChanged("MaxInputAssemblyInstance");
                }
            }
        }

        /// <summary>
        /// Gets or sets the default input assembly instance.
        /// </summary>
        public int DefaultInputAssemblyInstance
        {
            get { return _defaultInputAssemblyInstance; }
            set
            {
                if (_defaultInputAssemblyInstance != value)
                {
                    _defaultInputAssemblyInstance = value;
                    RaisePropertyChanged("DefaultInputAssemblyInstance");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether internal rtc (capability of the controller).
        /// </summary>
        public bool InternalRtc
        {
            get { return _internalRtc; }
            set
            {
                if (_internalRtc != value)
                {
                    _internalRtc = value;
                    RaisePropertyChanged("InternalRtc");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether support eth modbus mapping (capability of the controller).
        /// </summary>
        public bool SupportEthModbusMapping
        {
            get { return _supportEthModbusMapping; }
            set
            {
                if (_supportEthModbusMapping != value)
                {
                    _supportEthModbusMapping = value;
                    RaisePropertyChanged("SupportEthModbusMapping");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether support eth ip (capability of the controller).
        /// </summary>
        public bool SupportEthIp
        {
            get { return _supportEthIp; }
            set
            {
                if (_supportEthIp != value)
                {
                    _supportEthIp = value;
                    RaisePropertyChanged("SupportEthIp");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether allow start with auto run forced (capability of the controller).
        /// </summary>
        public bool AllowStartWithAutoRunForced
        {
            get { return _allowStartWithAutoRunForced; }
            set
            {
                if (_allowStartWithAutoRunForced != value)
                {
                    _allowStartWithAutoRunForced = value;
                    RaisePropertyChanged("AllowStartWithAutoRunForced");
                }
            }
        }

        /// <summary>
        /// Gets or sets the I/O mappings of the pulse generators.
        /// </summary>
        public PtoIoMappingCollection PtoIoMappingCollection { get; set; } = new PtoIoMappingCollection();

        /// <summary>
        /// Gets or sets the motion capabilities of the pulse train outputs.
        /// </summary>
        public PtoConfiguration PtoConfiguration { get; set; } = new PtoConfiguration();

        /// <summary>
        /// Takes the values of another technical configuration.
        /// </summary>
        public void Load(TechnicalConfiguration source)
        {
            CopySerializedProperties(source);
        }

    }
}
