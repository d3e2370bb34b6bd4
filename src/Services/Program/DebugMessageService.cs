namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    using System;
    using System.Collections.Generic;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

    /// <summary>
    /// Handles the dispatch and the processing of the debug messages inside the software
    /// Facade of the Events that the entire software can send
    /// </summary>

    //// ReSharper disable RedundantNameQualifier
    public class DebugMessageService : IDebugMessageService
    {
        private readonly List<DebugMessageViewModel> _allMessagesError = new List<DebugMessageViewModel>();

        /// <summary>
        /// Gets the Singleton instance of this class
        /// </summary>
        public static IDebugMessageService Instance
        {
            // The instance is created lazily on the first read and then shared by every caller, so
            // the two flags and the error list below are process-wide state rather than per-window
            // state.
            get { return _debugMessageService ?? (_debugMessageService = new DebugMessageService()); }
        }

        /// <summary>
        /// Private unique constructor 
        /// </summary>
        private DebugMessageService()
        {
        }

        #region Validity Management of the Project

        /// <summary>
        /// Informs the project's validity.
        /// A valid project will show a valid project in the debug window
        /// </summary>
        /// <param name="isValid">A boolean to inform the validity</param>
        public void UpdateIsValidForCompilation(bool isValid)
        {
            // Only the stored flag changes here; no event is raised. Listeners must read
            // IsValidForCompilation again to see the new value.
            _isValidForCompilation = isValid;
        }

        /// <summary>
        /// Gets a boolean that shows if a project is ready to be compiled
        /// </summary>
        public bool IsValidForCompilation
        {
            get { return _isValidForCompilation; }
        }

        /// <summary>
        /// Updates the all messages of error list.
        /// Provides an access to all the error messages from outside
        /// </summary>
        /// <param name="errorMessages">The new list of error messages</param>
        public void UpdateAllMessagesError(IEnumerable<DebugMessageViewModel> errorMessages)
        {
            // Clear runs before AddRange. If the argument is AllMessagesError itself, the clear
            // empties the source first and the list ends up empty. A null argument makes AddRange
            // throw ArgumentNullException after the old messages are already gone.
            _allMessagesError.Clear();
            // Items are copied into the service's own list. Later changes to the caller's
            // collection are not reflected here until this method is called again.
            _allMessagesError.AddRange(errorMessages);
        }

        /// <summary>
        /// Gets all the messages of error of the software.
        /// Provides an acces to all the error messages from outside
        /// </summary>
        public IEnumerable<DebugMessageViewModel> AllMessagesError
        {
            // This returns the live internal list, not a snapshot. Readers see later updates, and
            // enumerating it while UpdateAllMessagesError runs makes List<T> throw
            // InvalidOperationException.
            get { return _allMessagesError; }
        }

        /// <summary>
        /// Updates if all the rung of the project can be convert in IL
        /// </summary>
        /// <param name="canConvert">if true then the project can be converted</param>
        public void UpdateCanConvertAllRungsInIl(bool canConvert)
        {
            // As with the compilation flag, setting this raises no event, so readers have to poll
            // CanConvertAllRungsInIl.
            _canConvertAllRungsInIl = canConvert;
        }


        /// <summary>
        /// Gets a boolean indicating if the all the rung of the project can be converted in IL
        /// </summary>
        public bool CanConvertAllRungsInIl
        {
            get { return _canConvertAllRungsInIl; }
        }

        #endregion

        #region Class members

        /// <summary>
        /// Backing field for Instance. It stays null until Instance is first read.
        /// </summary>
        private static IDebugMessageService _debugMessageService;
        /// <summary>
        /// Defaults to false, so the project counts as not compilable until
        /// UpdateIsValidForCompilation(true) is called.
        /// </summary>
        private bool _isValidForCompilation;
        /// <summary>
        /// Defaults to false until UpdateCanConvertAllRungsInIl reports otherwise.
        /// </summary>
        private bool _canConvertAllRungsInIl;

        #endregion

        #region Debug message dispatch

        #region Activation of the Debug Service

        /// <summary>
        /// Occurs when the service can dispatch debug message
        /// </summary>
        public event EventHandler<DebugMessageOrderingEventArgs> OnDebugMessageActivationOrdered;

        /// <summary>
        /// Deactivates the debug message ordering
        /// </summary>
        /// <param name="locker">The locker which deactivates</param>
        public void DeactivateDebugMessagesOrdering(object locker)
        {
            // Every dispatch method in this class follows the same rule. With no subscriber the
            // call is a silent no-op, and the request is dropped rather than queued for listeners
            // that subscribe later.
            if (OnDebugMessageActivationOrdered != null)
            {
                // The locker object is passed through unchanged. The service keeps no count of
                // active lockers, so matching a deactivation with its later activation is left to
                // the listeners.
                OnDebugMessageActivationOrdered(this, new DebugMessageOrderingEventArgs(false, locker));
            }
        }

        /// <summary>
        /// Activates debug message
        /// </summary>
        /// <param name="locker">The locker which reactivates the debug message service</param>
        public void ActivateDebugMessageOrdering(object locker)
        {
            if (OnDebugMessageActivationOrdered != null)
            {
                // Same event as the deactivation, distinguished only by the true flag. A listener
                // that ignores the flag cannot tell the two apart.
                OnDebugMessageActivationOrdered(this, new DebugMessageOrderingEventArgs(true, locker));
            }
        }
        #endregion

        #region Filters Activation of the Debug window

        /// <summary>
        /// Occurs when a certain type of messages was filtered
        /// </summary>
        public event EventHandler<DebugMessageActivationEventArgs> OnDebugMessageActivated;

        /// <summary>
        /// Requests the other objects to activate error messages
        /// </summary>
        public void ActivateErrorMessage()
        {
            if (OnDebugMessageActivated != null)
            {
                // The four filter requests share one event and differ only in the DebugMessageType
                // they carry: Error, Warning, All or None.
                OnDebugMessageActivated(this, new DebugMessageActivationEventArgs(DebugMessageType.Error));
            }
        }

        /// <summary>
        /// Requests the other objects to activate warning messages
        /// </summary>
        public void ActivateWarningMessage()
        {
            if (OnDebugMessageActivated != null)
            {
                OnDebugMessageActivated(this, new DebugMessageActivationEventArgs(DebugMessageType.Warning));
            }
        }

        /// <summary>
        /// Requests the other objects to activate both warnings and error
        /// </summary>
        public void ActivateEverything()
        {
            if (OnDebugMessageActivated != null)
            {
                OnDebugMessageActivated(this, new DebugMessageActivationEventArgs(DebugMessageType.All));
            }
        }

        /// <summary>
        /// Requests the other objects to desactivate both warnings and error
        /// </summary>
        public void DesactivateEverything()
        {
            if (OnDebugMessageActivated != null)
            {
                // None is sent as its own value rather than as the absence of an event, so
                // listeners must handle it explicitly to hide every message.
                OnDebugMessageActivated(this, new DebugMessageActivationEventArgs(DebugMessageType.None));
            }
        }
        #endregion

        #region Reordering of the messages

        /// <summary>
        /// Reorders the messages of the list
        /// </summary>
        public event EventHandler<DebugMessageReorderingEventArgs> OnDebugMessageReordered;

        /// <summary>
        /// Launches the reordering of the message list
        /// </summary>
        public void ReorderedMessages()
        {
            if (OnDebugMessageReordered != null)
            {
                // The event arguments carry no data. Listeners decide the ordering themselves from
                // their own message lists.
                OnDebugMessageReordered(this, new DebugMessageReorderingEventArgs());
            }
        }
        #endregion

        #region Selection of a Entity

        /// <summary>
        /// Occurs when the selection changes in the debug window
        /// </summary>
        public event EventHandler<DebugMessageSelectionEventArgs> OnDebugMessageSelectionChanged;

        /// <summary>
        /// Selects an entity coming from a debug window message
        /// </summary>
        /// <param name="messageViewModel">The message from where the entity is selected</param>
        public void SelectEntityByMessage(DebugMessageViewModel messageViewModel)
        {
            if (OnDebugMessageSelectionChanged != null)
            {
                // This form carries a message view model. The rung-controller overload below
                // raises the same event, so listeners must check which of the two the arguments
                // hold.
                OnDebugMessageSelectionChanged(this, new DebugMessageSelectionEventArgs(messageViewModel));
            }
        }

        /// <summary>
        /// Selects entities coming from a debug window message and a rung controller
        /// </summary>
        /// <param name="rungController">THe rung controller containing the elements</param>
        public void SelectMessageByRungController(IRungController rungController)
        {
            if (OnDebugMessageSelectionChanged != null)
            {
                // Raises the same selection event as SelectEntityByMessage, but the arguments hold
                // a rung controller instead of a message.
                OnDebugMessageSelectionChanged(this, new DebugMessageSelectionEventArgs(rungController));
            }
        }

        #endregion

        #region Messages sent from the different parts of the Tree Items
        #region Global

        /// <summary>
        /// Occurs when a global message is sent from an unknown source
        /// </summary>
        public event EventHandler<GlobalDebugMessageEventArgs> OnGlobalDebugMessageRequested;

        /// <summary>
        /// Adds a simple message in the debug window
        /// </summary>
        /// <param name="message">The message to add</param>
        public void AddMessage(DebugMessageViewModel message)
        {
            if (OnGlobalDebugMessageRequested != null)
            {
                // This single-argument form carries the whole view model. The other global adders
                // below build the message from a text, a location and a MessageSource.
                OnGlobalDebugMessageRequested(this, new GlobalDebugMessageEventArgs(message));
            }
        }

        /// <summary>
        /// Adds a message coming from the events that couldn't be added(usually in IL)
        /// </summary>
        /// <param name="eventAddress">The event address</param>
        /// <param name="message">The underlying message</param>
        public void AddEventMessage(string eventAddress, string message)
        {
            if (OnGlobalDebugMessageRequested != null)
            {
                // The constructor takes the message text first and the address second, the reverse
                // of this method's parameter order. The Events source is what ClearEventMessages
                // later removes.
                OnGlobalDebugMessageRequested(this, new GlobalDebugMessageEventArgs(message, eventAddress, MessageSource.Events));
            }
        }

        /// <summary>
        /// Adds a message coming from the Missing Pous(Not supported Pou exported in XML)
        /// </summary>
        /// <param name="location">The location of the Missing Pou</param>
        /// <param name="message">The message underlying the compilation context</param>
        public void AddMissingPouMessage(string location, string message)
        {
            if (OnGlobalDebugMessageRequested != null)
            {
                // Tagged MissingPou, so these entries are removed only by ClearMissingPouMessages
                // or ClearAllMessages.
                OnGlobalDebugMessageRequested(this, new GlobalDebugMessageEventArgs(message, location, MessageSource.MissingPou));
            }
        }

        /// <summary>
        /// Adds a message coming from the rungs that couldn't be converted properly
        /// </summary>
        /// <param name="location">The location of the Rung that cannot be converted</param>
        /// <param name="message">The message underlying the compilation context</param>
        public void AddMissingRungMessage(string location, string message)
        {
            if (OnGlobalDebugMessageRequested != null)
            {
                // Tagged MissingRungs, so these entries are removed only by
                // ClearMissingRungsMessages or ClearAllMessages.
                OnGlobalDebugMessageRequested(this, new GlobalDebugMessageEventArgs(message, location, MessageSource.MissingRungs));
            }
        }

        /// <summary>
        /// Adds an error message just after the online compilation
        /// </summary>
        public void AddOnlineModifErrorsMessage()
        {
            if (OnGlobalDebugMessageRequested != null)
            {
                // Uses a fixed location string "0" and the same localized text as
                // AddSymbolErrorsMessage. Only the OnlineCompilation source tells the two apart,
                // and ClearOnlineModifErrorsMessage removes this entry by that source.
                OnGlobalDebugMessageRequested(this, new GlobalDebugMessageEventArgs(LocalizationResources.NoneExecutableProgram, "0", MessageSource.OnlineCompilation));
            }
        }

        /// <summary>
        /// Adds an error message just after the symbol cells have been changed
        /// </summary>
        public void AddSymbolErrorsMessage()
        {
            if (OnGlobalDebugMessageRequested != null)
            {
                // Same text and location as the online compilation message, but tagged
                // SymbolErrors, so only ClearSymbolMessages or ClearAllMessages removes it.
                OnGlobalDebugMessageRequested(this, new GlobalDebugMessageEventArgs(LocalizationResources.NoneExecutableProgram, "0", MessageSource.SymbolErrors));
            }
        }

        #endregion

        #region Pou

        /// <summary>
        /// Occurs when a Pou should send a message for compilation(all but ladder)
        /// </summary>
        public event EventHandler<PouDebugMessageEventArgs> OnPouDebugMessageRequested;

        /// <summary>
        /// Adds a Pou debug message for compilation
        /// </summary>
        /// <param name="message">The message to add</param>
        /// <param name="pou">The pou the message to add to</param>
        public void AddPouMessage(DebugMessageViewModel message, IlLadderPou pou)
        {
            if (OnPouDebugMessageRequested != null)
            {
                // Add carries a message. Remove carries a source, and Clear carries neither, so
                // listeners must branch on the MessageAction before reading the other fields.
                OnPouDebugMessageRequested(this, new PouDebugMessageEventArgs(message, pou, MessageAction.Add));
            }
        }

        /// <summary>
        /// Removes all the messages of a Pou depending the messageSource
        /// </summary>
        /// <param name="pou">The pou to be removed</param>
        /// <param name="source">The compilation source to be removed</param>
        public void RemovePouMessages(IlLadderPou pou, MessageSource source)
        {
            if (OnPouDebugMessageRequested != null)
            {
                // Only the pou's messages of the given source are targeted. ClearPouMessages below
                // targets all of that pou's messages whatever their source.
                OnPouDebugMessageRequested(this, new PouDebugMessageEventArgs(pou, MessageAction.Remove, source));
            }
        }

        /// <summary>
        /// Removes all the Pou messages
        /// </summary>
        /// <param name="pou">The pou dedicated to be cleaned</param>
        public void ClearPouMessages(IlLadderPou pou)
        {
            if (OnPouDebugMessageRequested != null)
            {
                OnPouDebugMessageRequested(this, new PouDebugMessageEventArgs(pou, MessageAction.Clear));
            }
        }

        #endregion

        #region Rung(including Ladder and IL)

        /// <summary>
        /// Occurs when a Rung sent a debug message for compilation
        /// </summary>
        public event EventHandler<RungDebugMessageEventArgs> OnRungDebugMessageRequested;

        /// <summary>
        /// Adds a message list in a virtual rung(using a rung controller
        /// </summary>
        /// <param name="rung">The rung controller to fill with the debug message</param>
        /// <param name="messages">The list to fill into the rung controller</param>
        public void AddRungMessages(IRungController rung, List<DebugMessageViewModel> messages)
        {
            // This overload takes a List of DebugMessageViewModel. The AddRungMessage overload
            // taking an IList of DebugMessageViewModelBase raises the same Add action with the
            // base type.
            if (OnRungDebugMessageRequested != null)
            {
                OnRungDebugMessageRequested(this, new RungDebugMessageEventArgs(rung, MessageAction.Add, messages));
            }
        }

        /// <summary>
        /// Adds a debug view model in the rung controller
        /// </summary>
        /// <param name="rung">The rung controller to fill with the debug message</param>
        /// <param name="message">The debug messages dedicated to the rung view model</param>
        public void AddRungMessage(IRungController rung, DebugMessageViewModelBase message)
        {
            // Single-message form of the Add action. It is dispatched on the same event as the
            // list forms.
            if (OnRungDebugMessageRequested != null)
            {
                OnRungDebugMessageRequested(this, new RungDebugMessageEventArgs(rung, MessageAction.Add, message));
            }
        }

        /// <summary>
        /// Adds a debug view model list in the rung controller
        /// </summary>
        /// <param name="rung">The rung controller to fill with the debug message</param>
        /// <param name="messages">The list of message(including LD and IL) to the rung view model</param>
        public void AddRungMessage(IRungController rung, IList<DebugMessageViewModelBase> messages)
        {
            if (OnRungDebugMessageRequested != null)
            {
                OnRungDebugMessageRequested(this, new RungDebugMessageEventArgs(rung, MessageAction.Add, messages));
            }
        }

        /// <summary>
        /// Removes all messages in the rung controller depending the message source
        /// </summary>
        /// <param name="rung">The rung controller to remove the messages from</param>
        /// <param name="messageSource">The corresponding message source</param>
        public void RemoveRungMessages(IRungController rung, MessageSource messageSource)
        {
            // Removal is filtered by source. ClearRungMessages sends Clear with no source instead.
            if (OnRungDebugMessageRequested != null)
            {
                OnRungDebugMessageRequested(this, new RungDebugMessageEventArgs(rung, MessageAction.Remove, messageSource));
            }
        }

        /// <summary>
        /// Removes all rung messages from the rung controller
        /// </summary>
        /// <param name="rung">The rung controller to remove the messages from</param>
        public void ClearRungMessages(IRungController rung)
        {
            if (OnRungDebugMessageRequested != null)
            {
                // Clear carries only the rung. Which messages are dropped is decided by the
                // listener.
                OnRungDebugMessageRequested(this, new RungDebugMessageEventArgs(rung, MessageAction.Clear));
            }
        }

        #region Ladder

        /// <summary>
        /// Occurs when a Ladder element sends a debug message for compilation
        /// </summary>
        public event EventHandler<LadderDebugMessageEventArgs> OnLadderDebugMessageRequested;

        /// <summary>
        /// Adds a debug view model for a ladder element
        /// </summary>
        /// <param name="rung">The rung controller containing the ladder element</param>
        /// <param name="debugMessageViewModelBase">The debug message dedicated to the ladder element</param>
        public void AddLadderMessage(IRungController rung, DebugMessageViewModelBase debugMessageViewModelBase)
        {
            if (OnLadderDebugMessageRequested != null)
            {
                // Two Add overloads exist: one passes a ready message, the other passes the ladder
                // element so the listener builds the message from it.
                OnLadderDebugMessageRequested(this, new LadderDebugMessageEventArgs(rung, MessageAction.Add, debugMessageViewModelBase));
            }
        }

        /// <summary>
        /// Adds a debug view model to the ladder element
        /// </summary>
        /// <param name="rung">The rung controller containing the ladder element</param>
        /// <param name="ladderElement">The element to be debugged</param>
        public void AddLadderMessage(IRungController rung, LadderElementViewModel ladderElement)
        {
            if (OnLadderDebugMessageRequested != null)
            {
                OnLadderDebugMessageRequested(this, new LadderDebugMessageEventArgs(rung, MessageAction.Add, ladderElement));
            }
        }

        /// <summary>
        /// Updates the debug message of the ladder element
        /// </summary>
        /// <param name="rung">The rung controller containing the ladder element</param>
        /// <param name="ladderElement">The element to be updated</param>
        public void UpdateLadderMessage(IRungController rung, LadderElementViewModel ladderElement)
        {
            if (OnLadderDebugMessageRequested != null)
            {
                // Update carries the element, not a message, so listeners rebuild its messages
                // from the element's current state.
                OnLadderDebugMessageRequested(this, new LadderDebugMessageEventArgs(rung, MessageAction.Update, ladderElement));
            }
        }

        /// <summary>
        /// Removes the messages of a ladder element
        /// </summary>
        /// <param name="rung">The rung controller containing the ladder element</param>
        /// <param name="ladderElement">The element to be deleted(should be done before the element is removed)</param>
        public void RemoveLadderMessage(IRungController rung, LadderElementViewModel ladderElement)
        {
            // Per the parameter note, call this before the element leaves the rung, since the
            // arguments carry only the rung and the element reference.
            if (OnLadderDebugMessageRequested != null)
            {
                OnLadderDebugMessageRequested(this, new LadderDebugMessageEventArgs(rung, MessageAction.Remove, ladderElement));
            }
        }

        #endregion Ladder

        #region IL

        /// <summary>
        /// Occurs when IL instructions sends debug messages for compilation(including instructions, operands or comments)
        /// </summary>
        public event EventHandler<IlDebugMessageEventArgs> OnIlDebugMessageRequested;

        /// <summary>
        /// Adds instruction messages to a virtual rung controller
        /// </summary>
        /// <param name="rung">The rung controller containing the instructions</param>
        /// <param name="messages">The messages corresponding to the message(including instructions, operands or comments)</param>
        public void AddInstructionMessages(IRungController rung, IList<DebugMessageViewModelBase> messages)
        {
            if (OnIlDebugMessageRequested != null)
            {
                // Only an Add action exists for IL here. Removal of IL messages has to go through
                // the rung-level Remove or Clear methods.
                OnIlDebugMessageRequested(this, new IlDebugMessageEventArgs(rung, MessageAction.Add, messages));
            }
        }

        #endregion IL
        #endregion Rung

        #region Grafcet

        /// <summary>
        /// Occurs when a Grafcet element sends debug messages for compilation(Step sections, transition sections, actions, causes...)
        /// </summary>
        public event EventHandler<GrafcetDebugMessageEventArgs> OnGrafcetDebugMessageRequested;

        /// <summary>
        /// Adds a grafcet message to the the rung model
        /// </summary>
        /// <param name="grafcetPou">The grafcet containing all the elements</param>
        /// <param name="message">The message dedicated to the grafcet</param>
        public void AddGrafcetMessage(GrafcetPou grafcetPou, DebugMessageViewModelBase message)
        {
            if (OnGrafcetDebugMessageRequested != null)
            {
                // Add is keyed by the whole grafcet pou, while RemoveGrafcetMessages below is
                // keyed by a single element.
                OnGrafcetDebugMessageRequested(this, new GrafcetDebugMessageEventArgs(grafcetPou, MessageAction.Add, message));
            }
        }

        /// <summary>
        /// Removes all the messages of the corresponding grafcet element
        /// </summary>
        /// <param name="grafcetElement">The element where messages will be removed from</param>
        public void RemoveGrafcetMessages(IGrafcetElement grafcetElement)
        {
            if (OnGrafcetDebugMessageRequested != null)
            {
                // Carries no MessageSource, so all messages of that element are targeted whatever
                // their source.
                OnGrafcetDebugMessageRequested(this, new GrafcetDebugMessageEventArgs(grafcetElement, MessageAction.Remove));
            }
        }

        /// <summary>
        /// Clears all the grafcet messages of a certain source
        /// </summary>
        /// <param name="grafcetPou">The grafcet to be cleared</param>
        /// <param name="messageSource">The type of messages</param>
        public void ClearGrafcetMessages(GrafcetPou grafcetPou, MessageSource messageSource)
        {
            if (OnGrafcetDebugMessageRequested != null)
            {
                // Clear here is limited to one source within one grafcet pou, unlike
                // ClearGrafcetListMessages, which clears by the GrafcetListConsistency source
                // across the project.
                OnGrafcetDebugMessageRequested(this, new GrafcetDebugMessageEventArgs(grafcetPou, MessageAction.Clear, messageSource));
            }
        }

        #endregion

        #region Clearing of the messages

        /// <summary>
        /// Occurs when a group of messages need to be cleared
        /// </summary>
        public event EventHandler<ClearDebugMessageEventArgs> OnClearDebugMessageRequested;

        /// <summary>
        /// Clears the Loops And Conditions debug messages
        /// </summary>
        public void ClearInfiniteLoopMessages()
        {
            if (OnClearDebugMessageRequested != null)
            {
                // This sends the InfiniteLoop source. Messages tagged LoopsAndConditionsLabels are
                // cleared separately by ClearLoopsAndConditionsMessages.
                OnClearDebugMessageRequested(this, new ClearDebugMessageEventArgs(MessageSource.InfiniteLoop));
            }
        }

        /// <summary>
        /// Clears the Online Compilation debug message
        /// </summary>
        public void ClearOnlineModifErrorsMessage()
        {
            if (OnClearDebugMessageRequested != null)
            {
                OnClearDebugMessageRequested(this, new ClearDebugMessageEventArgs(MessageSource.OnlineCompilation));
            }
        }

        /// <summary>
        /// Clears the Compilation debug messages
        /// </summary>
        public void ClearCompilationMessages()
        {
            if (OnClearDebugMessageRequested != null)
            {
                OnClearDebugMessageRequested(this, new ClearDebugMessageEventArgs(MessageSource.Compilation));
            }
        }

        /// <summary>
        /// Clears the Conversion debug message
        /// </summary>
        public void ClearConversionMessages()
        {
            if (OnClearDebugMessageRequested != null)
            {
                OnClearDebugMessageRequested(this, new ClearDebugMessageEventArgs(MessageSource.Conversion));
            }
        }

        /// <summary>
        /// Clears the events debug message
        /// </summary>
        public void ClearEventMessages()
        {
            if (OnClearDebugMessageRequested != null)
            {
                OnClearDebugMessageRequested(this, new ClearDebugMessageEventArgs(MessageSource.Events));
            }
        }

        /// <summary>
        /// Clears the Functin blocks messages
        /// </summary>
        public void ClearFunctionBlockConfigurationMessages()
        {
            if (OnClearDebugMessageRequested != null)
            {
                // Clears by the MappingGridConfiguration source.
                // ClearMappingGridConfigurationMessages below clears by program tree item type
                // instead, so the two are not interchangeable.
                OnClearDebugMessageRequested(this, new ClearDebugMessageEventArgs(MessageSource.MappingGridConfiguration));
            }
        }

        /// <summary>
        /// Clears the Loops And Conditions debug message
        /// </summary>
        public void ClearLoopsAndConditionsMessages()
        {
            if (OnClearDebugMessageRequested != null)
            {
                OnClearDebugMessageRequested(this, new ClearDebugMessageEventArgs(MessageSource.LoopsAndConditionsLabels));
            }
        }

        /// <summary>
        /// Clears the Udf debug message
        /// </summary>
        public void ClearUdfCompiledAddressesMessages()
        {
            if (OnClearDebugMessageRequested != null)
            {
                OnClearDebugMessageRequested(this, new ClearDebugMessageEventArgs(MessageSource.UdfCompiledAddresses));
            }
        }

        /// <summary>
        /// Clears the Indexed function block allocation messages
        /// </summary>
        public void ClearIndexedFunctionBlockAllocationMessages()
        {
            if (OnClearDebugMessageRequested != null)
            {
                OnClearDebugMessageRequested(this, new ClearDebugMessageEventArgs(MessageSource.IndexedFunctionBlockAllocation));
            }
        }

        /// <summary>
        /// Clears all the debug messages of a certain type of program tree item
        /// </summary>
        /// <param name="programTreeItemType">The debug messages type to be cleared</param>
        public void ClearMappingGridConfigurationMessages(ProgramTreeItemType programTreeItemType)
        {
            if (OnClearDebugMessageRequested != null)
            {
                // This form of ClearDebugMessageEventArgs carries a tree item type rather than a
                // MessageSource. The Udf and Udfb clear methods below are fixed cases of it.
                OnClearDebugMessageRequested(this, new ClearDebugMessageEventArgs(programTreeItemType));
            }
        }

        /// <summary>
        /// Clears the Udf configuration messages
        /// </summary>
        public void ClearUdfConfigurationMessages()
        {
            if (OnClearDebugMessageRequested != null)
            {
                // Equivalent to
                // ClearMappingGridConfigurationMessages(ProgramTreeItemType.TaskUserFunctionPou).
                OnClearDebugMessageRequested(this, new ClearDebugMessageEventArgs(ProgramTreeItemType.TaskUserFunctionPou));
            }
        }

        /// <summary>
        /// Clears the Udfb configuration messages
        /// </summary>
        public void ClearUdfbConfigurationMessages()
        {
            if (OnClearDebugMessageRequested != null)
            {
                // Equivalent to
                // ClearMappingGridConfigurationMessages(ProgramTreeItemType.TaskUserFunctionBlockPou).
                OnClearDebugMessageRequested(this, new ClearDebugMessageEventArgs(ProgramTreeItemType.TaskUserFunctionBlockPou));
            }
        }

        /// <summary>
        /// Clears the Symbol debug messages
        /// </summary>
        public void ClearSymbolMessages()
        {
            if (OnClearDebugMessageRequested != null)
            {
                OnClearDebugMessageRequested(this, new ClearDebugMessageEventArgs(MessageSource.SymbolErrors));
            }
        }

        /// <summary>
        /// Clears the Missing Pous
        /// </summary>
        public void ClearMissingPouMessages()
        {
            if (OnClearDebugMessageRequested != null)
            {
                OnClearDebugMessageRequested(this, new ClearDebugMessageEventArgs(MessageSource.MissingPou));
            }
        }

        /// <summary>
        /// Clears the Missing rung messages
        /// </summary>
        public void ClearMissingRungsMessages()
        {
            if (OnClearDebugMessageRequested != null)
            {
                OnClearDebugMessageRequested(this, new ClearDebugMessageEventArgs(MessageSource.MissingRungs));
            }
        }

        /// <summary>
        /// Clears the Grafcet messages
        /// </summary>
        public void ClearGrafcetListMessages()
        {
            if (OnClearDebugMessageRequested != null)
            {
                // Uses the GrafcetListConsistency source, so per-pou grafcet messages of other
                // sources are left in place.
                OnClearDebugMessageRequested(this, new ClearDebugMessageEventArgs(MessageSource.GrafcetListConsistency));
            }
        }

        /// <summary>
        /// Clears all the debug messages
        /// </summary>
        public void ClearAllMessages()
        {
            if (OnClearDebugMessageRequested != null)
            {
                // A single event with MessageSource.All. Whether tree-item-type messages are
                // included is up to the listener, since this arguments form carries no item type.
                OnClearDebugMessageRequested(this, new ClearDebugMessageEventArgs(MessageSource.All));
            }
        }

        #endregion Clearing of the messages
        #endregion Messages sent from the different parts of the Tree Items

        #endregion Debug message dispatch
    }
}
