using System;
using System.Globalization;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// A serial line of the controller or of a cartridge: link settings and the protocol run on it.
    /// </summary>
    [Serializable]
    public class SerialLineEntity : BaseSerialLineEntity, ICloneable
    {
        private PhysicalMedium _physicalMedium;
        private Baud _baud = Baud.Rs_19200;
        private Parity _parity = Parity.Even;
        private DataBits _dataBits = DataBits.D8;
        private StopBits _stopBits = StopBits.One;
        private DynamiqueEnumType _polarization;
        private Protocol _protocol = Protocol.ModbusRtu;
        private int _responseTime = 10;
        private int _timeBetweenFrames = 10;
        private string _initCommand;
        private ModbusEntity _modbusEntity = new ModbusEntity();
        private SerialLineDisplayEntity _displayEntity = new SerialLineDisplayEntity();
        private AsciiEntity _asciiEntity = new AsciiEntity();
        private SerialLineIoScannerEntity _ioScannerEntity = new SerialLineIoScannerEntity();

        /// <summary>
        /// Gets or sets the physical medium.
        /// </summary>
        public PhysicalMedium PhysicalMedium
        {
            get { return _physicalMedium; }
            set
            {
                if (_physicalMedium != value)
                {
                    _physicalMedium = value;
                    RaisePropertyChanged("PhysicalMedium");
                }
            }
        }

        /// <summary>
        /// Gets or sets the baud rate.
        /// </summary>
        public Baud Baud
        {
            get { return _baud; }
            set
            {
                if (_baud != value)
                {
                    _baud = value;
                    RaisePropertyChanged("Baud");
                }
            }
        }

        /// <summary>
        /// Gets or sets the parity.
        /// </summary>
        public Parity Parity
        {
            get { return _parity; }
            set
            {
                if (_parity != value)
                {
                    _parity = value;
                    RaisePropertyChanged("Parity");
                }
            }
        }

        /// <summary>
        /// Gets or sets the data bits.
        /// </summary>
        public DataBits DataBits
        {
            get { return _dataBits; }
            set
            {
                if (_dataBits != value)
                {
                    _dataBits = value;
                    RaisePropertyChanged("DataBits");
                }
            }
        }

        /// <summary>
        /// Gets or sets the stop bits.
        /// </summary>
        public StopBits StopBits
        {
            get { return _stopBits; }
            set
            {
                if (_stopBits != value)
                {
                    _stopBits = value;
                    RaisePropertyChanged("StopBits");
                }
            }
        }

        /// <summary>
        /// Gets or sets the polarization of the line (one of the catalogue's supported polarizations).
        /// </summary>
        public DynamiqueEnumType Polarization
        {
            get { return _polarization; }
            set
            {
                if (!Equals(_polarization, value))
                {
                    _polarization = value;
                    RaisePropertyChanged("Polarization");
                }
            }
        }

        /// <summary>
        /// Gets or sets the protocol run on the line.
        /// </summary>
        public Protocol Protocol
        {
            get { return _protocol; }
            set
            {
                if (_protocol != value)
                {
                    _protocol = value;
                    RaisePropertyChanged("Protocol");
                }
            }
        }

        /// <summary>
        /// Gets or sets the response timeout (x 100 ms, 0 to 255).
        /// </summary>
        public int ResponseTime
        {
            get { return _responseTime; }
            set
            {
                if (_responseTime != value)
                {
                    _responseTime = value;
                    RaisePropertyChanged("ResponseTime");
                }
            }
        }

        /// <summary>
        /// Gets or sets the silence between frames (ms).
        /// </summary>
        public int TimeBetweenFrames
        {
            get { return _timeBetweenFrames; }
            set
            {
                if (_timeBetweenFrames != value)
                {
                    _timeBetweenFrames = value;
                    RaisePropertyChanged("TimeBetweenFrames");
                }
            }
        }

        /// <summary>
        /// Gets or sets the modem initialisation command.
        /// </summary>
        public string InitCommand
        {
            get { return _initCommand; }
            set
            {
                if (!Equals(_initCommand, value))
                {
                    _initCommand = value;
                    RaisePropertyChanged("InitCommand");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Modbus settings.
        /// </summary>
        public ModbusEntity ModbusEntity
        {
            get { return _modbusEntity; }
            set
            {
                if (!Equals(_modbusEntity, value))
                {
                    _modbusEntity = value;
                    RaisePropertyChanged("ModbusEntity");
                }
            }
        }

        /// <summary>
        /// Gets or sets the settings of the remote display protocol.
        /// </summary>
        public SerialLineDisplayEntity DisplayEntity
        {
            get { return _displayEntity; }
            set
            {
                if (!Equals(_displayEntity, value))
                {
                    _displayEntity = value;
                    RaisePropertyChanged("DisplayEntity");
                }
            }
        }

        /// <summary>
        /// Gets or sets the ASCII protocol settings.
        /// </summary>
        public AsciiEntity AsciiEntity
        {
            get { return _asciiEntity; }
            set
            {
                if (!Equals(_asciiEntity, value))
                {
                    _asciiEntity = value;
                    RaisePropertyChanged("AsciiEntity");
                }
            }
        }

        /// <summary>
        /// Gets or sets the I/O scanner of the line.
        /// </summary>
        public SerialLineIoScannerEntity IoScannerEntity
        {
            get { return _ioScannerEntity; }
            set
            {
                if (!Equals(_ioScannerEntity, value))
                {
                    _ioScannerEntity = value;
                    RaisePropertyChanged("IoScannerEntity");
                }
            }
        }

        /// <summary>
        /// Gets whether the line changed since it was last cleaned.
        /// </summary>
        [XmlIgnore]
        public bool Dirty
        {
            get { return IsDeepDirty(); }
        }

        /// <summary>
        /// Marks the line unchanged.
        /// </summary>
        public void SetClean()
        {
            SetDeepClean();
        }

        /// <summary>
        /// Gets the shortest silence between two frames at the baud rate (3.5 characters of 11
        /// bits, at least 2 ms above 19200 bauds), in ms rounded up.
        /// </summary>
        public int GetMinTimeBetweenFrames(Baud baud)
        {
            int rate = (int)baud;
            if (rate <= 0)
            {
                return 0;
            }

            if (rate > 19200)
            {
                return 2;
            }

            return (int)Math.Ceiling(3.5 * 11 * 1000.0 / rate);
        }

        /// <summary>
        /// Raises the silence between frames to the shortest one the baud rate allows.
        /// </summary>
        public void UpdateTimeBetweenFrames(Baud baud)
        {
            int minimum = GetMinTimeBetweenFrames(baud);
            if (TimeBetweenFrames < minimum)
            {
                TimeBetweenFrames = minimum;
            }
        }

        /// <summary>
        /// Gets the character of a decimal character code ("58" gives ":"); empty when the text is
        /// not a code.
        /// </summary>
        public static string GetAsciiFromInt(string code)
        {
            int value;
            if (string.IsNullOrEmpty(code) || !int.TryParse(code, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) || value < 0 || value > 255)
            {
                return string.Empty;
            }

            return ((char)value).ToString();
        }

        /// <summary>
        /// Takes the settings of another line (its protocol settings are shared).
        /// </summary>
        public void Load(SerialLineEntity source)
        {
            CopySerializedProperties(source);
        }

        /// <summary>
        /// Copies the line.
        /// </summary>
        public object Clone()
        {
            var clone = new SerialLineEntity();
            clone.Load(this);
            return clone;
        }

    }
}
