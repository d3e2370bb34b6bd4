using JaldeMex.Automation.SoMachineBasic.Business.Helpers;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel
{
    /// <summary>
    /// ViewModel for a serial access device
    /// </summary>
    public class SerialDeviceViewModel : ConnectedDeviceViewModel
    {
        #region Members
        private string _comPort;
        private string _details;
        private ComConnectionTypes _connectionType;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the COM port.
        /// </summary>
        public string ComPort
        {
            get { return _comPort; }
            set
            {
                _comPort = value;
                OnPropertyChanged("ComPort");
                // ExposedName is not re-notified when the port is cleared to null, so a bound
                // display can keep showing the old port name.
                if (value != null)
                {
                    OnPropertyChanged("ExposedName");
                }
            }
        }

        /// <summary>
        /// Gets or sets the details.
        /// </summary>
        public string Details
        {
            get { return _details; }
            set
            {
                _details = value;
                OnPropertyChanged("Details");
            }
        }

        /// <summary>
        /// Gets or sets the type of the connection.
        /// </summary>
        public ComConnectionTypes ConnectionType
        {
            get { return _connectionType; }
            set
            {
                _connectionType = value;
                OnPropertyChanged("ConnectionType");
                // ExposedName depends on both ComPort and ConnectionType, so a change to either
                // must raise it.
                OnPropertyChanged("ExposedName");
            }
        }

        /// <summary>
        /// Gets the name of the exposed.
        /// </summary>
        /// <value>
        /// The name of the exposed.
        /// </value>
        public string ExposedName
        {
            // Example: ComPort "3" with ConnectionType None gives "COM3"; any other type adds "@"
            // and the enum name. A null port gives "COM" alone.
            get { return string.Format("COM{0}{1}", ComPort, ConnectionType == ComConnectionTypes.None ? string.Empty : string.Concat("@", ConnectionType)); }
        }
        #endregion
    }
}
