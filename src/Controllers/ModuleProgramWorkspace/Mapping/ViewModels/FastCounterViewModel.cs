using System;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using Microsoft.Practices.ServiceLocation;
using System.Collections.Generic;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    /// <summary>
    /// ViewModel for the Fast Counter configuration
    /// </summary>
    public class FastCounterViewModel : DataConfigurationViewModelBase
    {
        public const string PresetPropertyName = "Preset";
        public const string ConfiguredPropertyName = "Configured";
        public const string UseDoubleWordPropertyName = "UseDoubleWord";


        #region Attributes

        private string _preset;
        private readonly FastCounter _fastCounter;
        private bool _useDoubleWord;
        private string _input;
        private FastCounterConfigurationEnum _configured;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the preset.
        /// </summary>
        /// <value>
        /// The preset.
        /// </value>
        public string Preset
        {
            get
            {
                return _preset;
            }
            set
            {
                _preset = value;
                OnPropertyChanged(PresetPropertyName);
            }
        }

        /// <summary>
        /// Gets or sets whether the counter uses a double word instead of a simple word.
        /// </summary>
        public bool UseDoubleWord
        {
            get
            {
                return _useDoubleWord;
            }
            set
            {
                _useDoubleWord = value;
                OnPropertyChanged(UseDoubleWordPropertyName);

                // Raised as a clean change so the preset's range message is revalidated against
                // the new word size without marking the view dirty.
                OnCleanPropertyChanged(PresetPropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the input address of the counter.
        /// </summary>
        public string Input
        {
            get
            {
                return _input;
            }
            set
            {
                _input = value;
                OnPropertyChanged(() => Input);
            }
        }

        /// <summary>
        /// Gets or sets the configuration mode of the fast counter.
        /// </summary>
        public FastCounterConfigurationEnum Configured
        {
            get
            {
                return _configured;
            }
            set
            {
                if (_configured != value)
                {
                    _configured = value;

                    // Unconfiguring resets the word size and preset so a stale out-of-range preset
                    // cannot block saving.
                    if (value == FastCounterConfigurationEnum.None)
                    {
                        UseDoubleWord = false;
                        Preset = "0";
                    }

                    OnPropertyChanged(ConfiguredPropertyName);
                    OnPropertyChanged(() => IsConfigured);
                }
            }
        }

        /// <summary>
        /// Is the encoder configured
        /// </summary>
        public bool IsConfigured
        {
            get { return _configured != FastCounterConfigurationEnum.None; }
        }

        /// <summary>
        /// Return true if the FastCounter can be configured depending if it is already assigned to another counter or ref
        /// </summary>
        public bool IsConfiguredEnabled
        {
            get
            {
                // The input is enabled only if every usage of it belongs to this counter or is a
                // filtering usage.
                DiscretInput input = SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu.DigitalInputs.FirstOrDefault(input1 => input1.Address == Input);
                if (input != null && input.Usages != null && !input.Usages.Any(u => !u.Contains(BaseObject.Address) && !u.Contains(JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.FilteringUsage)))
                {
                    return true;
                }
                return false;
            }
        }
        #endregion

        #region Validations

        public override bool IsValid
        {
            get
            {
                return base.IsValid && IsFastCounterValid;
            }
        }

        private bool IsFastCounterValid
        {
            get
            {
                ulong result;
                // The preset must parse as unsigned: up to 4294967295 with a double word,
                // otherwise up to 65535; negative or empty text fails.
                return
                    ulong.TryParse(_preset, out result) &&
                    (
                        (_useDoubleWord && result <= uint.MaxValue)
                        ||
                        (!_useDoubleWord && !(result > ushort.MaxValue))
                    );
            }
        }

        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case PresetPropertyName:
                        if (String.IsNullOrEmpty(_preset))
                        {
                            // Empty text reports the range for the current word size.
                            return String.Format(LocalizationResources.IntegerRangeErrorMsg, 0, (_useDoubleWord ? uint.MaxValue : ushort.MaxValue));
                        }

                        ulong result;
                        if (ulong.TryParse(_preset, out result))
                        {
                            return MappingValidationHelper.IsFastCounterValid(result, _useDoubleWord);
                        }
                        return String.Format(LocalizationResources.IntegerRangeErrorMsg, 0, (_useDoubleWord ? uint.MaxValue : ushort.MaxValue));
                }

                return base[columnName];
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FastCounterViewModel" /> class.
        /// </summary>
        /// <param name="fastCounter">The fast counter.</param>
        public FastCounterViewModel(FastCounter fastCounter)
            : base(fastCounter, true)
        {
            if (fastCounter != null)
            {
                // Initialize underlying FastCounter
                _fastCounter = fastCounter;


                _input = _fastCounter.Input;
                _configured = _fastCounter.Configured;
                _preset = fastCounter.Preset.ToString();
                _useDoubleWord = fastCounter.UseDoubleWord;

                SetClean();
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Called when [model changed].
        /// </summary>
        /// <remarks>This method updates ViewModel's properties so that it is synchronized with application model.</remarks>
        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            if (e.PropertyName == "Input")
            {
                Input = _fastCounter.Input;
            }
            else if (e.PropertyName == ConfiguredPropertyName)
            {
                Configured = _fastCounter.Configured;
            }
            else if(e.PropertyName == PresetPropertyName)
            {
                Preset = _fastCounter.Preset.ToString();
            }
            else if (e.PropertyName == UseDoubleWordPropertyName)
            {
                UseDoubleWord = _fastCounter.UseDoubleWord;
            }

            base.OnModelPropertyChanged(sender, e);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Saves the current viewModel.
        /// </summary>
        /// <remarks>This method actually updates the underlying objects which are bound to application model.</remarks>
        public override void SaveCurrentViewModel()
        {
            // Invalid input is never written back; the model keeps its previous values.
            if (!IsValid)
            {
                return;
            }

            // Usages are computed from the model's old state, so this must run before the model
            // fields are overwritten.
            UpdateUsages();

            _fastCounter.Input = _input;
            _fastCounter.Configured = _configured;
            _fastCounter.UseDoubleWord = _useDoubleWord;
            ulong value;
            if (ulong.TryParse(_preset, out value))
            {
                // The cast is within range because IsValid already limited the value to
                // uint.MaxValue.
                _fastCounter.Preset = (uint)value;
            }

            //Update IO Usage
            _fastCounter.UpdateIoUsage(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.HardwareConfiguration.Plc);

            base.SaveCurrentViewModel();
        }

        private void UpdateUsages()
        {
            // Only a configured counter occupies its input, so an unconfigured one contributes no
            // usage.
            List<string> oldUsages = _fastCounter.IsConfigured ? new List<string>() { _fastCounter.Input } : new List<string>();
            List<string> newUsages = IsConfigured ? new List<string>() { Input } : new List<string>();

            //Update partner's IO usage if needed
            SoMachineBasicContext.Instance.PlcObjects.UpdateUsageOfUsedObjects(newUsages, oldUsages, BaseObject.Address);
        }

        /// <summary>
        /// Cleans the current view model.
        /// </summary>
        /// <remarks>This method actually updates the view model` so that it is synchronized with the underlying objects which are bound to the application model.</remarks>
        public override void CleanCurrentViewModel()
        {
            // Configured is restored before Preset and UseDoubleWord so that a reset to None
            // cannot overwrite the restored values.
            Input = _fastCounter.Input;
            Configured = _fastCounter.Configured;
            Preset = _fastCounter.Preset.ToString();
            UseDoubleWord = _fastCounter.UseDoubleWord;

            base.CleanCurrentViewModel();
        }
        #endregion
    }
}
