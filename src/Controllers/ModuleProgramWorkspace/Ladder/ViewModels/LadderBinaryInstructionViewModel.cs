/*
 * Keeps the text of a ladder element's multi-operand binary instruction in step with the PLC
 * objects it refers to. AddMonitoredObjects subscribes to property changes on each monitored
 * object's base object, and also on the object freshly resolved from its expression when that is a
 * different instance. ClearMonitoredObjects removes these subscriptions. When a watched object's
 * Address changes, OnBaseObjectPropertyChanged rewrites the instruction text with the new address
 * and passes the result to the overridable UpdateBinaryInstruction. When _register is set, the
 * constructor registers the element with the usages service and Dispose unregisters it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Microsoft.Practices.ServiceLocation;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Usages;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;

using LadderEntity = JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderEntity;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels
{
    public abstract class LadderBinaryInstructionViewModel:LadderElementViewModel,
        LadderILViewModelBase.IMonitoringViewModelBase,
        LadderILViewModelBase.IMultiOperandBinaryInstructions
    {
        #region Fields

        /// <summary>
        /// Index-aligned with _additionalMonitoredObjectsDict: entry i of each list describes the
        /// same operand, and the handler reads both lists by the same index.
        /// </summary>
        private readonly List<MonitoredObjectViewModel> _monitoredObjects;

        /// <summary>
        /// A list despite its name, holding one entry per monitored object. The entry is the
        /// separately resolved object, or null when resolution returned the monitored object's own
        /// BaseObject.
        /// </summary>
        private readonly List<BasePlcObject> _additionalMonitoredObjectsDict;

        private List<BinaryInstruction> _binaryInstruction;

        /// <summary>
        /// Backing field for SubscribeMonitoredObjects; it is false until the constructor sets it.
        /// </summary>
        private bool _subscribeMonitoredObjects;

        #endregion

        #region Events

        /// <summary>
        /// Re-raised with this view model as the sender when a monitored user function object
        /// reports a name change.
        /// </summary>
        public event EventHandler<UserFunctionObjectNameEventArgs> UserFunctionObjectNameChanged;

        #endregion

        public IEnumerable<MonitoredObjectViewModel> MonitoredObjects
        {
            get { return _monitoredObjects; }
        }

        /// <summary>
        /// True after construction or AddMonitoredObjects, and false once ClearMonitoredObjects
        /// starts. Switching it to true also raises a change for MonitoredObjects, so bindings read
        /// the list again.
        /// </summary>
        public bool SubscribeMonitoredObjects
        {
            get { return _subscribeMonitoredObjects; }
            private set
            {
                if (_subscribeMonitoredObjects != value)
                {
                    _subscribeMonitoredObjects = value;
                    OnPropertyChanged("SubscribeMonitoredObjects");
                    if (_subscribeMonitoredObjects)
                        OnPropertyChanged("MonitoredObjects");
                }
            }
        }

        /// <summary>
        /// The setter raises no property change, so derived classes that assign it must notify on
        /// their own.
        /// </summary>
        public List<BinaryInstruction> BinaryInstruction
        {
            get { return _binaryInstruction; }
            protected set
            {
                _binaryInstruction = value;
            }
        }

        /// <summary>
        /// Reads the user setting on every get; SmartCodingAwaken raises a change so bindings pick
        /// up a new value.
        /// </summary>
        public bool DisplaySmartCodingTooltip
        {
            get { return UserDataHelper.RetrieveSmartCodingTooltipHelper(); }
        }

        public bool SmartCodingAutoCompletion
        {
            get { return UserDataHelper.RetrieveSmartCodingAutoCompletion(); }
        }

        /// <summary>
        /// Because the flag field starts false, setting SubscribeMonitoredObjects to true here
        /// raises both change notifications.
        /// </summary>
        protected LadderBinaryInstructionViewModel(LadderEntity entity, RungController parentRung, bool register)
            : base(entity, parentRung, register)
        {
            _monitoredObjects = new List<MonitoredObjectViewModel>();
            _additionalMonitoredObjectsDict = new List<BasePlcObject>();
            SubscribeMonitoredObjects = true;

            if (_register)
                ServiceLocator.Current.GetInstance<IProgramUsagesService>().RegisterLadderElementViewModel(this);
        }

        /// <summary>
        /// Sets the flag false before unsubscribing. Both lists are cleared together so their
        /// indexes stay aligned for the next AddMonitoredObjects; null placeholders are skipped.
        /// </summary>
        public void ClearMonitoredObjects()
        {
            SubscribeMonitoredObjects = false;

            foreach (var viewModel in _monitoredObjects)
            {
                if (viewModel.BaseObject != null)
                {
                    viewModel.BaseObject.PropertyChanged -= OnBaseObjectPropertyChanged;
                    var ufbObject = viewModel.BaseObject as UserFunctionObject;
                    if (ufbObject != null)
                        ufbObject.UserFunctionObjectNameChanged -= OnUserFunctionObjectNameChanged;
                }
                viewModel.UnsubscribeEvent();
            }
            foreach (var o in _additionalMonitoredObjectsDict)
            {
                if (o != null)
                    o.PropertyChanged -= OnBaseObjectPropertyChanged;
            }
            _monitoredObjects.Clear();
            _additionalMonitoredObjectsDict.Clear();
        }

        /// <summary>
        /// Appends to the existing entries without clearing them. Each iteration adds exactly one
        /// item to each list, which keeps them parallel.
        /// </summary>
        public void AddMonitoredObjects(IEnumerable<MonitoredObjectViewModel> monitoredObjects)
        {
            foreach (var monitoredObject in monitoredObjects)
            {
                var resolvedObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(monitoredObject.Expression, false, false);
                // A resolved instance that differs from BaseObject is watched too, so address
                // moves of either instance reach the handler.
                if (!ReferenceEquals(resolvedObject, monitoredObject.BaseObject))
                {
                    _additionalMonitoredObjectsDict.Add(resolvedObject);
                    resolvedObject.PropertyChanged += OnBaseObjectPropertyChanged;
                }
                else
                {
                    // The null placeholder keeps this list the same length as _monitoredObjects.
                    _additionalMonitoredObjectsDict.Add(null);
                }

                if (monitoredObject.BaseObject != null)
                {
                    monitoredObject.BaseObject.PropertyChanged += OnBaseObjectPropertyChanged;
                    var ufbObject = monitoredObject.BaseObject as UserFunctionObject;
                    if (ufbObject != null)
                        ufbObject.UserFunctionObjectNameChanged += OnUserFunctionObjectNameChanged;
                }
                _monitoredObjects.Add(monitoredObject);
            }
            SubscribeMonitoredObjects = true;
        }

        public override void SmartCodingAwaken()
        {
            base.SmartCodingAwaken();

            // Re-announces the two settings-backed properties after the smart coding wake-up.
            OnCleanPropertyChanged("DisplaySmartCodingTooltip");
            OnCleanPropertyChanged("SmartCodingAutoCompletion");
        }

        /// <summary>
        /// When registered, it reports an empty instruction list to the usages service before
        /// unregistering, then drops all object subscriptions.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (_register)
            {
                ServiceLocator.Current.GetInstance<IProgramUsagesService>().UpdateMultiOperandBinaryInstructionsUsages(this, new List<BinaryInstruction>(), true);
                ServiceLocator.Current.GetInstance<IProgramUsagesService>().UnregisterLadderElementViewModel(this);
            }
            ClearMonitoredObjects();
        }

        /// <summary>
        /// Forwards the event only when the sender is a UserFunctionObject and someone is
        /// listening.
        /// </summary>
        private void OnUserFunctionObjectNameChanged(object sender, UserFunctionObjectNameEventArgs e)
        {
            var userFunc = sender as UserFunctionObject;
            if (userFunc != null && UserFunctionObjectNameChanged != null)
            {
                UserFunctionObjectNameChanged(this, e);
            }
        }

        /// <summary>
        /// The base version only copies the sequence into a new list. It runs after an Address
        /// change with the rewritten text and after a Symbol change with the current list.
        /// </summary>
        protected virtual void UpdateBinaryInstruction(IEnumerable<BinaryInstruction> newInstructions)
        {
            _binaryInstruction = newInstructions.ToList();
        }

        /// <summary>
        /// Dispatches on the property name, compared case-insensitively. Address, Symbol and
        /// CustomSymbol are handled; other names are ignored.
        /// </summary>
        private void OnBaseObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Equals(e.PropertyName, "Address", StringComparison.OrdinalIgnoreCase))
            {
                // Address changes of user function objects leave the instruction untouched.
                if (sender is UserFunctionObject)
                {
                    return;
                }

                var movedObject = sender as BasePlcObject;
                if (movedObject != null)
                {
                    var pulseTrainOutput = movedObject as PulseTrainOutput;
                    // A pulse train output that is not configured does not trigger a rewrite.
                    if (pulseTrainOutput != null && pulseTrainOutput.IsConfigured == false)
                    {
                        return;
                    }

                    // Serialises the current instruction list to text; every rewrite below is a
                    // string replacement on this text.
                    var newInstruction = MultiOperandHelper.ToString(BinaryInstruction, false);
                    // Gathers every entry that refers to the moved object, either directly or
                    // through its resolved object, without duplicates.
                    var movedObjMonitoredObjects = _monitoredObjects.Where(mo => ReferenceEquals(mo.BaseObject, movedObject)).ToList();
                    for (int i = 0; i < _additionalMonitoredObjectsDict.Count; i++)
                    {
                        if (ReferenceEquals(_additionalMonitoredObjectsDict[i], movedObject) && !movedObjMonitoredObjects.Contains(_monitoredObjects[i]))
                            movedObjMonitoredObjects.Add(_monitoredObjects[i]);
                    }

                    // When no entry matched, All is true on the empty list, so the method also
                    // returns here and no update happens.
                    if (movedObjMonitoredObjects.All(i => i.SimpleOperand.OperandType == SimpleOperandType.UserDefineFunctionBlock))
                    {
                        // Only ufb instances
                        return;
                    }
                    var analogIO = movedObject as AnalogIO;

                    // Indexes both lists with the same i, relying on their equal lengths.
                    for (int i = 0; i < _monitoredObjects.Count; i++)
                    {
                        if (ReferenceEquals(_monitoredObjects[i].BaseObject, movedObject) ||
                            ReferenceEquals(_additionalMonitoredObjectsDict[i], movedObject))
                        {
                            var monitoredObject = _monitoredObjects[i];
                            // The search text starts as the expression. It is then replaced by the
                            // resolved object's Address, if any, and finally by a function block's
                            // or variable's BaseVariable, which takes precedence.
                            var expression = monitoredObject.Expression;
                            if (_additionalMonitoredObjectsDict[i] != null)
                                expression = _additionalMonitoredObjectsDict[i].Address;
                            var simpleOperand = monitoredObject.SimpleOperand;
                            if (simpleOperand.FunctionBlock != null)
                                expression = simpleOperand.FunctionBlock.BaseVariable;
                            else if (simpleOperand.Variable != null)
                                expression = simpleOperand.Variable.BaseVariable;

                            if (!String.IsNullOrEmpty(newInstruction))
                            {
                                var isSpecialSpot = false;
                                if (analogIO != null)
                                {
                                    // For an analog input, a special spot is an expression
                                    // containing %IWS; for an output, one containing %QWS.
                                    isSpecialSpot = analogIO.IsInput ?
                                                    expression.Contains("%IWS") : expression.Contains("%QWS");
                                }
                                if (isSpecialSpot)
                                {
                                    // For example, an input moved to %IW0.2 gives %IWS0.2, which
                                    // keeps the S form used in the instruction.
                                    var adresss = movedObject.Address.Replace(analogIO.IsInput ? "%IW" : "%QW",
                                                                                  analogIO.IsInput ? "%IWS" : "%QWS");
                                    // String.Replace changes every occurrence of the search text
                                    // in the instruction, not just the first.
                                    newInstruction = newInstruction.Replace(expression, adresss);
                                }
                                else
                                {
                                    // Otherwise the replacement is the resolved object's address
                                    // when one is tracked, else the moved object's own address.
                                    if (_additionalMonitoredObjectsDict[i] != null)
                                        newInstruction = newInstruction.Replace(expression, _additionalMonitoredObjectsDict[i].Address);
                                    else
                                        newInstruction = newInstruction.Replace(expression, movedObject.Address);
                                }
                            }
                        }
                    }
                    // The rewritten text becomes a single-element instruction list, even if the
                    // original list had several entries.
                    UpdateBinaryInstruction(new[] { new BinaryInstruction(newInstruction, false) });
                }
            }

            else if (string.Equals(e.PropertyName, "Symbol", StringComparison.OrdinalIgnoreCase))
            {
                // Re-applies the current list so overrides can refresh displayed symbols.
                UpdateBinaryInstruction(_binaryInstruction);
            }
            else if (string.Equals(e.PropertyName, "CustomSymbol", StringComparison.OrdinalIgnoreCase))
            {
                // A custom symbol change only forwards a property notification and leaves the
                // instruction as it is.
                OnCleanPropertyChanged("CustomSymbol");
            }
        }
    }
}
