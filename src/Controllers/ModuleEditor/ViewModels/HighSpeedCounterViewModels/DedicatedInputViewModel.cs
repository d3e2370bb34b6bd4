using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using BusinessResources = JaldeMex.Automation.SoMachineBasic.Business.Resources.LocalizationResources;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using System.Collections.Specialized;
using UserNotification = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.HighSpeedCounterViewModels
{
    /// <summary>
    /// Base class for dedicated input viewmodel.
    /// </summary>
    public class DedicatedInputViewModel : DirtyViewModelBase, IDirtyViewModel, IDataErrorInfo, IReleaseEvent
    {
        #region Fields
        /// <summary>
        /// Dedicated input object.
        /// </summary>
        private readonly DedicatedInput _dedicatedInput;

        /// <summary>
        /// View model.
        /// </summary>
        private readonly HscAdvancedViewModel _hscAdvancedViewModel;

        /// <summary>
        /// The discret input
        /// </summary>
        private readonly DiscretInput _discretInput;

        /// <summary>
        /// DiscretInput name.
        /// </summary>
        private readonly string _discretInputName;

        /// <summary>
        /// Dedicated input index.
        /// </summary>
        private uint _index;

        /// <summary>
        /// Editable property. If true user can modify associated discret input.
        /// </summary>
        private bool _editable;

        /// <summary>
        /// Activated property. If true Dedicated input is used.
        /// </summary>
        private bool _activated;

        /// <summary>
        /// IsAvailable property if true Dedicated otput is enaled to be used, otherwise it's reseverd by an another functional block
        /// </summary>
        private bool _isAvailable;

        /// <summary>
        /// Indicates if this input must be available or not. If true and _isAvailable is false then an error shall be raised.
        /// </summary>
        private bool _mustBeAvailable;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets Index of HSC dedicated input.
        /// </summary>
        public uint Index
        {
            get
            {
                return _index;
            }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    // Only "Number" is raised, not "Index", so a binding to Index is not told of
                    // the change; DisplayedName and IsVisible, which depend on the index, are also
                    // not refreshed here.
                    this.OnPropertyChanged("Number");
                }
            }
        }

        /// <summary>
        /// Gets or sets Editable.
        /// </summary>
        public bool Editable
        {
            get
            {
                // Editing is blocked whenever another function uses the input, whether that is an
                // error (Prohibited) or only a notice (Info), even if the stored flag allows it.
                return _editable && InputStatus != JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.InformationLevel.Prohibited && InputStatus != JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.InformationLevel.Info;
            }
            set
            {
                if (_editable != value)
                {
                    _editable = value;

                    this.OnPropertyChanged("Editable");
                }
            }
        }

        /// <summary>
        /// Gets or sets Activated.
        /// </summary>
        public bool Activated
        {
            get
            {
                return _activated;
            }
            set
            {
                if (_activated != value)
                {
                    _activated = value;
                    this.OnPropertyChanged("Activated");
                }
                // DisplayedName is raised even when the value did not change, and through the
                // clean path, so the label never marks the view model dirty.
                OnCleanPropertyChanged("DisplayedName");
            }
        }

        /// <summary>
        /// Gets or sets IsAvailable
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return _isAvailable;
            }
            set
            {
                if (_isAvailable != value)
                {
                    _isAvailable = value;
                    this.OnPropertyChanged("IsAvailable");
                }
            }
        }

        /// <summary>
        /// Gets or sets MustBeAvailable
        /// </summary>
        public bool MustBeAvailable
        {
            get
            {
                return _mustBeAvailable;
            }
            set
            {
                if (_mustBeAvailable != value)
                {
                    _mustBeAvailable = value;
                    // These notifications go through the clean path, so changing MustBeAvailable
                    // never dirties the view model; it only refreshes the status, error text and
                    // editability that depend on it.
                    OnCleanPropertyChanged("MustBeAvailable");
                    OnCleanPropertyChanged("InputStatus");
                    OnCleanPropertyChanged("Editable");
                    OnCleanPropertyChanged("DiscretInputUsages");
                }
                
            }
        }

        /// <summary>
        /// Gets the Name
        /// </summary>
        public string DisplayedName
        {
            get
            {
                return DedicatedInputName();
            }
        }

        /// <summary>
        /// Indicates if the dedicated shall be visible in ViewModel according to the current HighSpeedCounterAdvanced
        /// </summary>
        public bool IsVisible
        {
            get
            {
                bool result = true;

                // Counters 2 and 3 show only their pulse input: index 1 on counter 2 and index 3
                // on counter 3. Every other input of those counters is hidden.
                if (_hscAdvancedViewModel.HighSpeedCounter.Index == 2 || _hscAdvancedViewModel.HighSpeedCounter.Index == 3)
                {
                    result = IsHscInput(2, 1) || IsHscInput(3, 3);
                }
                else
                {
                    if (_hscAdvancedViewModel.ViewModelType == HscViewModelTypeEnum.UpDown)
                    {
                        // In UpDown mode the second pulse input of counter 0 (index 1) or counter
                        // 1 (index 3) is hidden; this return skips the Simple check below.
                        if (IsHscInput(0, 1) || IsHscInput(1, 3))
                        {
                            return false;
                        }
                    }

                    if (_hscAdvancedViewModel.ViewModelType == HscViewModelTypeEnum.Simple)
                    {
                        // Simple mode on counters 0 and 1 keeps only the single pulse input: index
                        // 0 on counter 0, index 2 on counter 1.
                        result = IsHscInput(0, 0) || IsHscInput(1, 2);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Gets attached DiscretInput's name.
        /// </summary>
        public string DiscretInputName
        {
            get
            {
                return _discretInputName;
            }
        }

        /// <summary>
        /// Indicates the Input status (Prohibited, Info)
        /// </summary>
        public JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.InformationLevel InputStatus
        {
            get
            {
                if (_discretInput != null)
                {
                    // The counter's own address and the filtering usage are not conflicts; only
                    // usages by some other function are counted.
                    var usages = _discretInput.Usages.Except(new[] { _hscAdvancedViewModel.HighSpeedCounter.Address, LocalizationResources.FilteringUsage }).ToList();

                    if (usages.Any())
                    {
                        if (MustBeAvailable)
                        {
                            // A conflict is an error only if this input is required; otherwise it
                            // is shown as information and the user may keep it.
                            return JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.InformationLevel.Prohibited;
                        }

                        return JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.InformationLevel.Info;
                    }
                }
                return JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.InformationLevel.None;
            }
        }

        /// <summary>
        /// Indicates the discret input usages
        /// </summary>
        public string DiscretInputUsages
        {
            get
            {
                if (InputStatus == JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.InformationLevel.Prohibited || InputStatus == JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.InformationLevel.Info)
                {
                    // Reached only when InputStatus found at least one foreign usage, so
                    // _discretInput is non-null here and First() cannot throw.
                    var usages = _discretInput.Usages.Except(new[] { _hscAdvancedViewModel.HighSpeedCounter.Address, LocalizationResources.FilteringUsage }).ToList();

                    if (usages.Count > 1)
                    {
                        // Example: foreign usages A and B give the text for this input name with
                        // "A, B".
                        return string.Format(BusinessResources.InputAlreadyUsedBy, _discretInputName, string.Join(", ", usages));
                    }
                    return string.Format(BusinessResources.InputAlreadyUsedBy, _discretInputName, usages.First());
                }
                return string.Empty;
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// DedicatedInputViewModel constructor
        /// </summary>
        /// <param name="dedicatedInput">Dedicated input object</param>
        /// <param name="hscAdvancedViewModel">View model</param>
        public DedicatedInputViewModel(DedicatedInput dedicatedInput, HscAdvancedViewModel hscAdvancedViewModel)
        {
            _dedicatedInput = dedicatedInput;

            _hscAdvancedViewModel = hscAdvancedViewModel;

            _hscAdvancedViewModel.PropertyChanged += OnHscAdvancedViewModelPropertyChanged;

            // Must run before the name is built below, because it loads _index from the stored
            // input and the name depends on it.
            CleanCurrentViewModel();

            // Even counters use channels 0 to 3 and odd counters 4 to 7 of the same module.
            // Example: counter 1 with index 2 on module 0 gives "%I0.6".
            if (_hscAdvancedViewModel.HighSpeedCounter.Index % 2 == 0)
            {
                _discretInputName = string.Format("%I{0}.{1}", _hscAdvancedViewModel.HscModuleIndex, _index);
            }
            else
            {
                _discretInputName = string.Format("%I{0}.{1}", _hscAdvancedViewModel.HscModuleIndex, 4 + _index);
            }

            // The input may be absent from the project, so _discretInput may stay null; every use
            // of it checks for that.
            _discretInput = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(_discretInputName, false, true) as DiscretInput;

            if (_discretInput != null)
            {
                // The subscription keeps this view model referenced by the input; UnsubscribeEvent
                // must be called to detach it.
                _discretInput.Usages.CollectionChanged += OnUsagesCollectionChanged;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when the discretInput usages collection is changed
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event args</param>
        private void OnUsagesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnCleanPropertyChanged("InputStatus");
            OnCleanPropertyChanged("Editable");
            OnCleanPropertyChanged("DiscretInputUsages");
        }

        /// <summary>
        /// Action to performed when property of HighSpeedCounterAdvanced is changed
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event args</param>
        private void OnHscAdvancedViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these three settings change labels, visibility or editability; other properties
            // are ignored.
            if (e.PropertyName.Equals("ViewModelType") || e.PropertyName.Equals("DualType") || e.PropertyName.Equals("Mode"))
            {
                OnCleanPropertyChanged("Editable");
                OnCleanPropertyChanged("IsVisible");
                OnCleanPropertyChanged("DisplayedName");
            }
        }

        /// <summary>
        /// Gets a value indicating if the view model or its children are dirty.
        /// </summary>
        public bool DeepDirty
        {
            get
            {
                return Dirty;
            }
        }

        /// <summary>
        /// Saves the current view model
        /// </summary>
        public void SaveCurrentViewModel()
        {
            // Nothing is written while the input is required but used elsewhere; the edits stay
            // pending and the view model stays dirty.
            if (IsValid)
            {
                _dedicatedInput.Index = _index;
                _dedicatedInput.Editable = _editable;
                _dedicatedInput.Activated = _activated;
                _dedicatedInput.IsAvailable = _isAvailable;
            }
        }

        /// <summary>
        /// Cleans the current view model
        /// </summary>
        public void CleanCurrentViewModel()
        {
            // A null dedicated input leaves every field at its default and the state untouched.
            if (_dedicatedInput != null)
            {
                Index = _dedicatedInput.Index;
                Editable = _dedicatedInput.Editable;
                Activated = _dedicatedInput.Activated;
                IsAvailable = _dedicatedInput.IsAvailable;
                // The setters above raise dirtying notifications, so the state is marked clean
                // only after all of them have run.
                SetClean();
            }
        }

        /// <summary>
        /// Resets the current view model
        /// </summary>
        public void ResetCurrentViewModel()
        {
            // Only Activated is reset; index, editability and availability keep their edited
            // values.
            Activated = false;
            SetClean();
        }

        #endregion
        
        #region IDataErrorInfo Members

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return string.IsNullOrEmpty(Error);
            }
        }

        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        /// <param name="columnName">The column name.</param>
        /// <returns>The error message.</returns>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "DiscretInputName":
                    {
                        if (MustBeAvailable)
                        {
                            // Only required inputs give a validation error; a conflict on an
                            // optional input never blocks saving.
                            return DiscretInputUsages;
                        }
                        break;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets a message that describes any validation errors for the object.
        /// </summary>
        /// <returns>
        /// A message that describes any validation errors for this object.
        /// </returns>
        public string Error
        {
            get
            {
                return this["DiscretInputName"];
            }
        }
        #endregion
        #region IReleaseEvent

        /// <summary>
        /// Called when [release event].
        /// </summary>
        public void UnsubscribeEvent()
        {
            if (_hscAdvancedViewModel != null)
            {
                _hscAdvancedViewModel.PropertyChanged -= OnHscAdvancedViewModelPropertyChanged;
            }

            if (_discretInput != null)
            {
                _discretInput.Usages.CollectionChanged -= OnUsagesCollectionChanged;
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Gets Dedicated input property name.
        /// </summary>
        /// <returns>Property name (Active, Mask, Capture etc.)</returns>
        private string DedicatedInputName()
        {
            //For all HSC
            string name = string.Empty;

            // Counter 0 index 2 and counter 1 index 1 form a preset input whose label, when
            // active, depends on the Modulo mode; the mode switch below may still override the
            // label.
            if (IsHscInput(0, 2) || IsHscInput(1, 1))
            {
                name = string.Format(_activated ? (_hscAdvancedViewModel.Mode == HscModeEnum.Modulo) ? LocalizationResources.lblDedicatedInputModulo : LocalizationResources.lblDedicatedInputPreset : LocalizationResources.lblDedicatedInputNormal);
            }
            else if (IsHscInput(0, 3) || IsHscInput(1, 0))
            {
                // Counter 0 index 3 and counter 1 index 0 form the catch input when active.
                name = string.Format(_activated ? LocalizationResources.lblDedicatedInputCatch : LocalizationResources.lblDedicatedInputNormal);
            }

            //Specific according to the ViewModelType
            switch (_hscAdvancedViewModel.ViewModelType)
            {
                case HscViewModelTypeEnum.UpDown:
                    {
                        if (IsHscInput(0, 0) || IsHscInput(1, 2) || IsHscInput(2, 1) || IsHscInput(3, 3))
                        {
                            // UpDown also names the counter 2 and 3 pulse inputs, the only inputs
                            // those counters show.
                            name = string.Format(LocalizationResources.lblDedicatedInputPulse);
                        }
                        break;
                    }
                case HscViewModelTypeEnum.AquadB:
                    {
                        switch (_hscAdvancedViewModel.DualType)
                        {
                            case HscDualTypeEnum.Pulse:
                                {
                                    if (IsHscInput(0, 0) || IsHscInput(1, 2))
                                    {
                                        name = string.Format(LocalizationResources.lblDedicatedInputPulse);
                                    }
                                    else if (IsHscInput(0, 1) || IsHscInput(1, 3))
                                    {
                                        name = string.Format(LocalizationResources.lblDedicatedInputUpDown);
                                    }
                                    break;
                                }
                            case HscDualTypeEnum.CwCcw1:
                                {
                                    if (IsHscInput(0, 0) || IsHscInput(1, 2))
                                    {
                                        name = string.Format(LocalizationResources.lblDedicatedInputCwCcw1);
                                    }
                                    else if (IsHscInput(0, 1) || IsHscInput(1, 3))
                                    {
                                        name = string.Format(LocalizationResources.lblDedicatedInputCwCcw2);
                                    }
                                    break;
                                }
                            case HscDualTypeEnum.CwCcw2:
                            // CwCcw2, AB and QuadABz share the phase A / phase B labels on the
                            // same two inputs.
                            case HscDualTypeEnum.AB:
                            case HscDualTypeEnum.QuadABz:
                                {
                                    if (IsHscInput(0, 0) || IsHscInput(1, 2))
                                    {
                                        name = string.Format(LocalizationResources.lblDedicatedInputPulsePhaseA);
                                    }
                                    else if (IsHscInput(0, 1) || IsHscInput(1, 3))
                                    {
                                        name = string.Format(LocalizationResources.lblDedicatedInputPulsePhaseB);
                                    }
                                    break;
                                }
                        }
                        break;
                    }
                case HscViewModelTypeEnum.Simple:
                    {
                        if (IsHscInput(0, 0) || IsHscInput(1, 2))
                        {
                            name = string.Format(LocalizationResources.lblDedicatedInputPulse);
                        }
                        else
                        {
                            // In Simple mode any non-pulse input is labelled normal, which
                            // replaces the preset and catch labels set above.
                            name = LocalizationResources.lblDedicatedInputNormal;
                        }
                        break;
                    }
                default:
                    {
                        // Unknown modes clear even the preset and catch labels, so the label is
                        // empty.
                        name = string.Empty;
                        break;
                    }
            }

            return name;
        }

        /// <summary>
        /// Is the current Dedicated input related to a specific HSC and a specific Dedicated input index
        /// </summary>
        /// <param name="hscIndex">The index of the HSC to be checked</param>
        /// <param name="dedicatedInputIndex">The index of the Dedicated input to be checked</param>
        /// <returns><c>true</c> if the Dedicated input is related to a specific HSC and a specific Dedicated input index; otherwise, <c>false</c>.</returns>
        private bool IsHscInput(int hscIndex, int dedicatedInputIndex)
        {
            // Both indexes must match; the same dedicated index means a different role on another
            // counter.
            return _hscAdvancedViewModel.HighSpeedCounter.Index == hscIndex && _index == dedicatedInputIndex;
        }
        #endregion
    }
}
