#pragma warning disable 1591

#region Using directives
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug
{
    /// <summary>
    /// Controller handling the debug panel
    /// </summary>
    public class ProgramDebugController : BaseController<ICommonView>
    {
        /// <summary>
        /// Contains the list of debug messages
        /// </summary>
        private readonly Dictionary<Guid, HashSet<DebugMessageViewModel>> _rungMessages;

        /// <summary>
        /// All debug messages
        /// </summary>
        private readonly List<DebugMessageViewModel> _messages;

        /// <summary>
        /// HashSet of Rung Controllers (used to update each rung status reflecting possible message deletion)
        /// </summary>
        private readonly HashSet<IRungController> _rungs;

        /// <summary>
        /// HashSet of Programs (used to react to Pou name update)
        /// </summary>
        private readonly HashSet<ProgramOrganizationUnits> _pous;

        /// <summary>
        /// Maximum level accoridng to the MessageLevel enumeration
        /// </summary>
        private readonly int _maxEnumLevel;
        private DebugMessageViewModel _selectedMessage;
        private MessageLevel _globalLevel;

        private int _errorNb;
        private int _warningNb;

        /// <summary>
        /// the Debug message service provides the interface between Business and Display layers concerning Debug Messages
        /// </summary>
        private readonly IDebugMessageService _debugMessageService;

        /// <summary>
        /// Provides access to the debug message service
        /// </summary>
        public IDebugMessageService DebugMessageService
        {
            get { return _debugMessageService; }
        }

        /// <summary>
        /// Property denoting the number of error messages in the collection
        /// </summary>
        public int ErrorNb
        {
            get
            {
                return _errorNb;
            }

            private set
            {
                if (_errorNb != value)
                {
                    _errorNb = value;
                    RaisePropertyChanged("ErrorNb");
                }
            }
        }

        /// <summary>
        /// Property denoting the number of warning messages in the collection
        /// </summary>
        public int WarningNb
        {
            get
            {
                return _warningNb;
            }

            private set
            {
                if (_warningNb != value)
                {
                    _warningNb = value;
                    RaisePropertyChanged("WarningNb");
                }
            }
        }

        /// <summary>
        /// Liste of messages to display
        /// </summary>
        public List<DebugMessageViewModel> Messages
        {
            get { return _messages; }
        }

        /// <summary>
        /// Selected message
        /// </summary>
        public DebugMessageViewModel SelectedMessage
        {
            get
            {
                return _selectedMessage;
            }
            set
            {
                if (_selectedMessage != value)
                {
                    _selectedMessage = value;
                    _debugMessageService.SelectEntityByMessage(_selectedMessage);
                    RaisePropertyChanged("SelectedMessage");
                }
            }
        }

        /// <summary>
        /// Property denoting the current alert level set in the collection
        /// </summary>
        public MessageLevel GlobalLevel
        {
            get
            {
                return _globalLevel;
            }

            set
            {
                if (_globalLevel != value)
                {
                    _globalLevel = value;
                    RaisePropertyChanged("GlobalLevel");
                }
            }
        }

        /// <summary>
        /// Returns if program is valid, and can therefore be compiled (i.e. does not have compilation errors)
        /// </summary>
        public bool IsValidForCompilation
        {
            // Filter all messages that are not related to the current compilation, or already known and filled by an online compilation
            // (Those with higher priority should be dealt with during the compilation, which take priority over already known errors, and  must be treated first)
            // Among remaining messages, check if there is any error message and reverse the answer
            get
            {
                // Only messages whose source is outside Compilation, OnlineCompilation and
                // ElementValidation can block compilation here. An Error from any of those three
                // sources never makes this false, because the compilation itself will report it
                // again. Fatal messages are also ignored, since only Level == Error is tested.
                return !_messages.Any(m => m.MessageBase.Source != MessageSource.Compilation && 
                                           m.MessageBase.Source != MessageSource.OnlineCompilation && 
                                           m.MessageBase.Source != MessageSource.ElementValidation &&
                                           m.MessageBase.Level == MessageLevel.Error
                                           );
            }
        }

        /// <summary>
        /// Checks if the switch to IL is possible : There should be no error during conversion or element validation
        /// </summary>
        public bool CanConvertAllRungsInIl
        {
            get
            {
                // Conversion is blocked only by messages tied to a rung that is currently shown as
                // ladder and that carry PreventConversion. Messages for rungs shown in IL, and
                // global or POU messages without a rung, never block it.
                return !_messages.Any(m => m.Rung != null && m.Rung.IsLadderSelected && m.MessageBase.PreventConversion);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgramDebugController"/> class.
        /// </summary>
        public ProgramDebugController()
        {
            _debugMessageService = ServiceLocator.Current.GetInstance<IDebugMessageService>();
            _debugMessageService.OnGlobalDebugMessageRequested += OnGlobalDebugMessageRequested;
            _debugMessageService.OnRungDebugMessageRequested += OnRungDebugMessageRequested;
            _debugMessageService.OnPouDebugMessageRequested += OnPouDebugMessageRequested;
            _debugMessageService.OnLadderDebugMessageRequested += OnLadderDebugMessageRequested;
            _debugMessageService.OnIlDebugMessageRequested += OnIlDebugMessageRequested;
            _debugMessageService.OnClearDebugMessageRequested += OnClearDebugMessageRequested;
            _debugMessageService.OnGrafcetDebugMessageRequested += OnGrafcetDebugMessageRequested;

            _rungs = new HashSet<IRungController>();
            _pous = new HashSet<ProgramOrganizationUnits>();
            _rungMessages = new Dictionary<Guid, HashSet<DebugMessageViewModel>>();
            // The panel starts at Info, which is also the level reported when there are no
            // messages at all.
            _globalLevel = MessageLevel.Info;

            // This is the highest numeric value in MessageLevel. UpdateGlobalLevel stops scanning
            // once it reaches it, so this relies on the enum's numeric order matching severity.
            _maxEnumLevel = Enum.GetValues(typeof(MessageLevel)).Cast<int>().Max();

            _messages = new List<DebugMessageViewModel>();
        }

        /// <summary>
        /// Handles the OnGlobalDebugMessageRequested event of the DebugMessageService control
        /// Adds a global message in DebugMessage view
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="GlobalDebugMessageEventArgs"/> instance containing the event data.</param>
        private void OnGlobalDebugMessageRequested(object sender, GlobalDebugMessageEventArgs e)
        {
            AddMessage(e.DebugMessage);
        }

        /// <summary>
        /// Handles the OnRungDebugMessageRequested event of the DebugMessageService control
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RungDebugMessageEventArgs"/> instance containing the event data.</param>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Reviewed. Suppression is OK here.")]
        private void OnRungDebugMessageRequested(object sender, RungDebugMessageEventArgs e)
        {
            switch (e.MessageAction)
            {
                case MessageAction.Add:
                    // Messages is preferred when it is not empty; MessagesBase is used only when
                    // Messages is empty. If both are empty, nothing is added.
                    if (e.Messages.Any())
                    {
                        AddRungMessages(e.RungController, e.Messages);
                    }
                    else if (e.MessagesBase.Any())
                    {
                        // This object is only a token. It pairs the deactivate call with the
                        // activate call, so ordering is suspended just once around the whole batch
                        // instead of once per message.
                        Object uniqueId = new Object();
                        _debugMessageService.DeactivateDebugMessagesOrdering(uniqueId);
                        AddRungMessages(e.RungController, e.MessagesBase);
                        _debugMessageService.ActivateDebugMessageOrdering(uniqueId);
                    }

                    break;
                case MessageAction.Remove:
                    RemoveRungMessages(e.RungController, e.MessageSource);
                    break;
                case MessageAction.Clear:
                    ClearRungMessages(e.RungController);
                    break;
            }
        }

        /// <summary>
        /// Handles the RungDebugMessageReceived event of the RungController control
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PouDebugMessageEventArgs"/> instance containing the event data.</param>
        private void OnPouDebugMessageRequested(object sender, PouDebugMessageEventArgs e)
        {
            if (e.MessageAction == MessageAction.Add)
            {
                AddPouMessage(e.Message, e.IlLadderPou);
            }
            else if (e.MessageAction == MessageAction.Remove)
            {
                RemovePouMessages(e.IlLadderPou, e.Source);
            }
            else if (e.MessageAction == MessageAction.Clear)
            {
                ClearPouMessages(e.IlLadderPou);
            }
        }

        /// <summary>
        /// Handles the RungDebugMessageReceived event of the RungController control
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="LadderDebugMessageEventArgs"/> instance containing the event data.</param>
        private void OnLadderDebugMessageRequested(object sender, LadderDebugMessageEventArgs e)
        {
            // An Add is checked separately from Update and Remove, not as an else-if chain. A
            // single event is handled by at most one branch only because MessageAction holds one
            // value.
            if (e.MessageAction == MessageAction.Add)
            {
                AddLadderMessage(e);
            }

            if (e.MessageAction == MessageAction.Update)
            {
                UpdateLadderMessage(e);
            }
            else if (e.MessageAction == MessageAction.Remove)
            {
                RemoveLadderMessage(e);
            }
        }

        /// <summary>
        /// Handles the OnIlDebugMessageRequested event of the DebugMessageService control
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="IlDebugMessageEventArgs"/> instance containing the event data.</param>
        private void OnIlDebugMessageRequested(object sender, IlDebugMessageEventArgs e)
        {
            // IL events act only on Add. Removal for IL rungs arrives through the rung or clear
            // events instead.
            if (e.MessageAction == MessageAction.Add)
            {
                AddInstructionMessages(e);
            }
        }

        private void OnGrafcetDebugMessageRequested(object sender, GrafcetDebugMessageEventArgs e)
        {
            if (e.MessageAction == MessageAction.Add)
            {
                AddGrafcetMessage(e.Message, e.GrafcetPou);
            }
            else if (e.MessageAction == MessageAction.Remove)
            {
                RemoveGrafcetMessages(e.GrafcetElement);
            }
            else if (e.MessageAction == MessageAction.Clear)
            {
                ClearGrafcetMessages(e.GrafcetPou, e.MessageSource);
            }
        }

        /// <summary>
        /// Handles the OnClearDebugMessageRequested event of the DebugMessageService control
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ClearDebugMessageEventArgs"/> instance containing the event data.</param>
        private void OnClearDebugMessageRequested(object sender, ClearDebugMessageEventArgs e)
        {
            // Switch on message types to suitable method.
            switch (e.MessageSource)
            {
                // Each of these sources is cleared across every rung and POU. ElementValidation is
                // not listed here, so the ladder-only filter in ClearTypedMessage is not reached
                // from this handler.
                case MessageSource.Conversion:
                case MessageSource.Compilation:
                case MessageSource.Events:
                case MessageSource.MissingPou:
                case MessageSource.MissingRungs:
                case MessageSource.OnlineCompilation:
                case MessageSource.SymbolErrors:
                case MessageSource.InfiniteLoop:
                case MessageSource.LoopsAndConditionsLabels:
                case MessageSource.UdfCompiledAddresses:
                case MessageSource.GrafcetListConsistency:
                case MessageSource.IndexedFunctionBlockAllocation:
                    ClearTypedMessage(e.MessageSource);
                    break;
                // This clears every message and every registration, and restarts the message
                // numbering.
                case MessageSource.All:
                    Clear();
                    break;
                // Only mapping-grid messages of the given tree item type are removed. Rung
                // registrations are left untouched.
                case MessageSource.MappingGridConfiguration:
                    ClearTreeItemTypeMessages(e.ProgramTreeItemType);
                    break;
            }
        }

        /// <summary>
        /// Handles Pou message request
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="ilLadderPou">The PoU.</param>
        private void AddPouMessage(DebugMessageViewModel message, IlLadderPou ilLadderPou)
        {
            // The POU is registered first so that renaming it can trigger a reorder while its
            // message is listed.
            RegisterIlLadderPou(ilLadderPou);
            AddMessage(message);
        }

        /// <summary>
        /// Remove messages of a given source
        /// </summary>
        /// <param name="pou">The pou.</param>
        /// <param name="source">The source.</param>
        private void RemovePouMessages(IlLadderPou pou, MessageSource source)
        {
            // Unregistration runs before the messages are removed. The POU therefore stays
            // registered while any message still references it. Because UnregisterIlLadderPou
            // checks _messages, a POU that is emptied here is only dropped on a later unregister
            // call.
            UnregisterIlLadderPou(pou);
            RemoveMultipleMessage(_messages.Where(m => m.IlLadderPou != null && m.IlLadderPou.Id.Equals(pou.Id) && m.MessageBase.Source == source).ToList());
        }

        /// <summary>
        /// Clears all messages for a given pou
        /// </summary>
        /// <param name="pou">The pou.</param>
        private void ClearPouMessages(IlLadderPou pou)
        {
            UnregisterIlLadderPou(pou);
            RemoveMultipleMessage(_messages.Where(m => m.IlLadderPou != null && m.IlLadderPou.Id.Equals(pou.Id)).ToList());
        }

        /// <summary>
        /// Handles the RungDebugMessageReceived event of the RungController control
        /// </summary>
        /// <param name="rung">The Rung sending the message</param>
        /// <param name="messages">The message.</param>
        private void AddRungMessages(IRungController rung, IList<DebugMessageViewModel> messages)
        {
            // Messages are inserted one by one, so the rung status is recalculated after each
            // message. The rung argument is unused because each message carries its own rung.
            if (messages.Any())
            {
                foreach (var message in messages)
                {
                    AddRungDebugMessage(message);
                }
            }
        }

        /// <summary>
        /// Adds a ladder element message to the collection
        /// </summary>
        /// <param name="rung">The rung the concerned ladder element is located on</param>
        /// <param name="messages">Messages returned by Ladder Element validation</param>
        private void AddRungMessages(IRungController rung, IList<DebugMessageViewModelBase> messages)
        {
            if (messages.Any())
            {
                // Every base message is wrapped with the same rung, so all of them land in that
                // rung's set.
                var debugViewModelMessages = messages.Select(
                    (debugMessageBase) => new DebugMessageViewModel(debugMessageBase, rung)).ToList();

                foreach (var debugViewModelMessage in debugViewModelMessages)
                {
                    AddRungDebugMessage(debugViewModelMessage);
                }
            }
        }

        /// <summary>
        /// Removes all rung messages corresponding to the rung controller sent in the event arguments
        /// </summary>
        /// <param name="rung">The rung.</param>
        /// <param name="messageSource">
        /// The Message Source that should be removed from this Rung
        /// </param>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Reviewed. Suppression is OK here.")]
        private void RemoveRungMessages(IRungController rung, MessageSource messageSource)
        {
            // If rung already exists
            if (_rungMessages.ContainsKey(rung.Entity.Id))
            {
                // Only messages marked AutomaticDeletion are removed. The others for the same
                // source stay attached to the rung until a Clear.
                var toRemove = _rungMessages[rung.Entity.Id].Where(m => m.MessageBase != null && m.MessageBase.Source == messageSource && m.MessageBase.AutomaticDeletion).ToList();

                // Messages leave both the flat list and the rung's set. The rung set is updated
                // second, so its status is refreshed only once, at the end.
                RemoveMultipleMessage(toRemove);
                RemoveMultipleRungMessage(rung, toRemove);
            }

            // Also removes the rung registration if necessary
            UnRegisterRungController(rung);
        }

        /// <summary>
        /// Updates the status of the rung.
        /// </summary>
        /// <param name="rung">The rung.</param>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Reviewed. Suppression is OK here.")]
        private void UpdateRungStatus(IRungController rung)
        {
            if (_rungMessages.ContainsKey(rung.Entity.Id))
            {
                // The rung shows the most severe level among its messages, or Info when it has
                // none. For example, a Warning plus an Error gives Error.
                rung.UpdateRungStatus(_rungMessages[rung.Entity.Id].Any()
                                          ? _rungMessages[rung.Entity.Id].Max(m => m.MessageBase.Level)
                                          : MessageLevel.Info);
                rung.CanConvert = !_rungMessages[rung.Entity.Id].Any(m => m.MessageBase.PreventConversion);
                rung.HasRecursionError = _rungMessages[rung.Entity.Id].Any(m => m.MessageBase.HasRecursion);
            }
            else
            {
                // An unregistered rung is reset to no problems: Info, convertible, and no
                // recursion error.
                rung.UpdateRungStatus(MessageLevel.Info);
                rung.CanConvert = true;
                rung.HasRecursionError = false;
            }
        }

        /// <summary>
        /// Clears all rung messages corresponding to the rung controller sent in the event arguments
        /// </summary>
        /// <param name="rung">The rung.</param>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Reviewed. Suppression is OK here.")]
        private void ClearRungMessages(IRungController rung)
        {
            // If rung already exists
            if (_rungMessages.ContainsKey(rung.Entity.Id))
            {
                // A snapshot is taken so that removing items does not modify the set while it is
                // being enumerated.
                var list = _rungMessages[rung.Entity.Id].ToList();

                RemoveMultipleMessage(list);
                RemoveMultipleRungMessage(rung, list);
            }

            // Also removes the rung registration if necessary
            UnRegisterRungController(rung);
        }

        /// <summary>
        /// Convert ladder debug message to message view model
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="grafcetPou">grafcet pou</param>
        private void AddGrafcetMessage(DebugMessageViewModelBase message, GrafcetPou grafcetPou)
        {
            RegisterGrafcetPou(grafcetPou);
            // The step or transition POU behind the element is registered too, so renaming it
            // triggers a reorder.
            RegisterGrafcetElement(message.GrafcetElement);

            AddMessage(new DebugMessageViewModel(message, grafcetPou, message.GrafcetElement));
        }

        /// <summary>
        /// Remove all messages concerning a Grafcet element in the DebugPanel
        /// </summary>
        /// <param name="grafcetElement">Grafcet Element that triggered the message</param>
        private void RemoveGrafcetMessages(IGrafcetElement grafcetElement)
        {
            // Unregistering with All clears every message of the element's step or transition POU
            // before the element's own messages are removed.
            UnRegisterGrafcetElement(grafcetElement, MessageSource.All);
            var toRemoveMessages = _messages.Where(m => m.MessageBase != null && m.MessageBase.GrafcetElement != null && m.MessageBase.GrafcetElement.Id == grafcetElement.Id).ToList();
            RemoveMultipleMessage(toRemoveMessages);
        }

        /// <summary>
        /// Convert ladder debug message to message view model
        /// </summary>
        /// <param name="grafcetPou">grafcet pou</param>
        /// <param name="messageSource">Message Source</param>
        private void ClearGrafcetMessages(GrafcetPou grafcetPou, MessageSource messageSource)
        {
            UnregisterGrafcetPou(grafcetPou);

            // With All, every message of this Grafcet POU is removed; otherwise only messages of
            // the given source are.
            var toRemoveMessages = messageSource == MessageSource.All
                                       ? _messages.Where(m => m.GrafcetPou != null && m.GrafcetPou.Id.Equals(grafcetPou.Id)).ToList()
                                       : _messages.Where(m => m.GrafcetPou != null && m.GrafcetPou.Id.Equals(grafcetPou.Id) && m.MessageBase.Source == messageSource).ToList();
            RemoveMultipleMessage(toRemoveMessages);

            // The messages' Grafcet elements are cleaned up after the list removal, which also
            // clears their inner step or transition POU messages for the same source.
            foreach (var item in toRemoveMessages)
            {
                UnRegisterGrafcetElement(item.MessageBase.GrafcetElement, messageSource);
            }
        }

        /// <summary>
        /// Convert ladder debug message to message view model
        /// </summary>
        /// <param name="args">Ladder debug message</param>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Reviewed. Suppression is OK here.")]
        private void AddLadderMessage(LadderDebugMessageEventArgs args)
        {
            var element = args.LadderElement;
            var rung = args.RungController;

            // An explicit message from the event is added first, even when there is no element.
            if (args.DebugMessageViewModelBase != null)
            {
                AddRungDebugMessage(new DebugMessageViewModel(args.DebugMessageViewModelBase, rung));
            }

            // Element could be null if a missing pou message
            if (element != null)
            {
                // Not floating element are valid in debug panel.
                if (!element.IsFloating || element.IsSelected)
                {
                    if (!element.IsConnectionValid)
                    {
                        var ladderElementType = ProgramElementTypeFormatter.ToString(element.ElementType);
                        var todoMessage = string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderElementInvalidConnection, ladderElementType);
                        var debugMessageBase = new DebugMessageViewModelBase(todoMessage, element, MessageLevel.Error, MessageSource.ElementValidation);
                        var debugMessage = new DebugMessageViewModel(debugMessageBase, rung);
                        AddRungDebugMessage(debugMessage);
                    }

                    // contacts, coil and function blocks
                    if (element.IsContact || element.IsCoil || element.IsFunctionBlock)
                    {
                        var elementWithSymbolAndDescriptor = element as DeviceBasedLadderElementViewModel;
                        if (elementWithSymbolAndDescriptor != null)
                        {
                            // add descriptor message
                            if (!elementWithSymbolAndDescriptor.IsDescriptorValid)
                            {
                                // A reference to a missing Grafcet step is built with the extra
                                // false argument, unlike other descriptor errors. Every other
                                // descriptor error uses the default constructor.
                                var debugMessage = element.IsGrafcet && elementWithSymbolAndDescriptor.ValidationState == DeviceBasedLadderElementValidationStates.InexistantGrafcetStep
                                                       ? new DebugMessageViewModel(new DebugMessageViewModelBase(elementWithSymbolAndDescriptor.DescriptorErrorMessage, element, MessageLevel.Error, MessageSource.ElementValidation, false), rung)
                                                       : new DebugMessageViewModel(new DebugMessageViewModelBase(elementWithSymbolAndDescriptor.DescriptorErrorMessage, element, MessageLevel.Error, MessageSource.ElementValidation), rung);
                                AddRungDebugMessage(debugMessage);
                            }

                            // add symbol message
                            if (!elementWithSymbolAndDescriptor.IsSymbolValid)
                            {
                                var debugMessage = new DebugMessageViewModel(
                                    new DebugMessageViewModelBase(elementWithSymbolAndDescriptor.SymbolErrorMessage, element, MessageLevel.Error, MessageSource.ElementValidation), rung);
                                AddRungDebugMessage(debugMessage);
                            }
                        }
                    }

                    // comparator
                    else if (element.IsComparator)
                    {
                        var ladderComparatorViewModel = element as LadderComparatorViewModel;
                        if (ladderComparatorViewModel != null)
                        {
                            // add comparison expression message
                            if (!ladderComparatorViewModel.IsComparisonExpressionValid)
                            {
                                var debugMessage =
                                    new DebugMessageViewModel(new DebugMessageViewModelBase(ladderComparatorViewModel.ComparisonExpressionErrorMessage, element, MessageLevel.Error, MessageSource.ElementValidation), rung);
                                AddRungDebugMessage(debugMessage);
                            }
                        }
                    }

                    // operator
                    else if (element.IsOperator)
                    {
                        var ladderOperatorViewModel = element as LadderOperatorViewModel;
                        if (ladderOperatorViewModel != null)
                        {
                            // add operation expression message
                            if (!ladderOperatorViewModel.IsOperationExpressionValid)
                            {
                                var debugMessage =
                                    new DebugMessageViewModel(new DebugMessageViewModelBase(ladderOperatorViewModel.OperationExpressionErrorMessage, element, MessageLevel.Error, MessageSource.ElementValidation), rung);
                                AddRungDebugMessage(debugMessage);
                            }
                        }
                    }

                    // JMP/CAL
                    else if (element.IsJumpOrCall)
                    {
                        var ladderJumpOrCallViewModel = element as LadderJumpOrCallViewModel;
                        if (ladderJumpOrCallViewModel != null)
                        {
                            // add descriptor message
                            if (!ladderJumpOrCallViewModel.IsDescriptorValid)
                            {
                                // A missing label or subroutine is built with the extra false
                                // argument, like the missing Grafcet step case above.
                                var debugMessage = ladderJumpOrCallViewModel.ValidationState == JumpOrCallValidationState.InexistantLabelOrSubroutine
                                                       ? new DebugMessageViewModel(new DebugMessageViewModelBase(ladderJumpOrCallViewModel.DescriptorErrorMessage, element, MessageLevel.Error, MessageSource.ElementValidation, false), rung)
                                                       : new DebugMessageViewModel(new DebugMessageViewModelBase(ladderJumpOrCallViewModel.DescriptorErrorMessage, element, MessageLevel.Error, MessageSource.ElementValidation), rung);
                                AddRungDebugMessage(debugMessage);
                            }
                        }
                    }

                    // R_TRIG/F_TRIG
                    else if (element.IsRisingFalling)
                    {
                        var ladderRisingOrFallingViewModel = element as LadderRisingOrFallingViewModel;
                        if (ladderRisingOrFallingViewModel != null)
                        {
                            // add descriptor message
                            if (!ladderRisingOrFallingViewModel.IsDescriptorValid)
                            {
                                var debugMessage =
                                    new DebugMessageViewModel(new DebugMessageViewModelBase(ladderRisingOrFallingViewModel.DescriptorErrorMessage, element, MessageLevel.Error, MessageSource.ElementValidation), rung);
                                AddRungDebugMessage(debugMessage);
                            }
                        }
                    }

                    // ENDFOR, CONDITION
                    else if (element.IsEndFor || element.IsCondition)
                    {
                        var ladderElementWithSpecificValidationViewModel = element as LadderEndforOrConditionsViewModel;
                        if (ladderElementWithSpecificValidationViewModel != null)
                        {
                            // add descriptor message
                            if (!ladderElementWithSpecificValidationViewModel.IsDescriptorValid)
                            {
                                var debugMessage =
                                    new DebugMessageViewModel(new DebugMessageViewModelBase(ladderElementWithSpecificValidationViewModel.DescriptorErrorMessage, element, MessageLevel.Error, MessageSource.ElementValidation), rung);
                                AddRungDebugMessage(debugMessage);
                            }
                        }
                    }
                    else if (element.IsFor)
                    {
                        var ladderElementWithSpecificValidationViewModel = element as LadderForViewModel;
                        if (ladderElementWithSpecificValidationViewModel != null)
                        {
                            // add descriptor message
                            if (!ladderElementWithSpecificValidationViewModel.IsDescriptorValid)
                            {
                                var debugMessage =
                                    new DebugMessageViewModel(new DebugMessageViewModelBase(ladderElementWithSpecificValidationViewModel.DescriptorErrorMessage, element, MessageLevel.Error, MessageSource.ElementValidation), rung);
                                AddRungDebugMessage(debugMessage);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the ladder message.
        /// </summary>
        /// <param name="args">The <see cref="LadderDebugMessageEventArgs"/> instance containing the event data.</param>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Reviewed. Suppression is OK here.")]
        private void UpdateLadderMessage(LadderDebugMessageEventArgs args)
        {
            var ladderElement = args.LadderElement;
            var rung = args.RungController;

            // If rung already exists
            if (_rungMessages.ContainsKey(rung.Entity.Id))
            {
                // Only ElementValidation messages for this element are replaced. Messages from
                // other sources on the same element are kept.
                var toRemove = _rungMessages[rung.Entity.Id].Where(m => m.MessageBase.Source == MessageSource.ElementValidation && m.MessageBase.LadderElement != null && m.MessageBase.LadderElement.Entity.Id == ladderElement.Entity.Id).ToList();

                RemoveMultipleMessage(toRemove);
                RemoveMultipleRungMessage(rung, toRemove);
            }

            // A floating element gets no new messages, and the rung registration is dropped if the
            // rung now has none.
            if (!ladderElement.IsFloating)
            {
                AddLadderMessage(args);
            }
            else
            {
                // Also removes the rung registration if necessary
                UnRegisterRungController(rung);
            }
        }

        /// <summary>
        /// Removes the ladder message.
        /// </summary>
        /// <param name="args">The <see cref="LadderDebugMessageEventArgs"/> instance containing the event data.</param>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Reviewed. Suppression is OK here.")]
        private void RemoveLadderMessage(LadderDebugMessageEventArgs args)
        {
            var ladderElement = args.LadderElement;
            var rung = args.RungController;

            // If rung already exists
            if (_rungMessages.ContainsKey(rung.Entity.Id))
            {
                // Messages of every source for this element are removed, unlike in
                // UpdateLadderMessage.
                var toRemove = _rungMessages[rung.Entity.Id].Where(m => m.MessageBase.LadderElement != null && m.MessageBase.LadderElement.Entity.Id == ladderElement.Entity.Id).ToList();

                RemoveMultipleMessage(toRemove);
                RemoveMultipleRungMessage(rung, toRemove);
            }

            // Also removes the rung registration if necessary
            UnRegisterRungController(rung);
        }

        /// <summary>
        /// Handles the RungDebugMessageReceived event of the rung controller
        /// </summary>
        /// <param name="args">The <see cref="IlDebugMessageEventArgs"/> instance containing the event data.</param>
        private void AddInstructionMessages(IlDebugMessageEventArgs args)
        {
            var messages = args.Messages;
            var rung = args.RungController;

            if (messages.Any())
            {
                foreach (var message in messages)
                {
                    AddRungDebugMessage(new DebugMessageViewModel(message, rung));
                }
            }
        }
        #region Registration and unregistration

        /// <summary>
        /// Clears all messages and registrations
        /// </summary>
        public void Clear()
        {
            // Unsubscribe to rung events
            foreach (var rung in _rungs)
            {
                // Handlers are detached before the sets are cleared. Clearing first would leave
                // rungs and POUs still holding references to this controller.
                rung.EmptyLineRemoved -= RungOnEmptyLineRemoved;
                rung.Entity.PropertyChanged -= OnRungEntityPropertyChanged;
            }

            // Unregister to pou events
            foreach (var pou in _pous)
            {
                pou.PropertyChanged -= OnPouPropertyChanged;
            }

            // Unsubscribe to message Id events
            foreach (var message in _messages)
            {
                message.UnsubscribeEvent();
            }

            // Clears messages and debug Ids Numbering
            _pous.Clear();
            _rungs.Clear();
            _messages.Clear();
            _rungMessages.Clear();
            // This resets the shared message numbering kept by DebugMessageViewModel.
            DebugMessageViewModel.Clear();

            // SelectedMessage is set through the property, so the service is told that nothing is
            // selected.
            SelectedMessage = null;

            // Counts, global level and compilation validity are published once after everything
            // has been cleared.
            OnMessagesCollectionChanged();
        }

        /// <summary>
        /// Registers the rung controller.
        /// </summary>
        /// <param name="rungController">The rung controller.</param>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Reviewed. Suppression is OK here.")]
        public void RegisterRungController(IRungController rungController)
        {
            // Registering the same rung twice is a no-op, so handlers are never attached twice.
            if (!_rungMessages.ContainsKey(rungController.Entity.Id))
            {
                // store content of messages in the dictionary
                _rungMessages.Add(rungController.Entity.Id, new HashSet<DebugMessageViewModel>());
                _rungs.Add(rungController);

                // Subscribe to rung events
                rungController.EmptyLineRemoved += RungOnEmptyLineRemoved;
                rungController.Entity.PropertyChanged += OnRungEntityPropertyChanged;

                UpdateRungStatus(rungController);
            }
        }

        /// <summary>
        /// Unregister a rung.
        /// </summary>
        /// <param name="rung">rung</param>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Reviewed. Suppression is OK here.")]
        public void UnRegisterRungController(IRungController rung)
        {
            var removeRung = false;
            // A rung is dropped only when it has no message set or its set is empty. A rung that
            // still has messages stays registered and subscribed.
            if (!_rungMessages.ContainsKey(rung.Entity.Id))
            {
                removeRung = true;
            }
            else if (_rungMessages[rung.Entity.Id].Count == 0)
            {
                _rungMessages.Remove(rung.Entity.Id);
                removeRung = true;
            }

            // The status is refreshed before the handlers are detached, so an unregistered rung
            // ends up reset to Info.
            UpdateRungStatus(rung);

            if (removeRung)
            {
                rung.EmptyLineRemoved -= RungOnEmptyLineRemoved;
                rung.Entity.PropertyChanged -= OnRungEntityPropertyChanged;
                if (_rungs.Contains(rung))
                {
                    _rungs.Remove(rung);
                }
            }

            // The rung's POU is also offered for unregistration. It is kept if any message still
            // references it.
            if (rung.PouController != null && rung.PouController.Pou != null)
            {
                UnregisterIlLadderPou(rung.PouController.Pou);
            }
        }
        #endregion

        #region Rung Messages Management
        /// <summary>
        /// Adds the debug message view model.
        /// </summary>
        /// <param name="debugMessageViewModel">The debug message view model.</param>
        private void AddMessage(DebugMessageViewModel debugMessageViewModel)
        {
            // Duplicates are not checked. The same view model added twice would appear twice and
            // be counted twice.
            _messages.Add(debugMessageViewModel);

            OnMessagesCollectionChanged();
        }

        /// <summary>
        /// Removes the specified debug message view model.
        /// </summary>
        /// <param name="debugMessageViewModel">The debug message view model.</param>
        private void RemoveSingleMessage(DebugMessageViewModel debugMessageViewModel)
        {
            RemoveMessage(debugMessageViewModel, true);
        }

        /// <summary>
        /// Removes the specified debug message view models.
        /// </summary>
        /// <param name="debugMessageViewModels">The debug message view models.</param>
        private void RemoveMultipleMessage(IEnumerable<DebugMessageViewModel> debugMessageViewModels)
        {
            // Listeners are notified once for the whole batch instead of once per message.
            foreach (var debugMessageViewModel in debugMessageViewModels)
            {
                RemoveMessage(debugMessageViewModel, false);
            }

            OnMessagesCollectionChanged();
        }

        /// <summary>
        /// Removes the specified debug message view model. 
        /// </summary>
        /// <param name="debugMessageViewModel">The debug message view model.</param>
        /// <param name="single">is it single?</param>
        private void RemoveMessage(DebugMessageViewModel debugMessageViewModel, bool single)
        {
            // The message's event subscription is detached before it leaves the list, so removed
            // messages stop receiving events.
            debugMessageViewModel.UnsubscribeEvent();

            _messages.Remove(debugMessageViewModel);

            if (single)
            {
                OnMessagesCollectionChanged();
            }
        }

        /// <summary>
        /// Inserts the rung message.
        /// </summary>
        /// <param name="rungController">The rung controller.</param>
        /// <param name="debugMessageViewModel">The debug message view model.</param>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Reviewed. Suppression is OK here.")]
        private void InsertRungMessage(IRungController rungController, DebugMessageViewModel debugMessageViewModel)
        {
            // A message for an unregistered rung is not stored in its set, but the rung status is
            // still refreshed.
            if (_rungMessages.ContainsKey(rungController.Entity.Id))
            {
                _rungMessages[rungController.Entity.Id].Add(debugMessageViewModel);
            }

            UpdateRungStatus(rungController);
        }

        /// <summary>
        /// Removes the specified debug message view models.
        /// </summary>
        /// <param name="rungController">The rung controller.</param>
        /// <param name="debugMessageViewModels">The debug message view models.</param>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Reviewed. Suppression is OK here.")]
        private void RemoveMultipleRungMessage(IRungController rungController, IEnumerable<DebugMessageViewModel> debugMessageViewModels)
        {
            foreach (var debugMessageViewModel in debugMessageViewModels)
            {
                RemoveRungMessage(rungController, debugMessageViewModel, false);
            }

            UpdateRungStatus(rungController);
        }

        /// <summary>
        /// Removes the specified debug message view model.
        /// </summary>
        /// <param name="rungController">The rung controller.</param>
        /// <param name="debugMessageViewModel">The debug message view model.</param>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Reviewed. Suppression is OK here.")]
        private void RemoveSingleRungMessage(IRungController rungController, DebugMessageViewModel debugMessageViewModel)
        {
            RemoveRungMessage(rungController, debugMessageViewModel, true);
        }

        /// <summary>
        /// Removes the specified debug message view model.
        /// </summary>
        /// <param name="rungController">The rung controller.</param>
        /// <param name="debugMessageViewModel">The debug message view model.</param>
        /// <param name="isSingle">if set to <c>true</c> [is single].</param>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Reviewed. Suppression is OK here.")]
        private void RemoveRungMessage(IRungController rungController, DebugMessageViewModel debugMessageViewModel, bool isSingle)
        {
            if (_rungMessages.ContainsKey(rungController.Entity.Id))
            {
                _rungMessages[rungController.Entity.Id].Remove(debugMessageViewModel);
            }

            if (isSingle)
            {
                UpdateRungStatus(rungController);
            }
        }
        #endregion

        #region Typed message management

        /// <summary>
        /// Clears the conversion messages.
        /// </summary>
        /// <param name="messageType">Type of the message.</param>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Reviewed. Suppression is OK here.")]
        private void ClearTypedMessage(MessageSource messageType)
        {
            var debugMessagesToRemove = new List<DebugMessageViewModel>();

            // Because Validation message are also ladder messages, need to dissociate whether global or ladder messages are concerned.
            if (messageType == MessageSource.ElementValidation)
            {
                // Validation messages are cleared only for rungs currently in ladder view. This
                // assumes every ElementValidation message has a non-null Rung.
                debugMessagesToRemove.AddRange(_messages.Where(m => m.MessageBase.Source == messageType && m.Rung.IsLadderSelected).ToList());
            }
            else
            {
                debugMessagesToRemove.AddRange(_messages.Where(m => m.MessageBase.Source == messageType).ToList());
            }

            // The affected rungs are collected before removal, so each one can be unregistered
            // once afterwards.
            var rungs = debugMessagesToRemove.Where(m => m.Rung != null).Select(m => m.Rung).Distinct().ToList();

            RemoveMultipleMessage(debugMessagesToRemove);

            foreach (var message in debugMessagesToRemove.Where(m => m.Rung != null))
            {
                // Rung sets are updated without a status refresh per message.
                // UnRegisterRungController below refreshes each rung's status.
                RemoveRungMessage(message.Rung, message, false);
            }

            // Do cleaning (PropertyChanged events, etc...)
            foreach (var rung in rungs)
            {
                UnRegisterRungController(rung);
            }

            // This recalculation follows the one already done in RemoveMultipleMessage, after the
            // rung sets have changed.
            UpdateGlobalLevel();
        }

        /// <summary>
        /// Clears the conversion messages.
        /// </summary>
        /// <param name="programTreeItemType">Type of the program tree item.</param>
        private void ClearTreeItemTypeMessages(ProgramTreeItemType programTreeItemType)
        {
            RemoveMultipleMessage(_messages.Where(m => m.MessageBase.Source == MessageSource.MappingGridConfiguration && m.MessageBase.ProgramTreeItemType == programTreeItemType).ToList());

            UpdateGlobalLevel();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Adds the rung debug message.
        /// </summary>
        /// <param name="message">The message.</param>
        private void AddRungDebugMessage(DebugMessageViewModel message)
        {
            // While the user has suspended validation, rung, ladder and IL messages are dropped
            // entirely and never stored. Global and POU messages are still added.
            var debugWithoutValidation = ProgramValidationService.Instance.UserSuspendValidation;

            if (!debugWithoutValidation)
            {
                if (message.Rung != null)
                {
                    // The rung is registered before insertion, because InsertRungMessage ignores
                    // rungs that have no set.
                    RegisterRungController(message.Rung);
                    InsertRungMessage(message.Rung, message);
                }

                AddMessage(message);
            }
        }

        /// <summary>
        /// Called when a rung emits an empty line removed event.
        /// Decrements all dbg messages line above this event
        /// </summary>
        /// <param name="sender">the rung controller</param>
        /// <param name="e"> the line event arg</param>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Reviewed. Suppression is OK here.")]
        private void RungOnEmptyLineRemoved(object sender, LineEventArgs e)
        {
            var rung = sender as IRungController;
            // Line shifting applies only to rungs shown in IL that already have messages. For
            // example, removing line 3 moves a message on line 5 to line 4, and a message on line
            // 3 stays where it is.
            if (rung != null && (rung.IsLadderSelected == false && rung.RungStatus != MessageLevel.Info))
            {
                // Get list of messages
                var listMessages = _messages.Where(m => m.Rung != null && m.Rung.Entity != null && m.Rung.Entity.Id == rung.Entity.Id).ToList();

                // filters messages, decrements them by one line
                foreach (var message in listMessages)
                {
                    if (message.MessageBase.InstructionLine > e.Line)
                    {
                        message.MessageBase.InstructionLine -= 1;
                    }
                }
            }
        }

        /// <summary>
        /// Update the maximum level of all messages
        /// </summary>
        private void UpdateGlobalLevel()
        {
            var messageLevel = MessageLevel.Info;
            foreach (var message in _messages)
            {
                if (message.MessageBase.Level > messageLevel)
                {
                    messageLevel = message.MessageBase.Level;
                }

                // if a message of the maximum level is found break the loop to avoid true completion of the method
                if (((int)messageLevel) == _maxEnumLevel)
                {
                    break;
                }
            }

            GlobalLevel = messageLevel;
        }

        /// <summary>
        /// Register a grafcetElement
        /// </summary>
        /// <param name="grafcetElement">grafcetelement</param>
        private void RegisterGrafcetElement(IGrafcetElement grafcetElement)
        {
            var step = grafcetElement as GrafcetNodeStep;
            if (step != null)
            {
                RegisterIlLadderPou(step.StepIlLadderPou);
            }

            var transition = grafcetElement as GrafcetTransition;
            if (transition != null)
            {
                RegisterIlLadderPou(transition.TransitionPou);
            }
        }

        /// <summary>
        /// Unregister a grafcetElement
        /// </summary>
        /// <param name="grafcetElement">grafcetelement</param>
        /// <param name="messageSource">message source</param>
        private void UnRegisterGrafcetElement(IGrafcetElement grafcetElement, MessageSource messageSource)
        {
            var step = grafcetElement as GrafcetNodeStep;
            if (step != null)
            {
                if (messageSource == MessageSource.All)
                {
                    ClearPouMessages(step.StepIlLadderPou);
                }
                else
                {
                    RemovePouMessages(step.StepIlLadderPou, messageSource);
                }
            }

            var transition = grafcetElement as GrafcetTransition;
            if (transition != null)
            {
                if (messageSource == MessageSource.All)
                {
                    ClearPouMessages(transition.TransitionPou);
                }
                else
                {
                    RemovePouMessages(transition.TransitionPou, messageSource);
                }
            }
        }

        /// <summary>
        /// Registration of an IL/LD Pou
        /// </summary>
        /// <param name="pou">IlLadderPou</param>
        private void RegisterIlLadderPou(IlLadderPou pou)
        {
            // Suscribe to PoU events
            if (!_pous.Contains(pou))
            {
                _pous.Add(pou);
                pou.PropertyChanged += OnPouPropertyChanged;
            }
        }

        /// <summary>
        /// Unregistration of an IL/LD Pou
        /// </summary>
        /// <param name="pou">IL/LD Pou</param>
        private void UnregisterIlLadderPou(IlLadderPou pou)
        {
            // A POU is kept while any listed message still references its Id, so its rename events
            // keep triggering reorders.
            if (_pous.Contains(pou) && _messages.All(m => m.IlLadderPou == null || m.IlLadderPou.Id != pou.Id))
            {
                _pous.Remove(pou);
                pou.PropertyChanged -= OnPouPropertyChanged;
            }
        }

        /// <summary>
        /// Registration of a Grafcet Pou
        /// </summary>
        /// <param name="pou">GrafcetPou</param>
        private void RegisterGrafcetPou(GrafcetPou pou)
        {
            // Suscribe to PoU events
            if (!_pous.Contains(pou))
            {
                _pous.Add(pou);
                pou.PropertyChanged += OnPouPropertyChanged;
            }
        }

        /// <summary>
        /// Unregistration of a Grafcet Pou
        /// </summary>
        /// <param name="pou">GrafcetPou</param>
        private void UnregisterGrafcetPou(GrafcetPou pou)
        {
            if (_pous.Contains(pou) && _messages.All(m => m.GrafcetPou == null || m.GrafcetPou.Id != pou.Id))
            {
                _pous.Remove(pou);
                pou.PropertyChanged -= OnPouPropertyChanged;
            }
        }
        #endregion

        #region Message filter and sort functions

        /// <summary>
        /// Retrieves the message nb
        /// </summary>
        private void RetrieveMessageNb()
        {
            // Fatal counts as an error and Verbose as a warning. Info and any other level are not
            // counted.
            ErrorNb = _messages.Count(m => m.MessageBase.Level == MessageLevel.Error || m.MessageBase.Level == MessageLevel.Fatal);
            WarningNb = _messages.Count(m => m.MessageBase.Level == MessageLevel.Warning || m.MessageBase.Level == MessageLevel.Verbose);
        }
        #endregion

        #region event handlers

        /// <summary>
        /// Called when messages collection changed. After modification of _messages,
        /// This method must be called to update the number of errors and warnings
        /// </summary>
        protected virtual void OnMessagesCollectionChanged()
        {
            RetrieveMessageNb();
            UpdateGlobalLevel();
            // The overall severity is also published to the application-wide program status.
            ApplicationContext.ProgramStatus = GlobalLevel;

            // Must run after every change to _messages. Otherwise the counts, level and
            // compilation validity held by the service go stale.
            _debugMessageService.UpdateIsValidForCompilation(IsValidForCompilation);
            _debugMessageService.UpdateAllMessagesError(_messages.Where(d => d.MessageBase.Level == MessageLevel.Error).ToList());
        }

        /// <summary>
        /// React to the Rung Entity's Properties changes
        /// </summary>
        /// <param name="sender">Sender (Rung Entity instance)</param>
        /// <param name="e">Changing property event args</param>
        private void OnRungEntityPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Messages are sorted by name, so a rename only requests a reorder and leaves the
            // content unchanged.
            if (e.PropertyName == "Name")
            {
                _debugMessageService.ReorderedMessages();
            }
        }

        /// <summary>
        /// Called when PoU name changed.
        /// Mark the reordering of messages as necessary.
        /// </summary>
        /// <param name="sender">sender: pou</param>
        /// <param name="e">args</param>
        private void OnPouPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                _debugMessageService.ReorderedMessages();
            }
        }
        #endregion
    }
}
