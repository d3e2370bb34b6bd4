/*
 * Backs one editable instruction-list line. Typed text is normalized and optimized in the InstText
 * setter, and change events let the owning rung validate or cancel the edit. The validation result
 * comes back through FormatValidationResult, which reformats the text and sets IsValid. Setting
 * IsValid to true rebuilds monitored objects from the text and subscribes to the PLC objects they
 * reference, so later address, symbol or disposal changes on those objects rewrite or flag the
 * line. For each referenced object an address slot and a symbol slot are kept, so the old address
 * can be found and replaced in the text. When constructed with register set, the line joins
 * parser, rising/falling and usage services, and Dispose undoes those registrations and the object
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.LadderILViewModelBase;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Usages;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using MessageLevel = JaldeMex.Automation.SoMachineBasic.Entities.Program.MessageLevel;
using String = System.String;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL
{
    /// <summary>
    /// Each instance is one line inside the rung passed as parentRung; the rung's PouController and
    /// IsLadderSelected are read here, and the events below are how the line reports edits and
    /// requests to its owner.
    /// </summary>
    public class InstructionLineViewModel : DirtyViewModelBase, IDisposable, IDisposing, ILadderIlViewModelBase, IMonitoringViewModelBase, IMultiOperandBinaryInstructions
    {
        #region Constant

        /// <summary>
        /// Color pairs applied by the IsValid and InstText setters: Valid* for a validated line,
        /// Invalid* when validation failed, ToValidate* while an edit waits for validation; the
        /// color fields start in the to-validate pair.
        /// </summary>
        private const string ValidInstructionBc = "#FFFFFF";
        private const string ValidInstructionFc = "#808080";
        private const string InvalidInstructionBk = "#FF0000";
        private const string InvalidInstructionFk = "#FFFFFF";
        private const string ToValidateInstructionBc = "#FFFF00";
        private const string ToValidateInstructionFc = "#000000";

        #endregion Constant

        #region Fields

        private readonly IInstructionParserEngine _instructionParserEngine;
        private readonly IRisingFallingHandler _risingFallingHandler;
        private InstructionLineEntity _instructionLineEntity;
        /// <summary>
        /// Maps each PLC object the line references to a two-slot array: [0] is its address and [1]
        /// its symbol as last seen. Slot 0 is the old address the Address handler searches for in
        /// the text, and every key is an object this line has handlers attached to.
        /// </summary>
        private readonly Dictionary<BasePlcObject, string[]> _baseObjectsIdentifiers;
        /// <summary>
        /// Monitored objects found from the descriptor form of the text; exposed through
        /// MonitoredObjects and rebuilt in place by UpdateBaseObjects.
        /// </summary>
        private readonly List<Controllers.ModuleProgramWorkspace.Monitoring.MonitoredObjectViewModel> _monitoredObjectsViewModel;
        /// <summary>
        /// Monitored objects for every space-separated token of the raw text, in order;
        /// ConstructInstruction joins them back into a line when a symbol changes.
        /// </summary>
        private readonly List<Controllers.ModuleProgramWorkspace.Monitoring.MonitoredObjectViewModel> _instructionParts;
        private bool _subscribeMonitoredObjects;

        #endregion Fields

        #region Events

        public event EventHandler<UserFunctionObjectNameEventArgs> UserFunctionObjectNameChanged;

        /// <summary>
        /// Raised by the InstText setter only when a line that already had text is edited into one
        /// starting with IF, ELSE, ENDIF, FOR or ENDFOR.
        /// </summary>
        public event EventHandler<EventArgs> RungPrefixEditNeeded;

        /// <summary>
        /// Carries the old and new loop-or-condition index captured by
        /// InstructionConstants.IfRegex; a side is null when that text did not match.
        /// </summary>
        public event EventHandler<InstructionLineEventArgs> IfIndexChanged;

        /// <summary>
        /// Raised by the InstText setter with the old and new text. A handler that sets Cancel
        /// makes the setter restore the previous text and raise this event again with the pair
        /// reversed.
        /// </summary>
        public event EventHandler<InstructionLineEventArgs> InstructionLineChanged;

        public event EventHandler<InstructionLineEventArgs> InstructionCommentChanged;

        /// <summary>
        /// Raised only after a cancelled edit of a line whose previous text was null or empty.
        /// </summary>
        public event EventHandler RemoveLineRequested;

        /// <summary>
        /// Raised only after a cancelled edit whose input began with =*=, -*- or %L.
        /// </summary>
        public event EventHandler ResetLabelRequested;

        public event EventHandler MonitoringUpdateRequested;

        #endregion Events

        /// <summary>
        /// Returns the live list, not a copy, so callers see it emptied and refilled whenever
        /// UpdateBaseObjects runs.
        /// </summary>
        public IEnumerable<Controllers.ModuleProgramWorkspace.Monitoring.MonitoredObjectViewModel> MonitoredObjects
        {
            get { return _monitoredObjectsViewModel; }
        }

        /// <summary>
        /// UpdateBaseObjects turns this off at its start and on again at its end or early return.
        /// Only the switch to true announces MonitoredObjects, so bindings refresh once per rebuild
        /// rather than once per object.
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
                    {
                        OnPropertyChanged("MonitoredObjects");
                    }
                }
            }
        }

        #region Properties

        /// <summary>
        /// Instruction arguments in binary format
        /// </summary>
        public List<BinaryInstruction> BinaryInstruction
        {
            get { return _binaryInstruction; }

            set { _binaryInstruction = value; }
        }

        /// <summary>
        /// LadderEntity of the LIne
        /// </summary>
        public InstructionLineEntity InstructionLineEntity
        {
            get { return _instructionLineEntity; }
        }

        /// <summary>
        /// Ordered number of line in IL : 0 for the first ...
        /// </summary>
        public int SerialNumber {
            get { return _serialNumber; }
            
            set
            {
                if (_serialNumber != value)
                {
                    _serialNumber = value;
                    OnPropertyChanged("SerialNumber");
                }
            }
        }

        /// <summary>
        /// Reference to parent rung
        /// </summary>
        public IRungController ParentRung
        {
            get { return _parentRung; }
        }

        /// <summary>
        /// returns entity id for instruction parser
        /// </summary>
        public EntityId EntityId
        {
            // Returns the entity itself as the EntityId, so the parser engine keys this line by
            // its InstructionLineEntity.
            get { return _instructionLineEntity; }
        }

        /// <summary>
        /// Last error message
        /// </summary>
        public string ValidationMessage
        {
            get { return _validationMessage; }

            set
            {
                if (_validationMessage != value)
                {
                    _validationMessage = value;
                    OnPropertyChanged("ValidationMessage");
                }
            }
        }

        /// <summary>
        /// Last validation result is reversible
        /// </summary>
        public bool IsReversible { get; set; }

        public bool HasWarning { get; set; }

        /// <summary>
        /// Defines if the line is valid or not
        /// </summary>
        public bool? IsValid
        {
            get
            {
                return _isValid;
            }

            set
            {
                // UpdateBaseObjects runs only when the value actually changes, but the colors
                // below are reapplied on every assignment, so assigning the same value repaints
                // the line.
                if (_isValid != value)
                {
                    _isValid = value;
                    OnPropertyChanged("IsValid");
                    
                    UpdateBaseObjects();
                }

                // null means the text is waiting for validation.
                if (!_isValid.HasValue)
                {
                    ForegroundColor = ToValidateInstructionFc;
                    BackgroundColor = ToValidateInstructionBc;
                    return;
                }


                // A valid line clears ValidationMessage. An invalid one resets IsReversible to
                // false, so a reversible flag must be assigned after IsValid, as
                // FormatValidationResult does.
                if (_isValid.Value)
                {
                    ForegroundColor = ValidInstructionFc;
                    BackgroundColor = ValidInstructionBc;
                    ValidationMessage = string.Empty;
                }
                else
                {
                    ForegroundColor = InvalidInstructionFk;
                    BackgroundColor = InvalidInstructionBk;
                    IsReversible = false;
                }
            }
        }

        public string ForegroundColor
        {
            get { return _foregroundColor; }
            private set
            {
                if (_foregroundColor != value)
                {
                    _foregroundColor = value;
                    OnPropertyChanged("ForegroundColor");
                }
            }
        }

        public string BackgroundColor
        {
            get { return _backgroundColor; }
            private set
            {
                if (_backgroundColor != value)
                {
                    _backgroundColor = value;
                    OnPropertyChanged("BackgroundColor");
                }
            }
        }

        public string Comment
        {
            get { return _comment; }

            set
            {
                if (_comment != value)
                {
                    // The old comment is kept before the field is overwritten so
                    // InstructionCommentChanged receives both values; that event fires before the
                    // PropertyChanged notification.
                    var oldValue = _comment;
                    _comment = value;
                    if (InstructionCommentChanged != null)
                    {
                        var instructionCommentEvent = new InstructionLineEventArgs(oldValue, _comment);
                        InstructionCommentChanged(this, instructionCommentEvent);
                    }

                    OnPropertyChanged("Comment");
                }
            }
        }

        public bool DisplayComment
        {
            get { return _displayComment; }

            set
            {
                if (value != _displayComment)
                {
                    _displayComment = value;
                    OnPropertyChanged("DisplayComment");
                }
            }
        }

        public string InstText
        {
            get { return _instText; }
            set
            {
                // Set for input starting with =*=, -*- or %L, and used only if the edit is
                // cancelled, to request a label reset.
                var selectAll = false;
                TwoCharsConversion<string> conversionResult;
                if (!String.IsNullOrEmpty(value))
                {
                    // The spacing rules below work on the Instruction returned by
                    // ConvertTwoCharsIntoGuid, and ConvertBackTwoCharsIntoGuid reverses it with
                    // ConvertedExpression at the end of this block.
                    conversionResult = Utils.ConvertTwoCharsIntoGuid(value,false);
                    value = conversionResult.Instruction;

                    //adding spaces between %xxx and other text
                    if (value.Contains("%") && !value.Contains(" %") && !value.Contains("[%"))
                    {
                        // Every % gets a leading space, but only when no ' %' or '[%' is present
                        // anywhere yet. For example LD%I0.1 becomes LD %I0.1, while LD %I0.1
                        // AND%M2 is left alone because one ' %' already exists.
                        value = value.Replace("%", " %");
                    }

                    //adding space between "#d" and value or "#" and value
                    if (value.StartsWith("#D", StringComparison.OrdinalIgnoreCase))
                    {
                        if (!value.StartsWith("#D ", StringComparison.OrdinalIgnoreCase))
                        {
                            // The whole text is uppercased and every #D gets a trailing space; for
                            // example #d10 becomes #D 10.
                            value = value.ToUpper(CultureInfo.InvariantCulture).Replace("#D", "#D ");
                        }
                    }
                    else if (value.StartsWith("#"))
                    {
                        if (!value.StartsWith("# "))
                        {
                            // Every # in the text gets a trailing space; for example #5 becomes #
                            // 5.
                            value = value.Replace("#", "# ");
                        }
                    }
                    else if (value.StartsWith("=*="))
                    {
                        selectAll = true;
                        //selectAll on blank line to ensure new instruction typing replaced selection (eg: type IF, not =*= IF; =*= IF replaced expected)
                        if (!value.StartsWith("=*= "))
                        {
                            // For example =*=IF becomes =*= IF.
                            value = value.Replace("=*=", "=*= ");
                        }
                    }
                    else if (value.StartsWith("-*-"))
                    {
                        selectAll = true;
                        //selectAll on blank line to ensure new instruction typing replaced selection (eg: type IF, not =*= IF; =*= IF replaced expected)
                        if (!value.StartsWith("-*- "))
                        {
                            value = value.Replace("-*-", "-*- ");
                        }
                    }
                    else if (value.Trim().StartsWith("%L"))
                    {
                        selectAll = true;
                    }
                    
                    // Embedded line breaks are removed and both ends trimmed, so the line stays
                    // single-line.
                    value = value.Replace(Environment.NewLine, string.Empty).Trim();
                    value = Utils.ConvertBackTwoCharsIntoGuid(conversionResult.ConvertedExpression, value);
                }

                // instructionString keeps the text from before this edit and checkInstruction its
                // cleaned form. Input equal to either is treated as no change, and nothing below
                // runs.
                var instructionString = _instText;
               var checkInstruction = instructionString;
                if (!string.IsNullOrEmpty(instructionString))
                {
                    checkInstruction = Utils.CleanInstruction(checkInstruction);
                }

                if (value != instructionString && value != checkInstruction)
                {
                    // The rising/falling handler receives this view model after _instText already
                    // holds the optimized text, so these two assignments must stay in this order.
                    _instText = Utils.OptimizeInstruction(value);
                    _instText = _risingFallingHandler.GetRisingFallingInstruction(this);

                    
                    // During undo the text is stored and announced, but there are no to-validate
                    // colors, change events, IF index check or monitoring rebuild.
                    if (!IsUndoing)
                    {
                        var newInstruction = _instText;
                        if (!string.IsNullOrEmpty(newInstruction))
                        {
                            newInstruction = Utils.FormatInstruction(Utils.CleanInstruction(newInstruction));
                        }

                        if (!string.IsNullOrEmpty(checkInstruction))
                        {
                            checkInstruction = Utils.FormatInstruction(checkInstruction);
                        }


                        // Both sides are cleaned, then formatted, before an ordinal comparison, so
                        // an edit whose cleaned and formatted form matches the old one raises no
                        // InstructionLineChanged.
                        if (!string.Equals(newInstruction, checkInstruction, StringComparison.Ordinal))
                        {
                            ForegroundColor = ToValidateInstructionFc;
                            BackgroundColor = ToValidateInstructionBc;
                            var cancel = false;
                            if (InstructionLineChanged != null)
                            {
                                var instructionEvent = new InstructionLineEventArgs(instructionString, _instText);
                                InstructionLineChanged(this, instructionEvent);
                                cancel = instructionEvent.Cancel;
                            }
                            else
                            {
                                this.LogError("Cannot raise InstructionLineChanged, no handler registered.");
                            }

                            if (cancel)
                            {
                                // A handler cancelled the edit. The previous text is restored
                                // through Format, which writes the field and entity without
                                // reentering this setter, and the reversed change event tells
                                // listeners the text went back.
                                var tmp = _instText;
                                Format(instructionString);
                                var instructionEvent = new InstructionLineEventArgs(tmp, instructionString);
                                InstructionLineChanged(this, instructionEvent);
                                if (selectAll && ResetLabelRequested != null)
                                {
                                    ResetLabelRequested(this, EventArgs.Empty);
                                }

                                // The line had no text before the cancelled edit, so its removal
                                // is requested.
                                if (string.IsNullOrEmpty(instructionString))
                                {
                                    if (RemoveLineRequested != null)
                                    {
                                        RemoveLineRequested(this, EventArgs.Empty);
                                    }
                                }

                                // The restored text is shown in the valid colors.
                                ForegroundColor = ValidInstructionFc;
                                BackgroundColor = ValidInstructionBc;

                            }
                            else
                            {
                                // Runs when either the new or the old text starts with IF,
                                // ignoring case, so adding, editing or removing an IF line all
                                // report a condition index.
                                if ((_instText != null && _instText.StartsWith("IF", StringComparison.InvariantCultureIgnoreCase))
                                    || (instructionString != null && instructionString.StartsWith("IF", StringComparison.InvariantCultureIgnoreCase)))
                                {
                                    string newconditionIndex = null;
                                    string oldconditionIndex = null;

                                    //We compare the index of the new value with the old one.
                                    Match match = InstructionConstants.IfRegex.Match(_instText);
                                    if (match.Success)
                                    {
                                        newconditionIndex = match.Groups["loopOrConditionIndex"].Value;
                                    }
                                    // The old text may be null on a new line, so an empty string
                                    // is matched in its place.
                                    Match previousMatch = InstructionConstants.IfRegex.Match(instructionString ?? string.Empty);
                                    if (previousMatch.Success)
                                    {
                                        oldconditionIndex = previousMatch.Groups["loopOrConditionIndex"].Value;
                                    }
                                    // Raised when at least one side matched; for example, when an
                                    // IF line is edited into text the regex does not match, the
                                    // new index is null and the old one is reported.
                                    if (((oldconditionIndex != null) || (newconditionIndex != null)))
                                    {
                                        if (IfIndexChanged != null)
                                        {
                                            IfIndexChanged(this, new InstructionLineEventArgs(oldconditionIndex, newconditionIndex));
                                        }
                                    }
                                }

                                // Monitored objects are rebuilt from the new text at once. This
                                // builds anything only if IsValid is still true from the previous
                                // validation; otherwise the lists are just cleared.
                                UpdateBaseObjects();
                                if (MonitoringUpdateRequested != null)
                                {
                                    MonitoringUpdateRequested(this, EventArgs.Empty);
                                }
                            }
                        }
                    }

                    // Announced whenever the stored text changed, including during undo and after
                    // a cancelled edit.
                    OnPropertyChanged("InstText");
                    OnPropertyChanged("SourceWithoutSeparators");

                    // Checked only when the line already had text before the edit, so typing into
                    // a blank line never raises RungPrefixEditNeeded.
                    if (!string.IsNullOrEmpty(instructionString))
                    {
                        if (_instText.StartsWith("IF", StringComparison.InvariantCultureIgnoreCase) ||
                            _instText.StartsWith("ELSE", StringComparison.InvariantCultureIgnoreCase) ||
                            _instText.StartsWith("ENDIF", StringComparison.InvariantCultureIgnoreCase) ||
                            _instText.StartsWith("FOR", StringComparison.InvariantCultureIgnoreCase) ||
                            _instText.StartsWith("ENDFOR", StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (RungPrefixEditNeeded != null)
                            {
                                RungPrefixEditNeeded(this, new EventArgs());
                            }
                        }
                    }
                }
            }
        }

        public bool IsUndoing { get; set; }

        public bool DisplaySymbols {
            get { return _displaySymbols; }
            set
            {
                if (_displaySymbols != value)
                {
                    _displaySymbols = value;
                    // Reformats the line from the last informational validation result; with any
                    // other result the text is not changed.
                    UpdateIlLineFormat(_displaySymbols);

                    OnPropertyChanged("DisplaySymbols");
                }
            }
        }

        public bool IsMonitoringActivated
        {
            // Read from the application-wide context; ApplicationContextOnPropertyChanged forwards
            // changes so bindings update.
            get { return SoMachineBasicContext.Instance.ApplicationContext.ConnectedAndSync; }
        }

        /// <summary>
        /// Cleaned form of the text, or an empty string when the text is null or empty; it is
        /// announced together with InstText wherever the text changes.
        /// </summary>
        public string SourceWithoutSeparators
        {
            get
            {
                return string.IsNullOrEmpty(InstText)
                           ? string.Empty
                           : Utils.CleanInstruction(InstText);
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value is the same.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                if (_isEditing != value)
                {
                    // While read-only, a request for true stores false. The notification is still
                    // raised, because the check compares the request with the stored value, not
                    // the result.
                    _isEditing = (!_isReadOnly) && value;
                    OnPropertyChanged("IsEditing");
                }
            }
        }

        public bool IsEditingComment
        {
            get { return _isEditingComment; }
            set
            {
                if (_isEditingComment != value)
                {
                    _isEditingComment = (!_isReadOnly) && value;
                    OnPropertyChanged("IsEditingComment");
                }
            }
        }

        public bool IsBeingRemoved { get; set; }

        public bool InsertAbove { get; set; }

        public bool InsertBelow { get; set; }

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set
            {
                if (_isReadOnly != value)
                {
                    _isReadOnly = value; 
                    OnPropertyChanged("IsReadOnly");
                }
            }
        }


        #endregion Properties

        #region Fields

        private string _foregroundColor = ToValidateInstructionFc;
        private string _backgroundColor = ToValidateInstructionBc;
        private bool _register;
        private string _comment;

        private readonly IRungController _parentRung;
        private bool? _isValid;
        private string _validationMessage;
        private int _serialNumber;
        private bool _isSelected;
        private bool _isEditing;
        private bool _isEditingComment;
        private bool _isReadOnly;
        private bool _displayComment;
        private bool _displaySymbols;
        private string _instText;
        private InstructionValidationResult _validationResult;
        private List<BinaryInstruction> _binaryInstruction;

        #endregion Fields

        /// <summary>
        /// register decides whether the line joins the parser, rising/falling and usage services;
        /// Dispose undoes those registrations only when it was set.
        /// </summary>
        public InstructionLineViewModel(InstructionLineEntity instructionLineEntity, string instruction, IRungController parentRung, bool register, int line = 0)
        {
            _instructionLineEntity = instructionLineEntity;
            _instText = instruction;
            _comment = string.Empty;
            _serialNumber = line;
            _register = register;
            _parentRung = parentRung;
            SubscribeMonitoredObjects = true;
            _displaySymbols = false;
            _monitoredObjectsViewModel = new List<MonitoredObjectViewModel>();
            _baseObjectsIdentifiers = new Dictionary<BasePlcObject, string[]>();
            _instructionParts = new List<MonitoredObjectViewModel>();
            _binaryInstruction = new List<BinaryInstruction>();
            if (_register)
            {
                _instructionParserEngine = ServiceLocator.Current.GetInstance<IInstructionParserEngine>();
                _instructionParserEngine.RegisterInstructionLineViewModel(this);
                // Both services get the same handler method, so Dispose can detach each one with
                // an equal delegate.
                _instructionParserEngine.UpdateInstruction += InstructionParserEngineOnUpdateInstruction;

                _risingFallingHandler = ServiceLocator.Current.GetInstance<IRisingFallingHandler>();
                _risingFallingHandler.RegisterInstructionLineViewModel(this);
                _risingFallingHandler.UpdateInstruction += InstructionParserEngineOnUpdateInstruction;

                var programUsages = ServiceLocator.Current.GetInstance<IProgramUsagesService>();
                programUsages.RegisterInstructionLineViewModel(this);
            }

            // _isValid is still null here, so this call clears the lists and returns before
            // building monitored objects; they are first built when validation sets IsValid to
            // true.
            if (!string.IsNullOrEmpty(_instText))
            {
                UpdateBaseObjects();
            }

            // Subscribes to the shared application context; Dispose removes this handler.
            SoMachineBasicContext.Instance.ApplicationContext.PropertyChanged += ApplicationContextOnPropertyChanged;
        }

        /// <summary>
        /// Only an Information-level result is rebuilt. Its IlText is converted to symbols or
        /// addresses according to useSymbol, formatted, stored back in the result, and reapplied
        /// through FormatValidationResult.
        /// </summary>
        private void UpdateIlLineFormat(bool useSymbol)
        {
            if (_validationResult != null && _validationResult.Level == MessageLevel.Information)
            {
                _validationResult.SetFormattedExpression(InstructionValidator.FormatInstruction(InstructionValidator.SymbolConversion(_validationResult.IlText, useSymbol)));
                FormatValidationResult(_validationResult);
            }
        }

        /// <summary>
        /// Called with the validator's result, which is stored so UpdateIlLineFormat can reformat
        /// it when symbol display changes.
        /// </summary>
        public void FormatValidationResult(InstructionValidationResult validationResult)
        {
            _validationResult = validationResult;
            if (_validationResult.Level == MessageLevel.Information)
            {
                // Information level counts as valid. The validator's formatted text replaces the
                // line, then IsValid true clears the message and, if the value changed, rebuilds
                // monitored objects.
                Format(_validationResult.FormattedInstruction);
                IsValid = true;
            }
            else
            {
                //format InstText even if the instruction is not valid
                Format(InstText.TrimEnd('\r', '\n'));//removal of end of line to not format the instruction to multi-line one
                // Order matters: setting IsValid to false resets IsReversible, so the result's
                // flag is copied afterwards. Warning-level results also end up here and are marked
                // through HasWarning.
                ValidationMessage = _validationResult.Message;
                IsValid = false;
                HasWarning = _validationResult.Level == MessageLevel.Warning;
                IsReversible = _validationResult.IsReversible;
            }
        }

        /// <summary>
        /// Writes the text without using the InstText setter, so there are no change events,
        /// to-validate colors or monitoring rebuild. The entity gets the cleaned text, converted to
        /// descriptors when symbols are shown.
        /// </summary>
        public void Format(string instruction)
        {
            _instText = Utils.OptimizeInstruction(instruction);
            _instText = _risingFallingHandler.GetRisingFallingInstruction(this);

            if (_displaySymbols)
            {
                _instructionLineEntity.InstructionLine = IlHelper.ConvertToDescriptors(Utils.CleanInstruction(_instText), false);
            }
            else
            {
                _instructionLineEntity.InstructionLine = Utils.CleanInstruction(_instText);
            }

            OnPropertyChanged("InstText");
            OnPropertyChanged("SourceWithoutSeparators");
        }

        public void UpdateBaseObjects()
        {
            // With validation disabled, existing subscriptions and monitored objects are left
            // untouched.
            if (ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation)
            {
                return;
            }
          
            //// UpdateBaseObjects() has to be unsubscribe to avoid many refreshes of the monitored objects (one per object).
            //// So we have to unsubscribe and at the end of the method subscribe again.

            SubscribeMonitoredObjects = false;
            
            var removedBaseObjects = new List<BasePlcObject>();
            // Evaluate list of previously matched PLC objects (Unregister)
            foreach (var pair in _baseObjectsIdentifiers)
            {
                var plcObject = pair.Key;
                var oldObjectName = pair.Value.FirstOrDefault();
                // Old and new name is the same, so we can unregister existing PLC Object
                if (!string.IsNullOrEmpty(oldObjectName) && oldObjectName.Equals(plcObject.Address))
                {
                    removedBaseObjects.Add(plcObject);
                    plcObject.PropertyChanged -= OnIlBaseObjectPropertyChanged;
                    plcObject.Disposed -= OnIlBaseObjectDisposed;

                    var userFunctionObject = plcObject as UserFunctionObject;
                    if (userFunctionObject != null) userFunctionObject.UserFunctionObjectNameChanged -= OnUserFunctionObjectNameChanged;

                }
            }

            // Remove not matching PLC objects!
            foreach (var oldPlcObject in removedBaseObjects)
            {
                _baseObjectsIdentifiers.Remove(oldPlcObject);
            }

            // Remove old monitored objects and remove
            try
            {
                foreach (var monitoredObject in _monitoredObjectsViewModel)
                {
                    monitoredObject.UnsubscribeEvent();
                }
                _monitoredObjectsViewModel.Clear();
            }
            catch (Exception)
            {
                
            }

            foreach (var monitoredObject in _instructionParts)
            {
                monitoredObject.UnsubscribeEvent();
            }

            _instructionParts.Clear();

            // An invalid or not yet validated line keeps no monitored objects.
            if (IsValid == null || !IsValid.Value)
            {
                SubscribeMonitoredObjects = true;
                return;
            }

            var pou = _parentRung.PouController == null ? null : _parentRung.PouController.Pou;

            //// Construct parts of the instructions based on the separators: separator.factor ==1                
            var ils = Utils.ApplyActionOnString(_instText, s => s.Replace("!", "! ").Split(new[] { " " }, StringSplitOptions.None));
            _instructionParts.AddRange(MonitoringHelper.GetMonitoredObjects(ils, _parentRung));

            // Construct list of the monitored objects based on the expression
            // Exclude those objects that are not monitored
            var ilDescriptors = IlHelper.ConvertToDescriptors(_instText, false);
            // The descriptor form is split with empty entries removed, unlike the instruction
            // parts above.
            var identifiers = ilDescriptors.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);

            var newSymbolCondMonitoredObject = MonitoringHelper.GetMonitoredObjects(identifiers.ToList(), _parentRung, false, true).ToList();
            // If the first lookup finds exactly one object, it is kept. With two or more, those
            // results are unsubscribed and discarded and the lookup is repeated with its third
            // argument set to true. Zero results add nothing.
            if (newSymbolCondMonitoredObject.Any())
            {
                if (newSymbolCondMonitoredObject.Count() == 1)
                {
                    var monitorObject = newSymbolCondMonitoredObject.First();
                    _monitoredObjectsViewModel.Add(monitorObject);

                    if (monitorObject.BaseObject != null)
                    {
                        // On first sighting the address and symbol are recorded, and handlers are
                        // attached for property changes, disposal and, on user function objects,
                        // name changes. A repeat only refreshes the stored pair, so handlers are
                        // attached once per object.
                        if (!_baseObjectsIdentifiers.ContainsKey(monitorObject.BaseObject))
                        {
                            _baseObjectsIdentifiers.Add(monitorObject.BaseObject, new[] { monitorObject.BaseObject.Address, monitorObject.BaseObject.Symbol });
                            monitorObject.BaseObject.PropertyChanged += OnIlBaseObjectPropertyChanged;
                            monitorObject.BaseObject.Disposed += OnIlBaseObjectDisposed;

                            var userFunctionObject = monitorObject.BaseObject as UserFunctionObject;
                            if (userFunctionObject != null) userFunctionObject.UserFunctionObjectNameChanged += OnUserFunctionObjectNameChanged;
                        }
                        else
                        {
                            _baseObjectsIdentifiers[monitorObject.BaseObject] = new[] { monitorObject.BaseObject.Address, monitorObject.BaseObject.Symbol };
                        }
                    }
                }
                else
                {
                    foreach (var monitoredObject in newSymbolCondMonitoredObject)
                    {
                        monitoredObject.UnsubscribeEvent();
                    }
                    newSymbolCondMonitoredObject.Clear();

                    foreach (var foundObject in MonitoringHelper.GetMonitoredObjects(identifiers.ToList(), _parentRung, true, true))
                    {
                        _monitoredObjectsViewModel.Add(foundObject);

                        if (foundObject.BaseObject != null)
                        {
                            if (!_baseObjectsIdentifiers.ContainsKey(foundObject.BaseObject))
                            {
                                _baseObjectsIdentifiers.Add(foundObject.BaseObject, new[] { foundObject.BaseObject.Address, foundObject.BaseObject.Symbol });
                                foundObject.BaseObject.PropertyChanged += OnIlBaseObjectPropertyChanged;
                                foundObject.BaseObject.Disposed += OnIlBaseObjectDisposed;

                                var userFunctionObject = foundObject.BaseObject as UserFunctionObject;
                                if (userFunctionObject != null) userFunctionObject.UserFunctionObjectNameChanged += OnUserFunctionObjectNameChanged;
                            }
                            else
                            {
                                _baseObjectsIdentifiers[foundObject.BaseObject] = new[] { foundObject.BaseObject.Address, foundObject.BaseObject.Symbol };
                            }
                        }
                    }
                }
            }          

            SubscribeMonitoredObjects = true;
        }

        /// <summary>
        /// Joins the instruction parts with single spaces, using DisplayedExpression for constants
        /// and Expression otherwise; for example parts LD and %M1 give LD %M1.
        /// </summary>
        private string ConstructInstruction()
        {
            string fullInstruction = string.Empty;
            foreach (var monitoredObject in _instructionParts)
            {
                if (monitoredObject.IsConstant)
                {
                    fullInstruction += monitoredObject.DisplayedExpression + " ";
                }
                else
                {
                    fullInstruction += monitoredObject.Expression + " ";
                }
            }
            return fullInstruction.Trim();
        }

        private void ApplicationContextOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ConnectedAndSync")
            {
                OnPropertyChanged("IsMonitoringActivated");
            }
        }

        /// <summary>
        /// The method to handle disposed objects
        /// </summary>
        private void OnIlBaseObjectDisposed(object sender, EventArgs e)
        {
            // Ignored while the rung shows ladder. Otherwise the line is marked invalid and an
            // error debug message naming the object's address is posted with this line's
            // SerialNumber.
            var obj = sender as BasePlcObject;

            //Problem occured when switching between languages, "obj" was not null since we still had a reference
            //on it. So we're disabling validation of disposed objects when changing languages.
            if (obj != null && !_parentRung.IsLadderSelected)
            {//we need to set IsValid to false in order to color the IL line by red. This prevent user to validate or to open the instruction tool tip 
                IsValid = false;
                ServiceLocator.Current.GetInstance<IDebugMessageService>().AddInstructionMessages(_parentRung,
                         new[] { new DebugMessageViewModelBase(string.Format(Resources.LocalizationResources.LadderObsoleteDescriptor, obj.Address), SerialNumber, MessageLevel.Error, Business.Controllers.ModuleProgramWorkspace.Debug.MessageSource.InstructionsList, true, true) });
            }
        }

        /// <summary>
        /// The method to handle IL object's properties changed. 
        /// "IsComplete" property is handled to enable the update of the Symbol order by property name.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnIlBaseObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The old address in slot 0 is replaced in the text, then slot 0 is updated so the
            // next address change searches for the new value.
            if (string.Equals(e.PropertyName, "Address", StringComparison.OrdinalIgnoreCase))
            {
                var obj = sender as BasePlcObject;
                if (obj != null && _baseObjectsIdentifiers.ContainsKey(obj) && _baseObjectsIdentifiers[obj].Length >= 1 )
                {
                    var pulseTrain = obj as PulseTrainOutput;
                    // An unconfigured pulse train output leaves both the text and the stored
                    // address unchanged.
                    if (pulseTrain != null && !pulseTrain.IsConfigured)
                    {
                        return;
                    }
                    //1- We have to take into account that in the IL line, some objects can be used
                    //with %IW XXX syntax and others with %QW XXX syntax.
                    //Besides, in both cases, objects can be manipulated directly, ie: %IWS0.0, or through the Fct_GetIO/Fct_SetIO methods.
                    //In this case, the storage variable (if used) has the following format: xxxenum (ie: enumKEYPAD_INPUT0)              

                    var oldAddress = _baseObjectsIdentifiers[obj][0];
                    
                    //1.1- Case of objects used in IL
                    var analogio = obj as AnalogIO;
                    if (analogio != null)
                    {
                        // Direct use is detected by %IWS or %QWS appearing anywhere in the line.
                        // Both addresses then get the S inserted before replacement, for example
                        // %IW0.0 becomes %IWS0.0.
                        var direct = analogio.IsInput ? _instText.Contains("%IWS") : _instText.Contains("%QWS");

                        if (direct)
                        {
                            var oldstring = oldAddress.Replace(analogio.IsInput ? "%IW" : "%QW", analogio.IsInput ? "%IWS" : "%QWS");
                            var newstring = obj.Address.Replace(analogio.IsInput ? "%IW" : "%QW", analogio.IsInput ? "%IWS" : "%QWS");
                            // Assigning through InstText rather than the field runs the full edit
                            // path, so a changed text is renormalized, announced to
                            // InstructionLineChanged and marked as awaiting validation.
                            InstText = ReplaceAddress(_instText, oldstring, newstring);
                        }
                        else
                        {
                            InstText = ReplaceAddress(_instText, oldAddress, obj.Address);
                        }
                    }
                    else
                    {
                        //other use case
                        InstText = ReplaceAddress(_instText, oldAddress, obj.Address);
                    }

                    if (_baseObjectsIdentifiers.ContainsKey(obj))
                    {
                        _baseObjectsIdentifiers[obj][0] = obj.Address;
                    }
                }
            }
            else if (string.Equals(e.PropertyName, "Symbol", StringComparison.OrdinalIgnoreCase))
            {
                //1) handle symbol change
                if (DisplaySymbols)
                {
                    // With symbols shown, the text is rebuilt from the instruction parts and
                    // converted to symbols. Only the field is set, so no edit events or validation
                    // follow.
                    _instText = IlHelper.ConvertToSymbols(ConstructInstruction(), true);
                    OnPropertyChanged("InstText");
                    OnPropertyChanged("SourceWithoutSeparators");
                }

                //2)  register new Symbol (actually the object's symbol has already been updated, so it should not be necessary, see ShowToolTipForInstruction.cs)
                var obj = sender as BasePlcObject;    
                if (obj != null && _baseObjectsIdentifiers.ContainsKey(obj) && _baseObjectsIdentifiers[obj].Length >= 2 )
                {
                    _baseObjectsIdentifiers[obj][1] = obj.Symbol;
                }
            }
            else if (string.Equals(e.PropertyName, "CustomSymbol"))
            {
                HandleCustomSymbolChange();
            }
        }
        
        /// <summary>
        /// The lookahead keeps a match from running into a longer identifier: replacing %M1 with
        /// %M3 in LD %M1 AND %M10 gives LD %M3 AND %M10. The match evaluator inserts newAddress
        /// literally, so a $ in it is not read as a substitution.
        /// </summary>
        private static string ReplaceAddress(string text, string oldAddress, string newAddress)
        {
            return Regex.Replace(text, Regex.Escape(oldAddress) + @"(?![0-9A-Za-z_])", m => newAddress);
        }

        /// <summary>
        /// Custom symbols matter only while symbols are shown; the line is then reformatted from
        /// the last informational result.
        /// </summary>
        private void HandleCustomSymbolChange()
        {
            if (!_displaySymbols) return;

            UpdateIlLineFormat(_displaySymbols);
        }

        private void InstructionParserEngineOnUpdateInstruction(object sender, EntityIdEventArgs e)
        {
        }

        /// <summary>
        /// Forwards the user function object's event args with this view model as the sender.
        /// </summary>
        private void OnUserFunctionObjectNameChanged(object sender, UserFunctionObjectNameEventArgs e)
        {
            var userFunctionObject = sender as UserFunctionObject;
            if(userFunctionObject != null && UserFunctionObjectNameChanged != null)
            {
                UserFunctionObjectNameChanged(this, e);
            }
        }

        /// <summary>
        /// Perfoms application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <filterpriority>2</filterpriority>
        public void Dispose()
        {
            // Each tracked object is detached from all three handlers before the dictionary is
            // cleared.
            foreach (var baseObject in _baseObjectsIdentifiers.Keys)
            {
                baseObject.PropertyChanged -= OnIlBaseObjectPropertyChanged;
                baseObject.Disposed -= OnIlBaseObjectDisposed;
                var userFunctionObject = baseObject as UserFunctionObject;
                if(userFunctionObject != null) userFunctionObject.UserFunctionObjectNameChanged -= OnUserFunctionObjectNameChanged;
            }

            _baseObjectsIdentifiers.Clear();
            foreach (var instructionPart in _instructionParts)
            {
                instructionPart.UnsubscribeEvent();
            }
            
            _instructionParts.Clear();
            // The text is cleared through the field, so disposal raises no change events.
            _instText = string.Empty;

            if (_register)
            {
                var programUsages = ServiceLocator.Current.GetInstance<IProgramUsagesService>();

                // Before unregistering, the usage service receives an empty binary instruction
                // list and empty text for this line.
                programUsages.UpdateMultiOperandBinaryInstructionsUsages(this, new List<BinaryInstruction>(), true);

                programUsages.UpdateInstructionsUsages(this, string.Empty);
                programUsages.UnregisterInstructionLineViewModel(this);

                _instructionParserEngine.UpdateInstruction -= InstructionParserEngineOnUpdateInstruction;
                _instructionParserEngine.UnregisterInstructionLineViewModel(this);

                _risingFallingHandler.UpdateInstruction -= InstructionParserEngineOnUpdateInstruction;
                _risingFallingHandler.UnregisterInstructionLineViewModel(this);
            }

            // Detaches from the shared application context that the constructor subscribed to.
            SoMachineBasicContext.Instance.ApplicationContext.PropertyChanged -= ApplicationContextOnPropertyChanged;
        }

        public void Disposing()
        { }
    }
}
