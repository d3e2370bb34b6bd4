using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto
{
    /// <summary>
    /// ViewModels for motioon tasks tables
    /// </summary>
    public class MotionTaskTablesViewModel : DataConfigurationViewModelBase
    {
        private readonly MotionTaskTablesAssistantViewModel _motionTaskTablesAssistantViewModel;

        /// <summary>
        /// handler
        /// </summary>
        public MotionTaskTablesAssistantViewModel MotionTaskTablesAssistantViewModel
        {
            get
            {
                return _motionTaskTablesAssistantViewModel;
            }
        }

        /// <summary>
        /// DeepDirty property
        /// </summary>
        public override bool DeepDirty
        {
            get
            {
                // Edits made inside the assistant count as unsaved changes of this view model even
                // when its own fields are untouched.
                return Dirty || _motionTaskTablesAssistantViewModel.DeepDirty;
            }
        }

        /// <summary>
        /// returns if view is valid or not
        /// </summary>
        public override bool IsValid
        {
            get
            {
                // Error also carries the assistant's validation message, so an invalid assistant
                // blocks saving even when the base fields pass.
                return base.IsValid && string.IsNullOrEmpty(this.Error);
            }
        }



        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="basePlcObject"></param>
        /// <param name="canSymbolBeEmpty"></param>
        public MotionTaskTablesViewModel(BasePlcObject basePlcObject, bool canSymbolBeEmpty = true)
            : base(basePlcObject, canSymbolBeEmpty)
        {
            // The cast throws InvalidCastException if basePlcObject is not a MotionTaskTable, so
            // this view model only accepts motion task tables.
            _motionTaskTablesAssistantViewModel = new MotionTaskTablesAssistantViewModel((MotionTaskTable)basePlcObject);
            _motionTaskTablesAssistantViewModel.PropertyChanged += OnAssistantViewModelChanged;
            // Subscribing to the assistant can raise changes during construction, so the view
            // model is marked clean last to start with no pending edits.
            SetClean();
        }

        /// <summary>
        /// Save data to PLC
        /// </summary>
        public override void SaveCurrentViewModel()
        {
            if (IsValid)
            {
                base.SaveCurrentViewModel();

            }
        }

        /// <summary>
        /// Save data to UI
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            // Only a view model with edits, here or in the assistant, is reset from the model.
            if (DeepDirty)
            {
                base.CleanCurrentViewModel();
            }
        }

        /// <summary>
        /// Override to handle settings from MotionTaskTablesAssistant
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            // A change of IsConfigured on the device is copied straight into the assistant instead
            // of going through the base refresh.
            if (e.PropertyName == "IsConfigured")
            {
                _motionTaskTablesAssistantViewModel.IsConfigured = ((MotionTaskTable)BaseObject).IsConfigured;
            }
            else
            {
                base.OnModelPropertyChanged(sender, e);
            }

            // Model-side changes are taken as the new clean state, so they never count as user
            // edits.
            SetClean();
        }

        /// <summary>
        /// Fires the Property Changed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAssistantViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // An empty or null property name is ignored and raises nothing here.
            if (!string.IsNullOrEmpty(e.PropertyName))
            {
                // Raising a change for the assistant property makes the binding re-query the
                // indexer, so the assistant's error is shown or cleared.
                OnCleanPropertyChanged("MotionTaskTablesAssistantViewModel");
            }
        }

        /// <summary>
        /// Indexer overload.
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    // define a string property for error 
                    case "MotionTaskTablesAssistantViewModel":
                        if (!_motionTaskTablesAssistantViewModel.IsValid)
                            return LocalizationResources.MotionTaskTablesBadConfigured;
                        // A valid assistant falls through to the base indexer, the same path the
                        // default case takes.
                        break;
                    default:
                        return base[columnName];
                }
                return base[columnName];
            }
        }

        /// <summary>
        /// Indexer overload of the error 
        /// </summary>
        public override string Error
        {
            get
            {
                // Both parts are concatenated; an empty string from each means no error.
                return base.Error + this["MotionTaskTablesAssistantViewModel"];
            }
        }

        /// <summary>
        /// Resets all the properties to null for MotionTaskTablesViewModel.
        /// </summary>
        /// 
        public override void UnsubscribeEvent()
        {
            base.UnsubscribeEvent();
            // Both the local handler and the assistant's own subscriptions are released so neither
            // keeps the other alive.
            if (_motionTaskTablesAssistantViewModel != null)
            {
                _motionTaskTablesAssistantViewModel.PropertyChanged -= OnAssistantViewModelChanged;
                _motionTaskTablesAssistantViewModel.UnsubscribeEvent();
            }
        }
    }


}
