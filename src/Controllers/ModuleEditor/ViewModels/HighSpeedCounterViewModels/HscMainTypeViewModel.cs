/*
 * Holds an editable working copy of a high speed counter's main settings: its preset, its 16- or
 * 32-bit width, and one child view model for each dedicated input, reflex output and threshold.
 * The constructor builds the children, subscribes to the model's PropertyChanged and loads values
 * through CleanCurrentViewModel. Later model changes arrive in ModelPropertyChanged, which copies
 * single values or rebuilds a whole child collection. Save, reset, clean, validity, error text and
 * unsubscribe each cover this level and all three collections. The shared advanced view model goes
 * to every child and is asked to revalidate when the width changes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.HighSpeedCounterViewModels
{
    /// <summary>
    /// Dirty, SetClean and OnCleanPropertyChanged come from DirtyViewModelBase; DeepDirty and
    /// CleanInDepth extend that tracking over the children, and IDataErrorInfo supplies the Preset
    /// message and the combined Error text.
    /// </summary>
    public class HscMainTypeViewModel : DirtyViewModelBase, IDirtyViewModel, IDataErrorInfo, IReleaseEvent
    {
        #region Fields

        /// <summary>
        ///     The hight speed counter
        /// </summary>
        private readonly HighSpeedCounter _highSpeedCounter;

        /// <summary>
        ///     The HSC advanced view model
        /// </summary>
        private readonly HscAdvancedViewModel _hscAdvancedViewModel;

        /// <summary>
        ///     The dedicatedInputs observable collection
        /// </summary>
        private readonly ObservableCollection<DedicatedInputViewModel> _dedicatedInputs;

        /// <summary>
        ///     The reflexOutputs observable collection
        /// </summary>
        private readonly ObservableCollection<ReflexOutputViewModel> _reflexOutputs;

        /// <summary>
        ///     The threshold observable collection
        /// </summary>
        private readonly ObservableCollection<ThresholdViewModel> _thresholds;

        /// <summary>
        ///     The _double word to be used sets to true when preset range is DWord else false
        /// </summary>
        private bool _doubleWord;

        /// <summary>
        ///     The _preset
        /// </summary>
        private uint _preset;

        /// <summary>
        /// Specifies if the CPU is a Xintu CPU
        /// </summary>
        private readonly bool _isXintuCpu;

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets the dedicated inputs.
        /// </summary>
        /// <value>
        ///     The dedicated inputs.
        /// </value>
        public ObservableCollection<DedicatedInputViewModel> DedicatedInputs
        {
            // Returns the same collection instance for its whole life; ModelPropertyChanged clears
            // and refills it, so bindings get collection notifications rather than a new
            // reference.
            get { return _dedicatedInputs; }
        }

        /// <summary>
        ///     Gets the reflex outputs.
        /// </summary>
        /// <value>
        ///     The reflex outputs.
        /// </value>
        public ObservableCollection<ReflexOutputViewModel> ReflexOutputs
        {
            // Same instance throughout; refilled when the model reports a ReflexOutputs change.
            get { return _reflexOutputs; }
        }

        /// <summary>
        ///     Gets the thresholds.
        /// </summary>
        /// <value>
        ///     The thresholds.
        /// </value>
        public ObservableCollection<ThresholdViewModel> Thresholds
        {
            // Same instance throughout; refilled when the model reports a Thresholds change.
            get { return _thresholds; }
        }

        /// <summary>
        ///     Specifies if Preset is 32 bit or 16 bit
        /// </summary>
        public bool DoubleWord
        {
            set
            {
                // Only a real change runs the steps below, so assigning the current value again,
                // for example from the model or a reset, does no clamping and no revalidation.
                if (_doubleWord != value)
                {
                    _doubleWord = value;
                    // Runs after the field is stored because UpdatePresetThreshold reads
                    // DoubleWord; switching to 16-bit with a preset of 70000 clamps it to 65535
                    // here.
                    UpdatePresetThreshold();
                    OnPropertyChanged("DoubleWord");
                    // Revalidation comes last, after the preset and thresholds have been adjusted
                    // and the width change announced.
                    _hscAdvancedViewModel.ValidatePresetAndThresholds();
                }
            }
            get { return _doubleWord; }
        }

        /// <summary>
        ///     Gets or sets the preset.
        /// </summary>
        /// <value>
        ///     The preset.
        /// </value>
        public uint Preset
        {
            // The setter below has no equality check, so each assignment, including the 16-bit
            // clamp and values echoed from the model, raises the Preset notification.
            get { return _preset; }
            set
            {
                _preset = value;
                OnPropertyChanged("Preset");
            }
        }

        /// <summary>
        ///     Tests if the reflex output should be displayed in the view
        /// </summary>
        public bool AreReflexOutputVisible
        {
            get
            {
                // When _isXintuCpu is false, reflex outputs show on every counter; when it is true
                // they show only on counters with Index 0 or 1, so Index 2 hides them.
                return (!_isXintuCpu) || (_highSpeedCounter.Index == 0 || _highSpeedCounter.Index == 1);
            }
        }

        #endregion

        #region IDirtyViewModel

        /// <summary>
        ///     Initializes a new instance of the <see cref="HscMainTypeViewModel" /> class.
        /// </summary>
        /// <param name="highSpeedCounter">Stores the high speed counter.</param>
        /// <param name="hscAdvancedViewModel">The HSC advanced view model</param>
        /// <param name="cpuReference">Contains the CPU Reference</param>
        public HscMainTypeViewModel(HighSpeedCounter highSpeedCounter, HscAdvancedViewModel hscAdvancedViewModel, string cpuReference)
        {
            if (highSpeedCounter == null)
                throw new ArgumentNullException("highSpeedCounter");

            // cpuReference is used only to set the readonly _isXintuCpu, so the CPU check is fixed
            // for the lifetime of this instance.
            if (cpuReference == null)
                throw new ArgumentNullException("cpuReference");

            _highSpeedCounter = highSpeedCounter;
            _hscAdvancedViewModel = hscAdvancedViewModel;
            _isXintuCpu = CatalogHelper.IsXintuCpu(cpuReference);
            _dedicatedInputs = new ObservableCollection<DedicatedInputViewModel>();
            _reflexOutputs = new ObservableCollection<ReflexOutputViewModel>();
            _thresholds = new ObservableCollection<ThresholdViewModel>();

            // One child per model item, in model order, each sharing the same advanced view model.
            foreach (DedicatedInput dedicatedinput in _highSpeedCounter.DedicatedInputs)
            {
                _dedicatedInputs.Add(new DedicatedInputViewModel(dedicatedinput, _hscAdvancedViewModel));
            }
            foreach (ReflexOutput reflexoutput in _highSpeedCounter.ReflexOutputs)
            {
                _reflexOutputs.Add(new ReflexOutputViewModel(reflexoutput, _hscAdvancedViewModel));
            }
            foreach (Threshold threshold in _highSpeedCounter.Thresholds)
            {
                // Thresholds also get the counter's Address; a later Thresholds change rebuilds
                // them with the Address current at that moment.
                _thresholds.Add(new ThresholdViewModel(threshold, _hscAdvancedViewModel, _highSpeedCounter.Address));
            }
            // Subscribed before the initial load; UnsubscribeEvent removes this handler again.
            _highSpeedCounter.PropertyChanged += ModelPropertyChanged;
            // Loads the model's preset, width and child values and clears every dirty flag, so a
            // new editor starts unchanged.
            CleanCurrentViewModel();
        }

        /// <summary>
        ///     Cleans the in depth.
        /// </summary>
        public void CleanInDepth()
        {
            // Clears this level's flag and every child's flag without reloading values;
            // CleanCurrentViewModel is what discards edits.
            SetClean();
            foreach (DedicatedInputViewModel dedicatedInput in _dedicatedInputs)
                dedicatedInput.SetClean();

            foreach (ReflexOutputViewModel reflexOutput in _reflexOutputs)
                reflexOutput.SetClean();

            foreach (ThresholdViewModel threshold in _thresholds)
                threshold.SetClean();
        }

        /// <summary>
        ///     Method specifies validity of preset
        /// </summary>
        public void ValidatePreset()
        {
            // Re-announces Preset so bound views query this["Preset"] again after outside state
            // changes, such as the advanced view model's restriction; the value itself is left as
            // is.
            OnCleanPropertyChanged("Preset");
        }

        /// <summary>
        ///     Gets a value indicating whether [deep dirty].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [deep dirty]; otherwise, <c>false</c>.
        /// </value>
        public bool DeepDirty
        {
            get
            {
                // True if this instance or any item in any of the three collections is dirty;
                // evaluation stops at the first dirty one.
                return Dirty || _dedicatedInputs.Any(dedicatedInput => dedicatedInput.Dirty)
                    || _reflexOutputs.Any(reflexOutput => reflexOutput.Dirty)
                    || _thresholds.Any(threshold => threshold.Dirty);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsValid
        {
            get
            {
                // Error already joins the preset message and every child's Error, so any text
                // fails at once; otherwise each child must also report IsValid.
                if (string.IsNullOrEmpty(Error))
                {
                    // Aggregate walks each item, but && stops asking IsValid after the first
                    // false; an empty collection counts as valid.
                    return _thresholds.Aggregate(true, (current, t) => current && (t.IsValid)) 
                        && _reflexOutputs.Aggregate(true, (current, r) => current && (r.IsValid))
                        && _dedicatedInputs.Aggregate(true, (current, d) => current && (d.IsValid));
                }

                return false;
            }
        }

        /// <summary>
        ///     Saves the current view model.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            // Nothing is written unless the whole tree is valid, so an invalid edit leaves the
            // model and the dirty flags untouched.
            if (IsValid)
            {
                // Preset and width go to the model before the children write their own parts.
                _highSpeedCounter.Preset = _preset;
                _highSpeedCounter.UseDoubleWord = _doubleWord;
                foreach (DedicatedInputViewModel dedicatedInputViewModel in _dedicatedInputs)
                    dedicatedInputViewModel.SaveCurrentViewModel();

                foreach (ReflexOutputViewModel reflexOutputViewModel in _reflexOutputs)
                    reflexOutputViewModel.SaveCurrentViewModel();

                foreach (ThresholdViewModel thresholdViewModel in _thresholds)
                    thresholdViewModel.SaveCurrentViewModel();

                // After the save the working copy matches the model, so every level is marked
                // clean.
                CleanInDepth();
            }
        }

        /// <summary>
        ///     Resets the ViewModel
        /// </summary>
        public void ResetCurrentViewModel()
        {
            // Preset is zeroed before the width changes, so the 16-bit clamp has no preset to cut;
            // if the width was 32-bit, thresholds above 65535 are still reset to 1 and 2.
            Preset = 0;
            DoubleWord = false;
            foreach (DedicatedInputViewModel dedicatedInputViewModel in _dedicatedInputs)
                dedicatedInputViewModel.ResetCurrentViewModel();

            foreach (ReflexOutputViewModel reflexOutputViewModel in _reflexOutputs)
                reflexOutputViewModel.ResetCurrentViewModel();

            foreach (ThresholdViewModel thresholdViewModel in _thresholds)
                thresholdViewModel.ResetCurrentViewModel();
        }

        /// <summary>
        ///     Cleans the current view model.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            // Children reload first, then this level's own fields.
            foreach (DedicatedInputViewModel dedicatedInputViewModel in _dedicatedInputs)
                dedicatedInputViewModel.CleanCurrentViewModel();

            foreach (ReflexOutputViewModel reflexOutputViewModel in _reflexOutputs)
                reflexOutputViewModel.CleanCurrentViewModel();

            foreach (ThresholdViewModel thresholdViewModel in _thresholds)
                thresholdViewModel.CleanCurrentViewModel();

            // Backing fields are set directly so loading from the model skips the DoubleWord
            // setter's clamping and revalidation; the announcements go through
            // OnCleanPropertyChanged instead.
            _preset = _highSpeedCounter.Preset;
            _doubleWord = _highSpeedCounter.UseDoubleWord;
            OnCleanPropertyChanged("Preset");
            OnCleanPropertyChanged("DoubleWord");
            // Marks the freshly loaded state clean at every level.
            CleanInDepth();
        }

        /// <summary>
        ///     Updates the preset threshold.
        /// </summary>
        public void UpdatePresetThreshold()
        {
            // Only 16-bit mode clamps; switching to 32-bit leaves the values as they are.
            if (!DoubleWord)
            {
                // First throws InvalidOperationException unless thresholds with Index 0 and 1
                // exist, so both are required. If either is above 65535, both are reset together:
                // thresholds 70000 and 10 become 1 and 2.
                if ((_thresholds.First(t => t.Index == 0).ThresholdValue > 65535) || 
                    (_thresholds.First(t => t.Index == 1).ThresholdValue > 65535))
                {
                    _thresholds.First(t => t.Index == 0).ThresholdValue = 1;
                    _thresholds.First(t => t.Index == 1).ThresholdValue = 2;
                }

                // Goes through the property, so clamping to 65535 also raises the Preset
                // notification.
                if (Preset > 65535)
                    Preset = 65535;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        ///     Variables the property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void ModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The model's value replaces the working value, so a pending edit of the same property
            // is discarded.
            switch (e.PropertyName)
            {
                case "Preset":
                    Preset = _highSpeedCounter.Preset;
                    break;
                case "UseDoubleWord":
                    // Uses the setter, so a width change from the model also runs the 16-bit clamp
                    // and the revalidation.
                    DoubleWord = _highSpeedCounter.UseDoubleWord;
                    break;
                case "DedicatedInputs":
                    // Old children are released with UnsubscribeEvent before Clear, then rebuilt
                    // from the model's current list; the reflex output and threshold cases below
                    // follow the same pattern.
                    foreach (DedicatedInputViewModel dedicatedInput in _dedicatedInputs)
                        dedicatedInput.UnsubscribeEvent();

                    _dedicatedInputs.Clear();
                    foreach (DedicatedInput dedicatedinput in _highSpeedCounter.DedicatedInputs)
                        _dedicatedInputs.Add(new DedicatedInputViewModel(dedicatedinput, _hscAdvancedViewModel));
                    break;
                case "ReflexOutputs":
                    foreach (ReflexOutputViewModel reflexOutput in _reflexOutputs)
                        reflexOutput.UnsubscribeEvent();
                    _reflexOutputs.Clear();
                    foreach (ReflexOutput reflexoutput in _highSpeedCounter.ReflexOutputs)
                        _reflexOutputs.Add(new ReflexOutputViewModel(reflexoutput, _hscAdvancedViewModel));
                    break;
                case "Thresholds":
                    foreach (ThresholdViewModel threshold in _thresholds)
                        threshold.UnsubscribeEvent();
                    _thresholds.Clear();
                    foreach (Threshold threshold in _highSpeedCounter.Thresholds)
                        _thresholds.Add(new ThresholdViewModel(threshold, _hscAdvancedViewModel, _highSpeedCounter.Address));
                    break;
            }
            // Clears only this level's flag, whatever property changed, including names not
            // handled above.
            SetClean();
        }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        /// <param name="columnName">Column Name of the property.</param>
        /// <value>
        /// The error message.
        /// </value>
        public string this[string columnName]
        {
            get
            {
                // Only Preset has a check; every other column name returns an empty string.
                switch (columnName)
                {
                    case "Preset":
                        // The 16-bit limit is 65535: a preset of 65536 returns InvalidPreset
                        // formatted with 65535.
                        if (!_doubleWord && _preset > 65535)
                        {
                            return string.Format(CultureInfo.CurrentCulture, LocalizationResources.InvalidPreset,
                                65535u);
                        }


                        if (_doubleWord)
                        {
                            if (!_isXintuCpu)
                            {
                                if (_preset > uint.MaxValue)
                                {
                                    return string.Format(CultureInfo.CurrentCulture, LocalizationResources.InvalidPreset,
                                        uint.MaxValue);
                                }
                            }
                            else
                            {
                                // When _isXintuCpu is true, the 32-bit limit of 2147483647 applies
                                // only if the advanced view model reports
                                // IsXintuQuadX1DoubleWordRestriction; 3000000000 then fails and
                                // otherwise passes.
                                if (_hscAdvancedViewModel.IsXintuQuadX1DoubleWordRestriction() && _preset > 2147483647)
                                    return string.Format(CultureInfo.CurrentCulture, LocalizationResources.InvalidPreset,
                                        2147483647u);
                            }
                        }

                        break;
                    default:
                        return string.Empty;
                }
                return string.Empty;
            }
        }

        /// <summary>
        ///     Gets the error.
        /// </summary>
        /// <value>
        ///     The error.
        /// </value>
        public string Error
        {
            get
            {
                // The preset message and every child's Error are joined without separators; an
                // empty result means no error at any level, which IsValid relies on.
                string error = this["Preset"] +
                               _thresholds.Aggregate(string.Empty, (current, thresholdViewModel) => current + thresholdViewModel.Error) +
                               _reflexOutputs.Aggregate(string.Empty, (current, reflexOutputViewModel) => current + reflexOutputViewModel.Error) +
                               _dedicatedInputs.Aggregate(string.Empty, (current, dedicatedInputViewModel) => current + dedicatedInputViewModel.Error);

                return error;
            }
        }

        /// <summary>
        ///     Unsubscribe Event.
        /// </summary>
        public void UnsubscribeEvent()
        {
            // Detaches from the model first, then asks each child to detach.
            if (_highSpeedCounter != null)
                _highSpeedCounter.PropertyChanged -= ModelPropertyChanged;

            foreach (DedicatedInputViewModel dedicatedInput in _dedicatedInputs)
                dedicatedInput.UnsubscribeEvent();

            foreach (ReflexOutputViewModel reflexOutput in _reflexOutputs)
                reflexOutput.UnsubscribeEvent();

            foreach (ThresholdViewModel threshold in _thresholds)
                threshold.UnsubscribeEvent();
        }
        #endregion
    }
}
