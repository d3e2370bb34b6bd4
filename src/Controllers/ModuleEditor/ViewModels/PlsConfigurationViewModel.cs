/*
 * Edits the PLS settings of a shared pulse generator: TimeBase, Preset held as text, and
 * UseDoubleWord. Both change handlers return early unless the generator's type is PLS.
 * SaveCurrentViewModel parses the preset and copies the three values to the generator.
 * CleanCurrentViewModel reloads them from the generator to discard edits. Both methods end by
 * marking the view model clean. Preset is validated through the mapping validation helper.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    public class PlsConfigurationViewModel : PlsPwmFreqGenCommonConfigurationViewModel
    {
        private bool _isDoubleWordUsed;
        public PlsConfigurationViewModel(PulseGeneratorAdvancedViewModel pulseGeneratorAdvancedViewModel)
            : base(pulseGeneratorAdvancedViewModel, "PlsOutput")
        {
        }

        public bool UseDoubleWord
        {
            get { return _isDoubleWordUsed; }
            set
            {
                // Raises the notification on every assignment, even when the value is unchanged.
                _isDoubleWordUsed = value;
                OnPropertyChanged("UseDoubleWord");
            }
        }

        protected override void OnPulseGeneratorObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The generator is shared among output types; changes are mirrored only while its type
            // is PLS.
            if (pulseGeneratorAdvancedVm.PulseGenerator.Type != PtoTypeEnum.PLS)
            {
                return;
            }
            // Only TimeBase, Preset and UseDoubleWord are mirrored; other generator properties are
            // ignored.
            switch (e.PropertyName)
            {
                case "TimeBase":
                    TimeBase = pulseGeneratorAdvancedVm.PulseGenerator.TimeBase;
                    break;
                case "Preset":
                    // Preset is a number on the generator and text in this view model, formatted
                    // with the invariant culture, so a value of 1000 shows as "1000".
                    Preset = pulseGeneratorAdvancedVm.PulseGenerator.Preset.ToString(CultureInfo.InvariantCulture);
                    break;
                case "UseDoubleWord":
                    UseDoubleWord = pulseGeneratorAdvancedVm.PulseGenerator.UseDoubleWord;
                    break;
            }
        }

        protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (pulseGeneratorAdvancedVm.PulseGenerator.Type != PtoTypeEnum.PLS)
            {
                return;
            }
            // Any other property change, such as TimeBase, Preset or UseDoubleWord, is reported as
            // DeepDirty; the two dirty flags themselves are skipped.
            if (e.PropertyName != "Dirty" && e.PropertyName != "DeepDirty")
                OnPropertyChanged("DeepDirty");
        }

        internal override void Reset()
        {
            base.Reset();

            // Defaults are assigned through the properties so each one raises its notification.
            Preset = "1";
            TimeBase = PtoTimeBaseEnum.Microseconds;
            UseDoubleWord = false;
        }

        internal override void InitializeViewModel()
        {
            base.InitializeViewModel();
            // Set on the field, so unlike the setter, no UseDoubleWord notification is raised
            // here.
            _isDoubleWordUsed = pulseGeneratorAdvancedVm.PulseGenerator.UseDoubleWord;
        }

        public override void SaveCurrentViewModel()
        {
            pulseGeneratorAdvancedVm.PulseGenerator.TimeBase = timeBase;
            // ushort.Parse throws on text that is not a whole number from 0 to 65535, for example
            // "70000" or "", so Preset should pass validation before saving.
            pulseGeneratorAdvancedVm.PulseGenerator.Preset = ushort.Parse(preset);
            pulseGeneratorAdvancedVm.PulseGenerator.UseDoubleWord = _isDoubleWordUsed;
            SetClean();
        }

        public override void CleanCurrentViewModel()
        {
            TimeBase = pulseGeneratorAdvancedVm.PulseGenerator.TimeBase;
            Preset = pulseGeneratorAdvancedVm.PulseGenerator.Preset.ToString(CultureInfo.InvariantCulture);
            UseDoubleWord = pulseGeneratorAdvancedVm.PulseGenerator.UseDoubleWord;
            SetClean();
        }

        public override string Error
        {
            // A null message from the indexer concatenates as empty, so this is just the base
            // error when Preset is valid.
            get { return base.Error + this["Preset"]; }
        }

        public override bool IsValid
        {
            get
            {
                return base.IsValid && IsIoMappingValid;
            }
            
        }

        public override string this[string columnName]
        {
            get
            {
                var validationErrors = new List<string>();
                if (columnName == "Preset")
                {
                    // IsValidPls replaces the list through its out parameter; the first message is
                    // returned, or null when there is none.
                    MappingValidationHelper.IsValidPls(this, out validationErrors);
                }
                else
                    return base[columnName];
                return validationErrors.FirstOrDefault();
            }
        }
    }
}
