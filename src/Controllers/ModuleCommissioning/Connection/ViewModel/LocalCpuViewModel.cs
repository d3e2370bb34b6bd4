namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel
{
    /// <summary>
    /// ViewModel that represents a local device
    /// </summary>
    public abstract class LocalCpuViewModel : ConnectedCpuViewModel
    {
        #region Attributes

        /// <summary>
        /// Used to specify if the link use a USB connection.
        /// </summary>
        private bool _isUsb;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is COM port.
        /// </summary>
        private bool _isComPort;

        #endregion Attributes

        #region Constructor

        /// <summary>
        /// C'tor
        /// </summary>
        protected LocalCpuViewModel()
        {
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether this instance is USB.
        /// </summary>                       
        public bool IsUsb
        {
            get
            {
                return _isUsb;
            }
            set
            {
                // Notifies only on a real change, so setting the same value again raises nothing.
                if (_isUsb != value)
                {
                    _isUsb = value;
                    OnPropertyChanged("IsUsb");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is COM port.
        /// </summary>
        public bool IsComPort
        {
            get
            {
                return _isComPort;
            }
            set
            {
                // IsUsb and IsComPort are independent flags; nothing here keeps them from both
                // being true or both false.
                if (_isComPort != value)
                {
                    _isComPort = value;
                    OnPropertyChanged("IsComPort");
                }
            }
        }

        #endregion Properties
    }
}
