using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    /// <summary>
    /// View model for the frequency generator configuration
    /// </summary>
    public class FrequencyGeneratorConfigurationViewModel : PlsPwmFreqGenCommonConfigurationViewModel
    {
        #region Attributes

        /// <summary>
        /// Holds the signal frequency value
        /// </summary>
        private string _signalFrequency;
        #endregion

        #region Properties

        /// <summary>
        /// Signal frequency
        /// </summary>
        public string SignalFrequency
        {
            get
            {
                return _signalFrequency;
            }
            set
            {
                if (_signalFrequency == value) return;
                _signalFrequency = value;
                base.OnPropertyChanged("SignalFrequency");
            }
        }

        #endregion

        #region Constructor

        public FrequencyGeneratorConfigurationViewModel(PulseGeneratorAdvancedViewModel pulseGeneratorAdvancedViewModel)
            : base(pulseGeneratorAdvancedViewModel, "FreqGenOutput")
        {
        }

        #endregion

        /// <summary>
        /// Triggers when a property of the pulse generator object changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnPulseGeneratorObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the frequency generator type is handled here; other pulse generator types share
            // this object but are ignored by this view model.
            if (pulseGeneratorAdvancedVm.PulseGenerator.Type != PtoTypeEnum.FreqGen) return;
            switch (e.PropertyName)
            {
                case "SignalFrequency":
                    SignalFrequency =
                        pulseGeneratorAdvancedVm.PulseGenerator.SignalFrequency.ToString(CultureInfo.InvariantCulture);
                    break;
            }
            // The text is now the stored value, so the view model is marked clean even when a
            // different property changed.
            SetClean();
        }

        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (pulseGeneratorAdvancedVm.PulseGenerator.Type != PtoTypeEnum.FreqGen) return;
            // Any change other than the dirty flags themselves raises DeepDirty; excluding them
            // keeps the notification from re-triggering itself.
            if (e.PropertyName != "Dirty" && e.PropertyName != "DeepDirty")
            {
                base.OnPropertyChanged("DeepDirty");
            }
        }
        /// <summary>
        /// Reset all properties for this view model
        /// </summary>
        internal override void Reset()
        {
            base.Reset();
            // Assigns through the property so the reset raises a change notification, unlike
            // initialization.
            SignalFrequency = "0";
        }

        /// <summary>
        /// Initializes this view model
        /// </summary>
        internal override void InitializeViewModel()
        {
            base.InitializeViewModel();
            // Sets the field directly so loading the stored value raises no change notification
            // and does not mark the view model dirty.
            _signalFrequency = pulseGeneratorAdvancedVm.PulseGenerator.SignalFrequency.ToString(CultureInfo.InvariantCulture);
        }

        public override void SaveCurrentViewModel()
        {
            int temp;
            // A failed parse (empty text, non-numeric, fractional or beyond int range) leaves temp
            // at 0, so invalid input is saved as a frequency of 0.
            int.TryParse(_signalFrequency, out temp);
            pulseGeneratorAdvancedVm.PulseGenerator.SignalFrequency = temp;
            SetClean();
        }

        /// <summary>
        /// Clean all properties and update the underline IO object
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            // Discards the edited text by reloading the stored value, formatted with the invariant
            // culture so it round-trips through the int parse on save.
            SignalFrequency = pulseGeneratorAdvancedVm.PulseGenerator.SignalFrequency.ToString(CultureInfo.InvariantCulture);
            SetClean();
        }

        #region IDataErrorInfo
        public override string Error
        {
            // Appends the frequency error to the errors of the shared properties so the combined
            // text reports both.
            get { return base.Error + this["SignalFrequency"]; }
        }

        /// <summary>
        /// Gets a value whether the viewmodel is valid. Returns true if the viewmodel is valid; otherwise false
        /// </summary>
        public override bool IsValid
        {
            get { return base.IsValid && IsIoMappingValid; }
        }

        /// <summary>
        /// Validates property value and returns an error text if it is invalid
        /// </summary>
        /// <param name="columnName">Property Name</param>
        public override string this[string columnName]
        {
            get
            {
                var errors = new List<string>();
                switch (columnName)
                {
                    case "SignalFrequency":
                        // Only the first mapping error is shown; when there is none,
                        // FirstOrDefault returns null, meaning no error.
                        MappingValidationHelper.IsValidFrequencyGenerator(this, out errors);
                        break;
                    default:
                        return base[columnName];
                }
                return (errors.FirstOrDefault());
            }
        }
        #endregion
    }
}
