using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// Settings of the ASCII protocol of a serial line: frame start and end characters, length and timeout.
    /// </summary>
    [Serializable]
    public class AsciiEntity : BaseEntity
    {
        private bool _startCharacterEnabled;
        private int _startCharacter;
        private bool _firstEndCharacterEnabled;
        private int _firstEndCharacter;
        private bool _secondEndCharacterEnabled;
        private int _secondEndCharacter;
        private bool _frameLengthReceivedAvailable;
        private int _frameLengthReceived;
        private bool _frameReceivedTimeoutAvailable;
        private int _frameReceivedTimeout;
        private bool _sendFrameCharacter;

        /// <summary>
        /// Gets or sets whether frames start with a character.
        /// </summary>
        public bool StartCharacterEnabled
        {
            get { return _startCharacterEnabled; }
            set
            {
                if (_startCharacterEnabled != value)
                {
                    _startCharacterEnabled = value;
                    RaisePropertyChanged("StartCharacterEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets the start character code.
        /// </summary>
        public int StartCharacter
        {
            get { return _startCharacter; }
            set
            {
                if (!Equals(_startCharacter, value))
                {
                    _startCharacter = value;
                    RaisePropertyChanged("StartCharacter");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether frames end with a first end character.
        /// </summary>
        public bool FirstEndCharacterEnabled
        {
            get { return _firstEndCharacterEnabled; }
            set
            {
                if (_firstEndCharacterEnabled != value)
                {
                    _firstEndCharacterEnabled = value;
                    RaisePropertyChanged("FirstEndCharacterEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets the first end character code.
        /// </summary>
        public int FirstEndCharacter
        {
            get { return _firstEndCharacter; }
            set
            {
                if (!Equals(_firstEndCharacter, value))
                {
                    _firstEndCharacter = value;
                    RaisePropertyChanged("FirstEndCharacter");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether frames end with a second end character.
        /// </summary>
        public bool SecondEndCharacterEnabled
        {
            get { return _secondEndCharacterEnabled; }
            set
            {
                if (_secondEndCharacterEnabled != value)
                {
                    _secondEndCharacterEnabled = value;
                    RaisePropertyChanged("SecondEndCharacterEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets the second end character code.
        /// </summary>
        public int SecondEndCharacter
        {
            get { return _secondEndCharacter; }
            set
            {
                if (!Equals(_secondEndCharacter, value))
                {
                    _secondEndCharacter = value;
                    RaisePropertyChanged("SecondEndCharacter");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether frames are ended by their length.
        /// </summary>
        public bool FrameLengthReceivedAvailable
        {
            get { return _frameLengthReceivedAvailable; }
            set
            {
                if (_frameLengthReceivedAvailable != value)
                {
                    _frameLengthReceivedAvailable = value;
                    RaisePropertyChanged("FrameLengthReceivedAvailable");
                }
            }
        }

        /// <summary>
        /// Gets or sets the length of received frames.
        /// </summary>
        public int FrameLengthReceived
        {
            get { return _frameLengthReceived; }
            set
            {
                if (_frameLengthReceived != value)
                {
                    _frameLengthReceived = value;
                    RaisePropertyChanged("FrameLengthReceived");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether frames are ended by a timeout.
        /// </summary>
        public bool FrameReceivedTimeoutAvailable
        {
            get { return _frameReceivedTimeoutAvailable; }
            set
            {
                if (_frameReceivedTimeoutAvailable != value)
                {
                    _frameReceivedTimeoutAvailable = value;
                    RaisePropertyChanged("FrameReceivedTimeoutAvailable");
                }
            }
        }

        /// <summary>
        /// Gets or sets the timeout that ends a received frame (ms).
        /// </summary>
        public int FrameReceivedTimeout
        {
            get { return _frameReceivedTimeout; }
            set
            {
                if (_frameReceivedTimeout != value)
                {
                    _frameReceivedTimeout = value;
                    RaisePropertyChanged("FrameReceivedTimeout");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the end characters are sent with each frame.
        /// </summary>
        public bool SendFrameCharacter
        {
            get { return _sendFrameCharacter; }
            set
            {
                if (_sendFrameCharacter != value)
                {
                    _sendFrameCharacter = value;
                    RaisePropertyChanged("SendFrameCharacter");
                }
            }
        }

        /// <summary>
        /// Takes the settings of another ASCII configuration.
        /// </summary>
        public void Load(AsciiEntity source)
        {
            CopySerializedProperties(source);
        }

    }
}
