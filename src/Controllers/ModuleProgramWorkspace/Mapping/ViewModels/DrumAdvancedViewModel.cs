/*
 * Edits a Drum's step count and its per-bit step settings, holding the edits apart from the model
 * until they are saved or discarded. The constructor wraps each model bit in a BitForDrumViewModel
 * and routes property changes from the bits, their step view models and this object into
 * DrumViewModelPropertyChanged, which raises DeepDirty. Setting StepsNumber changes which of the
 * eight step slots per bit are Available. SaveCurrentViewModel updates PLC object usage and writes
 * the count and bits back to the Drum, and CleanCurrentViewModel reloads them from it.
 * UnsubscribeEvent detaches the handlers this object attached to the model and its children.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    public class DrumAdvancedViewModel : DirtyViewModelBase, IDirtyViewModel, IReleaseEvent, IDataErrorInfo
    {
        #region Fields
        /// <summary>
        /// Inclusive range that the indexer accepts for StepsNumber. MaxStepsNumber is also how
        /// many StepsViewModel entries per bit are walked by index, so each bit needs at least that
        /// many.
        /// </summary>
        private const ushort MinStepsNumber = 1;
        private const ushort MaxStepsNumber = 8;

        private readonly Drum _drum;
        private readonly ObservableCollection<BitForDrumViewModel> _bits;
        /// <summary>
        /// Last step count known to be in range. When the previous text was not a number,
        /// RefreshAvailableSteps uses it as the old count.
        /// </summary>
        private string _lastStepValueValid;
        #endregion

        #region Properties used by the View
        /// <summary>
        /// Kept as text so the view can hold input that is not a number, which the indexer then
        /// reports.
        /// </summary>
        private string _stepsNumber;

        public string StepsNumber
        {
            get
            {
                return _stepsNumber;
            }

            set
            {
                if (_stepsNumber != value)
                {
                    string oldStepValue = _stepsNumber;
                    // Assigned before RefreshAvailableSteps because that method checks Error,
                    // which parses _stepsNumber, not its argument.
                    _stepsNumber = value;
                    RefreshAvailableSteps(oldStepValue, _stepsNumber);
                    // The raised event also reaches DrumViewModelPropertyChanged, which turns it
                    // into a DeepDirty notification.
                    OnPropertyChanged("StepsNumber");
                }
            }
        }

        public ObservableCollection<BitForDrumViewModel> Bits
        {
            get
            {
                return _bits;
            }
        }
        #endregion

        #region Constructor
        public DrumAdvancedViewModel(Drum drum)
        {
            _drum = drum;

            // Update the ViewModel when the model changes
            _drum.PropertyChanged += ModelPropertyChanged;

            // KeepTrack of DeepDirty Changes
            PropertyChanged += DrumViewModelPropertyChanged;

            // Populate the bits
            _bits = new ObservableCollection<BitForDrumViewModel>();
            foreach (BitForDrum bit in drum.Bits)
            {
                var viewModel = new BitForDrumViewModel(bit);

                // KeepTrack of DeepDirty Changes
                viewModel.PropertyChanged += DrumViewModelPropertyChanged;
                foreach (var stepViewModel in viewModel.StepsViewModel)
                {
                    stepViewModel.PropertyChanged += DrumViewModelPropertyChanged;
                }

                _bits.Add(viewModel);
            }

            // Loads StepsNumber from the drum, hides the steps past that count and then marks the
            // whole tree clean.
            CleanCurrentViewModel();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// On a "Bits" change, unhooks and releases the old bit view models, then rebuilds them
        /// from the model with the same wiring as the constructor. On a "StepsNumber" change,
        /// pushes the model value through the setter so step availability follows. Any named change
        /// then marks everything clean, because the view now mirrors the model.
        /// </summary>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var source = sender as Drum;
            if (source != null)
            {
                if (e.PropertyName == "Bits")
                {
                    foreach (BitForDrumViewModel bit in _bits)
                    {
                        bit.PropertyChanged -= DrumViewModelPropertyChanged;
                        foreach (var stepViewModel in bit.StepsViewModel)
                        {
                            stepViewModel.PropertyChanged -= DrumViewModelPropertyChanged;
                        }

                        bit.UnsubscribeEvent();
                    }

                    // Cleared only after unsubscribing, so the discarded view models no longer
                    // raise DeepDirty.
                    _bits.Clear();
                    foreach (BitForDrum bit in _drum.Bits)
                    {
                        var viewModel = new BitForDrumViewModel(bit);

                        // KeepTrack of DeepDirty Changes
                        viewModel.PropertyChanged += DrumViewModelPropertyChanged;
                        foreach (var stepViewModel in viewModel.StepsViewModel)
                        {
                            stepViewModel.PropertyChanged += DrumViewModelPropertyChanged;
                        }

                        _bits.Add(viewModel);
                    }
                }
                else if (e.PropertyName == "StepsNumber")
                {
                    // Keep the StepsNumber synchronized
                    StepsNumber = _drum.StepsNumber.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }

                // A null or empty property name leaves the dirty state as it is.
                if (!string.IsNullOrEmpty(e.PropertyName))
                {
                    SetDeepClean();
                }
            }
        }

        /// <summary>
        /// Dirty and DeepDirty are ignored because this handler is also attached to this object's
        /// own PropertyChanged. Raising DeepDirty for them would call this handler again without
        /// end.
        /// </summary>
        private void DrumViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Dirty" && e.PropertyName != "DeepDirty")
            {
                OnPropertyChanged("DeepDirty");
            }
        }

        /// <summary>
        /// For invalid input, marks all eight slots of every bit unavailable and leaves Used as it
        /// was. Otherwise it cleans the steps that come into range, then sets the slots below the
        /// new count available and the rest unavailable and unused. Example: going from 3 to 5
        /// cleans indices 3 and 4, makes 0–4 available, and makes 5–7 unavailable and unused.
        /// </summary>
        private void RefreshAvailableSteps(string oldStepValue, string newStepValue)
        {
            if (!string.IsNullOrEmpty(Error))
            {
                int oldParsed;
                // Only an old value within 1..8 is remembered. For example, going from "3" to "x"
                // stores "3", so a later valid entry compares against 3.
                if (int.TryParse(oldStepValue, out oldParsed) && oldParsed >= MinStepsNumber && oldParsed <= MaxStepsNumber)
                {
                    _lastStepValueValid = oldStepValue;
                }

                // Deactivate all StepsViewModel
                foreach (BitForDrumViewModel bit in Bits)
                {
                    for (int j = 0; j < MaxStepsNumber; j++)
                    {
                        bit.StepsViewModel[j].Available = false;
                    }
                }

                return;
            }

            // This line is reached only when Error is empty, so newStepValue (equal to
            // _stepsNumber) parses to a value in 1..8.
            int newStepValueInt = int.Parse(newStepValue);

            int oldStepValueInt;
            if (!int.TryParse(oldStepValue, out oldStepValueInt))
            {
                oldStepValueInt = int.Parse(_lastStepValueValid);
            }

            // Steps newly brought into range have their own CleanCurrentViewModel called before
            // they are shown again.
            if (newStepValueInt > oldStepValueInt)
            {
                foreach (BitForDrumViewModel bit in Bits)
                {
                    for (int j = oldStepValueInt; j < newStepValueInt; j++)
                    {
                        bit.StepsViewModel[j].CleanCurrentViewModel();
                    }
                }
            }

            foreach (BitForDrumViewModel bit in Bits)
            {
                // Counts down from the last slot to the new count. For a count of 5 this clears
                // indices 7, 6 and 5.
                for (int i = MaxStepsNumber - 1; i >= newStepValueInt; i--)
                {
                    bit.StepsViewModel[i].Available = false;
                    bit.StepsViewModel[i].Used = false;
                }
            }

            foreach (BitForDrumViewModel bit in Bits)
            {
                for (int i = 0; i < newStepValueInt; i++)
                {
                    bit.StepsViewModel[i].Available = true;
                }
            }
        }

        /// <summary>
        /// Collects the non-empty output names currently on the model bits (Outputs) and those in
        /// the view models (Output). Both lists go, with the drum address, to the PLC object
        /// registry obtained from ServiceLocator. It is called before the bits are saved, so
        /// oldOutputs reflects the model as it stood before this save.
        /// </summary>
        private void UpdateUsages()
        {
            List<string> oldOutputs =
                _drum.Bits.Where(bit => !string.IsNullOrEmpty(bit.Outputs)).Select(bit => bit.Outputs).ToList();
            List<string> outputs =
                Bits.Where(bit => !string.IsNullOrEmpty(bit.Output)).Select(bit => bit.Output).ToList();
            ISoMachineBasicContext soMachineBasicContext = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
            soMachineBasicContext.PlcObjects.UpdateUsageOfUsedObjects(outputs, oldOutputs, _drum.Address);
        }
        #endregion

        #region Public Methods
        public void SaveCurrentViewModel()
        {
            // Does nothing when the step text is invalid or any bit view model is invalid.
            if (IsValid)
            {
                UpdateUsages();
                // ushort.Parse cannot fail here, because IsValid required the text to parse to a
                // value in 1..8.
                _drum.StepsNumber = ushort.Parse(_stepsNumber);

                foreach (BitForDrumViewModel bit in _bits)
                {
                    bit.SaveCurrentViewModel();
                }

                SetDeepClean();
            }
        }

        /// <summary>
        /// Writes _stepsNumber directly instead of through the setter, so RefreshAvailableSteps
        /// does not run. Steps at or past the model count are hidden here instead; for a count of
        /// 4, indices 7 down to 4 become unavailable and unused. The availability of lower steps is
        /// left to the bit view models.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            foreach (BitForDrumViewModel bit in _bits)
            {
                bit.CleanCurrentViewModel();
            }

            _stepsNumber = _drum.StepsNumber.ToString(System.Globalization.CultureInfo.InvariantCulture);
            OnPropertyChanged("StepsNumber");

            _lastStepValueValid = _stepsNumber;
            foreach (BitForDrumViewModel bit in Bits)
            {
                for (int i = MaxStepsNumber - 1; i >= _drum.StepsNumber; i--)
                {
                    bit.StepsViewModel[i].Available = false;
                    bit.StepsViewModel[i].Used = false;
                }
            }

            SetDeepClean();
        }
        #endregion

        #region IDirtyViewModel Members
        public bool DeepDirty
        {
            get
            {
                // True when this object or any of its bits reports DeepDirty.
                return Dirty || _bits.Any(b => b.DeepDirty);
            }
        }
        #endregion

        #region IDataErrorInfo Members
        public bool IsValid
        {
            get
            {
                // Requires both a valid step count and every bit view model to be valid.
                return (string.IsNullOrEmpty(Error) && _bits.All(vm => vm.IsValid));
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Clears the Dirty flag of every step view model of every bit, then this object's own.
        /// </summary>
        private void SetDeepClean()
        {
            foreach (BitForDrumViewModel bitForDrumViewModel in _bits)
            {
                foreach (var stepViewModel in bitForDrumViewModel.StepsViewModel)
                {
                    stepViewModel.SetClean();
                }
            }

            SetClean();
        }
        #endregion

        #region IReleaseEvent Members
        /// <summary>
        /// Also asks each bit and step view model to release its own subscriptions, so this object
        /// should not be used afterwards.
        /// </summary>
        public void UnsubscribeEvent()
        {
            // Update the ViewModel when the model changes
            _drum.PropertyChanged -= ModelPropertyChanged;

            // KeepTrack of DeepDirty Changes
            PropertyChanged -= DrumViewModelPropertyChanged;

            foreach (BitForDrumViewModel bit in _bits)
            {
                bit.PropertyChanged -= DrumViewModelPropertyChanged;
                bit.UnsubscribeEvent();
                foreach (var stepViewModel in bit.StepsViewModel)
                {
                    stepViewModel.PropertyChanged -= DrumViewModelPropertyChanged;
                    stepViewModel.UnsubscribeEvent();
                }
            }
        }
        #endregion

        #region IDataErrorInfo Members
        /// <summary>
        /// Only "StepsNumber" is validated; every other column returns an empty string. Text that
        /// is not a number gives InvalidValue, and a number outside 1..8 gives the range message.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "StepsNumber")
                {
                    int valueToCheck;
                    bool conversionResult = int.TryParse(_stepsNumber, out valueToCheck);
                    if (!conversionResult)
                    {
                        return Resources.LocalizationResources.InvalidValue;
                    }
                    else if (valueToCheck > MaxStepsNumber || valueToCheck < MinStepsNumber)
                    {
                        return string.Format(
                            Resources.LocalizationResources.IntegerRangeErrorMsg,
                            MinStepsNumber,
                            MaxStepsNumber);
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Mirrors the StepsNumber check, so it is empty exactly when the step text is a whole
        /// number from 1 to 8.
        /// </summary>
        public string Error
        {
            get
            {
                return this["StepsNumber"];
            }
        }
        #endregion
    }
}
