using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    /// <summary>
    /// Class for PulseGeneratorViewModel.
    /// </summary>
    public class PulseGeneratorViewModel : DataConfigurationViewModelBase
    {
        #region Properties
        /// <summary>
        /// Preset property name
        /// </summary>
        public const string PresetPropertyName = "Preset";

        // Signal frequency
        /// <summary>
        /// Signal frequency property name
        /// </summary>
        public const string SignalFrequencyPropertyName = "SignalFrequency";

        private readonly PulseTrainOutput _pulseTrainOutput;
        private string _preset;

        /// <summary>
        ///  Implements the Preset
        /// </summary>
        public string Preset
        {
            get { return _preset; }
            set
            {
                _preset = value;
                OnPropertyChanged(PresetPropertyName);
            }
        }

        private string _signalFrequency;

        /// <summary>
        ///  Implements the signal frequency
        /// </summary>
        public string SignalFrequency
        {
            get { return _signalFrequency; }
            set
            {
                _signalFrequency = value;
                OnPropertyChanged(SignalFrequencyPropertyName);
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the PulseGeneratorViewModel class.
        /// </summary>
        /// <param name="basePlcObject">A PLC object.</param>
        /// <param name="canSymbolBeEmpty">false if symbol cannot be empty, else true.</param>
        public PulseGeneratorViewModel(BasePlcObject basePlcObject, bool canSymbolBeEmpty = true)
            : base(basePlcObject, canSymbolBeEmpty)
        {
            // The "as" cast turns a wrong type into null, which is rejected with ArgumentException
            // just below.
            _pulseTrainOutput = basePlcObject as PulseTrainOutput;
            if (_pulseTrainOutput == null)
            {
                throw new ArgumentException("basePlcObject should be of type PulseTrainOutput");
            }

            // Called from the constructor so the edit fields start with the model's values in
            // invariant culture before any binding reads them.
            CleanCurrentViewModel();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Handles change on properties.
        /// </summary>
        /// <param name="sender">Property Sender.</param>
        /// <param name="e">Property Changed Event Arguments.</param>
        protected override void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            // Only a change of the matching model property refreshes the matching text field;
            // other properties go straight to the base handler.
            if (e.PropertyName == PresetPropertyName)
            {
                // Preset
                Preset = _pulseTrainOutput.Preset.ToString(CultureInfo.InvariantCulture);
            }
            else if (e.PropertyName == SignalFrequencyPropertyName)
            {
                // Signal frequency
                this.SignalFrequency = _pulseTrainOutput.SignalFrequency.ToString(CultureInfo.InvariantCulture);
            }

            base.OnModelPropertyChanged(sender, e);
            // The refreshed text came from the model, so it is not treated as a pending edit.
            SetClean();
        }

        /// <summary>
        ///  Save current view model.
        /// </summary>
        public override void SaveCurrentViewModel()
        {
            // Parsing below relies on IsValid; ushort.Parse and int.Parse throw FormatException or
            // OverflowException on text that validation let through.
            if (IsValid)
            {
                 // Preset is stored as an unsigned 16-bit value, so text outside 0 to 65535 cannot
                 // be saved.
                 _pulseTrainOutput.Preset = ushort.Parse(_preset);

                 int signalValue;

                 int.TryParse(this.SignalFrequency, out signalValue);
                 _pulseTrainOutput.SignalFrequency = int.Parse(this.SignalFrequency);
                 base.SaveCurrentViewModel();
            }
        }

        /// <summary>
        /// Refreshes the values in the Edit box with the values from the model.
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            // Values are formatted with the invariant culture so the later Parse calls read them
            // back the same way on any regional setting.
            Preset = _pulseTrainOutput.Preset.ToString(CultureInfo.InvariantCulture);
            SignalFrequency = _pulseTrainOutput.SignalFrequency.ToString(CultureInfo.InvariantCulture);
            base.CleanCurrentViewModel();
        }
        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// Get error information associated to a specific property.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    // The preset is checked only for Pulse and PWM types; other types fall through
                    // to the base check.
                    case PresetPropertyName:
                        // Check q2 = (timeBase * (8.0625 * Preset) + 3) < 65535
                        if ((_pulseTrainOutput.Type == PtoTypeEnum.Pulse) || 
                        (_pulseTrainOutput.Type == PtoTypeEnum.PWM))
                        {
                            uint motionPTOInstance = 1;
                            // Pulse is passed as instance 2 and PWM as instance 1 to the preset
                            // check, following the mapping in the comment beside it.
                            if (_pulseTrainOutput.Type == PtoTypeEnum.Pulse)
                            {
                                motionPTOInstance = 2;     // 0 = PTO, 1 = PLS, 2 = PWM 
                            }

                            List<string> errorMessages;

                            if (!MappingValidationHelper.IsValidPresetForPulseGenerator(Preset, _pulseTrainOutput.TimeBase, motionPTOInstance, out errorMessages))                            
                            {
                                // Only the first message from the helper is shown for the field.
                                return errorMessages.FirstOrDefault();
                            }
                        }
                        break;
                    case SignalFrequencyPropertyName:
                         // Frequency is checked only for the frequency generator type; the helper
                         // returns the error text directly, empty when valid.
                         if (_pulseTrainOutput.Type == PtoTypeEnum.FrequencyGenerator)            
                         {           
                             // Check that the Output Signal Frequency isn't zero or under MinPresetFrequencyFGValue
                             return MappingValidationHelper.IsValidFrequencyForFrequencyGenerator(SignalFrequency);
                         }

                        break;
                }

                return base[columnName];
            }
        }

        /// <summary>
        /// A Value Indicating Whether the view is valid.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                //// Check validation of Preset.
                var isPresetValid = true;
                // Each flag stays true for types whose field is not checked, so only the checks
                // matching the current type can fail.
                var isSignalFrequencyValid = true;
                
                    // Check q2 = (timeBase * (8.0625 * Preset) + 3) < 65535
                    if ((_pulseTrainOutput.Type == PtoTypeEnum.Pulse) ||
                    (_pulseTrainOutput.Type == PtoTypeEnum.PWM))
                    {
                        uint motionPTOInstance = 1;
                        if (_pulseTrainOutput.Type == PtoTypeEnum.Pulse)
                        {
                            motionPTOInstance = 2;     // 0 = PTO, 1 = PLS, 2 = PWM 
                        }

                        List<string> errorMessages;

                        isPresetValid = MappingValidationHelper.IsValidPresetForPulseGenerator(Preset, _pulseTrainOutput.TimeBase, motionPTOInstance, out errorMessages);
                    }
                    // Check for frequency 
                    else if (_pulseTrainOutput.Type == PtoTypeEnum.FrequencyGenerator)
                    {
                        // Check that the Output Signal Frequency isn't zero or under MinPresetFrequencyFGValue
                        isSignalFrequencyValid = string.IsNullOrEmpty(MappingValidationHelper.IsValidFrequencyForFrequencyGenerator(SignalFrequency));
                    }

                // The result is true only when the base checks, the preset check and the frequency
                // check all pass.
                if (base.IsValid)
                {
                    if (isPresetValid)
                    {
                        return isSignalFrequencyValid;
                    }
                }

                return false;
            }
        }
        #endregion
    }
}
