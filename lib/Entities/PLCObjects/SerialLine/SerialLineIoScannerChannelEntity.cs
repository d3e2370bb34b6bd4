using System;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// A channel of a scanned device: the request that reads and/or writes a block of bits or words.
    /// </summary>
    [Serializable]
    public class SerialLineIoScannerChannelEntity : BaseEntity
    {
        private int _channelId;
        private string _name;
        private string _comment;
        private IoScannerChannelAccessType _accessType;
        private IoScannerChannelTrigger _trigger;
        private int _cyclingTime;
        private string _memoryBit;
        private string _readOffset;
        private int _readLength;
        private string _writeOffset;
        private int _writeLength;
        private IoScannerChannelErrorHandling _errorHandling;
        private bool _canEditChannel = true;

        /// <summary>
        /// Gets or sets the position of the channel in the device.
        /// </summary>
        public int ChannelId
        {
            get { return _channelId; }
            set
            {
                if (_channelId != value)
                {
                    _channelId = value;
                    RaisePropertyChanged("ChannelId");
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
        /// Gets or sets the comment.
        /// </summary>
        public string Comment
        {
            get { return _comment; }
            set
            {
                if (!Equals(_comment, value))
                {
                    _comment = value;
                    RaisePropertyChanged("Comment");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Modbus request of the channel.
        /// </summary>
        public IoScannerChannelAccessType AccessType
        {
            get { return _accessType; }
            set
            {
                if (_accessType != value)
                {
                    _accessType = value;
                    RaisePropertyChanged("AccessType");
                }
            }
        }

        /// <summary>
        /// Gets or sets what triggers the request.
        /// </summary>
        public IoScannerChannelTrigger Trigger
        {
            get { return _trigger; }
            set
            {
                if (_trigger != value)
                {
                    _trigger = value;
                    RaisePropertyChanged("Trigger");
                }
            }
        }

        /// <summary>
        /// Gets or sets the cycle of a cyclic request (ms).
        /// </summary>
        public int CyclingTime
        {
            get { return _cyclingTime; }
            set
            {
                if (_cyclingTime != value)
                {
                    _cyclingTime = value;
                    RaisePropertyChanged("CyclingTime");
                }
            }
        }

        /// <summary>
        /// Gets or sets the bit that triggers the request.
        /// </summary>
        public string MemoryBit
        {
            get { return _memoryBit; }
            set
            {
                if (!Equals(_memoryBit, value))
                {
                    _memoryBit = value;
                    RaisePropertyChanged("MemoryBit");
                }
            }
        }

        /// <summary>
        /// Gets or sets the first object read.
        /// </summary>
        public string ReadOffset
        {
            get { return _readOffset; }
            set
            {
                if (_readOffset != value)
                {
                    _readOffset = value;
                    RaisePropertyChanged("ReadOffset");
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of objects read.
        /// </summary>
        public int ReadLength
        {
            get { return _readLength; }
            set
            {
                if (_readLength != value)
                {
                    _readLength = value;
                    RaisePropertyChanged("ReadLength");
                }
            }
        }

        /// <summary>
        /// Gets or sets the first object written.
        /// </summary>
        public string WriteOffset
        {
            get { return _writeOffset; }
            set
            {
                if (_writeOffset != value)
                {
                    _writeOffset = value;
                    RaisePropertyChanged("WriteOffset");
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of objects written.
        /// </summary>
        public int WriteLength
        {
            get { return _writeLength; }
            set
            {
                if (_writeLength != value)
                {
                    _writeLength = value;
                    RaisePropertyChanged("WriteLength");
                }
            }
        }

        /// <summary>
        /// Gets or sets what the inputs take when the device does not answer.
        /// </summary>
        public IoScannerChannelErrorHandling ErrorHandling
        {
            get { return _errorHandling; }
            set
            {
                if (_errorHandling != value)
                {
                    _errorHandling = value;
                    RaisePropertyChanged("ErrorHandling");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the user may edit the channel.
        /// </summary>
        public bool CanEditChannel
        {
            get { return _canEditChannel; }
            set
            {
                if (_canEditChannel != value)
                {
                    _canEditChannel = value;
                    RaisePropertyChanged("CanEditChannel");
                }
            }
        }
    }
}
