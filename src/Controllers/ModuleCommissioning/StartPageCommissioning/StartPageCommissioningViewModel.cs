namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.StartPageCommissioning
{
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
    using JaldeMex.Automation.SoMachineBasic.Business.Services;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;

    /// <summary>Define a start-page view model for the commissioning.</summary>
    public class StartPageCommissioningViewModel : DirtyViewModelBase
    {
        #region Fields

        /// <summary>The filepath</summary>
        private string _filepath;

        /// <summary>The isSelectedProjectProtected</summary>
        private bool _isSelectedProjectProtected;

        /// <summary>The isViewDLProtected</summary>
        private bool _isViewDLProtected;

        /// <summary>The isDLOnlyProtected</summary>
        private bool _isDLOnlyProtected;

        /// <summary>The isProjectLoaded</summary>
        private bool _isProjectLoaded;

        /// <summary>Compilation status</summary>
        private bool _hasCompilationErrors;

        /// <summary>Collection of messages describing compilation errors.</summary>
        private ObservableCollection<DebugMessageViewModel> _compilationErrors;
        #endregion

        #region Properties

        /// <summary>Gets or sets the file path.</summary>
        /// <value>The file path.</value>
        public string FilePath
        {
            get
            {
                return this._filepath;
            }

            set
            {
                if (this._filepath != value)
                {
                    this._filepath = value;
                    this.OnPropertyChanged("FilePath");
                }
            }
        }

        /// <summary>Gets or sets the is selected project protected.</summary>
        /// <value>true if this instance is selected project protected; false otherwise</value>
        public bool IsSelectedProjectProtected
        {
            get
            {
                return this._isSelectedProjectProtected;
            }

            set
            {
                if (this._isSelectedProjectProtected != value)
                {
                    this._isSelectedProjectProtected = value;
                    // Clearing the protection also clears both kinds, so no kind stays set without
                    // protection.
                    if (!this._isSelectedProjectProtected)
                    {
                        this.IsViewDLProtected = false;
                        this.IsDLOnlyProtected = false;
                    }

                    this.OnPropertyChanged("IsSelectedProjectProtected");
                }
            }
        }

        /// <summary>Gets or sets the is view DL protected.</summary>
        /// <value>true if this instance is view DL protected; false otherwise</value>
        public bool IsViewDLProtected
        {
            get
            {
                return this._isViewDLProtected;
            }

            set
            {
                if (this._isViewDLProtected != value)
                {
                    this._isViewDLProtected = value;
                    this.OnPropertyChanged("IsViewDLProtected");
                }
            }
        }

        /// <summary>Gets or sets the is DL only protected.</summary>
        /// <value>true if this instance is DL only protected; false otherwise</value>
        public bool IsDLOnlyProtected
        {
            get
            {
                return this._isDLOnlyProtected;
            }

            set
            {
                if (this._isDLOnlyProtected != value)
                {
                    this._isDLOnlyProtected = value;
                    this.OnPropertyChanged("IsDLOnlyProtected");
                }
            }
        }

        /// <summary>Gets or sets the is project loaded.</summary>
        /// <value>true if this instance is project loaded; false otherwise</value>
        public bool IsProjectLoaded
        {
            get
            {
                return this._isProjectLoaded;
            }

            set
            {
                if (this._isProjectLoaded != value)
                {
                    this._isProjectLoaded = value;
                    this.OnPropertyChanged("IsProjectLoaded");
                }
            }
        }

        /// <summary>Gets a value indicating whether it are configurations compatible.</summary>
        /// <value>true if [are configurations compatible]; false otherwise</value>
        public bool AreConfigurationsCompatible
        {
            get
            {
                return ConnectionPollingService.Instance.IsHardwareConsistent;
            }
        }

        /// <summary>Gets or set whether the compilation errors were encountered.</summary>
        /// <value>The boolean indicating whether the compilation errors were encountered.</value>
        public bool HasCompilationErrors
        {
            get
            {
                return this._hasCompilationErrors;
            }
            set
            {
                if (this._hasCompilationErrors != value)
                {
                    this._hasCompilationErrors = value;
                    this.OnPropertyChanged("HasCompilationErrors");
                }
            }
        }

        /// <summary>Gets the collection of messages describing the compilation errors.</summary>
        /// <value>The collection of messages describing the compilation errors.</value>
        public ObservableCollection<DebugMessageViewModel> CompilationErrors
        {
            get
            {
                return this._compilationErrors;
            }
        }
        #endregion

        /// <summary>Initializes a new instance of the <see cref="StartPageCommissioningViewModel"/> class.</summary>
        public StartPageCommissioningViewModel()
        {
            this._compilationErrors = new ObservableCollection<DebugMessageViewModel>();
            this._compilationErrors.CollectionChanged += this.OnCompilationErrorsCollectionChanged;
            // Relays the polling service's hardware consistency change under this view model's
            // property name. The handler stays attached to the service instance for the service's
            // lifetime.
            ConnectionPollingService.Instance.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "IsHardwareConsistent")
                {
                    this.OnPropertyChanged("AreConfigurationsCompatible");
                }
            };
        }

        /// <summary>Clear view model data cache.</summary>
        public void Clear()
        {
            this.FilePath = null;
            this.CompilationErrors.Clear();
            this.HasCompilationErrors = false;
            this.IsDLOnlyProtected = false;
            this.IsProjectLoaded = false;
            this.IsViewDLProtected = false;
            this.IsSelectedProjectProtected = false;
        }

        /// <summary>Updates the count of CompilationError.</summary>
        /// <param name="sender">The compilationError collection.</param>
        /// <param name="e">The notify collection changed event args.</param>
        private void OnCompilationErrorsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only sets the flag to true; removing errors never clears it, which is left to Clear.
            if (_compilationErrors != null && _compilationErrors.Count > 0)
            {
                this.HasCompilationErrors = true;
            }

            this.OnPropertyChanged("CompilationErrors");
        }
    }
}
