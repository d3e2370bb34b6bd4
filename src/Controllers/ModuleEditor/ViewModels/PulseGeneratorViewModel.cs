using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    /// <summary>
    /// Editor view model for one pulse generator (PTO, PLS, PWM or frequency generator); the
    /// generator settings live in the advanced view model, and this class adds save, discard and
    /// error reporting.
    /// </summary>
    public class PulseGeneratorViewModel : ConfigurationViewModelBase<PulseTrainOutput>
    {
        private readonly PulseGeneratorAdvancedViewModel _advancedViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="PulseGeneratorViewModel"/> class, clean.
        /// </summary>
        public PulseGeneratorViewModel(PulseTrainOutput pulseTrainOutput, TechnicalConfiguration technicalConfiguration)
            : base(pulseTrainOutput)
        {
            if (BaseObject != null)
            {
                _advancedViewModel = new PulseGeneratorAdvancedViewModel(BaseObject, technicalConfiguration);
                _advancedViewModel.PropertyChanged += OnAdvancedViewModelChanged;
                CleanCurrentViewModel();
            }
        }

        /// <summary>
        /// Gets the view model of the generator settings.
        /// </summary>
        public PulseGeneratorAdvancedViewModel AdvancedViewModel
        {
            get { return _advancedViewModel; }
        }

        /// <summary>
        /// Passes on the dirty state of the generator settings.
        /// </summary>
        private void OnAdvancedViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DeepDirty" || e.PropertyName == "Dirty")
            {
                OnCleanPropertyChanged("DeepDirty");
            }
        }

        /// <summary>
        /// Saves the generator settings, then the symbol and comment.
        /// </summary>
        public override void SaveCurrentViewModel()
        {
            _advancedViewModel.SaveCurrentViewModel();
            base.SaveCurrentViewModel();
            OnCleanPropertyChanged("AdvancedViewModel");
            SetClean();
        }

        /// <summary>
        /// Discards the edits of the generator settings and of the symbol and comment.
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            if (DeepDirty)
            {
                _advancedViewModel.CleanCurrentViewModel();
                base.CleanCurrentViewModel();
                SetClean();
            }
        }

        /// <summary>
        /// Gets whether the symbol and the generator settings are valid.
        /// </summary>
        public override bool IsValid
        {
            get { return base.IsValid && (_advancedViewModel == null || _advancedViewModel.IsValid); }
        }

        /// <summary>
        /// Gets whether the symbol, the comment or the generator settings have unsaved edits.
        /// </summary>
        public override bool DeepDirty
        {
            get { return base.DeepDirty || (_advancedViewModel != null && _advancedViewModel.DeepDirty); }
        }

        /// <summary>
        /// Gets the errors of the symbol and of the generator settings.
        /// </summary>
        public override string Error
        {
            get { return base.Error + (_advancedViewModel == null ? string.Empty : _advancedViewModel.Error); }
        }

        /// <summary>
        /// Detaches the handlers set in the constructor.
        /// </summary>
        public override void UnsubscribeEvent()
        {
            base.UnsubscribeEvent();
            if (_advancedViewModel != null)
            {
                _advancedViewModel.UnsubscribeEvent();
                _advancedViewModel.PropertyChanged -= OnAdvancedViewModelChanged;
            }
        }
    }
}
