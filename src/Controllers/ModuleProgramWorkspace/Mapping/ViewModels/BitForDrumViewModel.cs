/*
 * Wraps a BitForDrum entity for editing. It keeps a local copy of the entity's output string and
 * index, plus one StepViewModel per step the entity had at construction. Edits reach the entity
 * only through SaveCurrentViewModel, and only when this view model and every step validate. The
 * constructor subscribes to change events on the entity and on each step view model, then loads
 * the entity values through CleanCurrentViewModel; UnsubscribeEvent detaches those handlers again.
 * Validation checks only the Output column, against the current project taken from the service
 * locator.
 */
using System;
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
    public class BitForDrumViewModel : DirtyViewModelBase, IDirtyViewModel, IDataErrorInfo, IReleaseEvent
    {
        #region Properties

        /// <summary>
        /// Entity being edited; it is read in CleanCurrentViewModel and written in
        /// SaveCurrentViewModel, while edits in between live in _index and _output.
        /// </summary>
        private readonly BitForDrum _bitForDrum;

        private uint _index;

        public uint Index
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    OnPropertyChanged("Index");
                }
            }
        }

        /// <summary>
        /// Filled once in the constructor with one view model per entity step; nothing else in this
        /// class adds or removes items.
        /// </summary>
        private readonly ObservableCollection<StepViewModel> _stepsViewModel;

        public ObservableCollection<StepViewModel> StepsViewModel
        {
            get { return _stepsViewModel; }
        }

        private string _output;

        public string Output
        {
            get { return _output; }
            set
            {
                if (_output != value)
                {
                    // Null or empty input is stored as string.Empty and any other text is
                    // upper-cased, so "q0.1" is kept as "Q0.1"; the equality test above compares
                    // the raw input, not the upper-cased form.
                    _output = !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty;
                    OnPropertyChanged("Output");
                }
            }
        }

        #endregion

        #region Constructors

        public BitForDrumViewModel(BitForDrum bitForDrum)
        {
            _bitForDrum = bitForDrum;
            // Detached again in UnsubscribeEvent, together with the step handlers.
            _bitForDrum.PropertyChanged += OnBitForDrumPropertyChanged;

            _stepsViewModel = new ObservableCollection<StepViewModel>();
            foreach (Step step in bitForDrum.Steps)
            {
                StepViewModel stepViewModel = new StepViewModel(step);
                stepViewModel.PropertyChanged += OnStepViewModelPropertyChanged;
                _stepsViewModel.Add(stepViewModel);
            }

            // Copies the entity values into the editable fields and the step view models, then
            // clears the dirty flags, so a new instance starts clean.
            CleanCurrentViewModel();
        }

        #endregion

        #region Event Handlers

        private void OnStepViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var stepViewModel = sender as StepViewModel;
            if (stepViewModel != null)
            {
                // The Output error depends on whether any step is Used, because the output check
                // in the indexer only runs then. A step's Used or Available change therefore
                // re-raises Output so bound views query its error again; it does this through
                // OnCleanPropertyChanged rather than OnPropertyChanged.
                if (e.PropertyName.Equals("Used") || e.PropertyName.Equals("Available"))
                {
                    // Force revalidation for output
                    OnCleanPropertyChanged("Output");
                }
            }
        }

        private void OnBitForDrumPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var bitForDrum = sender as BitForDrum;
            if (bitForDrum != null)
            {
                // Only an Outputs change is copied into the editable Output, passing through the
                // upper-casing setter; every entity notification, whatever the property, ends in
                // SetClean.
                if (e.PropertyName.Equals("Outputs"))
                {
                    Output = bitForDrum.Outputs;
                }

                SetClean();
            }
        }

        #endregion
        #region IDirtyViewModel Members

        public bool DeepDirty
        {
            get
            {
                // This view model's own flag wins; otherwise it is dirty as soon as any step
                // reports DeepDirty.
                if (!Dirty)
                {
                    return _stepsViewModel.Any(s => s.DeepDirty);
                }

                return true;
            }
        }

        public void SaveCurrentViewModel()
        {
            // If anything is invalid, nothing is written and the dirty flags stay as they were.
            if (IsValid)
            {
                // Save current values
                _bitForDrum.Outputs = _output;
                _bitForDrum.Index = _index;

                // Save current steps
                foreach (StepViewModel stepViewModel in _stepsViewModel)
                {
                    stepViewModel.SaveCurrentViewModel();
                }
                // Runs only after the entity and every step have been saved.
                SetClean();
            }
        }

        public void CleanCurrentViewModel()
        {
            // Clean current values
            Output = _bitForDrum.Outputs;
            Index = _bitForDrum.Index;

            // Clean current steps
            foreach (StepViewModel stepViewModel in _stepsViewModel)
            {
                stepViewModel.CleanCurrentViewModel();
            }
            // Runs after the setters above, whose change notifications may have marked this view
            // model dirty.
            SetClean();
        }
        #endregion
        #region IDataErrorInfo Members

        public bool IsValid
        {
            get
            {
                // Error covers only the Output column, so step errors are folded in here by
                // requiring each step to be valid.
                if (string.IsNullOrEmpty(Error))
                {
                    return _stepsViewModel.All(s => s.IsValid);
                }
                return false;
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Output":
                        // check drum configuration
                        string resultConfig = MappingValidationHelper.IsValidConfigurationForDrum(_output, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject, false);
                        if (!string.IsNullOrEmpty(resultConfig))
                        {
                            return resultConfig;
                        }
                        // Check drum output
                        if (_stepsViewModel.Any(s => s.Used))
                        {
                            string resultOutput = MappingValidationHelper.IsValidOutputForDrum(_output, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject, false);
                            if (!string.IsNullOrEmpty(resultOutput))
                            {
                                return resultOutput;
                            }
                        }
                        break;
                }
                // Other columns, and an Output that passes both checks, give an empty string,
                // which means no error.
                return string.Empty;
            }
        }

        public string Error
        {
            // Error is exactly the Output column's message, so IsValid depends on it directly.
            get { return this["Output"]; }
        }

        #endregion

        public void UnsubscribeEvent()
        {
            // Each step also releases its own subscriptions, so one call detaches the whole tree.
            _bitForDrum.PropertyChanged -= OnBitForDrumPropertyChanged;
            foreach (var stepViewModel in _stepsViewModel)
            {
                stepViewModel.PropertyChanged -= OnStepViewModelPropertyChanged;
                stepViewModel.UnsubscribeEvent();
            }
        }
    }
}
