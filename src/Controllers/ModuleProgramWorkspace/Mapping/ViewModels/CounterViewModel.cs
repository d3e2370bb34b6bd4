/*
 * Edits a counter's preset and adjustable flag in local fields, which are loaded from the counter
 * at construction and written back only on a valid save. The preset is kept as text so any typed
 * input can be shown and then checked by the indexer; Error appends that check to the base error.
 * When the model reports a change, the matching field is reloaded before the base handling runs,
 * and CleanCurrentViewModel restores both fields from the counter.
 */
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    /// <summary>
    /// ViewModel for the counter function block configuration: preset and adjustable flag, saved
    /// back only on SaveCurrentViewModel.
    /// </summary>
    public class CounterViewModel : DataConfigurationViewModelBase
    {
        /// <summary>
        /// The model-change handler compares incoming names with this, so it must match the
        /// counter's own property name as well as this view model's.
        /// </summary>
        public const string PresetPropertyName = "Preset";

        #region Attributes

        private readonly Counter _counter;
        /// <summary>
        /// Held as text so an entry such as "abc" or "-1" stays on screen; uint.TryParse rejects
        /// both and the indexer reports InvalidValue.
        /// </summary>
        private string _preset;
        private bool _adjustable;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the preset.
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

        /// <summary>
        /// Gets or sets whether the preset can be changed online.
        /// </summary>
        public bool Adjustable
        {
            get { return _adjustable; }
            set
            {
                _adjustable = value;
                OnPropertyChanged("Adjustable");
            }
        }

        /// <summary>
        /// Counters can be edited online.
        /// </summary>
        public override bool IsEditableOnline
        {
            get { return true; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CounterViewModel"/> class from the counter.
        /// </summary>
        public CounterViewModel(Counter counter)
            : base(counter, true)
        {
            _counter = counter;
            // With a null counter both fields keep their defaults, null and false.
            if (counter != null)
            {
                _preset = counter.Preset.ToString();
                _adjustable = counter.Adjustable;
            }
        }

        #endregion

        #region Methods

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            // Reloading through the setter raises PropertyChanged, so the view shows the model's
            // new value.
            if (e.PropertyName == PresetPropertyName)
            {
                Preset = _counter.Preset.ToString();
            }
            else if (e.PropertyName == "Adjustable")
            {
                Adjustable = _counter.Adjustable;
            }

            base.OnModelPropertyChanged(sender, e);
        }

        public override string Error
        {
            // The preset message is appended directly, with no separator.
            get { return base.Error + this[PresetPropertyName]; }
        }

        public override string this[string columnName]
        {
            get
            {
                if (columnName == PresetPropertyName)
                {
                    uint preset;
                    // For example, "5" parses to 5 and goes to IsValidCounter, while "" or
                    // "4294967296" fails the parse.
                    if (uint.TryParse(_preset, out preset))
                    {
                        return MappingValidationHelper.IsValidCounter(preset);
                    }

                    return LocalizationResources.InvalidValue;
                }

                return base[columnName];
            }
        }

        public override void SaveCurrentViewModel()
        {
            // Nothing reaches the counter unless IsValid holds, and then both fields are written
            // before the base save.
            if (IsValid)
            {
                uint preset;
                if (uint.TryParse(_preset, out preset))
                {
                    _counter.Preset = preset;
                }

                _counter.Adjustable = _adjustable;
                base.SaveCurrentViewModel();
            }
        }

        public override void CleanCurrentViewModel()
        {
            // Going through the setters raises change notifications before the base reset runs.
            Preset = _counter.Preset.ToString();
            Adjustable = _counter.Adjustable;
            base.CleanCurrentViewModel();
        }

        #endregion
    }
}
