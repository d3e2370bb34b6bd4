namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    using System.ComponentModel;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;

    /// <summary>
    /// Represent the viewModel of IoScannerChannelViewModel class.
    /// </summary>
    public class IoScannerChannelViewModel : DirtyViewModelBase, IDataErrorInfo, IDirtyViewModel
    {
        #region Fields

        private int _channelId;
        private IoScannerChannelAdvancedAssistantViewModel _channelAdvancedAssistantViewModel;
        #endregion

        /// <summary>
        /// Gets or sets the channel id.
        /// </summary>
        public int ChannelId
        {
            get
            {
                return _channelId;
            }

            set
            {
                if (value != _channelId)
                {
                    _channelId = value;
                    OnPropertyChanged("ChannelId");
                }
            }
        }

        /// <summary>
        /// Gets the channel advanced assistant view model.
        /// </summary>
        public IoScannerChannelAdvancedAssistantViewModel ChannelAdvancedAssistantViewModel
        {
            get { return _channelAdvancedAssistantViewModel; }
        }

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="IoScannerChannelViewModel"/> class.
        /// </summary>
        /// <param name="channelId">The channel id.</param>
        /// <param name="channelAdvancedAssistantViewModel">The channel advanced assistant view model.</param>
        public IoScannerChannelViewModel(int channelId, IoScannerChannelAdvancedAssistantViewModel channelAdvancedAssistantViewModel)
        {
            _channelId = channelId;
            _channelAdvancedAssistantViewModel = channelAdvancedAssistantViewModel;
            // Resets the dirty state after construction so a freshly built channel starts clean
            // and the assistant's error state is pushed to bindings once.
            CleanCurrentViewModel();
        }

        #endregion

        #region IDataErrorInfo Properties

        /// <summary>
        /// Gets the error for the specified columnName.
        /// </summary>
        /// <param name="columnName">Name of the target property.</param>
        /// <returns>The error.</returns>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "ChannelAdvancedAssistantViewModel")
                {
                    // The channel owns no field rules of its own; every error it reports comes
                    // from the advanced assistant, so the assistant must not be null here.
                    return _channelAdvancedAssistantViewModel.Error;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the error.
        /// </summary>
        public string Error
        {
            get
            {
                // Delegates to the indexer so there is one place that maps the assistant's errors
                // onto this channel.
                return this["ChannelAdvancedAssistantViewModel"];
            }
        }

        /// <summary>
        /// Indicates whether the current object or any children is dirty.
        /// </summary>
        public bool DeepDirty
        {
            get
            {
                // The channel counts as changed when either it or its assistant has unsaved edits.
                return Dirty || _channelAdvancedAssistantViewModel.DeepDirty;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Save all current data.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            // validation applied only on application of advanced assistant
            OnCleanPropertyChanged("ChannelAdvancedAssistantViewModel");
            // An invalid assistant leaves the channel dirty, so an apply with errors does not mark
            // anything as saved.
            if (!IsValid)
            {
                return;
            }
            SetClean();
        }

        /// <summary>
        /// Clean all current data.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            OnCleanPropertyChanged("ChannelAdvancedAssistantViewModel");
            SetClean();
        }

        /// <summary>
        /// Gets a value indicating whether the current object is valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // The first check already contains the assistant's error text; the second adds
                // nothing new but is kept in step with it.
                return string.IsNullOrEmpty(Error) && _channelAdvancedAssistantViewModel.IsValid;
            }
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public object Clone()
        {
            // The assistant is cloned too, so the copy can be edited without touching this
            // channel's assistant.
            var channel = new IoScannerChannelViewModel(ChannelId, ChannelAdvancedAssistantViewModel.Clone() as IoScannerChannelAdvancedAssistantViewModel);
            // The constructor already cleans, but the clone is cleaned again so the copy never
            // starts dirty.
            channel.SetClean();
            return channel;
        }
        #endregion
    }
}
