using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    /// <summary>
    /// Edits the PWM settings of the pulse generator: time base and preset, saved back only on
    /// SaveCurrentViewModel.
    /// </summary>
    public class PwmConfigurationViewModel : PlsPwmFreqGenCommonConfigurationViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PwmConfigurationViewModel"/> class on the
        /// generator's PWM output.
        /// </summary>
        public PwmConfigurationViewModel(PulseGeneratorAdvancedViewModel pulseGeneratorAdvancedViewModel)
            : base(pulseGeneratorAdvancedViewModel, "PwmOutput")
        {
        }

        /// <summary>
        /// Mirrors the generator's time base and preset while it is a PWM.
        /// </summary>
        protected override void OnPulseGeneratorObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (pulseGeneratorAdvancedVm.PulseGenerator.Type != PtoTypeEnum.PWM)
            {
                return;
            }
            switch (e.PropertyName)
            {
                case "TimeBase":
                    TimeBase = pulseGeneratorAdvancedVm.PulseGenerator.TimeBase;
                    break;
                case "Preset":
                    Preset = pulseGeneratorAdvancedVm.PulseGenerator.Preset.ToString(CultureInfo.InvariantCulture);
                    break;
            }
        }

        /// <summary>
        /// Any change other than the dirty flags raises DeepDirty while the generator is a PWM.
        /// </summary>
        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (pulseGeneratorAdvancedVm.PulseGenerator.Type != PtoTypeEnum.PWM)
            {
                return;
            }
            if (e.PropertyName != "Dirty" && e.PropertyName != "DeepDirty")
            {
                OnPropertyChanged("DeepDirty");
            }
        }

        /// <summary>
        /// Releases the output and restores the defaults: preset 1, microsecond time base.
        /// </summary>
        internal override void Reset()
        {
            base.Reset();
            Preset = "1";
            TimeBase = PtoTimeBaseEnum.Microseconds;
        }

        /// <summary>
        /// Gets the errors of the shared properties and of the preset.
        /// </summary>
        public override string Error
        {
            get { return base.Error + this["Preset"]; }
        }

        /// <summary>
        /// Gets whether the settings and the output mapping are valid.
        /// </summary>
        public override bool IsValid
        {
            get { return base.IsValid && IsIoMappingValid; }
        }

        /// <summary>
        /// Validates the preset with the PWM rules; other properties as the base does.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                if (columnName != "Preset")
                {
                    return base[columnName];
                }
                List<string> validationErrors;
                MappingValidationHelper.IsValidPwm(this, out validationErrors);
                return validationErrors.FirstOrDefault();
            }
        }
    }
}
