/*
 * Edits one high-speed counter threshold through a working copy of its Threshold entity's
 * priority, subroutine, event type and value. CleanCurrentViewModel loads the copy from the
 * entity, SaveCurrentViewModel writes it back, and ResetCurrentViewModel writes defaults straight
 * to the entity. Changes raised by the entity are copied into the working fields through
 * ModelPropertyChanged. The dirty state is kept as it was before such a change. Validation runs
 * through the IDataErrorInfo indexer, which checks this threshold's value against its sibling's
 * value in the parent HscAdvancedViewModel and against word-size limits. The subscriptions made in
 * the constructor stay active until UnsubscribeEvent is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.HighSpeedCounterViewModels
{
    /// <summary>
    /// Threshold view model
    /// </summary>
    public class ThresholdViewModel : DirtyViewModelBase, IDirtyViewModel, System.ComponentModel.IDataErrorInfo, IReleaseEvent
    {
        #region Fields

        /// <summary>
        /// These fields hold the working copy edited by the UI; they reach _source only in
        /// SaveCurrentViewModel.
        /// </summary>
        private uint _thresholdValue;
        private bool _isEnableThreshold;
        /// <summary>
        /// Copied from the entity in the constructor; it selects the sibling threshold used in
        /// validation, the visibility rule and the reset default value.
        /// </summary>
        private uint _index;
        private TriggerEventTypeEnum _thresholdType;
        private int _priority;
        private string _subroutineNumber = string.Empty;

        /// <summary>
        /// The backing entity, read by CleanCurrentViewModel and ModelPropertyChanged and written
        /// by SaveCurrentViewModel, ResetCurrentViewModel and the IsEnableThreshold setter.
        /// </summary>
        private readonly Threshold _source;
        private readonly HscAdvancedViewModel _hscAdvancedViewModel;
        private readonly string _address;

        /// <summary>
        /// Supplied from outside through the PriorityError setter; it is reported only while
        /// _thresholdType is not NONE.
        /// </summary>
        private string _priorityError;

        /// <summary>
        /// Backing delegate for DeactivationChanging, combined and removed atomically by the event
        /// accessors below.
        /// </summary>
        private EventHandler<PropertyChangingCancelEventArgs> _DeactivationChanging;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the threshold value.
        /// </summary>
        /// <value>The threshold value.</value>
        public uint ThresholdValue
        {
            get
            {
                return _thresholdValue;
            }

            set
            {
                if (_thresholdValue == value)
                {
                    return;
                }

                _thresholdValue = value;
                OnPropertyChanged("ThresholdValue");
                // Each threshold's error depends on the other threshold's value, so the parent
                // revalidates all thresholds and the sibling's error display refreshes too.
                _hscAdvancedViewModel.ValidateThresholds();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enable threshold.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is enable threshold; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnableThreshold
        {
            get
            {
                return _isEnableThreshold;
            }

            set
            {
                if (value == _isEnableThreshold)
                {
                    return;
                }

                _isEnableThreshold = value;

                // Disabling clears the type on the entity itself, not on the working copy
                // _thresholdType.
                if (!_isEnableThreshold)
                {
                    _source.ThresholdType = TriggerEventTypeEnum.NONE;
                }

                OnCleanPropertyChanged("IsEnableThreshold");
            }
        }

        /// <summary>
        /// Gets a value indicating whether [is threshold visible].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [is threshold visible]; otherwise, <c>false</c>.
        /// </value>
        public bool IsThresholdVisible
        {
            get
            {
                // With Mode DISABLED both thresholds are hidden. Index 0 is visible in every other
                // mode, and index 1 is visible except in PERIODIC_PULSE_MEASUREMENT. Any index
                // above 1 is never visible.
                return (_hscAdvancedViewModel.Mode != HscModeEnum.DISABLED) && ((_index == 0) || (_index == 1 && _hscAdvancedViewModel.Mode != HscModeEnum.PERIODIC_PULSE_MEASUREMENT));
            }
        }

        /// <summary>
        /// Gets the address of hsc.
        /// </summary>
        /// <value>
        /// The address.
        /// </value>
        public string Address
        {
            get { return _address; }
        }

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        /// <value>The index.</value>
        public uint Index
        {
            get
            {
                return _index;
            }

            set
            {
                if (_index == value)
                {
                    return;
                }

                _index = value;
                OnPropertyChanged("Index");
            }
        }

        /// <summary>
        /// Gets or sets the type of the threshold.
        /// </summary>
        /// <value>The type of the threshold.</value>
        public TriggerEventTypeEnum ThresholdType
        {
            get
            {
                return _thresholdType;
            }

            set
            {
                if (_thresholdType == value)
                {
                    return;
                }

                // Handlers receive the new and old type names before the field changes; the args
                // are not read afterwards, so the change goes ahead whatever the handlers do.
                if (_DeactivationChanging != null)
                {
                    _DeactivationChanging.Invoke(this, new PropertyChangingCancelEventArgs(value.ToString(), _thresholdType.ToString()));
                }

                _thresholdType = value;

                // The Priority error is suppressed while the type is NONE, so bindings re-query it
                // to drop any displayed priority error.
                if (_thresholdType == TriggerEventTypeEnum.NONE)
                {
                    OnCleanPropertyChanged("Priority");
                }

                OnPropertyChanged("ThresholdType");
            }
        }

        /// <summary>
        /// Gets or sets the priority.
        /// </summary>
        /// <value>The priority.</value>
        public int Priority
        {
            get
            {
                return _priority;
            }

            set
            {
                if (_priority == value)
                {
                    return;
                }

                _priority = value;
                OnCleanPropertyChanged("PriorityError");
                OnPropertyChanged("Priority");
            }
        }

        /// <summary>
        /// Sets the error text of the priority property
        /// </summary>
        /// <value>
        /// The priority error text.
        /// </value>
        public string PriorityError
        {
            set
            {
                if (_priorityError == value)
                {
                    return;
                }

                _priorityError = value;
                // Re-raising Priority makes IDataErrorInfo consumers query this["Priority"] again
                // and show the new text.
                OnCleanPropertyChanged("Priority");
            }
        }

        /// <summary>
        /// Gets or sets the associated subroutine.
        /// </summary>
        /// <value>
        /// The associated subroutine.
        /// </value>
        public string SubroutineNumber
        {
            get { return _subroutineNumber; }
            set
            {
                if (_subroutineNumber == value)
                {
                    return;
                }

                _subroutineNumber = value;
                OnPropertyChanged("SubroutineNumber");
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Occurs when the deactivation changes
        /// </summary>
        public event EventHandler<PropertyChangingCancelEventArgs> DeactivationChanging
        {
            add
            {
                // Lock-free add: read the current delegate, combine, then CompareExchange; if
                // another thread replaced the field in between, retry with the delegate it left.
                EventHandler<PropertyChangingCancelEventArgs> eventHandler;
                EventHandler<PropertyChangingCancelEventArgs> handler = _DeactivationChanging;
                do
                {
                    eventHandler = handler;
                    EventHandler<PropertyChangingCancelEventArgs> eventHandlerCombined = (EventHandler<PropertyChangingCancelEventArgs>)Delegate.Combine(eventHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _DeactivationChanging, eventHandlerCombined, eventHandler);
                }
                while (handler != eventHandler);
            }

            remove
            {
                // Same retry loop as add, but removing the handler from the current delegate
                // chain.
                EventHandler<PropertyChangingCancelEventArgs> eventHandler;
                EventHandler<PropertyChangingCancelEventArgs> handler = _DeactivationChanging;
                do
                {
                    eventHandler = handler;
                    EventHandler<PropertyChangingCancelEventArgs> eventHandlerCombined = (EventHandler<PropertyChangingCancelEventArgs>)Delegate.Remove(eventHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _DeactivationChanging, eventHandlerCombined, eventHandler);
                }
                while (handler != eventHandler);
            }
        }
        #endregion
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ThresholdViewModel"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="hscAdvancedViewModel">The HSC advanced view model.</param>
        /// <param name="addressOfContent">The address of the content.</param>
        public ThresholdViewModel(Threshold source, HscAdvancedViewModel hscAdvancedViewModel, string addressOfContent)
        {
            _source = source;
            _hscAdvancedViewModel = hscAdvancedViewModel;
            // Only Mode changes on the parent are handled, in
            // HscAdvancedViewModelOnPropertyChanged.
            _hscAdvancedViewModel.PropertyChanged += HscAdvancedViewModelOnPropertyChanged;
            this._address = addressOfContent;
            // Set before CleanCurrentViewModel because the ThresholdValue setter triggers parent
            // validation, which depends on this threshold's index and visibility.
            _index = source.Index;
            _isEnableThreshold = true;
            source.PropertyChanged += ModelPropertyChanged;

            // Copies the entity's values into the working fields and then marks the instance
            // clean, so construction leaves it not dirty.
            CleanCurrentViewModel();
        }

        /// <summary>
        /// HSC advanced view model on property changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Property changed event args.</param>
        private void HscAdvancedViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Mode decides visibility, and visibility decides which checks apply, so both the
            // visibility binding and validation are refreshed.
            if (e.PropertyName.Equals("Mode"))
            {
                OnCleanPropertyChanged("IsThresholdVisible");
                _hscAdvancedViewModel.ValidateThresholds();
            }
        }

        /// <summary>
        /// use to detect that user has done some some change after clean up
        /// </summary>
        /// <param name="sender"> </param>
        /// <param name="e"> </param>
        private void ModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The dirty state is captured before copying, so an entity-originated change does not
            // by itself mark this view model dirty; if it was already dirty, it stays dirty.
            var isModelDirty = DeepDirty;
            switch (e.PropertyName)
            {
                case "Priority":
                    Priority = _source.Priority;
                    break;
                case "SubroutineNumber":
                    SubroutineNumber = _source.SubroutineNumber;
                    break;
                case "ThresholdType":
                    ThresholdType = _source.ThresholdType;
                    break;
                case "ThresholdValue":
                    ThresholdValue = _source.ThresholdValue;
                    break;
                default:
                    break;
            }

            // does not change the Dirty of this instance
            if (!isModelDirty) // restore the status as before
            {
                SetClean();
            }
        }

        /// <summary>
        /// use to detect that entity has been modified 
        /// </summary>
        /// <value> <c>true</c> if [deep dirty]; otherwise, <c>false</c>. </value>
        public bool DeepDirty
        {
            get { return Dirty; }
        }

        /// <summary>
        /// Saves the state of the current view model.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            // A hidden threshold is saved with type NONE, and the working copy is overwritten to
            // match.
            if (!IsThresholdVisible)
            {
                _thresholdType = TriggerEventTypeEnum.NONE;
            }

            // Priority, type and value are written first so the check below reads the type just
            // saved.
            _source.Priority = _priority;
            _source.ThresholdType = _thresholdType;
            _source.ThresholdValue = _thresholdValue;
            // When the threshold ends up hidden or without an event type, the event link of the
            // subroutine still stored on the entity is removed. For example, if "SR1" was saved
            // before and the type is now NONE, SR1's linked event is removed.
            if (!IsThresholdVisible || _source.ThresholdType == TriggerEventTypeEnum.NONE)
            {
                if (!string.IsNullOrEmpty(_source.SubroutineNumber))
                {
                    var subroutineModel = SubroutineHelper.FindSubroutineByName(_source.SubroutineNumber) as EventPou;
                    if (subroutineModel != null)
                    {
                        SubroutineHelper.RemoveSubroutineLinkedEvent(subroutineModel);
                    }
                }
            }

            // Written last so the lookup above uses the previously saved subroutine name.
            _source.SubroutineNumber = _subroutineNumber;
        }

        /// <summary>
        /// Resets the state of the current view model.
        /// </summary>
        public void ResetCurrentViewModel()
        {
            // Defaults go straight to the entity: priority 7 and type NONE. The value is 1 for
            // index 0 and 2 for index 1, which keeps threshold 0 below threshold 1; other indexes
            // keep their value.
            _source.Priority = 7;
            _source.ThresholdType = TriggerEventTypeEnum.NONE;
            if (_index == 0)
            {
                _source.ThresholdValue = 1;
            }
            else if (_index == 1)
            {
                _source.ThresholdValue = 2;
            }

            // The old subroutine loses its event link before its name is cleared, the same
            // unlinking as in SaveCurrentViewModel.
            if (!string.IsNullOrEmpty(_source.SubroutineNumber))
            {
                var subroutineModel = SubroutineHelper.FindSubroutineByName(_source.SubroutineNumber) as EventPou;
                if (subroutineModel != null)
                {
                    SubroutineHelper.RemoveSubroutineLinkedEvent(subroutineModel);
                }
            }

            _source.SubroutineNumber = string.Empty;
        }
        /// <summary>
        /// Cleans the state of the current view model.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            // ThresholdValue is assigned last, and its setter triggers parent revalidation after
            // the other fields are loaded. SetClean runs after every setter so that loading does
            // not count as an edit.
            Priority = _source.Priority;
            SubroutineNumber = _source.SubroutineNumber;
            ThresholdType = _source.ThresholdType;
            ThresholdValue = _source.ThresholdValue;

            SetClean();
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ThresholdViewModel"/> is valid.
        /// </summary>
        /// <value>
        ///     <c>true</c> if valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsValid
        {
            // Valid only when both the priority message and the value message are empty.
            get { return string.IsNullOrEmpty(Error); }
        }

        /// <summary>
        /// Validate the desired threshold
        /// </summary>
        public void ValidateThreshold()
        {
            // Computes nothing itself; raising the notification makes bindings call
            // this["ThresholdValue"] again.
            OnCleanPropertyChanged("ThresholdValue");
        }

        /// <summary>
        /// Gets the <see cref="System.String" /> with the specified column name.
        /// </summary>
        /// <value>
        /// The <see cref="System.String" />.
        /// </value>
        /// <param name="columnName">Name of the column.</param>
        /// <returns>Result of validation.</returns>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Priority":
                        // Priority errors are not reported while no event type is selected.
                        if (_thresholdType == TriggerEventTypeEnum.NONE)
                        {
                            return string.Empty;
                        }

                        return _priorityError;
                    case "ThresholdValue":
                        // A hidden threshold never reports value errors.
                        if (IsThresholdVisible)
                        {
                            if (_index == 0)
                            {
                                // Index 0 is checked against index 1 only while index 1 is
                                // visible. With S0=5 and S1=5 the result is "equals"; with S0=10
                                // and S1=5 it is "S0 greater than S1". In
                                // PERIODIC_PULSE_MEASUREMENT, index 1 is hidden and no ordering
                                // check is made.
                                if (_hscAdvancedViewModel.HscMainTypeViewModel.Thresholds.First(t => t.Index == 1).ThresholdValue == _thresholdValue
                                    && _hscAdvancedViewModel.HscMainTypeViewModel.Thresholds.First(t => t.Index == 1).IsThresholdVisible)
                                {
                                    return LocalizationResources.InvalidHscThresholdEquals;
                                }

                                if (_hscAdvancedViewModel.HscMainTypeViewModel.Thresholds.First(t => t.Index == 1).ThresholdValue < _thresholdValue && _hscAdvancedViewModel.HscMainTypeViewModel.Thresholds.First(t => t.Index == 1).IsThresholdVisible)
                                {
                                    return LocalizationResources.InvalidHscThresholdS0GreaterThanS1;
                                }
                            }
                            else if (_index == 1)
                            {
                                // No visibility test is needed here: index 1 visible implies Mode
                                // is not DISABLED, which makes index 0 visible too.
                                if (_thresholdValue == _hscAdvancedViewModel.HscMainTypeViewModel.Thresholds.First(t => t.Index == 0).ThresholdValue)
                                {
                                    return LocalizationResources.InvalidHscThresholdEquals;
                                }

                                if (_thresholdValue < _hscAdvancedViewModel.HscMainTypeViewModel.Thresholds.First(t => t.Index == 0).ThresholdValue)
                                {
                                    return LocalizationResources.InvalidHscThresholdS0GreaterThanS1;
                                }
                            }

                            // Single-word counters cap at 65535; a value of 70000 yields the
                            // message formatted with this index and 65535.
                            if (!_hscAdvancedViewModel.HscMainTypeViewModel.DoubleWord && _thresholdValue > 65535u)
                            {
                                return string.Format(LocalizationResources.InvalidHscThreshold, _index, 65535u);
                            }
                            if (_hscAdvancedViewModel.HscMainTypeViewModel.DoubleWord)
                            {
                                if (!_hscAdvancedViewModel.IsXintuCpu)
                                {
                                    if (_thresholdValue > uint.MaxValue)
                                    {
                                        return string.Format(LocalizationResources.InvalidHscThreshold, _index, uint.MaxValue);
                                    }
                                }
                                else
                                {
                                    // On that CPU with the restriction active, double-word values
                                    // are capped at the largest signed 32-bit value.
                                    if (_hscAdvancedViewModel.IsXintuQuadX1DoubleWordRestriction() && _thresholdValue > 2147483647u)
                                    {
                                        return string.Format(LocalizationResources.InvalidHscThreshold, _index, 2147483647u);
                                    }
                                }
                            }
                        }
                        break;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Returns general error for the threshold
        /// </summary>
        public string Error
        {
            // The two messages are concatenated, so the text is empty only when both checks pass.
            get { return this["Priority"] + this["ThresholdValue"]; }
        }

        #region SubscribeEvent

        /// <summary>
        /// Unsubscribes property changed event
        /// </summary>
        public void UnsubscribeEvent()
        {
            // The entity handler is detached only when a source exists, while the parent handler
            // is always detached.
            if (_source != null)
            {
                _source.PropertyChanged -= ModelPropertyChanged;
            }

            _hscAdvancedViewModel.PropertyChanged -= HscAdvancedViewModelOnPropertyChanged;
        }

        #endregion SubscribeEvent
    }
}
