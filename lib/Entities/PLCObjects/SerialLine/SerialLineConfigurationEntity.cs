using System;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// A modem configuration: the line settings and the commands to reach the remote controller.
    /// </summary>
    [Serializable]
    public class SerialLineConfigurationEntity : BaseEntity
    {
        private Guid _id = Guid.NewGuid();
        private string _phoneNumber;
        private string _modemPort;
        private Baud _baud = Baud.Rs_19200;
        private ModemDataBits _modemDataBits = ModemDataBits.Data8;
        private Parity _parity = Parity.Even;
        private StopBits _stopBits = StopBits.One;
        private string _atInitCommand;
        private string _escapeChars;
        private bool _automaticTimeBetweenFrames = true;
        private int _responseTime = 1000;
        private int _timeBetweenFrames = 10;

        /// <summary>
        /// Gets or sets the identity of the configuration.
        /// </summary>
        public Guid Id
        {
            get { return _id; }
            set
            {
                if (!Equals(_id, value))
                {
                    _id = value;
                    RaisePropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// Gets or sets the phone number to call.
        /// </summary>
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                if (!Equals(_phoneNumber, value))
                {
                    _phoneNumber = value;
                    RaisePropertyChanged("PhoneNumber");
                }
            }
        }

        /// <summary>
        /// Gets or sets the port of the modem.
        /// </summary>
        public string ModemPort
        {
            get { return _modemPort; }
            set
            {
                if (!Equals(_modemPort, value))
                {
                    _modemPort = value;
                    RaisePropertyChanged("ModemPort");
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
        /// Gets or sets the data bits.
        /// </summary>
        public ModemDataBits ModemDataBits
        {
            get { return _modemDataBits; }
            set
            {
                if (_modemDataBits != value)
                {
                    _modemDataBits = value;
                    RaisePropertyChanged("ModemDataBits");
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
        /// Gets or sets the AT initialisation command.
        /// </summary>
        public string AtInitCommand
        {
            get { return _atInitCommand; }
            set
            {
                if (!Equals(_atInitCommand, value))
                {
                    _atInitCommand = value;
                    RaisePropertyChanged("AtInitCommand");
                }
            }
        }

        /// <summary>
        /// Gets or sets the escape characters.
        /// </summary>
        public string EscapeChars
        {
            get { return _escapeChars; }
            set
            {
                if (!Equals(_escapeChars, value))
                {
                    _escapeChars = value;
                    RaisePropertyChanged("EscapeChars");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the silence between frames follows the baud rate.
        /// </summary>
        public bool AutomaticTimeBetweenFrames
        {
            get { return _automaticTimeBetweenFrames; }
            set
            {
                if (_automaticTimeBetweenFrames != value)
                {
                    _automaticTimeBetweenFrames = value;
                    RaisePropertyChanged("AutomaticTimeBetweenFrames");
                }
            }
        }

        /// <summary>
        /// Gets or sets the response timeout (ms).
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
        /// Raised when the configuration was updated as a whole.
        /// </summary>
        public event EventHandler Updated;

        /// <summary>
        /// Takes the settings of another modem configuration (its identity included).
        /// </summary>
        public void Load(SerialLineConfigurationEntity source)
        {
            CopySerializedProperties(source);
        }

        /// <summary>
        /// Tells the subscribers that the configuration was updated.
        /// </summary>
        public void Update()
        {
            EventHandler handler = Updated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

    }
}
