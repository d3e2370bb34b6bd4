using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Monitoring;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.UserFunctionObjectsRelations;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring
{
    /// <summary>
    /// Encapsulates a monitored variable or a monitored function block for the watch list
    /// Only one BasePlcObject is stored here.
    /// For monitoring global variables of an array element through an index,
    /// a BasePlcObject is used in combination with a reference on the ArrayPlcObject.
    /// Event the Index variable is registered for PropertyChanged.
    /// </summary>
    public class MonitoredObjectViewModel : DirtyViewModelBase, IReleaseEvent
    {
        private const string ConstantValueBinding = "DisplayedExpression";
        private readonly OperandVariable _operandVariable;
        private readonly OperandFunctionBlock _operandFunctionBlock;
        private readonly SimpleOperand _simpleOperand;
        private readonly IRungController _parentRung;
        private BasePlcObject _baseObject;
        private readonly BasePlcObject _baseVariablePlcObject;
        private readonly IWritableValue<ushort> _unsignedWordindexVariablePlcObject;
        private readonly IWritableValue<short> _signedWordIndexVariablePlcObject;
        private readonly bool _isDigital;
        private readonly bool _isFbEnumeration;
        private readonly bool _isAnalog;
        private string _valueBindingName;
        private readonly string _expression;
        private readonly bool _isMonitored;


        /// <summary>
        /// Addresses to add to the usages
        /// </summary>
        public IEnumerable<string> Addresses
        {
            get
            {
                // The list depends on the operand's shape: a range contributes only its simple
                // operand, an indexed element contributes both the array base and the index
                // variable, and anything else contributes its own text.
                List<string> returnValue = new List<string>();
                if (_operandVariable != null)
                {
                    if (_operandVariable.IsRange)
                    {
                        if (_simpleOperand != null)
                        {
                            returnValue.Add(_simpleOperand.ToString(false));
                        }
                    }
                    else if (_operandVariable.IsIndex)
                    {
                        returnValue.Add(_operandVariable.BaseVariable);
                        returnValue.Add(_operandVariable.Index);
                    }
                    else
                    {
                        returnValue.Add(_operandVariable.ToString());
                    }
                }
                // A function block operand is appended after any variable addresses, so a view
                // model holding both yields both.
                if (_operandFunctionBlock != null)
                {
                    returnValue.Add(_operandFunctionBlock.ToString());
                }

                return returnValue;
            }
        }

        /// <summary>
        /// Simple operand information of an expression
        /// </summary>
        public SimpleOperand SimpleOperand
        {
            get
            {
                return _simpleOperand;
            }
        }

        /// <summary>
        /// Name of the property of the object that should be monitored
        /// </summary>
        public string ValueBindingName
        {
            get { return _valueBindingName; }
            // The setter only assigns when a binding name already exists, so on an instance built
            // with a null binding name later updates are silently dropped and no change is raised.
            private set
            {
                if (_valueBindingName != null)
                {
                    _valueBindingName = value;
                    OnPropertyChanged(() => ValueBindingName);
                }
            }
        }

        /// <summary>
        /// Is it constant value or not
        /// </summary>
        public bool IsConstant
        {
            // Only the constant constructor sets this binding name, so this is true only for
            // monitored constants.
            get { return (ValueBindingName == ConstantValueBinding); }
        }

        /// <summary>
        /// PlcObject to monitor
        /// </summary>
        public BasePlcObject BaseObject
        {
            get { return _baseObject; }
            private set
            {
                if (_baseObject != value)
                {
                    _baseObject = value;
                    OnPropertyChanged(() => BaseObject);
                }
            }
        }

        /// <summary>
        /// PlcObject of the IndexVariable
        /// </summary>
        public BasePlcObject IndexVariablePlcObject
        {
            get
            {
                // The unsigned index is checked first, so if an index object implemented both
                // interfaces it would be reported through the unsigned reference.
                if (_unsignedWordindexVariablePlcObject != null)
                {
                    return _unsignedWordindexVariablePlcObject as BasePlcObject;
                }
                if (_signedWordIndexVariablePlcObject != null)
                {
                    return _signedWordIndexVariablePlcObject as BasePlcObject;
                }
                return null;
            }
        }

        /// <summary>
        /// Force value applied to the object expression
        /// </summary>
        public ForceIoEnum Force
        {
            get
            {
                // Objects that cannot be forced report None rather than failing.
                IForcableValue baseObject = _baseObject as IForcableValue;
                if (baseObject != null)
                {
                    return baseObject.Force;
                }
                return ForceIoEnum.None;
            }
        }

        /// <summary>
        /// Expression to monitor
        /// </summary>
        public string Expression
        {
            get
            {
                return _expression;
            }
        }

        /// <summary>
        /// Expression being displayed in users format
        /// </summary>
        public string DisplayedExpression
        {
            get;
            private set;
        }

        /// <summary>
        /// Is the monitored object discrete
        /// </summary>
        public bool IsDigital
        {
            get { return _isDigital; }
        }

        /// <summary>
        /// Is the monitored object Analog.
        /// </summary>
        public bool IsAnalog
        {
            get { return _isAnalog; }

        }

        /// <summary>
        /// Is the monitored object a variable of type fb_enumeration
        /// </summary>
        public bool IsFbEnumeration
        {
            get { return _isFbEnumeration; }

        }

        /// <summary>
        /// Operand Variable
        /// </summary>
        public OperandVariable OperandVariable
        {
            get
            {
                return _operandVariable;
            }
        }

        /// <summary>
        /// IsMonitored
        /// </summary>
        public bool IsMonitored
        {
            get
            {
                return _isMonitored;
            }
        }

        #region Init

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentRung">Parent rung.</param>
        /// <param name="baseObject">PlcObject to monitor</param>
        /// <param name="expression">Expression to monitor</param>
        /// <param name="operandVariable">OperandVariable representing the monitored object</param>
        /// <param name="isMonitored">IsMonitored</param>
        public MonitoredObjectViewModel(IRungController parentRung, BasePlcObject baseObject, string expression, OperandVariable operandVariable, bool isMonitored)
            : this(parentRung, baseObject, expression, isMonitored)
        {
            _operandVariable = operandVariable;
        }

        /// <summary>
        /// Constructor to use when BaseObject is an array element (with an array or a variable as index)
        /// </summary>
        /// <param name="parentRung">Parent rung.</param>
        /// <param name="expression">Expression to monitor</param>
        /// <param name="operandVariable">OperandVariable representing the monitored object</param>
        /// <param name="isMonitored">IsMonitored</param>
        public MonitoredObjectViewModel(IRungController parentRung, string expression, OperandVariable operandVariable, bool isMonitored)
            : this(parentRung, null, expression, operandVariable, isMonitored)
        {
            //Compute discrete or analog
            _isDigital = MonitoringHelper.IsDiscrete(operandVariable.BaseVariable);
            _isAnalog = !_isDigital;

            bool isAddressPresent;
            // Both the array base and the index must resolve to known addresses; otherwise no
            // index subscription is made and the base object stays null until a reconnect triggers
            // an update.
            if (SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(operandVariable.BaseVariable, out isAddressPresent) &&
                SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(operandVariable.Index, out isAddressPresent))
            {

                _baseVariablePlcObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(operandVariable.BaseVariable);
                // The index is looked up twice, once as an unsigned word and once as a signed
                // word, so whichever type it really is gets subscribed.
                _unsignedWordindexVariablePlcObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(operandVariable.Index) as IWritableValue<ushort>;
                if (_unsignedWordindexVariablePlcObject != null)
                {
                    _unsignedWordindexVariablePlcObject.PropertyChanged += OnIndexVariablePropertyChanged;
                }
                _signedWordIndexVariablePlcObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(operandVariable.Index) as IWritableValue<short>;
                if (_signedWordIndexVariablePlcObject != null)
                {
                    _signedWordIndexVariablePlcObject.PropertyChanged += OnIndexVariablePropertyChanged;
                }
                // Called once here so the element is resolved from the index value present at
                // creation, not only after the first change.
                UpdateBasePlcObject();
            }

            //To monitor online connection and disconnection (update BasePlcObject in case of disconnection)
            SoMachineBasicContext.Instance.ApplicationContext.PropertyChanged += this.OnApplicationContextPropertyChanged;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentRung">Parent rung.</param>
        /// <param name="baseObject">PlcObject to monitor</param>
        /// <param name="expression">Expression to monitor</param>
        /// <param name="operandFunctionBlock">OperandFunctionBlock representing the monitored object</param>
        /// <param name="isMonitored">IsMonitored</param>
        public MonitoredObjectViewModel(IRungController parentRung, BasePlcObject baseObject, string expression, OperandFunctionBlock operandFunctionBlock, bool isMonitored)
            : this(parentRung, baseObject, expression, isMonitored)
        {
            _operandFunctionBlock = operandFunctionBlock;
        }

        private MonitoredObjectViewModel(IRungController parentRung, BasePlcObject baseObject, string expression, bool isMonitored)
        {
            _parentRung = parentRung;
            _simpleOperand = new SimpleOperand(expression);
            _baseObject = baseObject;
            _isMonitored = isMonitored;

            // Force changes are only listened to for forcible objects, so the Force property is
            // refreshed only for those.
            if (_baseObject is IForcableObject)
            {
                _baseObject.PropertyChanged += ForceableBaseObjectOnPropertyChanged;
            }

            // Initialize _expression
            _expression = expression;
            DisplayedExpression = _expression;
            // The binding name comes from the raw expression; UpdateBasePlcObject may later
            // replace it with a BaseObject path.
            _valueBindingName = MonitoringHelper.GetMonitoredPropertyName(_expression);
            _isDigital = MonitoringHelper.IsDiscrete(_expression);
            // Uses the base object, so it must be assigned before this call.
            _isFbEnumeration = IsFunctionBlockEnumeration(_baseObject, _expression);
            // Analog here means neither discrete nor a function block enumeration.
            _isAnalog = (!_isDigital && !_isFbEnumeration);

            var baseObjectAsUDFunction = _baseObject as UserFunctionObject;
            // User function objects are shown in the user's format, which needs the relations of
            // the POU that owns the parent rung.
            if (baseObjectAsUDFunction != null && parentRung != null && parentRung.PouController != null)
            {
                UserFunctionPouRelation udfRelations = ServiceLocator.Current.GetInstance<IUserFunctionObjectsRelation>().GetCurrentPouRelations(parentRung.PouController.Pou.Id, false);
                DisplayedExpression = InstructionValidator.InternalUdfToUserFormat(DisplayedExpression, udfRelations, true);
            }
        }

        /// <summary>
        /// Constructor to use when a constant value is monitored
        /// </summary>
        /// <param name="constant">Constant value to monitor</param>
        public MonitoredObjectViewModel(string constant)
        {
            // The constant path has no rung, operands or subscriptions, so UnsubscribeEvent only
            // detaches from the application context.
            _isMonitored = false;
            _valueBindingName = ConstantValueBinding;
            DisplayedExpression = constant;

        }
        #endregion

        #region Computing Object Type

        /// <summary>
        /// Compute parameter type
        /// </summary>
        /// <param name="baseObject">The plc monitored object</param>
        /// <param name="expression">The monitored expression</param>
        /// <returns>True if the expression is a function block variable of type enumeration</returns>
        private static bool IsFunctionBlockEnumeration(BasePlcObject baseObject, string expression)
        {
            var fbkMonitorable = baseObject as IFunctionBlockMonitorable;
            if (fbkMonitorable == null)
            {
                return false;
            }

            // Strips the "address." prefix to get the parameter name, for example "%TM0.Q" with
            // address "%TM0" gives "Q".
            string fbParameterName = expression.Replace(String.Format("{0}.", baseObject.Address), string.Empty);
            // SingleOrDefault throws if two elements share the name when case is ignored.
            var fbElement = fbkMonitorable.GetMonitorableElements().SingleOrDefault(item => item.VisibleName.Equals(fbParameterName, StringComparison.InvariantCultureIgnoreCase));

            if (fbElement == null)
            {
                return false;
            }

            if (fbElement.KindOf != KindOfFunctionBlockElement.Variable)
            {
                return false;
            }

            //cast in FbParameterElement
            var fbParamElement = fbElement as IFunctionBlockParameterElement;
            return fbParamElement != null && fbParamElement.IsEnumeration; 
        }

        #endregion

        private void ForceableBaseObjectOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var forcableObject = sender as IForcableObject;

            // Only the Force property is forwarded; other changes on the base object are ignored
            // here.
            if (forcableObject != null && e.PropertyName == "Force")
            {
                // OnPropertyChanged("Force") not working in this context because "Force" is encapsulated in IForceable interface
                // So we use a signal to be detected by ForceUsage class and sent to inheriting classes
                OnCleanPropertyChanged("Force");
            }
        }

        /// <summary>
        /// Index variable has changed: update baseObject
        /// </summary>
        private void OnIndexVariablePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var unsignedIndex = sender as IWritableValue<ushort>;
            if (unsignedIndex != null)
            {
                //Check Reset property otherwise update on each notify property
                if (e.PropertyName == unsignedIndex.MonitorableObjectPropertyName || string.IsNullOrEmpty(e.PropertyName))
                {
                    UpdateBasePlcObject();
                }
            }

            var signedIndex = sender as IWritableValue<short>;
            if (signedIndex != null)
            {
                //Check Reset property otherwise update on each notify property
                if (e.PropertyName == signedIndex.MonitorableObjectPropertyName || string.IsNullOrEmpty(e.PropertyName))
                {
                    UpdateBasePlcObject();
                }
            }
        }

        /// <summary>
        /// Update BasePlcObject
        /// </summary>
        private void UpdateBasePlcObject()
        {
            // Tracks whether the object or binding actually changed, so the rung and descriptors
            // are refreshed only when needed.
            bool isMonitorableObjectOrValueChanged = false;

            bool isBaseObjectFound = false;
            if(_baseVariablePlcObject!=null)
            {
                string monitorableObjectPropertyName = string.Empty;
                BasePlcObject baseObjectFound = null;
                // A signed index takes priority over an unsigned one when both were found.
                if (_signedWordIndexVariablePlcObject != null)
                {
                    monitorableObjectPropertyName = _signedWordIndexVariablePlcObject.MonitorableObjectPropertyName;
                    var indexValue = _signedWordIndexVariablePlcObject.Value;
                    if (indexValue != null)
                    {
                        short actualIndexValue = indexValue.GetValueOrDefault();
                        //Compute new address
                        int baseIndexToRemove = _baseVariablePlcObject.Index;
                        // The new index is an offset from the base element; for example base
                        // address "%MW10" with index value 3 becomes "%MW13".
                        int indexToAdd = _baseVariablePlcObject.Index + actualIndexValue;
                        // Replace substitutes every occurrence of the base index digits in the
                        // address, not only the trailing index.
                        String indexedAddress =
                            _baseVariablePlcObject.Address.Replace(baseIndexToRemove.ToString(CultureInfo.CurrentCulture),
                                                                   indexToAdd.ToString(CultureInfo.CurrentCulture));

                        baseObjectFound = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(indexedAddress);
                    }
                }
                else if (_unsignedWordindexVariablePlcObject != null)
                {
                    monitorableObjectPropertyName = _unsignedWordindexVariablePlcObject.MonitorableObjectPropertyName;
                    var indexValue = _unsignedWordindexVariablePlcObject.Value;
                    if (indexValue != null)
                    {
                        ushort actualIndexValue = indexValue.GetValueOrDefault();
                        //Compute new address
                        int baseIndexToRemove = _baseVariablePlcObject.Index;
                        int indexToAdd = _baseVariablePlcObject.Index + actualIndexValue;
                        String indexedAddress =
                            _baseVariablePlcObject.Address.Replace(baseIndexToRemove.ToString(CultureInfo.CurrentCulture),
                                                                   indexToAdd.ToString(CultureInfo.CurrentCulture));

                        baseObjectFound = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(indexedAddress);
                    }
                }

                //We create a new watched object only if the plcObject has been found. 
                //This avoids old PlcObject to remain in listview
                if (baseObjectFound != null)
                {
                    //Update BaseObject : OnPropertyChanged have to be raised
                    isMonitorableObjectOrValueChanged = isMonitorableObjectOrValueChanged || !ReferenceEquals(BaseObject, baseObjectFound);
                    BaseObject = baseObjectFound;

                    //Update ValueBindingName : OnPropertyChanged have to be raised
                    isMonitorableObjectOrValueChanged = isMonitorableObjectOrValueChanged || ValueBindingName != string.Format("BaseObject.{0}", monitorableObjectPropertyName);
                    ValueBindingName = string.Format("BaseObject.{0}", monitorableObjectPropertyName);

                    //MonitoredValue has been set
                    isBaseObjectFound = true;
                }
            }
            // When no element is found, including when the index value is null, the base variable
            // is shown with a non-monitorable value binding.
            if (!isBaseObjectFound)
            {
                //Update BaseObject : OnPropertyChanged have to be raised
                isMonitorableObjectOrValueChanged = isMonitorableObjectOrValueChanged || !ReferenceEquals(BaseObject, _baseVariablePlcObject);
                BaseObject = _baseVariablePlcObject;

                //Update ValueBindingName : OnPropertyChanged have to be raised
                isMonitorableObjectOrValueChanged = isMonitorableObjectOrValueChanged || ValueBindingName != "BaseObject.NonMonitorableValue";
                ValueBindingName = "BaseObject.NonMonitorableValue";
            }

            //Force refresh 
            if (isMonitorableObjectOrValueChanged)
            {
                // Requires a parent rung; the array constructor must not be used with a null rung.
                _parentRung.UpdateMonitoredDescriptors();
                SoMachineBasicContext.Instance.ApplicationContext.RaiseBitIndexedValueChanged();
            }

        }

        /// <summary>
        /// Application context has changed
        /// </summary>
        private void OnApplicationContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reconnecting or disconnecting re-resolves the element so a stale value is not kept.
            if (e.PropertyName == "IsConnected")
            {
                UpdateBasePlcObject();
            }
        }

        /// <summary>
        /// unsubscribe the event for this rung
        /// </summary>
        public void UnsubscribeEvent()
        {
            // Detaches from whichever object is current, which after an index change may differ
            // from the one subscribed in the constructor.
            if (_baseObject != null)
            {
                _baseObject.PropertyChanged -= ForceableBaseObjectOnPropertyChanged;
            }
            if (_unsignedWordindexVariablePlcObject != null)
            {
                _unsignedWordindexVariablePlcObject.PropertyChanged -= OnIndexVariablePropertyChanged;
            }
            if (_signedWordIndexVariablePlcObject != null)
            {
                _signedWordIndexVariablePlcObject.PropertyChanged -= OnIndexVariablePropertyChanged;
            }
            SoMachineBasicContext.Instance.ApplicationContext.PropertyChanged -= this.OnApplicationContextPropertyChanged;
        }
    }
}
