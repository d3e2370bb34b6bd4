using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using IDirtyViewModel = JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common.IDirtyViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.HighSpeedCounterViewModels
{
    /// <summary>
    /// Edits a reflex output of a high speed counter: whether it is used and the threshold zones
    /// (below S0, from S0, from S1) in which it is set; saved back only on SaveCurrentViewModel.
    /// </summary>
    public class ReflexOutputViewModel : DirtyViewModelBase, IDirtyViewModel, IDataErrorInfo, IReleaseEvent
    {
        #region Fields

        private readonly ReflexOutput _source;
        private readonly HscAdvancedViewModel _hscAdvancedViewModel;
        private bool _activated;
        private bool _lessThanS0;
        private bool _greaterOrEqualThanS0;
        private bool _greaterOrEqualThanS1;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ReflexOutputViewModel"/> class from the
        /// reflex output, clean.
        /// </summary>
        public ReflexOutputViewModel(ReflexOutput source, HscAdvancedViewModel hscAdvancedViewModel)
        {
            _source = source;
            _hscAdvancedViewModel = hscAdvancedViewModel;
            _source.PropertyChanged += ModelPropertyChanged;
            CleanCurrentViewModel();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the index of the reflex output.
        /// </summary>
        public uint Index
        {
            get { return _source.Index; }
        }

        /// <summary>
        /// Gets the index of the output the reflex output drives.
        /// </summary>
        public uint MappingIndex
        {
            get { return _source.MappingIndex; }
        }

        /// <summary>
        /// Gets or sets whether the reflex output is used.
        /// </summary>
        public bool Activated
        {
            get { return _activated; }
            set
            {
                if (_activated != value)
                {
                    _activated = value;
                    OnPropertyChanged("Activated");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the output is set while the value is below S0.
        /// </summary>
        public bool LessThanS0
        {
            get { return _lessThanS0; }
            set
            {
                if (_lessThanS0 != value)
                {
                    _lessThanS0 = value;
                    OnPropertyChanged("LessThanS0");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the output is set while the value is at or above S0.
        /// </summary>
        public bool GreaterOrEqualThanS0
        {
            get { return _greaterOrEqualThanS0; }
            set
            {
                if (_greaterOrEqualThanS0 != value)
                {
                    _greaterOrEqualThanS0 = value;
                    OnPropertyChanged("GreaterOrEqualThanS0");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the output is set while the value is at or above S1.
        /// </summary>
        public bool GreaterOrEqualThanS1
        {
            get { return _greaterOrEqualThanS1; }
            set
            {
                if (_greaterOrEqualThanS1 != value)
                {
                    _greaterOrEqualThanS1 = value;
                    OnPropertyChanged("GreaterOrEqualThanS1");
                }
            }
        }

        /// <summary>
        /// Gets whether the view model has unsaved edits.
        /// </summary>
        public bool DeepDirty
        {
            get { return Dirty; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes the edited values to the reflex output.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            _source.Activated = _activated;
            _source.LessThanS0 = _lessThanS0;
            _source.GreaterOrEqualThanS0 = _greaterOrEqualThanS0;
            _source.GreaterOrEqualThanS1 = _greaterOrEqualThanS1;
        }

        /// <summary>
        /// Puts the reflex output back to its default: not used, no zone.
        /// </summary>
        public void ResetCurrentViewModel()
        {
            _source.Activated = false;
            _source.LessThanS0 = false;
            _source.GreaterOrEqualThanS0 = false;
            _source.GreaterOrEqualThanS1 = false;
        }

        /// <summary>
        /// Reloads the values of the reflex output and marks the view model clean.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            Activated = _source.Activated;
            LessThanS0 = _source.LessThanS0;
            GreaterOrEqualThanS0 = _source.GreaterOrEqualThanS0;
            GreaterOrEqualThanS1 = _source.GreaterOrEqualThanS1;
            SetClean();
        }

        /// <summary>
        /// Follows a change made on the reflex output without counting it as an edit.
        /// </summary>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var isModelDirty = DeepDirty;
            switch (e.PropertyName)
            {
                case "Activated":
                    Activated = _source.Activated;
                    break;
                case "LessThanS0":
                    LessThanS0 = _source.LessThanS0;
                    break;
                case "GreaterOrEqualThanS0":
                    GreaterOrEqualThanS0 = _source.GreaterOrEqualThanS0;
                    break;
                case "GreaterOrEqualThanS1":
                    GreaterOrEqualThanS1 = _source.GreaterOrEqualThanS1;
                    break;
            }

            if (!isModelDirty)
            {
                SetClean();
            }
        }

        /// <summary>
        /// Stops following the reflex output.
        /// </summary>
        public void UnsubscribeEvent()
        {
            if (_source != null)
            {
                _source.PropertyChanged -= ModelPropertyChanged;
            }
        }

        #endregion
    }
}
