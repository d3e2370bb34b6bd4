using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using System;
using System.ComponentModel;

using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    /// <summary>
    /// Class allowing to configure a step
    /// </summary>
    public class StepViewModel : DirtyViewModelBase, IDirtyViewModel, IReleaseEvent
    {
        /// <summary>
        /// Step represented by the view model
        /// </summary>
        private readonly Step _step;
        private bool _used;
        private bool _available;

        #region Properties

        /// <summary>
        /// Get or set Used property
        /// </summary>
        public bool Used
        {
            get
            {
                return _used;
            }
            set
            {
                if (_used != value)
                {
                    _used = value;
                    OnPropertyChanged("Used");
                }
            }
        }

        /// <summary>
        /// Get or set Available property
        /// </summary>
        public bool Available
        {
            get
            {
                return _available;
            }
            set
            {
                if (_available != value)
                {
                    _available = value;
                    OnPropertyChanged("Available");
                }
            }
        }
        #endregion

        /// <summary>
        /// Constructor of StepViewModel
        /// </summary>
        /// <param name="step">Step to configure</param>
        public StepViewModel(Step step)
        {
            // The step is kept and subscribed to; UnsubscribeEvent must be called to release this
            // view model from the step.
            _step = step;
            _step.PropertyChanged += OnStepPropertyChanged;
            // Loads the step's current values and marks the view model clean so it starts with no
            // pending edits.
            CleanCurrentViewModel();
        }

        private void OnStepPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Events from any sender other than a Step are ignored.
            var step = sender as Step;
            if (step != null)
            {
                // A null PropertyName here throws NullReferenceException.
                if (e.PropertyName.Equals("Available"))
                {
                    Available = step.Available;
                } else if (e.PropertyName.Equals("Used")) 
                {
                    Used = step.Used;
                }

                // Values pushed from the step become the clean state rather than user edits.
                SetClean();
            }
        }

        /// <summary>
        /// Get value indicating if the view model is dirty
        /// </summary>
        public bool DeepDirty
        {
            get
            {
                // A step has no child view models, so its deep dirty state is its own dirty flag.
                return base.Dirty;
            }
        }

        /// <summary>
        /// Save current configuration of this step.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            // IsValid is always true, so saving always copies both flags to the step.
            if (IsValid)
            {
                // Writing Used and Available to the step raises its PropertyChanged, which this
                // view model handles by resetting to clean.
                _step.Used = _used;
                _step.Available = _available;
                SetClean();
            }
        }

        /// <summary>
        /// Restore configuration
        /// </summary>
        public void CleanCurrentViewModel()
        {
            Used = _step.Used;
            Available = _step.Available;
            SetClean();
        }

        /// <summary>
        /// Check if values set on this Step are valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return true;
            }

        }

        /// <summary>
        /// Unsubscrire events
        /// </summary>
        public void UnsubscribeEvent()
        {
            _step.PropertyChanged -= OnStepPropertyChanged;
        }
    }
}
