namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Resources;
    using System.Windows.Media;
    using Entities;
    using Entities.PLCObjects;
    using Entities.PLCObjects.FunctionBlocks;
    using Entities.PLCObjects.FunctionBlocks.Pto;
    using Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
    using Entities.PLCObjects.IOObjects.Enums;
    using Entities.PLCObjects.Monitoring;
    using Entities.PLCObjects.SimpleObjects;
    using Entities.Program;
    using Entities.Program.Pou.UserFunction;
    using Entities.Program.Pou.UserFunctionBlock;
    using Business.Helpers;
    using Business.ProgramValidation.Enums;
    using CustomerSoftware.Pace.ShellToolkit.ViewModel;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
    using Microsoft.Practices.ServiceLocation;
    using Catalog.BusinessCatalog;
    using Business.Resources;

    /// <summary>
    /// the View Model associated with the WatchListItem class
    /// </summary>
    public class WatchListItemViewModel : ViewModelBase, IReleaseEvent
    {
        #region Fields

        /// <summary>
        /// The watch list item entity wrapped by this view model
        /// </summary>
        private readonly WatchListItemEntity _watchListItemEntity;

        /// <summary>
        /// Type of data reflected by the watch list item
        /// </summary>
        private PlcObjectType _type;

        /// <summary>
        /// Indicate if the current item is editable in the watch list or not (range of words only imply inEditable item)
        /// </summary>
        private bool _isEditable;

        /// <summary>
        /// The determined name of the value, which can be substituted into the bindings
        /// </summary>
        private string _valueBindingName;

        /// <summary>
        /// Expression typed by the user in "Expression" column
        /// </summary>
        private string _expression;

        /// <summary>
        /// If true, the value will be displayed in red.
        /// </summary>
        private bool _isInvalidValue;

        /// <summary>
        /// If true, the Watch List's row is highlighted.
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// intern field of IsTraced property
        /// </summary>
        private bool _isTraced;

        /// <summary>
        /// intern field of IsTraceEnabled property
        /// property exposes the good state of the CanAddToScanList.
        /// (to avoid datagrid update when permission for CanAddToScanList changes)
        /// </summary>
        private bool _isTraceEnabled;

        /// <summary>
        /// BasePlcObject the WatchListItem binds to
        /// </summary>
        private BasePlcObject _baseObject;

        /// <summary>
        /// userfunctionblock container of the baseObject
        /// </summary>
        private UserFunctionBlockPou _userFunctionBlockPou;

        /// <summary>
        /// Display mode for the value of the watch list item
        /// </summary>
        private ValueRepresentationTypeEnum _valueRepresentation;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the actual watchlist item
        /// </summary>
        public WatchListItemEntity WatchListItemEntity
        {
            get
            {
                return _watchListItemEntity;
            }
        }

        /// <summary>
        /// Gets or sets the IsSelected
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }

            set
            {
                _isSelected = value;
                this.OnPropertyChanged("IsSelected");
                this.OnPropertyChanged("TextColor");
            }
        }

        /// <summary>
        /// Gets the text color to be used
        /// </summary>
        public Brush TextColor
        {
            get
            {
                var color = Colors.Black;
                // Red takes precedence over the selection colour, so an invalid value stays
                // visible on a highlighted row.
                if (IsInvalidValue)
                {
                    color = Colors.Red;
                }
                else if (IsSelected)
                {
                    color = Colors.White;
                }
                // A new brush is created on every read. TextColor notifications therefore always
                // hand the view a fresh instance.
                return new SolidColorBrush(color);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is visible.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return true; // no possibility to invisible the item at this time
            }
        }

        /// <summary>
        /// Gets a value indicating whether the expression is valid or not
        /// Note: a general programming object can still be valid even if not found by BasePlcObject.
        ///       (f.i.: IX5.0)
        ///       unable to monitor current catch normal case.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (_baseObject == null)
                {
                    return false;
                }

                // While not synchronized with the PLC, any resolved object counts as valid.
                // Scan-list capability and runtime value status are only checked online.
                if (SoMachineBasicContext.Instance.ApplicationContext.IsSyncWithPlc == false)
                {
                    return true;
                }

                // Online, the item must be scannable, have no invalid value status, and have a
                // displayable configuration.
                return CanAddToScanList && !IsInvalidValue && this._displayValue;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [able to watch] or not.
        /// </summary>
        public bool CanAddToScanList
        {
            get
            {
                if (_baseObject != null)
                {
                    // a valid base object can still be invalid...
                    // it is the case for the investigator work (must be able to set a breakpoint)

                    var monitorable = _baseObject as IMonitorableObject2;
                    if (monitorable != null)
                    {
                        return monitorable.CanBeMonitored;
                    }

                    var udf = _baseObject as UserFunctionObject;
                    // A user function object without a compiled address cannot be scanned. Any
                    // other object that is not IMonitorableObject2 always can.
                    return udf == null || !string.IsNullOrEmpty(udf.CompiledAddress);
                }

                return false;
            }
        }

        private bool _displayValue = true;
        /// <summary>
        /// Gets or sets a value indicating whether the item's value should be displayed.
        /// </summary>
        public bool DisplayValue
        {
            get
            {
                return this._displayValue;
            }

            set
            {
                if (this._displayValue != value)
                {
                    this._displayValue = value;
                    if (!_displayValue)
                    {
                        // Hiding the value also disables tracing. Turning it back on does not
                        // re-enable tracing.
                        IsTraceEnabled = false;
                    }
                    this.OnPropertyChanged("DisplayValue");
                    this.OnPropertyChanged("IsValid");
                    this.OnPropertyChanged("CanEdit");
                }
            }
        }

        /// <summary>
        /// Gets the type of data reflected by the watch list item
        /// </summary>
        public PlcObjectType Type
        {
            get { return _type; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is editable.
        /// </summary>
        public bool IsEditable
        {
            get { return _isEditable; }

            private set
            {
                if (_isEditable != value)
                {
                    _isEditable = value;

                    OnPropertyChanged("IsEditable");
                    OnPropertyChanged("CanEdit");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can edit.
        /// </summary>
        public bool CanEdit
        {
            get
            {
                return _isEditable && IsValid;
            }
        }

        /// <summary>
        /// Gets a value indicating whether exchanged variable can be unforced or not.
        /// </summary>
        public bool CanForce
        {
            get
            {
                return IsValid && _baseObject is IForcableObject && ((IForcableObject)_baseObject).CanForce;
            }
        }

        /// <summary>
        /// Gets or sets Force property of the IForcableValue interface, when normal variable/IO
        /// </summary>
        public ForceIoEnum Force
        {
            get
            {
                //Normal Variable/IO 
                IForcableValue forcableVariable = _baseObject as IForcableValue;
                if (forcableVariable != null)
                {
                    return forcableVariable.Force;
                }

                return ForceIoEnum.NotForced;
            }

            set
            {
                //Normal Variable/IO 
                IForcableValue forcableVariable = _baseObject as IForcableValue;
                if (forcableVariable != null)
                {
                    forcableVariable.Force = value;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is used.
        /// </summary>
        public bool Used
        {
            get
            {
                var address = PlcObjects.ConvertInstructionFromBusCoupler(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject, _expression);
                return SoMachineBasicContext.Instance.PlcObjects.IsAddressUsed(address);
            }
        }

        /// <summary>
        /// Gets the name of the value, which can be substituted into the bindings
        /// </summary>
        public string ValueBindingName
        {
            get { return _valueBindingName; }
        }

        /// <summary>
        /// Gets the BasePlcObject, which is actual data source
        /// </summary>
        public BasePlcObject BaseObject
        {
            get
            {
                return _baseObject;
            }

            private set
            {
                // Reference comparison only. Assigning the same object again raises no
                // notifications and leaves DisplayValue untouched.
                if (_baseObject != value)
                {
                    //unsubscribe property changed handler
                    this.UnsubscribeBasePlcObjectHandlers();

                    // GetMonitoredObject also drops and re-subscribes the user function block POU
                    // handler. It must run between unsubscribing the old object and subscribing
                    // the new one, so handlers are never left on a replaced object.
                    _baseObject = this.GetMonitoredObject(value); ;

                    //subscribe on the new base object
                    this.SubscribeBasePlcObjectHandlers();

                    // This goes through the DisplayValue setter on purpose. An invalid
                    // configuration also switches tracing off there.
                    DisplayValue = IsValidConfiguration();

                    this.OnPropertyChanged("BaseObject");
                    this.OnPropertyChanged("CanForce");
                    this.OnPropertyChanged("Force");
                    this.OnPropertyChanged("IsValid");
                    this.OnPropertyChanged("CanAddToScanList");
                    this.OnPropertyChanged("CanEdit");
                    this.OnPropertyChanged("IsTraceEnabled");
                    this.OnPropertyChanged("Symbol");
                    this.OnPropertyChanged("Comment");
                    this.OnPropertyChanged("Used");
                }
            }
        }

        /// <summary>
        /// Returns the name of the PLC object might be related to the value
        /// </summary>
        public string Symbol
        {
            get { return SoMachineBasicContext.Instance.PlcObjects.GetSymbol(_expression); }
        }

        /// <summary>
        /// Returns the comment of the PLC object might be related to the value
        /// </summary>
        public string Comment
        {
            get
            {
                return SoMachineBasicContext.Instance.PlcObjects.GetComment(_expression);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is invalid].
        /// </summary>
        public bool IsInvalidValue
        {
            get
            {
                return _isInvalidValue;
            }

            set
            {
                if (_isInvalidValue != value)
                {
                    _isInvalidValue = value;
                    this.OnPropertyChanged("TextColor");
                }
            }
        }

        /// <summary>
        /// Represents expression typed by the user in "Expression" column
        /// </summary>
        public string Expression
        {
            get
            {
                return _expression;
            }

            set
            {
                // Particular case for Dynamic Configuration creation
                // In this scenario, Expression is set a first time with the Dynamic Configuration name
                // and a second time with the Dynamic Configuration generated address.
                // This allow to bind the Dynamic Configuration creation to the GUI.
                if (string.IsNullOrEmpty(value))
                {
                    this.OnPropertyChanged("Expression");

                    return;
                }

                // Comparison happens before trimming and upper-casing, so a value differing only
                // in case or spacing still reinitializes the item.
                if (_expression != value)
                {
                    UnsubscribeBasePlcObjectHandlers();
                    _baseObject = null;

                    // The value is trimmed and upper-cased before it is stored, so every later
                    // comparison against _expression (parameter lists, value status events, symbol
                    // lookup) sees the normalized form. The constructor upper-cases the stored
                    // address but does not trim it.
                    _expression = value.Trim().ToUpperInvariant();
                    // Unhook before writing Address. Otherwise the entity's Address notification
                    // would come back through OnWatchListItemEntityPropertyChanged into this
                    // setter while it is still running.
                    _watchListItemEntity.PropertyChanged -= this.OnWatchListItemEntityPropertyChanged;
                    try
                    {
                        _watchListItemEntity.Address = PlcObjects.ConvertInstructionFromBusCoupler(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject, _expression);
                    }
                    finally
                    {
                        // Re-attach only after Address is set, so later address changes made directly
                        // on the entity still reach this view model.
                        _watchListItemEntity.PropertyChanged += this.OnWatchListItemEntityPropertyChanged;
                    }
                    // Initialize must run after _expression and the entity address are updated. It
                    // resolves the base object, type and representation from the new expression.
                    this.Initialize();

                    this.OnPropertyChanged("Expression");
                    this.OnPropertyChanged("IsEditable");
                    this.OnPropertyChanged("CanForce");
                    this.OnPropertyChanged("Force");
                    this.OnPropertyChanged("ValueBindingName");
                    this.OnPropertyChanged("IsRange");
                    this.OnPropertyChanged("Type");
                    this.OnPropertyChanged("ValueRepresentation");
                    this.OnPropertyChanged("BaseObject");
                    this.OnPropertyChanged("IsValid");
                    this.OnPropertyChanged("TextColor");
                    this.OnPropertyChanged("DisplayValue");
                    this.OnPropertyChanged("CanAddToScanList");
                    this.OnPropertyChanged("CanEdit");
                    this.OnPropertyChanged("EnumerationValues");
                    this.OnPropertyChanged("Symbol");
                    this.OnPropertyChanged("Comment");
                    this.OnPropertyChanged("Used");
                }
            }
        }

        /// <summary>
        /// Gets the type of the Expression.
        /// Note : Invalid Expression has as type SimpleOperandType.None
        /// </summary>
        public SimpleOperandType ExpressionType
        {
            get
            {
                string address;

                try
                {
                    address = PlcObjects.ConvertInstructionFromBusCoupler(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject, _expression);
                }
                catch (Exception)
                {
                    return SimpleOperandType.None;
                }

                return OperandTypeHelpers.ItsOperandType(address);
            }
        }

        /// <summary>
        /// Gets or sets the type of the value representation.
        /// </summary>
        public ValueRepresentationTypeEnum ValueRepresentation
        {
            get { return _valueRepresentation; }

            set
            {
                if (_valueRepresentation != value)
                {
                    _valueRepresentation = value;
                    _watchListItemEntity.ValueRepresentation = _valueRepresentation;

                    OnPropertyChanged("ValueRepresentation");
                }
            }
        }

        /// <summary>
        /// Indicates that state of x/y(S) trace
        /// </summary>
        public bool IsTraced
        {
            get
            {
                return _isTraced;
            }

            set
            {
                if (_isTraced != value)
                {
                    _isTraced = value;
                    _watchListItemEntity.IsTraced = value;

                    this.OnPropertyChanged("IsTraced");
                }
            }
        }

        /// <summary>
        /// Indicates that x/y/S button can be published in UI.
        /// Note: Not able to remove from the watch list or click -> can only read it.
        /// </summary>
        public bool IsTraceEnabled
        {
            get
            {
                return _isTraceEnabled;
            }

            set
            {
                // Changes are ignored while the value is flagged invalid. Enabling also requires a
                // scannable, displayed item, but disabling an enabled item is always accepted.
                if (_isTraceEnabled != value && !IsInvalidValue)
                {
                    if ((CanAddToScanList && _displayValue) || _isTraceEnabled)
                    {
                        _isTraceEnabled = value;
                        this.OnPropertyChanged("IsTraceEnabled");
                    }
                }
            }
        }

        private readonly ObservableCollection<Enum> _enumerationValues = new ObservableCollection<Enum>();
        /// <summary>
        /// Gets the <see cref="Enum"/> values when type is enumeration.
        /// </summary>
        /// <value>
        /// The enumeration values; otherwise <see langword="null"/>
        /// </value>
        public ObservableCollection<Enum> EnumerationValues
        {
            get
            {
                return _enumerationValues;
            }
        }

        /// <summary>
        /// To be valid the value needs to have to correct underlying enumeration type, and it must exist inside it.
        /// </summary>
        public bool IsValidEnumValue
        {
            get
            {
                var baseObject = BaseObject as IFunctionBlock;
                if (baseObject != null)
                {
                    // The binding name carries a "BaseObject." prefix that the parameter's runtime
                    // property name lacks, so it is stripped before comparing. SingleOrDefault
                    // throws if two enumeration parameters match.
                    var parameter = baseObject.Parameters.Cast<IFunctionBlockParameterElement>().SingleOrDefault(item => item.RuntimeValuePropertyName == ValueBindingName.Replace("BaseObject.", String.Empty)
                                                                                                                         && item.IsEnumeration);
                    if (parameter != null)
                    {
                        // get the type of the enumeration
                        if (!SoMachineBasicContext.Instance.ApplicationContext.IsSyncWithPlc && parameter.RuntimeValue == null)
                        {
                            return true;
                        }

                        if (parameter.RuntimeValue != null)
                        {
                            var valueType = parameter.RuntimeValue.GetType();
                            // Online, the value must be an enum instance whose value is a defined
                            // member. A raw integer or undefined member fails.
                            return valueType.IsEnum && Enum.IsDefined(valueType, parameter.RuntimeValue);
                        }
                    }
                }

                return false;
            }
        }

        public string UnexpectedEnumValueErrorMessage
        {
            get
            {
                if (!IsValidEnumValue)
                {
                    var baseObject = BaseObject as IFunctionBlock;
                    if (baseObject != null)
                    {
                        var parameter = baseObject.Parameters.Cast<IFunctionBlockParameterElement>().SingleOrDefault(item => item.RuntimeValuePropertyName == ValueBindingName.Replace("BaseObject.", String.Empty)
                                                                                                                             && item.IsEnumeration);
                        if (parameter != null)
                        {
                            // The message is built only for a matching enumeration parameter. Any
                            // other invalid case returns the empty string.
                            return string.Format(LocalizationResources.UndefinedMonitoredValueForEnum, parameter.RuntimeValue);
                        }
                    }
                }

                return String.Empty;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="WatchListItemViewModel"/> class.
        /// </summary>
        /// <param name="watchListItemEntity">base entity to wrap</param>
        public WatchListItemViewModel(WatchListItemEntity watchListItemEntity)
        {
            _watchListItemEntity = watchListItemEntity;

            // The argument is stored before the check, but an exception here means no instance
            // escapes, so this is harmless.
            if (_watchListItemEntity == null)
            {
                throw new ArgumentNullException("watchListItemEntity");
            }

            _watchListItemEntity.PropertyChanged += this.OnWatchListItemEntityPropertyChanged;

            _expression = string.IsNullOrEmpty(_watchListItemEntity.Address) ? string.Empty : _watchListItemEntity.Address.ToUpperInvariant();

            this.Initialize();

            _isTraced = _watchListItemEntity.IsTraced;
            // Computed after Initialize, because CanAddToScanList, IsInvalidValue and
            // _displayValue all depend on the resolved object.
            _isTraceEnabled = CanAddToScanList && !IsInvalidValue && _displayValue;

            // These are long-lived context events. UnsubscribeEvent must be called when the row is
            // removed, or these subscriptions keep the view model reachable.
            SoMachineBasicContext.Instance.ApplicationContext.PropertyChanged += this.ApplicationContextOnPropertyChanged;
            SoMachineBasicContext.Instance.PlcObjects.BaseEntityCollectionChanged += this.OnBaseEntityCollectionChanged;
        }

        /// <summary>
        /// Revalidates the value of the BaseObject. This will be called when the software configuration has changed.
        /// </summary>
        public void Validate()
        {
            // Only unresolved items are revalidated. An item already bound to an object keeps it.
            if (_baseObject == null)
            {
                string address;

                try
                {
                    // A conversion failure means the bus coupler form cannot be mapped. The lookup
                    // then falls back to the raw expression.
                    address = PlcObjects.ConvertInstructionFromBusCoupler(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject, _expression);

                }
                catch (Exception)
                {
                    // Invalid address (not existing on prog)
                    this.BaseObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(_expression, true, true);
                    return;
                }

                if (SoMachineBasicContext.Instance.PlcObjects.ContainsSymbol(address))
                {
                    // A symbol is replaced by its address through the Expression setter, which
                    // reinitializes the whole item. Nothing more is needed here.
                    Expression = SoMachineBasicContext.Instance.PlcObjects.GetAddress(PlcObjects.ConvertInstructionFromBusCoupler(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject, _expression));
                    return;
                }
                
                this.BaseObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(_expression, true, true);
            }
        }

        private void Initialize()
        {
            // The field is written directly, not through the setter. Resetting to true here raises
            // no notification and does not touch IsTraceEnabled; the BaseObject setter below
            // recomputes it.
            _displayValue = true;
            IsInvalidValue = false;

            string address = _expression;

            try
            {
                // A failed conversion is swallowed, so the binding name is built from the raw
                // expression instead.
                address = PlcObjects.ConvertInstructionFromBusCoupler(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject, _expression);
            }
            catch (Exception)
            {
            }

            _valueBindingName = MonitoringHelper.GetMonitoredPropertyName(address);

            // If the resolved object is the same instance as before, the BaseObject setter does
            // nothing, and DisplayValue stays at the true set above.
            this.BaseObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(_expression, false, true);

            var allValueRepresentations = new Dictionary<PlcObjectType, List<ValueRepresentationTypeEnum>>
                {
                    { PlcObjectType.Analog, new List<ValueRepresentationTypeEnum> { ValueRepresentationTypeEnum.Floating, ValueRepresentationTypeEnum.Signed, ValueRepresentationTypeEnum.Unsigned, ValueRepresentationTypeEnum.Hexadecimal } },
                    { PlcObjectType.Discrete, new List<ValueRepresentationTypeEnum> { ValueRepresentationTypeEnum.TrueFalse, ValueRepresentationTypeEnum.HighLow } },
                    { PlcObjectType.Enumeration, new List<ValueRepresentationTypeEnum> { ValueRepresentationTypeEnum.Enumeration } }
                };
            var representationWanted = ValueRepresentationTypeEnum.Unsigned;

            // Default for anything not detected below is an analog value shown as Unsigned.
            _type = PlcObjectType.Analog;
            //discrete input/output and user function block input/output
            if (MonitoringHelper.IsDiscrete(address) || SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Any(block => block.OutputObjects.Contains(_baseObject)))
            {
                representationWanted = ValueRepresentationTypeEnum.TrueFalse;
                _type = PlcObjectType.Discrete;
            }
            //function block
            if (_baseObject != null && ExpressionType == SimpleOperandType.GenericFunctionBlock)
            {
                var fb = _baseObject as IFunctionBlockMonitorable;
                if (fb != null)
                {
                    // This removes the "<object address>." prefix to get the parameter name. For
                    // example, with an address "FB1", the expression "FB1.Q" gives "Q".
                    var fbParameterName = _expression.Replace(string.Format("{0}.", _baseObject.Address), string.Empty);
                    // SingleOrDefault throws if two monitorable elements share a visible name
                    // (case-insensitive).
                    var element = fb.GetMonitorableElements().SingleOrDefault(item => item.VisibleName.Equals(fbParameterName, StringComparison.InvariantCultureIgnoreCase));

                    //discrete fb inside a fb
                    if (element != null)
                    {
                        if (element.KindOf == KindOfFunctionBlockElement.Output)
                        {
                            representationWanted = ValueRepresentationTypeEnum.TrueFalse;
                            _type = PlcObjectType.Discrete;
                        }
                        //enumeration fb inside a fb
                        else if (element.KindOf == KindOfFunctionBlockElement.Input)
                        {
                            var fbParameterElement = element as IFunctionBlockParameterElement;

                            if (fbParameterElement != null && fbParameterElement.IsEnumeration)
                            {
                                _type = PlcObjectType.Enumeration;
                                representationWanted = ValueRepresentationTypeEnum.Enumeration;

                                // The list is rebuilt only when the expression resolves to an
                                // enumeration input. Otherwise it keeps whatever values a previous
                                // expression left in it.
                                _enumerationValues.Clear();
                                // Values are taken from the runtime type of the parameter's
                                // current Value, so that Value must not be null here.
                                foreach (Enum item in Enum.GetValues(fbParameterElement.Value.GetType()))
                                {
                                    // CmpfIndex homing is only offered for XIntu controllers.
                                    if (item is HomeMode && (HomeMode) item == HomeMode.CapturedCmpfIndexing &&
                                         !CatalogHelper.IsXintuCpu(SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu.Reference))
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        _enumerationValues.Add(item);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //representation Wanted
            var representations = allValueRepresentations[_type];

            //the stored representation (or the local one when not determined) is not in the list of valid representations for this type of value
            bool representationChanged;
            // The entity's stored representation is only trusted while ValueRepresentationKnown is
            // set. Otherwise both the local and the stored value must fit the new type.
            if (_watchListItemEntity.ValueRepresentationKnown)
            {
                representationChanged = !representations.Contains(_watchListItemEntity.ValueRepresentation);
            }
            else
            {
                representationChanged = !representations.Contains(_valueRepresentation) || !representations.Contains(_watchListItemEntity.ValueRepresentation);
            }

            // A stored representation that does not fit the type (for example Hexadecimal after
            // the item became Discrete) is discarded. The wanted default (TrueFalse) is then
            // written back below.
            if (representationChanged)
            {
                _watchListItemEntity.ValueRepresentationKnown = false;
            }
            else
            {
                //the local representation value is not the same as the representation value in the watchListEntity 
                if (_watchListItemEntity.ValueRepresentationKnown)
                {
                    // The type still fits. Example: the entity knows Hexadecimal for an Analog
                    // item while the local field holds Unsigned, so the local field adopts
                    // Hexadecimal.
                    representationChanged = _valueRepresentation != _watchListItemEntity.ValueRepresentation;
                }
                else
                {
                    // With nothing stored, the wanted default is forced unless the local field and
                    // the entity already both hold it.
                    representationChanged = _valueRepresentation != representationWanted || _watchListItemEntity.ValueRepresentation != _valueRepresentation;
                }
            }

            if (representationChanged)
            {
                //representation already defined in the watchListEntity
                if (_watchListItemEntity.ValueRepresentationKnown == true)
                {
                    _valueRepresentation = _watchListItemEntity.ValueRepresentation;
                }
                else
                {
                    // The wanted default becomes the known representation and is persisted on the
                    // entity, so later reinitializations keep a user's choice of the same type.
                    _valueRepresentation = representationWanted;
                    _watchListItemEntity.ValueRepresentationKnown = true;
                    _watchListItemEntity.ValueRepresentation = _valueRepresentation;
                }
                OnPropertyChanged("ValueRepresentation");
            }

            // Editability is re-evaluated last, from the expression only. It is evaluated again
            // when the PLC sync state changes.
            IsEditable = WatchListHelper.IsValueEditableInWatchList(_expression);
        }

        /// <summary>
        /// Determine the monitored object based on the source object and the pou it is from if it is a userfunctionblock object
        /// </summary>
        /// <param name="initialBaseObject"> the initial source object extract by the plc</param>
        /// <returns> the monitored object</returns>
        private BasePlcObject GetMonitoredObject(BasePlcObject initialBaseObject)
        {
            //unsubscribe previous userfunctionBlockpou
            UnsubscribeUserFunctionBlockPouHandlers();
            _userFunctionBlockPou = null;

            //if the expression is a udfb get the udfb objects else do nothing
            var udfbOrigin = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(_expression, false, true)
                                                             as UserDefineFunctionBlock;
            if (udfbOrigin != null)
            {
                //get the container pou of the udfb and subscribe property changed
                _userFunctionBlockPou = SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.SingleOrDefault(pou => pou.Name.Equals(udfbOrigin.UserDefineFunctionPouName));
                SubscribeUserFunctionBlockPouHandlers();
            }

            //if the object is a udfb instance object, get the right monitored object
            var udfb = initialBaseObject as UserDefineFunctionBlock;
            if (udfb != null)
            {
                // A block instance itself is not monitored directly. The helper resolves the
                // object actually monitored for the expression.
                return MonitoringHelper.GetMonitoredObject(_expression, false);
            }

            return initialBaseObject;
        }

        /// <summary>
        /// Check if the valid config from the current project allows to keep the value
        /// </summary>
        /// <returns>true if the config is ok</returns>
        private bool IsValidConfiguration()
        {
            // float bit extraction and unknown expressions have no value to display
            if (this.ExpressionType == SimpleOperandType.MemoryFloatBitExtraction || this.ExpressionType == 0)
            {
                return false;
            }

            // check object mapping
            var fbwMapping = _baseObject as IDoubleWordFunctionBlock;
            // Double-word function blocks depend on the configuration. The expression's extension
            // must match the block's UseDoubleWord setting.
            if (fbwMapping != null)
            {
                return OperandTypeHelpers.IsFbExtensionCompatibleWithConfig(this.ExpressionType, _expression, fbwMapping.UseDoubleWord);
            }

            // check step activated
            var step = _baseObject as GrafcetStep;
            // A step that is not defined in the configuration has no value to show.
            if (step != null && !step.Defined)
            {
                return false;
            }

            // check if its a valid fb parameter existing
            if (_baseObject != null)
            {
                if (OperandTypeHelpers.IsFunctionBlock(ExpressionType))
                {
                    List<string> parameters = new List<string>();
                    if (ExpressionType == SimpleOperandType.StepCounterFunctionBlock)
                    {
                        // parameters : ET0..ET255 to allow valid value
                        for (int i = 0; i < 256; i++)
                        {
                            parameters.Add(string.Format(CultureInfo.InvariantCulture, "{0}.{1}", _baseObject.Address, i));
                        }
                    }
                    else if (ExpressionType == SimpleOperandType.UserDefineFunctionBlock)
                    {
                        UserDefineFunctionBlock udfbObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(_expression, false, true) as UserDefineFunctionBlock;
                        if (udfbObject != null)
                        {
                            foreach (var udfbParameter in udfbObject.Parameters)
                            {
                                // The first character of the displayed address is dropped to form
                                // the member name after "<block address>.".
                                parameters.Add(string.Format("{0}.{1}", udfbObject.Address, udfbParameter.DisplayedAddress.Substring(1)));
                            }
                            foreach (var udfbVariable in udfbObject.Variables)
                            {
                                parameters.Add(string.Format("{0}.{1}", udfbObject.Address, udfbVariable.DisplayedAddress.Substring(1)));
                            }
                            foreach (var udfbOutput in udfbObject.Outputs)
                            {
                                parameters.Add(string.Format("{0}.{1}", udfbObject.Address, udfbOutput.Name));
                            }
                        }
                    }
                    else
                    {
                        parameters = MonitoringHelper.GetFunctionBlockParameters(_baseObject.Address, false);
                    }
                    // The match is exact and case-sensitive. This works because _expression is
                    // upper-cased, so the generated names must be upper-case too.
                    return parameters.Any(p => string.Equals(p, this._expression, StringComparison.InvariantCulture));
                }
            }

            // Objects that are not function blocks, and unresolved expressions, are treated as
            // displayable.
            return true;
        }

        #region PropertyChangedHandllers

        /// <summary>
        /// Handler of the WatchListItemEntity property changed notifications publishing
        /// </summary>
        /// <param name="sender">the sender object</param>
        /// <param name="e">the event arguments</param>
        private void OnWatchListItemEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var model = sender as WatchListItemEntity;
            if (model != null)
            {
                if (e.PropertyName == "Address")
                {
                    // Routed through the Expression setter, which ignores an empty address and
                    // skips reinitialization when the value is unchanged.
                    this.Expression = model.Address;
                    return;
                }

                if (e.PropertyName == "IsTraced")
                {
                    this.IsTraced = model.IsTraced;
                    return;
                }
                if (e.PropertyName == "ValueRepresentation")
                {
                    this.ValueRepresentation = model.ValueRepresentation;
                }
            }
        }

        private void OnBaseEntityCollectionChanged(object sender, EventArgs e)
        {
            //recalculate the state based on the new basePlcObject
            this.Initialize();
            // The field is written directly to bypass the setter's guards. Otherwise, when the
            // item recovers from an invalid state, tracing could never be switched back on.
            _isTraceEnabled = CanAddToScanList && !IsInvalidValue && _displayValue;
            OnPropertyChanged("IsTraceEnabled");
            
            //force the untrace if the property is changed
            if (!_isTraceEnabled && _isTraced)
            {
                _isTraced = false;
                OnPropertyChanged("IsTraced");
            }
        }

        /// <summary>
        /// Handler that manages application context property
        /// </summary>
        /// <param name="sender">the sender object</param>
        /// <param name="e">the event arguments</param>
        private void ApplicationContextOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Readonly flag will likely change when sync with plc started/ended.
                case "IsSyncWithPlc":
                    {
                        // Editability depends on the sync state, so it is recomputed rather than
                        // only notified.
                        this.IsEditable = WatchListHelper.IsValueEditableInWatchList(_expression);
                        this.OnPropertyChanged("IsTraceEnabled");
                        this.OnPropertyChanged("CanEdit");
                        this.OnPropertyChanged("DisplayValue");
                        this.OnPropertyChanged("IsValid");
                        this.OnPropertyChanged("CanForce");
                        this.OnPropertyChanged("IsValidEnumValue");
                    }

                    break;
                case "IsConnected":
                    // Constants are marked invalid whenever a connection is open and valid again
                    // when it closes.
                    if (BaseObject is ConstantObject)
                    {
                        IsInvalidValue = SoMachineBasicContext.Instance.ApplicationContext.IsConnected;
                    }

                    break;
            }
        }

        /// <summary>
        /// Handler when the baseobject is disposed
        /// </summary>
        /// <param name="sender">the sender object</param>
        /// <param name="e">the event argument</param>
        private void OnBaseObjectDisposed(object sender, EventArgs e)
        {
            // Clearing the object also unsubscribes its handlers. The item then stays unresolved
            // until Validate or Initialize runs again.
            this.BaseObject = null;
        }

        /// <summary>
        /// Handler of the BasePlcObject property changed notifications publishing
        /// </summary>
        /// <param name="sender">the sender object</param>
        /// <param name="e">the event arguments</param>
        private void OnBaseObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //Address change
            //the expression of the watchlist item is change but there is no address change (just a symbol change). => reset of the binding + update of the object
            if (string.Equals(e.PropertyName, "Address", StringComparison.OrdinalIgnoreCase))
            {
                // Dropping the binding unsubscribes from the old object. The expression is
                // resolved again later through Validate.
                this.BaseObject = null;
                return;
            }

            // Used change
            if (string.Equals(e.PropertyName, "Used", StringComparison.OrdinalIgnoreCase) || string.Equals(e.PropertyName, "Symbol", StringComparison.OrdinalIgnoreCase) || string.Equals(e.PropertyName, "Comment", StringComparison.OrdinalIgnoreCase))
            {
                // These names are re-raised unchanged because this view model exposes properties
                // with the same names.
                OnPropertyChanged(e.PropertyName);
                return;
            }


            // config propertyUpdated
            if (string.Equals(e.PropertyName, "UseDoubleWord", StringComparison.OrdinalIgnoreCase) || string.Equals(e.PropertyName, "Defined", StringComparison.OrdinalIgnoreCase))
            {
                // These settings decide IsValidConfiguration, so DisplayValue, and through it
                // tracing, follows them.
                DisplayValue = IsValidConfiguration();
                return;
            }

            // Enumeration value change
            if (e.PropertyName != null && e.PropertyName.Contains("RuntimeValue") && (ValueRepresentation == ValueRepresentationTypeEnum.Enumeration))
            {
                this.OnPropertyChanged("IsValidEnumValue");
                return;
            }

            // Force value change
            if (string.Equals(e.PropertyName, "Force") && _baseObject is IForcableValue)
            {
                OnPropertyChanged("Force");
                return;
            }

            // Custom symbol / comment
            if (string.Equals(e.PropertyName, "CustomSymbol"))
            {
                OnPropertyChanged("Symbol");
                OnPropertyChanged("Comment");
                return;
            }

            // An empty property name means every property may have changed, so the dependent
            // notifications are raised together.
            if (string.IsNullOrEmpty(e.PropertyName))
            {
                if (ValueRepresentation == ValueRepresentationTypeEnum.Enumeration)
                {
                    OnPropertyChanged("IsValidEnumValue");
                }
                if (_baseObject is IForcableValue)
                {
                    OnPropertyChanged("Force");
                }
            }
        }

        /// <summary>
        /// Handler when the value of the base object is changed
        /// </summary>
        /// <param name="sender">the sender object</param>
        /// <param name="e">the event argument</param>
        private void OnBaseObjectValueStatusChanged(object sender, Entities.Events.ValueStatusEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Value))
            {
                // A bit extraction expression (":X") receives the status of its parent object's
                // address as well as its own.
                if (e.Value.Equals(_expression) || (_expression.Contains(":X") && e.Value.Equals(_baseObject.Address)))
                {
                    // An invalid status from the PLC turns the text red and disables editing and
                    // forcing through IsValid.
                    IsInvalidValue = !e.IsValid;
                    this.OnPropertyChanged("IsValid");
                    this.OnPropertyChanged("CanEdit");
                    this.OnPropertyChanged("TextColor");
                    this.OnPropertyChanged("CanForce");
                }
            }
        }

        private void OnUsagesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("CanForce");
            OnPropertyChanged("Force");
        }


        /// <summary>
        /// Unsubscribe of the BasePlcObject handlers notifications publishing
        /// </summary>
        private void UnsubscribeBasePlcObjectHandlers()
        {
            if (_baseObject != null)
            {
                //unsubscribe property changed handler
                _baseObject.PropertyChanged -= this.OnBaseObjectPropertyChanged;

                // unsubscribe disposed notifications
                _baseObject.Disposed -= this.OnBaseObjectDisposed;

                //value status changed
                _baseObject.ValueStatusChanged -= this.OnBaseObjectValueStatusChanged;

                // Usages are only observed for forcable objects, because they change CanForce and
                // Force. The subscribe and unsubscribe code must apply the same test.
                if (_baseObject is IForcableObject)
                {
                    _baseObject.Usages.CollectionChanged -= OnUsagesCollectionChanged;
                }

            }
        }

        /// <summary>
        /// Subscribe the BasePlcObject handlers notifications publishing
        /// </summary>
        private void SubscribeBasePlcObjectHandlers()
        {
            if (_baseObject != null)
            {
                //subscribe on the new base object properties
                _baseObject.PropertyChanged += this.OnBaseObjectPropertyChanged;
                _baseObject.Disposed += this.OnBaseObjectDisposed;
                _baseObject.ValueStatusChanged += this.OnBaseObjectValueStatusChanged;

                if (_baseObject is IForcableObject)
                {
                    _baseObject.Usages.CollectionChanged += OnUsagesCollectionChanged;
                }
            }
        }

        /// <summary>
        /// Unsubscribe the property changingn handler of the userfunctionblockpou
        /// </summary>
        private void UnsubscribeUserFunctionBlockPouHandlers()
        {
            if (_userFunctionBlockPou != null)
            {
                _userFunctionBlockPou.PropertyChanged -= this.OnUserFunctionBlockPouPropertyChanged;
            }
        }

        /// <summary>
        /// Subscribe the property changingn handler of the userfunctionblockpou
        /// </summary>
        private void SubscribeUserFunctionBlockPouHandlers()
        {
            if (_userFunctionBlockPou != null)
            {
                _userFunctionBlockPou.PropertyChanged += this.OnUserFunctionBlockPouPropertyChanged;
            }
        }

        /// <summary>
        /// Handler of the userfunctionblockpou property changed, update the object based on new userfunctionblockpou instances 
        /// </summary>
        /// <param name="sender">the sender object</param>
        /// <param name="e">the event arguments</param>
        private void OnUserFunctionBlockPouPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var pou = sender as UserFunctionBlockPou;
            var udfObject = _baseObject as UserFunctionObject;

            if (pou != null && udfObject != null)
            {
                //object instancied are changed => update the involved objet (maybe deleted or modified)
                if (e.PropertyName == "UserFunctionBlockObjects" && pou.Id == _userFunctionBlockPou.Id)
                {
                    //the expression is an udfb instance
                    var parameters = _expression.Split('.');
                    // An expression without a dot is the block instance itself and is not
                    // re-resolved here. Only the first two dot-separated parts are used.
                    if (parameters.Length > 1) //a/special/ expression is only the udfb instance and the baseobject is the UDFB
                    {
                        string udfbName = parameters[0];
                        string udfObjName = parameters[1];
                        if (!string.IsNullOrEmpty(udfbName) && !string.IsNullOrEmpty(udfObjName))
                        {
                            //find the udfb instance and reflect the change into the baseobject of the watchlist item
                            var udfb = SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.SingleOrDefault(block => block.Address.Equals(udfbName));
                            if (udfb != null)
                            {
                                // Parameters and variables are matched on their displayed address
                                // without its first character. Inputs and outputs are matched on
                                // their name.
                                var parameter = udfb.Parameters.SingleOrDefault(p => udfObjName.Equals(p.DisplayedAddress.Substring(1)));
                                if (parameter != null)
                                {
                                    this.BaseObject = parameter;
                                    return;
                                }

                                var variable = udfb.Variables.SingleOrDefault(v => udfObjName.Equals(v.DisplayedAddress.Substring(1)));
                                if (variable != null)
                                {
                                    this.BaseObject = variable;
                                    return;
                                }

                                var input = udfb.Inputs.SingleOrDefault(p => udfObjName.Equals(p.Name));
                                if (input != null)
                                {
                                    // Inputs are found by name, but the bound object is taken from
                                    // InputObjects. It may be null, which leaves the item
                                    // unresolved.
                                    this.BaseObject = udfb.InputObjects.SingleOrDefault(p => udfObjName.Equals(p.DisplayedAddress.Substring(1)));
                                    return;
                                }

                                var output = udfb.Outputs.SingleOrDefault(p => udfObjName.Equals(p.Name));
                                if (output != null)
                                {
                                    // When no member matches, BaseObject keeps its previous value.
                                    this.BaseObject = udfb.OutputObjects.SingleOrDefault(p => udfObjName.Equals(p.DisplayedAddress.Substring(1)));
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Stop the event monitoring
        /// </summary>
        public void UnsubscribeEvent()
        {
            // unsubscribe watchlist item entity
            this._watchListItemEntity.PropertyChanged -= this.OnWatchListItemEntityPropertyChanged;

            //unsubscribe property changed handler
            UnsubscribeBasePlcObjectHandlers();

            //unsbscribe the collection changed on basePlcObject
            SoMachineBasicContext.Instance.PlcObjects.BaseEntityCollectionChanged -= this.OnBaseEntityCollectionChanged;

            //unsubscribe from the applicationcontext event handler
            SoMachineBasicContext.Instance.ApplicationContext.PropertyChanged -= this.ApplicationContextOnPropertyChanged;
        }
        #endregion
    }
}
