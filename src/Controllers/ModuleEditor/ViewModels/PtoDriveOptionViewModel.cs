using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    /// <summary>
    /// Drive PTO option view model
    /// </summary>
    public class PtoDriveOptionViewModel : ViewModelBase
    {
        #region Members

        private readonly string _ptoDriveFbAddress;

        private bool _isToBeDeleted;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the PTO drive function block address
        /// </summary>
        public string PtoDriveFbAddress
        {
            get
            {
                return _ptoDriveFbAddress;
            }
        }

        /// <summary>
        /// Gets or sets if the property <see cref="PtoDriveFbAddress"/> has to be deleted.
        /// </summary>
        public bool IsToBeDeleted
        {
            get
            {
                return _isToBeDeleted;
            }

            set
            {
                // Notification is raised only on an actual change, so setting the same value twice
                // does not re-trigger bindings.
                if (_isToBeDeleted != value)
                {
                    _isToBeDeleted = value;
                    OnPropertyChanged("IsToBeDeleted");
                }
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new pto drive option view model with the specified function bloc address.
        /// </summary>
        /// <param name="ptoDriveFbAddress">The pto drive function bloc address</param>
        public PtoDriveOptionViewModel(string ptoDriveFbAddress)
        {
            // The address is fixed for the lifetime of the option; only the deletion choice can
            // change.
            _ptoDriveFbAddress = ptoDriveFbAddress;
            // Options start selected, so every obsolete drive block is marked for removal unless
            // the user unticks it.
            _isToBeDeleted = true;
        }
    }
}
