/*
 * Binds a ladder element to a PLC object through its descriptor (address text) and symbol, and
 * keeps both in step with the underlying ladder entity. Setting BaseObject or AdditionalObject
 * moves this view model's PropertyChanged and Disposed subscriptions to the new object. Events
 * from those objects then drive descriptor rewrites, symbol and comment refreshes, and
 * validation-state changes. Validation flags are turned into localized descriptor and symbol error
 * messages, and changes are reported to the debug message service. For online monitoring,
 * AddMonitoredObjects fills a list of monitored view models and ClearMonitoredObject or Dispose
 * empties it. The element registers with the program usages service at construction when
 * registerEvent is true, and Dispose unregisters it.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

using Microsoft.Practices.ServiceLocation;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.LadderILViewModelBase;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Usages;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Monitoring;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels
{
    /// <summary>
    /// Base class for ladder elements that refer to a PLC object by descriptor. Subclasses may
    /// override Descriptor, DescriptorErrorMessage, IsSymbolEnabled and IsCommentEnabled.
    /// </summary>
    public abstract class DeviceBasedLadderElementViewModel :
        LadderElementViewModel, ILadderDescriptorChangingUndoRedo, IMonitoringViewModelBase
    {
        /// <summary>
        /// Prepended to the monitored property name to form ValueBindingName. It matches the
        /// MonitoredObject property of this class, so the result reads as a path through that
        /// property.
        /// </summary>
        private const string ValueNamePrefix = "MonitoredObject.";

        /// <summary>
        /// "%" stands for "no descriptor yet". The Descriptor setter falls back to it for an empty
        /// value, except on rising/falling, condition, for and end-for elements, which keep an
        /// empty string.
        /// </summary>
        protected string _descriptor = "%";

        /// <summary>
        /// The entry of _monitoredObjects chosen by AddMonitoredObjects, or null after
        /// ClearMonitoredObject.
        /// </summary>
        private MonitoredObjectViewModel _monitoredObject;

        /// <summary>
        /// Owned by this view model. It is filled only by AddMonitoredObjects and emptied only by
        /// ClearMonitoredObject, which also detaches each entry's events.
        /// </summary>
        private List<MonitoredObjectViewModel> _monitoredObjects;
        
        /// <summary>
        /// Created once and never replaced, so bindings to DescriptorSuggestions always see
        /// in-place edits of this same instance.
        /// </summary>
        private readonly ObservableCollection<string> _descriptorSuggestions;

        private readonly ObservableCollection<string> _symbolSuggestions;

        /// <summary>
        /// Combination of flags. Handlers either overwrite it or add and remove single flags with
        /// bitwise operators, and the message getters test individual flags.
        /// </summary>
        private DeviceBasedLadderElementValidationStates _validationState;

        private string _symbol;

        /// <summary>
        /// Holds a value the user is editing. The setter only stores it and raises the change
        /// notification; nothing in this class validates it or copies it into Descriptor.
        /// </summary>
        private string _futureDescriptor;

        private string _futureSymbol;

        /// <summary>
        /// Each assignment through BaseObject detaches handlers from the previous object and
        /// attaches them to the new one. Dispose detaches from whatever is left here.
        /// </summary>
        private BasePlcObject _baseObject;

        /// <summary>
        /// Secondary object resolved for the same descriptor. When present, its address is used for
        /// descriptor rewrites and its comment takes precedence over the base object's comment.
        /// </summary>
        private BasePlcObject _additionalObject;

        private string _valueBindingName;

        private bool _subscribeMonitoredObjects;

        /// <summary>
        /// Recomputed by CheckCustomSymbol. While true, comments and symbols are not copied from
        /// the PLC objects, so the custom symbol's own values are left alone.
        /// </summary>
        private bool _isCustomSymbol;

        /// <summary>
        /// registerEvent controls both the custom-symbol check and registration with the usages
        /// service. Passing false gives an element that the usages service does not know about.
        /// </summary>
        protected DeviceBasedLadderElementViewModel(LadderEntity entity, IRungController rungController, 
            bool registerEvent = true)
            : base(entity, rungController, registerEvent)
        {
            // Set before the collections exist. The setter only raises notifications, so that
            // order causes no harm.
            SubscribeMonitoredObjects = true;
            _descriptorSuggestions = new ObservableCollection<string>();
            _symbolSuggestions = new ObservableCollection<string>();
            _monitoredObjects = new List<MonitoredObjectViewModel>();

            // Copied directly into the field, so the uppercase and underscore normalization of the
            // Symbol setter is not applied to the loaded value.
            _symbol = entity.Symbol;

            if (!string.IsNullOrEmpty(entity.Descriptor))
            {
                // The loaded descriptor is likewise taken as stored, without the uppercase
                // conversion or events of the Descriptor setter.
                _descriptor = entity.Descriptor;
                _valueBindingName = ValueNamePrefix + MonitoringHelper.GetMonitoredPropertyName(_descriptor);
                if (registerEvent)
                {
                    // Needs _descriptor to be set first, because the lookup uses the current
                    // descriptor text.
                    CheckCustomSymbol();
                }
            }
            else if (IsRisingFalling || IsCondition || IsFor || IsEndFor)
            {
                // These element kinds may legitimately have no descriptor, so they get an empty
                // string instead of the "%" placeholder.
                _descriptor = string.Empty;
            }

            if (registerEvent)
            {
                // Done last, so the usages service receives a fully initialised element.
                ServiceLocator.Current.GetInstance<IProgramUsagesService>().RegisterLadderElementViewModel(this);
            }
        }

        #region Events

        /// <summary>
        /// Raised by the Descriptor setter before the field changes, so handlers still see the old
        /// descriptor.
        /// </summary>
        public event EventHandler DescriptorOrSymbolChanging;

        /// <summary>
        /// Carries the entity's previous descriptor and the normalized new one. It is raised after
        /// Entity.Descriptor has already been updated.
        /// </summary>
        public event EventHandler<OldValueNewValueChangingEventArgs<string>> LadderDescriptorChanging;
        
        /// <summary>
        /// Relays name changes of user function objects that back the monitored objects; see
        /// OnUserFunctionObjectNameChanged.
        /// </summary>
        public event EventHandler<UserFunctionObjectNameEventArgs> UserFunctionObjectNameChanged;

        #endregion

        #region Properties
        /// <summary>
        /// An element counts as configured exactly when its descriptor validates cleanly.
        /// </summary>
        public override bool IsConfigured
        {
            get
            {
                return IsDescriptorValid;
            }
        }

        /// <summary>
        /// Uses exact equality, so the element is obsolete only when ObsoleteDescriptor is the sole
        /// state. Combined with any other flag this returns false.
        /// </summary>
        public bool IsObsolete
        {
            get
            {
                return _validationState == DeviceBasedLadderElementValidationStates.ObsoleteDescriptor;
            }
        }

        /// <summary>
        /// Gets the descriptor suggestions.
        /// </summary>
        /// <value>The descriptor suggestions.</value>
        public ObservableCollection<string> DescriptorSuggestions
        {
            get
            {
                return _descriptorSuggestions;
            }
        }

        /// <summary>
        /// Gets the symbol suggestions.
        /// </summary>
        /// <value>The symbol suggestions.</value>
        public ObservableCollection<string> SymbolSuggestions
        {
            get
            {
                return _symbolSuggestions;
            }
        }

        /// <summary>
        /// Descriptor in the future, before it is validated.
        /// </summary>
        public string FutureDescriptor
        {
            get
            {
                return _futureDescriptor;
            }

            set
            {
                if (_futureDescriptor != value)
                {
                    _futureDescriptor = value;
                    OnPropertyChanged("FutureDescriptor");
                }
            }
        }

        /// <summary>
        ///  Symbol in the future, before it is validated.
        /// </summary>
        public string FutureSymbol
        {
            get
            {
                return _futureSymbol;
            }

            set
            {
                if (_futureSymbol != value)
                {
                    _futureSymbol = value;
                    OnPropertyChanged("FutureSymbol");
                }
            }
        }

        /// <summary>
        /// Gets or sets the descriptor.
        /// </summary>
        /// <value>The descriptor.</value>
        public virtual string Descriptor
        {
            // Normalizes the value before storing it. For example, "%m5" becomes "%M5" and its
            // binding name is recomputed, while an empty value on an ordinary contact becomes "%"
            // with an empty binding name.
            get
            {
                return _descriptor;
            }

            set
            {
                // Compares the raw value with the stored one, so assigning a lowercase form of the
                // current descriptor still raises every event below.
                if (_descriptor != value)
                {
                    if (DescriptorOrSymbolChanging != null)
                    {
                        DescriptorOrSymbolChanging(this, EventArgs.Empty);
                    }
                    _descriptor = value;
                    if (IsRisingFalling || IsCondition || IsFor || IsEndFor || !string.IsNullOrEmpty(_descriptor))
                    {
                        _descriptor = _descriptor.ToUpperInvariant();
                        _valueBindingName = ValueNamePrefix + MonitoringHelper.GetMonitoredPropertyName(_descriptor);
                    }
                    else
                    {
                        _descriptor = "%";
                        _valueBindingName = string.Empty;
                    }

                    // Read before the entity is overwritten, so the changing event can report the
                    // old value.
                    var oldDescriptor = Entity.Descriptor;
                    Entity.Descriptor = _descriptor;

                    if (LadderDescriptorChanging != null)
                    {
                        LadderDescriptorChanging(this, new OldValueNewValueChangingEventArgs<string>(oldDescriptor, _descriptor));
                    }
                    OnPropertyChanged("Descriptor");
                    // Raised here because the binding name field was written directly rather than
                    // through its setter.
                    OnPropertyChanged("ValueBindingName");
                }
            }
        }

        /// <summary>
        /// Gets or sets the symbol.
        /// </summary>
        /// <value>The symbol.</value>
        public string Symbol
        {
            // The setter converts to uppercase and replaces spaces with underscores, so "my tag"
            // is stored as "MY_TAG". Null or empty values are stored unchanged. The result is
            // always copied to the entity.
            get
            {
                return _symbol;
            }

            set
            {
                if (_symbol != value)
                {
                    _symbol = value;
                    if (!string.IsNullOrEmpty(_symbol))
                    {
                        _symbol = _symbol.ToUpperInvariant();
                        _symbol = _symbol.Replace(' ', '_');
                    }

                    Entity.Symbol = _symbol;
                    OnPropertyChanged("Symbol");
                }
            }
        }

        /// <summary>
        /// Swapping the object moves the event subscriptions, re-evaluates the custom-symbol flag
        /// and usually copies the object's comment.
        /// </summary>
        public BasePlcObject BaseObject
        {
            get
            {
                return _baseObject;
            }

            set
            {
                if (_baseObject != value)
                {
                    if (_baseObject != null)
                    {
                        _baseObject.PropertyChanged -= OnBaseObjectPropertyChanged;
                        _baseObject.Disposed -= OnBaseObjectDisposed;
                    }

                    // Raised while _baseObject still holds the old object, so listeners can act on
                    // it before the swap.
                    OnPropertyChanged("BaseObjectChanging");
                    
                    _baseObject = value;

                    // Re-evaluated from the current descriptor. Callers that change the descriptor
                    // should assign it before this property, as OnAdditionalObjectPropertyChanged
                    // does.
                    CheckCustomSymbol();

                    if (_baseObject != null)
                    {
                        _baseObject.PropertyChanged += OnBaseObjectPropertyChanged;
                        _baseObject.Disposed += OnBaseObjectDisposed;
                        if (!_isCustomSymbol)
                        {
                            Comment = _baseObject.Comment;
                        }
                    }
                    else if (!_isCustomSymbol)
                    {
                        Comment = string.Empty;
                    }

                    OnPropertyChanged("BaseObject");
                    OnPropertyChanged("CanEditComment");
                    OnCleanPropertyChanged("Force");
                }
                // Runs even when the same object is assigned again. Reassigning the base object is
                // therefore a way to re-sync the comment, provided there is no additional object
                // and no custom symbol.
                if (_baseObject != null && AdditionalObject == null && !_isCustomSymbol)
                {
                    Comment = _baseObject.Comment;
                }
            }
        }

        /// <summary>
        /// Mirrors BaseObject. Its comment replaces the element comment unless a custom symbol is
        /// in use. CanEditComment is not raised because it depends only on the base object.
        /// </summary>
        public BasePlcObject AdditionalObject
        {
            get
            {
                return _additionalObject;
            }

            set
            {
                if (_additionalObject != value)
                {
                    if (_additionalObject != null)
                    {
                        _additionalObject.PropertyChanged -= OnAdditionalObjectPropertyChanged;
                        _additionalObject.Disposed -= OnAdditionalObjectDisposed;
                    }

                    // Raised before the field changes, so listeners still see the previous
                    // additional object.
                    OnPropertyChanged("AdditionalObjectChanging");

                    _additionalObject = value;

                    CheckCustomSymbol();

                    if (_additionalObject != null)
                    {
                        _additionalObject.PropertyChanged += OnAdditionalObjectPropertyChanged;
                        _additionalObject.Disposed += OnAdditionalObjectDisposed;
                        if (!_isCustomSymbol)
                        {
                            Comment = _additionalObject.Comment;
                        }
                    }
                    else if (!_isCustomSymbol)
                    {
                        Comment = string.Empty;
                    }

                    OnPropertyChanged("AdditionalObject");
                    OnCleanPropertyChanged("Force");
                }
            }
        }

        /// <summary>
        /// Forcing state comes only from the base object. Anything that does not implement
        /// IForcableValue, including null, reports NonForced.
        /// </summary>
        public ForceIoEnum Force
        {
            get
            {
                var forcableValue = _baseObject as IForcableValue;
                if (forcableValue != null)
                {
                    return forcableValue.Force;
                }

                return ForceIoEnum.NonForced;
            }
        }

        /// <summary>
        /// The Descriptor setter writes the backing field directly and raises this notification
        /// itself. This setter is for callers that need to override the binding path.
        /// </summary>
        public string ValueBindingName
        {
            get
            {
                return _valueBindingName;
            }

            set
            {
                if (_valueBindingName != value)
                {
                    _valueBindingName = value;
                    OnPropertyChanged("ValueBindingName");
                }
            }
        }

        public MonitoredObjectViewModel MonitoredObject
        {
            get
            {
                return _monitoredObject;
            }

            set
            {
                if (_monitoredObject != value)
                {
                    _monitoredObject = value;
                    OnPropertyChanged("MonitoredObject");
                }
            }
        }

        /// <summary>
        /// Tied to the base object alone; an additional object by itself does not make the comment
        /// editable.
        /// </summary>
        public bool CanEditComment
        {
            get
            {
                return _baseObject != null;
            }
        }

        public virtual bool IsSymbolEnabled
        {
            get
            {
                return true;
            }
        }

        public virtual bool IsCommentEnabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets or sets the comment.
        /// </summary>
        /// <value>The comment.</value>
        public override string Comment
        {
            get
            {
                if (!string.IsNullOrEmpty(Entity.Comment))
                {
                    return Entity.Comment;
                }
                return string.Empty;
            }

            set
            {
                if (Entity.Comment != value)
                {
                    Entity.Comment = value;
                    OnPropertyChanged("Comment");
                    // Raised together with Comment because the tooltip is derived from the same
                    // entity value.
                    OnPropertyChanged("CommentTooltip");
                }
            }
        }

        /// <summary>
        /// Gets the comment tooltip.
        /// </summary>
        /// <value>The comment tooltip.</value>
        public string CommentTooltip
        {
            // Falls back to the localized "comment missing" text when the entity has no comment.
            get
            {
                if (string.IsNullOrEmpty(Entity.Comment))
                {
                    return string.Format(CultureInfo.CurrentCulture, JaldeMex.Automation.SoMachineBasic.Business.Resources.LocalizationResources.LadderCommentMissing);
                }

                return Entity.Comment;
            }
        }

        public DeviceBasedLadderElementValidationStates ValidationState
        {
            get
            {
                return _validationState;
            }

            // For a BranchEnd element, MissingDescriptor is stored as Valid. A branch end
            // therefore never reports a missing descriptor.
            set
            {
                // The comparison uses the incoming value rather than the mapped one. Repeated
                // MissingDescriptor assignments on a branch end therefore pass this test each
                // time.
                if (_validationState != value)
                {
                    if (value == DeviceBasedLadderElementValidationStates.MissingDescriptor
                        && ElementType == ProgramElementTypes.BranchEnd)
                    {
                        _validationState = DeviceBasedLadderElementValidationStates.Valid;
                    }
                    else
                    {
                        _validationState = value;
                    }
                    OnPropertyChanged("ValidationState");
                    OnPropertyChanged("IsDescriptorValid");
                    OnPropertyChanged("IsSymbolValid");
                }
                // Raised on every assignment, even without a change, so compound updates such as
                // "|=" with a flag that is already set still refresh both messages.
                OnPropertyChanged("DescriptorErrorMessage");
                OnPropertyChanged("SymbolErrorMessage");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is descriptor valid.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is descriptor valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsDescriptorValid
        {
            // True only for an exact Valid state; any additional flag makes this false.
            get
            {
                return _validationState == DeviceBasedLadderElementValidationStates.Valid;
            }
        }

        /// <summary>
        /// Gets the descriptor error message.
        /// </summary>
        /// <value>The descriptor error message.</value>
        public virtual string DescriptorErrorMessage
        {
            // Tests flags in a fixed order and returns the message for the first one that matches,
            // so with several flags set only the highest-priority message is shown. When no flag
            // matches, the plain descriptor text is returned.
            get
            {
                if ((_validationState & DeviceBasedLadderElementValidationStates.MissingDescriptor) == DeviceBasedLadderElementValidationStates.MissingDescriptor)
                {
                    if (IsFunctionBlock)
                    {
                        return LocalizationResources.LadderFunctionBlockMissingDescriptor;
                    }

                    return LocalizationResources.LadderOperatorMissingDescriptor;
                }

                if ((_validationState & DeviceBasedLadderElementValidationStates.ObsoleteDescriptor) == DeviceBasedLadderElementValidationStates.ObsoleteDescriptor)
                {
                    return string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderObsoleteDescriptor, _descriptor);
                }

                // An InvalidDescriptor flag on an element that is neither coil, contact nor
                // function block finds no message here and falls through to the checks below.
                if ((_validationState & DeviceBasedLadderElementValidationStates.InvalidDescriptor) == DeviceBasedLadderElementValidationStates.InvalidDescriptor)
                {
                    if (IsCoil)
                    {
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderCoilInvalidDescriptor, _descriptor, ProgramElementTypeFormatter.ToString(ElementType));
                    }

                    if (IsContact)
                    {
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderContactInvalidDescriptor, _descriptor, ProgramElementTypeFormatter.ToString(ElementType));
                    }

                    if (IsFunctionBlock)
                    {
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderFunctionBlockInvalidDescriptor, _descriptor, ProgramElementTypeFormatter.ToString(ElementType));
                    }
                }

                if ((_validationState & DeviceBasedLadderElementValidationStates.InexistantDescriptor) == DeviceBasedLadderElementValidationStates.InexistantDescriptor)
                {
                    return string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderOperatorInexistantDescriptor, _descriptor);
                }

                if ((_validationState & DeviceBasedLadderElementValidationStates.NonAllocatedDescriptor) == DeviceBasedLadderElementValidationStates.NonAllocatedDescriptor)
                {
                    return string.Format(CultureInfo.CurrentCulture, JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.LadderOperatorNonAllocatedDescriptor, _descriptor);
                }

                if ((_validationState & DeviceBasedLadderElementValidationStates.NotConfiguredFuctionBlock) 
                    == DeviceBasedLadderElementValidationStates.NotConfiguredFuctionBlock)
                {
                    return string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidDescriptor_NotConfiguredFunctionBlock, _descriptor);
                }

                if ((_validationState & DeviceBasedLadderElementValidationStates.NotConfiguredReflexOutput) 
                    == DeviceBasedLadderElementValidationStates.NotConfiguredReflexOutput)
                {
                    // Shows which reflex output is meant. A descriptor ending in ".R" is shown as
                    // "0 (X.R)" and any other as "1 (X.S)", matching the index 0 and index 1
                    // reflex outputs tested in OnBaseObjectPropertyChanged.
                    string transformDescriptor = "";
                    if (_descriptor.EndsWith(".R"))
                    {
                        transformDescriptor = string.Format("0 ({0})", _descriptor);
                    }
                    else
                    {
                        transformDescriptor = string.Format("1 ({0})", _descriptor);
                    }
                    return string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidDescriptor_NotConfiguredReflexOutput, transformDescriptor);
                }

                if ((_validationState & DeviceBasedLadderElementValidationStates.OnlyForFrequencyMeter) 
                    == DeviceBasedLadderElementValidationStates.OnlyForFrequencyMeter)
                {
                    return string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidDescriptor_OnlyForFrequencyMeter, _descriptor);
                }

                if ((_validationState & DeviceBasedLadderElementValidationStates.InexistantGrafcetStep)
                    == DeviceBasedLadderElementValidationStates.InexistantGrafcetStep)
                {
                    return string.Format(CultureInfo.CurrentCulture, JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.GrafcetStepUndefined, _descriptor);
                }

                if ((_validationState & DeviceBasedLadderElementValidationStates.IoAlreadyUsed)
                    == DeviceBasedLadderElementValidationStates.IoAlreadyUsed)
                {
                    // Picks the first usage that is not the user-logic usage label, so the message
                    // names the other consumer of the I/O.
                    var usage = _baseObject.Usages.FirstOrDefault(u => !u.Equals(JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.UserLogicUsage));
                    return string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidDescriptor_IoAlreadyUsed, _descriptor, usage);
                }

                if ((_validationState & DeviceBasedLadderElementValidationStates.UdfObjectOutOfUdfPouUsingError)
                    == DeviceBasedLadderElementValidationStates.UdfObjectOutOfUdfPouUsingError)
                {
                    return string.Format(CultureInfo.CurrentCulture, JaldeMex.Automation.SoMachineBasic.Business.Resources.LocalizationResources.UdfAddressExternalUsingForbiden, _descriptor);
                }

                if ((_validationState & DeviceBasedLadderElementValidationStates.CanNotUseModuleIoInSubroutine)
                == DeviceBasedLadderElementValidationStates.CanNotUseModuleIoInSubroutine)
                {
                    return string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidDescriptor_CanNotUseIoModuleInSubroutine, _descriptor);
                }

                if ((_validationState & DeviceBasedLadderElementValidationStates.SystemObjectReadOnly)
                == DeviceBasedLadderElementValidationStates.SystemObjectReadOnly)
                {
                    return string.Format(CultureInfo.CurrentCulture, LocalizationResources.SystemObjectReadOnly, _descriptor);
                }

                if ((_validationState & DeviceBasedLadderElementValidationStates.FunctionBlockUsedByMotionTable)
                    == DeviceBasedLadderElementValidationStates.FunctionBlockUsedByMotionTable)
                {
                    return string.Format(CultureInfo.CurrentCulture, LocalizationResources.FunctionBlockUsedByMotionTable, _descriptor);
                }

                if ((_validationState & DeviceBasedLadderElementValidationStates.CannotUsedGrafcetInstruction)
                   == DeviceBasedLadderElementValidationStates.CannotUsedGrafcetInstruction)
                {
                    return string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderRungInvalidGrafcetInstruction, _descriptor);
                }

                if ((_validationState & DeviceBasedLadderElementValidationStates.IoScannerAddressReadOnly)
                    == DeviceBasedLadderElementValidationStates.IoScannerAddressReadOnly)
                {
                    return string.Format(CultureInfo.CurrentCulture, LocalizationResources.IoScannerAddressReadOnly, _descriptor);
                }

                if ((_validationState & DeviceBasedLadderElementValidationStates.RisingFallingFunctionnalLevelError)
                    == DeviceBasedLadderElementValidationStates.RisingFallingFunctionnalLevelError)
                {
                    return LocalizationResources.RisingFallingFunctionnalLevelError;
                }

                if ((_validationState & DeviceBasedLadderElementValidationStates.MemoryWordMultiOperandOnlineNotAllocatedError)
                   == DeviceBasedLadderElementValidationStates.MemoryWordMultiOperandOnlineNotAllocatedError)
                {
                    return string.Format(CultureInfo.CurrentCulture, JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.LadderOperatorNonAllocatedDescriptor, _descriptor);
                }

                if ((_validationState & DeviceBasedLadderElementValidationStates.TooMuchUdfbInstanceError)
                    == DeviceBasedLadderElementValidationStates.TooMuchUdfbInstanceError)
                {
                    // The limit shown is read from the CPU of the current project's hardware
                    // configuration.
                    var cpu = (DeviceObject)ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.HardwareConfiguration.Plc.Cpu;
                    return string.Format(CultureInfo.CurrentCulture, LocalizationResources.TooMuchUdfbInstanceErrorMessage, cpu.TechnicalConfiguration.UdfbInstanceMax);
                }

                if ((_validationState & DeviceBasedLadderElementValidationStates.MemoryBitIndexUsingError)
                    == DeviceBasedLadderElementValidationStates.MemoryBitIndexUsingError)
                {
                    return string.Format(CultureInfo.CurrentCulture, LocalizationResources.MemoryBitIndexUsingError, _descriptor);
                }

                // HasFlag performs the same mask test as the explicit comparisons above.
                if (_validationState.HasFlag(DeviceBasedLadderElementValidationStates.FunctionBlockUsedAsLocalFbInstance))
                {
                    // The message names the first usage of the object resolved for the entity's
                    // descriptor.
                    return string.Format(CultureInfo.CurrentCulture
                        , LocalizationResources.LadderFunctionBlockUsedAsLocalFbInstance
                        , _descriptor
                        , SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(Entity.Descriptor, false, true).Usages.First());
                }

                if (_validationState.HasFlag(DeviceBasedLadderElementValidationStates.ExtentionWithIndexedFunctionBlockDetected))
                {
                    return string.Format(CultureInfo.CurrentCulture
                        , LocalizationResources.ExtentionWithIndexedFunctionBlockNotAllowed
                        , _descriptor);
                }

                return _descriptor;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is symbol valid.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is symbol valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsSymbolValid
        {
            // Depends only on the three symbol-related flags; descriptor flags do not affect it.
            get
            {
                if ((_validationState & DeviceBasedLadderElementValidationStates.InexistantSymbol) == DeviceBasedLadderElementValidationStates.InexistantSymbol
                || (_validationState & DeviceBasedLadderElementValidationStates.IncorrectSymbolAssociation) == DeviceBasedLadderElementValidationStates.IncorrectSymbolAssociation
                || (_validationState & DeviceBasedLadderElementValidationStates.IncorrectSymbol) == DeviceBasedLadderElementValidationStates.IncorrectSymbol)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Gets the symbol error message.
        /// </summary>
        /// <value>The symbol error message.</value>
        public string SymbolErrorMessage
        {
            // Tests the symbol flags in priority order. With no symbol flag set, an empty symbol
            // still yields the "missing symbol" message, and otherwise the symbol itself is
            // returned.
            get
            {
                if ((_validationState & DeviceBasedLadderElementValidationStates.InexistantSymbol) == DeviceBasedLadderElementValidationStates.InexistantSymbol)
                {
                    return string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderOperatorInexistantSymbol, _symbol);
                }

                if ((_validationState & DeviceBasedLadderElementValidationStates.IncorrectSymbolAssociation) == DeviceBasedLadderElementValidationStates.IncorrectSymbolAssociation)
                {
                    return string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderOperatorIncorrectDescriptorSymbolAssociation, _descriptor, _symbol);
                }

                if ((_validationState & DeviceBasedLadderElementValidationStates.IncorrectSymbol) == DeviceBasedLadderElementValidationStates.IncorrectSymbol)
                {
                    return string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderOperatorIncorrectSymbol, _symbol);
                }

                if (string.IsNullOrEmpty(_symbol))
                {
                    return string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderOperatorMissingSymbol, _symbol);
                }

                return _symbol;
            }
        }

        #endregion
 
        /// <summary>
        /// Returns the live internal list typed as IEnumerable, so consumers see later additions
        /// and clears.
        /// </summary>
        public IEnumerable<MonitoredObjectViewModel> MonitoredObjects
        {
            get 
            {
                return _monitoredObjects;
            }
        }

        public bool SubscribeMonitoredObjects
        {
            get 
            {
                return _subscribeMonitoredObjects;
            }

            // Private: only ClearMonitoredObject (false) and AddMonitoredObjects (true) toggle it.
            private set 
            {
                if (_subscribeMonitoredObjects != value)
                {
                    _subscribeMonitoredObjects = value;
                    OnPropertyChanged("SubscribeMonitoredObjects");

                    // MonitoredObjects is announced only when the flag turns on, that is, after
                    // AddMonitoredObjects has finished filling the list, and not while it is being
                    // cleared.
                    if (_subscribeMonitoredObjects)
                    {
                        OnPropertyChanged("MonitoredObjects");
                    }
                }
            }
        }

        /// <summary>
        /// Removes all monitored objects.
        /// </summary>
        public void ClearMonitoredObject()
        {
            // Turned off first so observers stop following the list before it is taken apart.
            SubscribeMonitoredObjects = false;
            // Must run while the list is still filled, because it finds the user function objects
            // through the list entries.
            UnsubscribeMonitoredObjectEvents();
            foreach (var monitoredObjectViewModel in _monitoredObjects)
            {
                monitoredObjectViewModel.UnsubscribeEvent();
            }

            // Cleared before the list so the selection never refers to an entry that has been
            // removed.
            MonitoredObject = null;
            _monitoredObjects.Clear();
        }

        /// <summary>
        /// Appends to the existing list rather than replacing it. Pair each call with a preceding
        /// ClearMonitoredObject, because the subscription pass below walks the whole list,
        /// including entries added earlier.
        /// </summary>
        public void AddMonitoredObjects(IEnumerable<MonitoredObjectViewModel> monitoredObjectViewModels)
        {
            _monitoredObjects.AddRange(monitoredObjectViewModels);
            // Selection rule: prefer the first entry that has an index variable, otherwise the
            // first that has a base object. If neither exists, MonitoredObject becomes null.
            MonitoredObjectViewModel firstEnumeration = _monitoredObjects.FirstOrDefault(movm => movm.IndexVariablePlcObject != null);
            if (firstEnumeration == null)
            {
                firstEnumeration = _monitoredObjects.FirstOrDefault(movm => movm.BaseObject != null);
            }

            MonitoredObject = firstEnumeration;

            SubscribeMonitoredObjectEvents();

            // Set last so the MonitoredObjects notification fires once the list, the selection and
            // the subscriptions are all in place.
            SubscribeMonitoredObjects = true;
        }

        /// <summary>
        /// Releases everything this view model attached to: monitored objects, then base and
        /// additional object handlers, then usages registration.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            ClearMonitoredObject();

            if (_baseObject != null)
            {
                _baseObject.PropertyChanged -= OnBaseObjectPropertyChanged;
                _baseObject.Disposed -= OnBaseObjectDisposed;
            }

            if (_additionalObject != null)
            {
                _additionalObject.PropertyChanged -= OnAdditionalObjectPropertyChanged;
                _additionalObject.Disposed -= OnAdditionalObjectDisposed;
            }

            // _register comes from the base class. Reporting an empty usage list before
            // unregistering makes the usages service drop this element's usages first.
            if (_register)
            {
                ServiceLocator.Current.GetInstance<IProgramUsagesService>().UpdateDeviceBasedLadderElementViewModelUsages(this, new List<string>());
                ServiceLocator.Current.GetInstance<IProgramUsagesService>().UnregisterLadderElementViewModel(this);
            }
        }

        /// <summary>
        /// Looks up the current descriptor and sets the flag when the object found is a
        /// CustomSymbol. Any other result, including null, clears it.
        /// </summary>
        private void CheckCustomSymbol()
        {
            var symbol = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(_descriptor, true, true) as CustomSymbol;
            _isCustomSymbol = symbol != null;
        }

        /// <summary>
        /// Only monitored objects whose base object is a UserFunctionObject carry a name-change
        /// subscription, so only those are visited.
        /// </summary>
        private void UnsubscribeMonitoredObjectEvents()
        {
            foreach (MonitoredObjectViewModel movm in _monitoredObjects)
            {
                if (movm.BaseObject != null)
                {
                    var udfObject = movm.BaseObject as UserFunctionObject;
                    if (udfObject != null)
                    {
                        udfObject.UserFunctionObjectNameChanged -= OnUserFunctionObjectNameChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Counterpart of UnsubscribeMonitoredObjectEvents, attaching the relay handler to every
        /// user function object in the list.
        /// </summary>
        private void SubscribeMonitoredObjectEvents()
        {
            foreach (MonitoredObjectViewModel movm in _monitoredObjects)
            {
                if (movm.BaseObject != null)
                {
                    var udfObject = movm.BaseObject as UserFunctionObject;
                    if (udfObject != null)
                    {
                        udfObject.UserFunctionObjectNameChanged += OnUserFunctionObjectNameChanged;
                    }
                }
            }
        }

        /// <summary>
        /// When the additional object moves to a new address, the descriptor follows that address
        /// and both objects are re-resolved from it.
        /// </summary>
        private void OnAdditionalObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var additionalObject = sender as BasePlcObject;
            if (additionalObject != null)
            {
                if (string.Equals(e.PropertyName, "Address", StringComparison.OrdinalIgnoreCase))
                {
                    // Assigned before BaseObject so that the custom-symbol check inside the
                    // BaseObject setter sees the new descriptor.
                    Descriptor = additionalObject.Address;
                    BaseObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(Descriptor, false, true);

                    // A second lookup with different options. If it finds a different object than
                    // the base object, that object becomes the additional object; if it finds the
                    // same one, no additional object is kept.
                    var plcObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(Descriptor, false, false);
                    if (plcObject != BaseObject)
                    {
                        AdditionalObject = plcObject;
                    }
                    else
                    {
                        AdditionalObject = null;
                    }
                }
                else if (string.Equals(e.PropertyName, "Symbol", StringComparison.OrdinalIgnoreCase))
                {
                    // do nothing
                }
                else if (string.Equals(e.PropertyName, "Comment", StringComparison.OrdinalIgnoreCase))
                {
                    if (!_isCustomSymbol)
                    {
                        Comment = additionalObject.Comment;
                    }
                }

                // An empty property name means "all properties changed". If the base object can be
                // forced, Force is refreshed.
                if (string.IsNullOrEmpty(e.PropertyName) && _baseObject is IForcableObject)
                {
                    OnCleanPropertyChanged("Force");
                }
            }
        }

        /// <summary>
        /// Losing the additional object detaches and clears both references. Clearing the base
        /// first also removes its handlers.
        /// </summary>
        private void OnAdditionalObjectDisposed(object sender, EventArgs e)
        {
            BaseObject = null;
            AdditionalObject = null;
        }

        /// <summary>
        /// Dispatches on the changed property name. Most names are compared case-insensitively, but
        /// "Force" and "CustomSymbol" need an exact match.
        /// </summary>
        private void OnBaseObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var basePlcObject = sender as BasePlcObject;
            if (basePlcObject != null)
            {
                if (string.Equals(e.PropertyName, "Address", StringComparison.OrdinalIgnoreCase))
                {
                    // Address changes of user function objects are not applied here; their renames
                    // reach listeners through UserFunctionObjectNameChanged instead.
                    if (basePlcObject is UserFunctionObject)
                    {
                        return;
                    }

                    if (!String.IsNullOrEmpty(_descriptor))
                    {
                        // Finds the monitored entry backed by the object that moved, so the old
                        // base variable text can be replaced by the new address in the descriptor.
                        var query = _monitoredObjects.Where(m => m.BaseObject == basePlcObject);
                        if (query.Any())
                        {
                            var movm = query.First();
                            if (movm != null && movm.SimpleOperand != null)
                            {
                                if (movm.SimpleOperand.IsVariable)
                                {
                                    if (basePlcObject is UserDefineFunctionBlock &&
                                        movm.SimpleOperand.OperandType == SimpleOperandType.UserFunctionParamWordBitExtraction)
                                    {
                                        // For a word-bit extraction on a user-defined function
                                        // block, the base variable has the form "A.B", and only
                                        // the instance part "A" is replaced. Any split result
                                        // other than two parts leaves the descriptor unchanged.
                                        var variableParts = movm.SimpleOperand.Variable.BaseVariable.Split(new[] { "." }, StringSplitOptions.None);
                                        if (variableParts != null && variableParts.Count() == 2)
                                        {
                                            // Uses the additional object's address when one
                                            // exists, otherwise the base object's. Replace swaps
                                            // every occurrence of the old text in the descriptor.
                                            Descriptor = _descriptor.Replace(variableParts[0], AdditionalObject == null ? _baseObject.Address : AdditionalObject.Address);
                                        }
                                    }
                                    else
                                    {
                                        // Example: a base variable "OLD" in descriptor "OLD.Q"
                                        // with new address "NEW" gives "NEW.Q".
                                        Descriptor = _descriptor.Replace(movm.SimpleOperand.Variable.BaseVariable, AdditionalObject == null ? _baseObject.Address : AdditionalObject.Address);
                                    }
                                }
                                else if (movm.SimpleOperand.IsFunctionBlock)
                                {
                                    Descriptor = _descriptor.Replace(movm.SimpleOperand.FunctionBlock.BaseVariable, AdditionalObject == null ? _baseObject.Address : AdditionalObject.Address);
                                }
                            }
                        }
                    }
                }
                else if (string.Equals(e.PropertyName, "Symbol", StringComparison.OrdinalIgnoreCase))
                {
                    // Re-resolving the base object also re-syncs the comment through the
                    // BaseObject setter. The symbol is then read from the object table unless a
                    // custom symbol is in use.
                    BaseObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(_descriptor, false, true);
                    if (!_isCustomSymbol)
                    {
                        Symbol = SoMachineBasicContext.Instance.PlcObjects.GetSymbol(_descriptor);
                    }
                }
                else if (string.Equals(e.PropertyName, "Comment", StringComparison.OrdinalIgnoreCase))
                {
                    // An additional object's comment takes precedence, so the base comment is
                    // copied only when there is none.
                    if (AdditionalObject == null && !_isCustomSymbol)
                    {
                        Comment = _baseObject.Comment;
                    }
                }
                else if (string.Equals(e.PropertyName, "Usages", StringComparison.OrdinalIgnoreCase))
                {
                    // Re-checks whether the address is allowed in this rung. Each recognized error
                    // adds its flag while the flags already set remain.
                    var addressIsValid = ValidationService.IsAllowedInProgram(_descriptor, _parentRung);

                    if (addressIsValid == AddressErrorType.DiscretIoMultipleUsage)
                    {
                        ValidationState |= DeviceBasedLadderElementValidationStates.IoAlreadyUsed;
                    }
                    else if (addressIsValid == AddressErrorType.OutOfUdfPouUsing)
                    {
                        ValidationState |= DeviceBasedLadderElementValidationStates.UdfObjectOutOfUdfPouUsingError;
                    }
                    else if (addressIsValid == AddressErrorType.MemoryWordMultiOperandOnlineNotAllocated)
                    {
                        ValidationState |= DeviceBasedLadderElementValidationStates.MemoryWordMultiOperandOnlineNotAllocatedError;
                    }
                    else if (addressIsValid == AddressErrorType.MotionTaskTableMultipleUsage)
                    {
                        ValidationState |= DeviceBasedLadderElementValidationStates.FunctionBlockUsedByMotionTable;
                    }
                    else if (addressIsValid == AddressErrorType.TooMuchUdfbInstance)
                    {
                        ValidationState |= DeviceBasedLadderElementValidationStates.TooMuchUdfbInstanceError;
                    }
                    else if (addressIsValid == AddressErrorType.Allowed)
                    {
                        // An Allowed result clears only these four flags. Flags added by the
                        // branches above, such as IoAlreadyUsed, are not removed here, and results
                        // not listed leave the state unchanged.
                        ValidationState &= ~DeviceBasedLadderElementValidationStates.RisingFallingFunctionnalLevelError;
                        ValidationState &= ~DeviceBasedLadderElementValidationStates.MemoryBitIndexUsingError;
                        ValidationState &= ~DeviceBasedLadderElementValidationStates.FunctionBlockUsedAsLocalFbInstance;
                        ValidationState &= ~DeviceBasedLadderElementValidationStates.ExtentionWithIndexedFunctionBlockDetected;
                    }

                    ServiceLocator.Current.GetInstance<IDebugMessageService>().UpdateLadderMessage(_parentRung, this);
                }
                else if (string.Equals(e.PropertyName, "IsConfigured", StringComparison.OrdinalIgnoreCase))
                {
                    // Only senders that implement IConfigurableObject are handled. Each branch
                    // below replaces the whole state rather than adding a flag.
                    var configureObject = sender as IConfigurableObject;

                    if (configureObject != null)
                    {
                        if (!configureObject.IsConfigured)
                        {
                            // A result of 0 selects the not-configured function block state; any
                            // other result selects IoAlreadyUsed.
                            if (ValidationService.IsAllowedInProgram(_descriptor, _parentRung) == 0)
                            {
                                ValidationState = DeviceBasedLadderElementValidationStates.NotConfiguredFuctionBlock;
                            }
                            else
                            {
                                ValidationState = DeviceBasedLadderElementValidationStates.IoAlreadyUsed;
                            }
                        }
                        else if (_descriptor.EndsWith(".R") || _descriptor.EndsWith(".S"))
                        {
                            // ".R" requires an activated reflex output with index 0 and ".S" one
                            // with index 1. If the sender is not a high speed counter, the
                            // descriptor counts as valid.
                            var highSpeedCounter = sender as HighSpeedCounter;
                            if (highSpeedCounter != null
                                && ((_descriptor.EndsWith(".R") && !(highSpeedCounter).ReflexOutputs.Any(ro => (ro.Index == 0 && ro.Activated)))
                                || (_descriptor.EndsWith(".S") && !(highSpeedCounter).ReflexOutputs.Any(ro => (ro.Index == 1 && ro.Activated)))))
                            {
                                ValidationState = DeviceBasedLadderElementValidationStates.NotConfiguredReflexOutput;
                            }
                            else
                            {
                                ValidationState = DeviceBasedLadderElementValidationStates.Valid;
                            }
                        }
                        else if (_descriptor.EndsWith(".M"))
                        {
                            // A ".M" descriptor is only valid on a high speed counter configured
                            // as a frequency meter.
                            var highSpeedCounter = sender as HighSpeedCounter;
                            if (highSpeedCounter != null && highSpeedCounter.Type != HscTypeEnum.Frequency)
                            {
                                ValidationState = DeviceBasedLadderElementValidationStates.OnlyForFrequencyMeter;
                            }
                            else
                            {
                                ValidationState = DeviceBasedLadderElementValidationStates.Valid;
                            }
                        }
                        else
                        {
                            // For PTO function blocks, use by the motion task table is reported.
                            // Any other configured object counts as valid.
                            var ptoFunctionBlock = sender as PtoFunctionBlockBase;
                            if (ptoFunctionBlock != null)
                            {
                                if (ValidationService.IsUsedByMotionTaskTable(ptoFunctionBlock, _descriptor))
                                {
                                    ValidationState = DeviceBasedLadderElementValidationStates.FunctionBlockUsedByMotionTable;
                                }
                                else
                                {
                                    ValidationState = DeviceBasedLadderElementValidationStates.Valid;
                                }
                            }
                            else
                            {
                                ValidationState = DeviceBasedLadderElementValidationStates.Valid;
                            }
                        }
                        ServiceLocator.Current.GetInstance<IDebugMessageService>().UpdateLadderMessage(_parentRung, this);
                    }
                }
                else if (string.Equals(e.PropertyName, "Defined", StringComparison.OrdinalIgnoreCase))
                {
                    // Grafcet steps report whether they are defined, and an undefined step marks
                    // the descriptor as naming a missing step.
                    var configureObject = sender as GrafcetStep;

                    if (configureObject != null)
                    {
                        if (!configureObject.Defined)
                        {
                            ValidationState = DeviceBasedLadderElementValidationStates.InexistantGrafcetStep;
                        }
                        else
                        {
                            ValidationState = DeviceBasedLadderElementValidationStates.Valid;
                        }
                        ServiceLocator.Current.GetInstance<IDebugMessageService>().UpdateLadderMessage(_parentRung, this);
                    }
                }
                else if (string.Equals(e.PropertyName, "ReflexOutputs", StringComparison.OrdinalIgnoreCase))
                {
                    // Applies the same index 0 (".R") and index 1 (".S") reflex-output rule as the
                    // IsConfigured branch. Other descriptors ignore this change, and the debug
                    // message is updated only for ".R" and ".S".
                    if (_descriptor.EndsWith(".R") || _descriptor.EndsWith(".S"))
                    {
                        var highSpeedCounter = sender as HighSpeedCounter;
                        if (highSpeedCounter != null
                            && ((_descriptor.EndsWith(".R") && !(highSpeedCounter).ReflexOutputs.Any(ro => (ro.Index == 0 && ro.Activated)))
                            || (_descriptor.EndsWith(".S") && !(highSpeedCounter).ReflexOutputs.Any(ro => (ro.Index == 1 && ro.Activated)))))
                        {
                            ValidationState = DeviceBasedLadderElementValidationStates.NotConfiguredReflexOutput;
                        }
                        else
                        {
                            ValidationState = DeviceBasedLadderElementValidationStates.Valid;
                        }
                        ServiceLocator.Current.GetInstance<IDebugMessageService>().UpdateLadderMessage(_parentRung, this);
                    }
                }
                else if (string.Equals(e.PropertyName, "Type", StringComparison.OrdinalIgnoreCase) &&
                 _descriptor.EndsWith(".M"))
                {
                    var highSpeedCounter = sender as HighSpeedCounter;
                    if (highSpeedCounter != null && highSpeedCounter.Type != HscTypeEnum.Frequency)
                    {
                        ValidationState = DeviceBasedLadderElementValidationStates.OnlyForFrequencyMeter;
                    }
                    else
                    {
                        ValidationState = DeviceBasedLadderElementValidationStates.Valid;
                    }
                    ServiceLocator.Current.GetInstance<IDebugMessageService>().UpdateLadderMessage(_parentRung, this);
                }
                else if (string.Equals(e.PropertyName, "Force"))
                {
                    OnCleanPropertyChanged("Force");
                }
                else if (string.Equals(e.PropertyName, "CustomSymbol"))
                {
                    // Re-evaluated because a custom symbol may have been attached to or removed
                    // from this descriptor.
                    CheckCustomSymbol();
                    OnCleanPropertyChanged("CustomSymbol");
                }

                // An empty property name means "all properties changed", so Force is refreshed
                // when the base object can be forced.
                if (string.IsNullOrEmpty(e.PropertyName) && _baseObject is IForcableObject)
                {
                    OnCleanPropertyChanged("Force");
                }
            }
        }

        /// <summary>
        /// Marks the descriptor obsolete, replacing every other flag. If an additional object still
        /// exists, the disposed base object stays referenced, and the additional object's own
        /// disposal clears both.
        /// </summary>
        private void OnBaseObjectDisposed(object sender, EventArgs e)
        {
            ValidationState = DeviceBasedLadderElementValidationStates.ObsoleteDescriptor;
            ServiceLocator.Current.GetInstance<IDebugMessageService>().UpdateLadderMessage(_parentRung, this);

            if (AdditionalObject == null)
            {
                BaseObject = null;
            }
        }

        /// <summary>
        /// Called when the name of a user function object changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="UserFunctionObjectNameEventArgs"/> instance containing the event data.</param>
        private void OnUserFunctionObjectNameChanged(object sender, UserFunctionObjectNameEventArgs e)
        {
            // Re-raises the event with this view model as sender and the original event data, and
            // only when someone is listening.
            var userFunctionObject = sender as UserFunctionObject;
            if (userFunctionObject != null && UserFunctionObjectNameChanged != null)
            {
                UserFunctionObjectNameChanged(this, e);
            }
        }
    }
}
