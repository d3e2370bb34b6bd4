using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Ladder;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// Controller of one rung of an IL/ladder POU: holds the ladder element view models and the IL
    /// line view models built over the <see cref="RungEntity"/>, the rung's label, language and status,
    /// and the editing operations of both languages (undo/redo recorded through <see cref="RungControllerChanges"/>).
    /// </summary>
    public partial class RungController : BaseController<IRungView>, IRungController, IReleaseEvent, IDisposing
    {
        #region Constants

        /// <summary>
        /// Index of the ladder language in <see cref="Languages"/>.
        /// </summary>
        public const int LadderIndex = 0;

        /// <summary>
        /// Index of the IL language in <see cref="Languages"/>.
        /// </summary>
        public const int IlIndex = 1;

        /// <summary>
        /// The languages a rung can be edited in (ladder first, then IL).
        /// </summary>
        public static readonly string[] Languages = { LocalizationResources.LadderLanguage, LocalizationResources.ILLanguage };

        #endregion

        #region Fields

        private readonly RungEntity _entity;
        private readonly IlLadderController _pouController;
        private readonly bool _isStaticController;
        private readonly RungViewModel _rungViewModel;
        private readonly LadderElementsCollection _ladderElements;
        private readonly ObservableCollectionExtended<InstructionLineViewModel> _instructionLines = new ObservableCollectionExtended<InstructionLineViewModel>();
        private readonly HashSet<int> _instructionIndexesNotToBeValidated = new HashSet<int>();

        private string _selectedLanguage;
        private string _label;
        private MessageLevel _rungStatus = MessageLevel.Information;
        private bool _canConvert = true;
        private bool _hasRecursionError;
        private bool _isRungSelected;
        private bool _displaySymbols;
        private bool _displayComments;
        private double _rungHeight;
        private bool _isDisposed;
        private bool _bigFont;
        private IInstructionParserEngine _instructionParserEngine;

        #endregion

        #region Events

        /// <summary>Occurs when the configuration of ladder elements changed (an element dropped or edited).</summary>
        public event EventHandler<LadderElementEventArgs> ElementConfigurationChanged;

        /// <summary>Occurs when ladder elements were added to the rung.</summary>
        public event EventHandler<LadderElementEventArgs> ElementAdded;

        /// <summary>Occurs when ladder elements were removed from the rung.</summary>
        public event EventHandler<LadderElementEventArgs> ElementRemoved;

        /// <summary>Occurs when the user switched the rung between ladder and IL.</summary>
        public event EventHandler<LanguageEventArgs> LanguageSelectionChanged;

        /// <summary>Occurs when a change of the rung needs the mapping changes to be applied.</summary>
        public event EventHandler<EventArgs> ApplyMappingChangesRequested;

        /// <summary>Occurs when the descriptor of a ladder element is about to change.</summary>
        public event EventHandler<DescriptorEventArgs> ElementDescriptorChanging;

        /// <summary>Occurs when the instruction of a ladder element is about to change.</summary>
        public event EventHandler<InstructionEventArgs> ElementInstructionChanging;

        /// <summary>Occurs when the IL program of the rung changed.</summary>
        public event EventHandler<EventArgs> InstructionsChanged;

        /// <summary>Occurs when a change made while connected must be sent to the controller.</summary>
        public event EventHandler<OnlineModificationEventArgs> OnlineModificationRequested;

        /// <summary>Occurs when the label of the rung changed.</summary>
        public event EventHandler<EventArgs> LabelChanged;

        /// <summary>Occurs when the rung needs more columns than the POU has.</summary>
        public event EventHandler<IncreaseColumnCountEventArgs> IncreaseColumnCountRequested;

        /// <summary>Occurs when an empty line is removed in ADI mode.</summary>
        public event EventHandler<LineEventArgs> EmptyLineRemoved;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RungController"/> class over a rung entity.
        /// </summary>
        /// <param name="entity">The rung entity.</param>
        /// <param name="validate">Whether the ladder elements built now are announced as added (the POU controller validates the rung).</param>
        /// <param name="pouController">The POU controller holding the rung.</param>
        /// <param name="isStaticController">A static controller (print, report, conversion) registers nothing in the services.</param>
        public RungController(RungEntity entity, bool validate, IlLadderController pouController, bool isStaticController = false)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            _entity = entity;
            _pouController = pouController;
            _isStaticController = isStaticController;
            _label = entity.Label ?? string.Empty;
            _rungViewModel = new RungViewModel(entity, ParentPouType);
            _ladderElements = new LadderElementsCollection(pouController != null && pouController.ColumnCount > 0 ? pouController.ColumnCount : LadderSettings.ColumnCount);
            _selectedLanguage = entity.IsLadderSelected ? Languages[LadderIndex] : Languages[IlIndex];
            _ladderElements.CollectionChanged += OnLadderElementsCollectionChanged;

            if (pouController != null)
            {
                _displaySymbols = pouController.DisplaySymbols;
                _displayComments = pouController.DisplayComments;
            }

            // A rung of the program (not a static copy) is known to the parser engine, which keeps its multi-function-block handler.
            if (!_isStaticController)
            {
                _instructionParserEngine = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<IInstructionParserEngine>();
                _instructionParserEngine.RegisterRungController(this);
            }

            BuildLadder(validate, false);
            BuildInstructionLines();
            UpdateRungHeight(true, false, false);
        }

        #endregion

        #region Properties

        /// <summary>Gets the rung entity.</summary>
        public RungEntity Entity
        {
            get { return _entity; }
        }

        /// <summary>Gets the view model of the rung header (name, index, comment).</summary>
        public RungViewModel RungViewModel
        {
            get { return _rungViewModel; }
        }

        /// <summary>Gets the POU controller holding the rung.</summary>
        public IlLadderController PouController
        {
            get { return _pouController; }
        }

        /// <summary>Gets the POU holding the rung.</summary>
        public IlLadderPou Pou
        {
            get { return _pouController != null ? _pouController.Pou : null; }
        }

        /// <summary>Gets or sets a value indicating whether the ladder is drawn with the big font.</summary>
        public bool BigFont
        {
            get { return _bigFont; }
            set
            {
                if (_bigFont != value)
                {
                    _bigFont = value;
                    RaisePropertyChanged("BigFont");
                }
            }
        }

        /// <summary>Gets the type of the POU holding the rung.</summary>
        public PouType ParentPouType
        {
            get { return _pouController != null ? _pouController.PouType : PouType.Program; }
        }

        /// <summary>Gets the ladder elements of the rung.</summary>
        public LadderElementsCollection LadderElements
        {
            get { return _ladderElements; }
        }

        /// <summary>Gets the IL lines of the rung.</summary>
        public ObservableCollectionExtended<InstructionLineViewModel> InstructionLines
        {
            get { return _instructionLines; }
        }

        /// <summary>Gets the selected ladder elements.</summary>
        public IEnumerable<LadderElementViewModel> SelectedElements
        {
            get { return _ladderElements.Where(e => e.IsSelected); }
        }

        /// <summary>Gets the selected IL lines.</summary>
        public IEnumerable<InstructionLineViewModel> SelectedInstructions
        {
            get { return _instructionLines.Where(l => l.IsSelected); }
        }

        /// <summary>Gets a value indicating whether the rung is edited in ladder.</summary>
        public bool IsLadderSelected
        {
            get { return _entity.IsLadderSelected; }
        }

        /// <summary>Gets the language the rung is edited in (one of <see cref="Languages"/>); setting it switches the rung.</summary>
        public string SelectedLanguage
        {
            get { return _selectedLanguage; }
            set
            {
                if (_selectedLanguage != value && Languages.Contains(value))
                {
                    string oldLanguage = _selectedLanguage;
                    UpdateSelectedLanguageAfterConversion(value, false);
                    if (LanguageSelectionChanged != null)
                    {
                        LanguageSelectionChanged(this, new LanguageEventArgs(oldLanguage, value));
                    }
                }
            }
        }

        /// <summary>Gets or sets the rung label (%Ln, or the grafcet marks -*- / =*= / POST).</summary>
        public string Label
        {
            get { return _label; }
            set
            {
                string newLabel = value ?? string.Empty;
                if (_label != newLabel)
                {
                    string previousLabel = _label;
                    RungControllerChanges.BeginChangeRungLabel(SplitLabel(previousLabel).Item1 == SplitLabel(newLabel).Item1);
                    bool alreadyUsed;
                    bool changed = UpdateEntityLabel(newLabel, true, out alreadyUsed);
                    RungControllerChanges.ChangeRungLabel(_entity, previousLabel, newLabel, changed);
                }
            }
        }

        /// <summary>Gets the type of the label (%L, -*-, =*=, POST) or an empty string.</summary>
        public string LabelType
        {
            get { return SplitLabel(_label).Item1; }
        }

        /// <summary>Gets the index part of the label or an empty string.</summary>
        public string LabelIndex
        {
            get { return SplitLabel(_label).Item2; }
        }

        /// <summary>Gets or sets the general comment of the rung.</summary>
        public string GeneralComment
        {
            get { return _rungViewModel.MainComment; }
            set { _rungViewModel.MainComment = value; }
        }

        /// <summary>Gets the index of the rung in its POU.</summary>
        public int RungIndex
        {
            get { return _entity.RungIndex; }
        }

        /// <summary>Gets the identifier of the rung used for the online changes.</summary>
        public Guid LocalId
        {
            get { return _entity.Id; }
        }

        /// <summary>Gets or sets the instructions of the rung as they were when the online session started.</summary>
        public List<string> InitialInstructionLineList { get; set; }

        /// <summary>Gets or sets a value indicating whether the rung was renamed by the user.</summary>
        public bool IsRenamed { get; set; }

        /// <summary>Gets the status of the rung (worst message level of its validation).</summary>
        public MessageLevel RungStatus
        {
            get { return _rungStatus; }
        }

        /// <summary>Gets or sets a value indicating whether the rung can be converted to the other language.</summary>
        public bool CanConvert
        {
            get { return _canConvert; }
            set
            {
                if (_canConvert != value)
                {
                    _canConvert = value;
                    RaisePropertyChanged("CanConvert");
                }
            }
        }

        /// <summary>Gets or sets a value indicating whether the rung has a recursion error.</summary>
        public bool HasRecursionError
        {
            get { return _hasRecursionError; }
            set
            {
                if (_hasRecursionError != value)
                {
                    _hasRecursionError = value;
                    RaisePropertyChanged("HasRecursionError");
                }
            }
        }

        /// <summary>Gets or sets a value indicating whether the rung is selected in its POU.</summary>
        public bool IsRungSelected
        {
            get { return _isRungSelected; }
            set
            {
                if (_isRungSelected != value)
                {
                    _isRungSelected = value;
                    RaisePropertyChanged("IsRungSelected");
                }
            }
        }

        /// <summary>Gets a value indicating whether the rung holds no change waiting to be sent to the controller.</summary>
        public bool IsSynchronized
        {
            get { return !_rungViewModel.HasPendingChanges && !_rungViewModel.HasInvalidChanges; }
        }

        /// <summary>Gets a value indicating whether the rung can be edited.</summary>
        public bool CanEditRung
        {
            get
            {
                return !IsInitTemplateFunctionBlocks && (_pouController == null || _pouController.IsUnlocked);
            }
        }

        /// <summary>Gets a value indicating whether the rung is the first one of its POU.</summary>
        public bool IsFirstRungOfPou
        {
            get
            {
                return _pouController != null && _pouController.Rungs.Count > 0
                    ? _pouController.Rungs[0] == this
                    : _entity.RungIndex == 0;
            }
        }

        /// <summary>Gets a value indicating whether the rung is the condition of a grafcet transition.</summary>
        public bool IsTransitionRung
        {
            get { return ParentPouType == PouType.Transition; }
        }

        /// <summary>Gets a value indicating whether the rung is the rung initializing the UDFB instances (INIT_INSTANCES).</summary>
        public bool IsInitTemplateFunctionBlocks
        {
            get
            {
                return IsLadderSelected
                    ? _ladderElements.Any(e => e.ElementType == ProgramElementTypes.InitInstances)
                    : _entity.InstructionLines.Any(il => il.InstructionLine != null && il.InstructionLine.Trim().StartsWith("INIT_INSTANCES", StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>Gets or sets a value indicating whether descriptors are shown as symbols.</summary>
        public bool DisplaySymbols
        {
            get { return _displaySymbols; }
            set
            {
                if (_displaySymbols != value)
                {
                    _displaySymbols = value;
                    foreach (InstructionLineViewModel line in _instructionLines)
                    {
                        line.DisplaySymbols = value;
                    }
                    RaisePropertyChanged("DisplaySymbols");
                }
            }
        }

        /// <summary>Gets or sets a value indicating whether the comments are shown.</summary>
        public bool DisplayComments
        {
            get { return _displayComments; }
            set
            {
                if (_displayComments != value)
                {
                    _displayComments = value;
                    foreach (InstructionLineViewModel line in _instructionLines)
                    {
                        line.DisplayComment = value;
                    }
                    RaisePropertyChanged("DisplayComments");
                }
            }
        }

        /// <summary>Gets the height of the rung content (ladder rows or IL lines) in the view units.</summary>
        public double RungHeight
        {
            get { return _rungHeight; }
        }

        #endregion

        #region Status, label and language

        /// <summary>
        /// Updates the rung status.
        /// </summary>
        /// <param name="newStatus">The new status.</param>
        public void UpdateRungStatus(MessageLevel newStatus)
        {
            if (_rungStatus != newStatus)
            {
                _rungStatus = newStatus;
                RaisePropertyChanged("RungStatus");
            }
        }

        /// <summary>
        /// Sets the label of the rung after checking that no other rung of the POU holds it.
        /// </summary>
        /// <param name="newLabel">The new label.</param>
        /// <param name="notifyUser">Whether the view tells the user when the label is already used.</param>
        /// <param name="alreadyUsed">Set when another rung of the POU holds the label.</param>
        /// <param name="updateEntityLabel">Whether the entity receives the label.</param>
        /// <returns><c>true</c> if the label was set.</returns>
        public bool UpdateEntityLabel(string newLabel, bool notifyUser, out bool alreadyUsed, bool updateEntityLabel = true)
        {
            newLabel = newLabel ?? string.Empty;
            alreadyUsed = !string.IsNullOrEmpty(newLabel) && _pouController != null
                          && _pouController.Rungs.Any(r => r != this && string.Equals(r.Label, newLabel, StringComparison.OrdinalIgnoreCase));
            if (alreadyUsed)
            {
                if (notifyUser && AttachedView != null)
                {
                    AttachedView.NotifyInvalidLabel(newLabel, true);
                }
                return false;
            }

            _label = newLabel;
            if (updateEntityLabel)
            {
                _entity.Label = newLabel;
            }
            RaisePropertyChanged("Label");
            RaisePropertyChanged("LabelType");
            RaisePropertyChanged("LabelIndex");
            if (LabelChanged != null)
            {
                LabelChanged(this, EventArgs.Empty);
            }
            return true;
        }

        /// <summary>
        /// Applies a label while undoing or redoing a label change.
        /// </summary>
        /// <param name="newLabel">The label to apply.</param>
        public void UndoRedoChangeLabel(string newLabel)
        {
            bool alreadyUsed;
            UpdateEntityLabel(newLabel, false, out alreadyUsed);
        }

        /// <summary>
        /// Reads the label again from the first IL line (IL rungs) and tells the listeners that the label changed.
        /// </summary>
        public void RaiseLabelChanged()
        {
            ValidateGrafcetType();

            if (LabelChanged != null)
            {
                LabelChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reads the label (%Ln, or the grafcet mark -*- / =*= / POST) of an IL rung again from its first line.
        /// </summary>
        public void ValidateGrafcetType()
        {
            if (!IsLadderSelected)
            {
                string label = LabelOfInstruction(_instructionLines.OrderBy(l => l.SerialNumber).Select(l => l.InstText).FirstOrDefault());
                if (label != _label)
                {
                    _label = label;
                    _entity.Label = label;
                    RaisePropertyChanged("Label");
                    RaisePropertyChanged("LabelType");
                    RaisePropertyChanged("LabelIndex");
                }
            }
        }

        /// <summary>
        /// Sets the language of the rung once its program was converted, without raising <see cref="LanguageSelectionChanged"/>.
        /// </summary>
        /// <param name="language">The new language (one of <see cref="Languages"/>).</param>
        /// <param name="refreshView">Whether the view shows the new language at once.</param>
        public void UpdateSelectedLanguageAfterConversion(string language, bool refreshView = false)
        {
            _selectedLanguage = language;
            _entity.IsLadderSelected = language == Languages[LadderIndex];
            if (refreshView && AttachedView != null)
            {
                AttachedView.SelectLanguage(language, false);
            }
            RaisePropertyChanged("SelectedLanguage");
            RaisePropertyChanged("IsLadderSelected");
            UpdateRungHeight(true, _isRungSelected, true);
        }

        /// <summary>
        /// Tells whether the rung is the initial-step rung of a grafcet POU (holds =*= in IL or is labelled with it).
        /// </summary>
        public bool IsGrafcetInitStep()
        {
            return LabelType == "=*=" || _entity.InstructionLines.Any(il => il.InstructionLine != null && il.InstructionLine.TrimStart().StartsWith("=*=", StringComparison.Ordinal));
        }

        private static Tuple<string, string> SplitLabel(string label)
        {
            if (string.IsNullOrWhiteSpace(label))
            {
                return Tuple.Create(string.Empty, string.Empty);
            }

            string text = label.Trim().TrimEnd(':');
            if (text.StartsWith("%L", StringComparison.OrdinalIgnoreCase))
            {
                return Tuple.Create("%L", text.Substring(2).Trim());
            }

            int space = text.IndexOf(' ');
            return space < 0 ? Tuple.Create(text, string.Empty) : Tuple.Create(text.Substring(0, space), text.Substring(space + 1).Trim());
        }

        private static string LabelOfInstruction(string instruction)
        {
            if (string.IsNullOrWhiteSpace(instruction))
            {
                return string.Empty;
            }

            string text = instruction.Trim();
            if (text.StartsWith("%L", StringComparison.OrdinalIgnoreCase) && text.Contains(":"))
            {
                return text.Substring(0, text.IndexOf(':')).Trim().ToUpperInvariant();
            }

            if (text.StartsWith("-*-", StringComparison.Ordinal) || text.StartsWith("=*=", StringComparison.Ordinal) || text.StartsWith("POST", StringComparison.OrdinalIgnoreCase))
            {
                return text;
            }

            return string.Empty;
        }

        #endregion

        #region Layout

        /// <summary>
        /// Computes the height of the rung from its ladder rows or IL lines and tells the view.
        /// </summary>
        /// <param name="silentSize">Whether the view is left alone (no resize request).</param>
        /// <param name="useCachedSize">Whether the selected-rung sizing is used.</param>
        /// <param name="alwaysInvalidate">Whether the height is notified even when unchanged.</param>
        public void UpdateRungHeight(bool silentSize, bool useCachedSize, bool alwaysInvalidate)
        {
            double height = IsLadderSelected
                ? Math.Max(_ladderElements.RowCount, 1) * LadderSettings.CellHeight + (useCachedSize ? LadderSettings.LastRowHeight : 0)
                : Math.Max(_instructionLines.Count, 1) * LadderSettings.RungContainerSize;

            if (alwaysInvalidate || Math.Abs(height - _rungHeight) > double.Epsilon)
            {
                _rungHeight = height;
                RaisePropertyChanged("RungHeight");
            }
        }

        /// <summary>
        /// Updates the rung's index in its POU on the header view model.
        /// </summary>
        public void UpdatePositionInPou()
        {
            if (_pouController != null)
            {
                int index = _pouController.Rungs.IndexOf(this);
                if (index >= 0 && ParentPouType != PouType.Transition)
                {
                    _rungViewModel.RungIndex = index;
                }
            }
            _rungViewModel.UpdateRungPrefix();
            RaisePropertyChanged("IsFirstRungOfPou");
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Unsubscribes every handler the controller added.
        /// </summary>
        public void UnsubscribeEvent()
        {
            _rungViewModel.UnsubscribeEvent();
            foreach (InstructionLineViewModel line in _instructionLines)
            {
                UnregisterInstructionLine(line);
            }
            if (_instructionParserEngine != null)
            {
                _instructionParserEngine.UnRegisterRungController(this);
                _instructionParserEngine = null;
            }
        }

        /// <summary>
        /// Releases the element and line view models of the rung.
        /// </summary>
        /// <param name="disposing">True when called from Dispose().</param>
        protected override void Dispose(bool disposing)
        {
            if (_isDisposed || !disposing)
            {
                base.Dispose(disposing);
                return;
            }

            _isDisposed = true;
            base.Dispose(disposing);
            UnsubscribeEvent();
            foreach (LadderElementViewModel element in _ladderElements.ToList())
            {
                element.Dispose();
            }
            foreach (InstructionLineViewModel line in _instructionLines.ToList())
            {
                line.Dispose();
            }
        }

        /// <summary>
        /// Lets the element and line view models release their timers before the rung goes away.
        /// </summary>
        public void Disposing()
        {
            foreach (LadderElementViewModel element in _ladderElements)
            {
                element.Disposing();
            }
            foreach (InstructionLineViewModel line in _instructionLines)
            {
                line.Disposing();
            }
        }

        #endregion

        /// <summary>
        /// Raises <see cref="ApplyMappingChangesRequested"/>.
        /// </summary>
        private void RequestApplyMappingChanges()
        {
            if (ApplyMappingChangesRequested != null)
            {
                ApplyMappingChangesRequested(this, EventArgs.Empty);
            }
        }
    }
}
