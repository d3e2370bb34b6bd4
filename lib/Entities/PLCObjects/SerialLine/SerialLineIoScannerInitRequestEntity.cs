using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// A request sent once to a scanned device when the scanner starts.
    /// </summary>
    [Serializable]
    public class SerialLineIoScannerInitRequestEntity : BaseEntity
    {
        private int _requestId;
        private IoScannerInitRequestAccessType _accessType;
        private string _offset;
        private int _length;
        private string _initializationValue;
        private string _comment;
        private bool _canEditInitRequest = true;

        /// <summary>
        /// Gets or sets the position of the request.
        /// </summary>
        public int RequestId
        {
            get { return _requestId; }
            set
            {
                if (_requestId != value)
                {
                    _requestId = value;
                    RaisePropertyChanged("RequestId");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Modbus request.
        /// </summary>
        public IoScannerInitRequestAccessType AccessType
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
        /// Gets or sets the first object written.
        /// </summary>
        public string Offset
        {
            get { return _offset; }
            set
            {
                if (_offset != value)
                {
                    _offset = value;
                    RaisePropertyChanged("Offset");
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of objects written.
        /// </summary>
        public int Length
        {
            get { return _length; }
            set
            {
                if (_length != value)
                {
                    _length = value;
                    RaisePropertyChanged("Length");
                }
            }
        }

        /// <summary>
        /// Gets or sets the values written.
        /// </summary>
        public string InitializationValue
        {
            get { return _initializationValue; }
            set
            {
                if (!Equals(_initializationValue, value))
                {
                    _initializationValue = value;
                    RaisePropertyChanged("InitializationValue");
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
        /// Gets or sets whether the user may edit the request.
        /// </summary>
        public bool CanEditInitRequest
        {
            get { return _canEditInitRequest; }
            set
            {
                if (_canEditInitRequest != value)
                {
                    _canEditInitRequest = value;
                    RaisePropertyChanged("CanEditInitRequest");
                }
            }
        }
    }
}
