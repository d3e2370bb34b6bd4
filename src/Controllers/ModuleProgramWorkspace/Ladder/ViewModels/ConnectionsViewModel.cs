namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels
{
    #region Usings

    using JaldeMex.Automation.SoMachineBasic.Business.Services;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;
    using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

    #endregion

    /// <summary>
    /// ViewModel class wrapping Connections
    /// </summary>
    public class ConnectionsViewModel : ViewModelBase
    {
        #region Fields

        private readonly Connections _connections;
        private bool _isInvalid;

        #endregion

        /// <summary>
        /// Get the connections
        /// </summary>
        public Connections Connections
        {
            get
            {
                return _connections;
            }
        }

        /// <summary>
        /// Raises a change notification only when the value really changes, so bindings are not
        /// refreshed for a repeated value.
        /// </summary>
        public bool IsInvalid
        {
            get
            {
                return _isInvalid;
            }
            set
            {
                if (_isInvalid != value)
                {
                    _isInvalid = value;
                    OnPropertyChanged("IsInvalid");
                }
            }
        }

        /// <summary>
        /// Gets the connection polling service
        /// </summary>
        public ConnectionPollingService MonitoringService
        {
            get
            {
                // Every instance returns the same shared polling service.
                return ConnectionPollingService.Instance;
            }
        }

        #region Constructor & destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionsViewModel" /> class.
        /// </summary>
        /// <param name="connections">The connections.</param>
        /// <param name="isInvalid">Specifies if the connections are invalid.</param>
        public ConnectionsViewModel(int connections, bool isInvalid = false)
        {
            // The raw int is cast straight to the Connections enum. No range check is done, so any
            // int value is accepted, including one that matches no named flag.
            _connections = (Connections)connections;
            _isInvalid = isInvalid;
        }

        #endregion
    }
}
