using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.HighSpeedCounterViewModels
{
    /// <summary>
    /// Edits a high-speed counter configured as a frequency meter. Edits stay in this view model
    /// and its dedicated-input children until SaveCurrentViewModel copies them to the counter, so
    /// the model only changes on an explicit valid save.
    /// </summary>
    public class HscFrequencyMeterTypeViewModel : DirtyViewModelBase, IDirtyViewModel, IDataErrorInfo, IReleaseEvent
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
        ///     The _double word to be used sets to true when preset range is DWord else false
        /// </summary>
        private bool _doubleWord;

        /// <summary>
        ///     The time window.
        /// </summary>
        private HscTimeWindowEnum _timeWindow;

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
            get { return _dedicatedInputs; }
        }

        /// <summary>
        ///     Specifies if Preset is 32 bit or 16 bit
        /// </summary>
        public bool DoubleWord
        {
            set
            {
                // The equality guard keeps a reload of an unchanged value from raising
                // PropertyChanged, which would otherwise count as an edit.
                if (_doubleWord != value)
                {
                    _doubleWord = value;
                    OnPropertyChanged("DoubleWord");
                }
            }
            get { return _doubleWord; }
        }

        public HscTimeWindowEnum TimeWindow
        {
            get { return _timeWindow; }
            set
            {
                if (_timeWindow != value)
                {
                    _timeWindow = value;
                    OnPropertyChanged("TimeWindow");
                }
            }
        }
        #endregion

        #region IDirtyViewModel
        /// <summary>
        /// Initializes a new instance of the <see cref="HscFrequencyMeterTypeViewModel" /> class.
        /// </summary>
        /// <param name="highSpeedCounter">Stores the high speed counter.</param>
        /// <param name="hscAdvancedViewModel">Holds the Hsc advanced view model value.</param>
        public HscFrequencyMeterTypeViewModel(HighSpeedCounter highSpeedCounter, HscAdvancedViewModel hscAdvancedViewModel)
        {
            // Only the counter is checked for null. A null advanced view model is passed on to
            // every DedicatedInputViewModel as is.
            if (highSpeedCounter == null)
                throw new ArgumentNullException("highSpeedCounter");

            _highSpeedCounter = highSpeedCounter;
            _hscAdvancedViewModel = hscAdvancedViewModel;

            _dedicatedInputs = new ObservableCollection<DedicatedInputViewModel>();

            foreach (DedicatedInput dedicatedinput in _highSpeedCounter.DedicatedInputs)
            {
                _dedicatedInputs.Add(new DedicatedInputViewModel(dedicatedinput, _hscAdvancedViewModel));
            }

            // This subscription lasts until UnsubscribeEvent. Call that method before dropping
            // this instance, or the counter keeps it alive and keeps pushing changes to it.
            _highSpeedCounter.PropertyChanged += ModelPropertyChanged;
            // Loads the counter's saved values into the editor and starts it clean, so a freshly
            // opened editor never reports unsaved changes.
            CleanCurrentViewModel();
        }

        /// <summary>
        ///     Cleans the in depth.
        /// </summary>
        public void CleanInDepth()
        {
            SetClean();
            foreach (DedicatedInputViewModel dedicatedInput in _dedicatedInputs)
                dedicatedInput.SetClean();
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
                // Children track their own dirty flags, so an edit made only in a dedicated input
                // still counts as unsaved here.
                return Dirty || _dedicatedInputs.Any(dedicatedInput => dedicatedInput.Dirty);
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
                // Error is the joined text of all child errors. Any non-empty text fails
                // validation before the per-input IsValid checks run.
                if (string.IsNullOrEmpty(Error))
                {
                    return _dedicatedInputs.Aggregate(true, (current, d) => current && (d.IsValid));
                }

                return false;
            }
        }

        /// <summary>
        ///     Saves the current view model.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            // An invalid state is silently not saved and stays dirty. Callers must check IsValid
            // themselves if they need to report the failure.
            if (IsValid)
            {
                foreach (DedicatedInputViewModel dedicatedInputViewModel in _dedicatedInputs)
                    dedicatedInputViewModel.SaveCurrentViewModel();

                // Children are saved first, then the counter's own fields. Each counter assignment
                // may raise ModelPropertyChanged back into this class, which ends with SetClean.
                _highSpeedCounter.UseDoubleWord = _doubleWord;
                _highSpeedCounter.TimeWindow = _timeWindow;

                CleanInDepth();
            }
        }

        /// <summary>
        ///     Cleans the current view model.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            foreach (DedicatedInputViewModel dedicatedInputViewModel in _dedicatedInputs)
                dedicatedInputViewModel.CleanCurrentViewModel();
            // These go through the property setters, so bindings refresh. The CleanInDepth call
            // that follows clears any dirty flag the setters raised.
            DoubleWord = _highSpeedCounter.UseDoubleWord;
            TimeWindow = _highSpeedCounter.TimeWindow;

            CleanInDepth();
        }

        /// <summary>
        ///     Resets the ViewModel.
        /// </summary>
        public void ResetCurrentViewModel()
        {
            foreach (DedicatedInputViewModel dedicatedInputViewModel in _dedicatedInputs)
                dedicatedInputViewModel.ResetCurrentViewModel();
            // Factory defaults are 16-bit preset and a 250 ms time window. Unlike Save, reset does
            // not write to the counter; it only fills the editor.
            DoubleWord = false;
            TimeWindow = HscTimeWindowEnum.Ms250;
            CleanInDepth();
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
            // The model changed outside this editor, so the editor is resynced and then marked
            // clean. Any pending local edit to that field is overwritten.
            switch (e.PropertyName)
            {
                case "UseDoubleWord":
                    DoubleWord = _highSpeedCounter.UseDoubleWord;
                    break;
                case "DedicatedInputs":
                    // The old child view models are unsubscribed before the list is rebuilt, so
                    // the discarded children stop receiving model events.
                    foreach (DedicatedInputViewModel dedicatedInput in _dedicatedInputs)
                        dedicatedInput.UnsubscribeEvent();

                    _dedicatedInputs.Clear();
                    foreach (DedicatedInput dedicatedinput in _highSpeedCounter.DedicatedInputs)
                        _dedicatedInputs.Add(new DedicatedInputViewModel(dedicatedinput, _hscAdvancedViewModel));
                    break;
                case "TimeWindow":
                    TimeWindow = _highSpeedCounter.TimeWindow;
                    break;
            }
            // Runs for every property name, including ones not handled above. Any model change
            // clears this view model's own dirty flag, but not the children's.
            SetClean();
        }


        /// <summary>
        ///     Gets the error message.
        /// </summary>
        /// <param name="columnName"></param>
        /// <value>
        ///     The error message.
        /// </value>
        public string this[string columnName]
        {
            get
            {
                // No per-property validation at this level. All errors come from the dedicated
                // inputs through Error.
                string result = string.Empty;

                return result;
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
                string error = _dedicatedInputs.Aggregate(string.Empty, (current, dedicatedInputViewModel) => current + dedicatedInputViewModel.Error);

                return error;
            }
        }

        /// <summary>
        ///     Unsubscribe Event.
        /// </summary>
        public void UnsubscribeEvent()
        {
            // The null check cannot fail after construction. Repeated calls are harmless because
            // removing a handler that is not attached does nothing.
            if (_highSpeedCounter != null)
                _highSpeedCounter.PropertyChanged -= ModelPropertyChanged;

            foreach (DedicatedInputViewModel dedicatedInput in _dedicatedInputs)
                dedicatedInput.UnsubscribeEvent();
        }
        #endregion
    }
}
