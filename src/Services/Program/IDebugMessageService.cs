/*
 * Declares the hub between program validation and the debug message view. It holds a
 * compilation-validity flag, the full error list and an IL-convertibility flag, plus groups of
 * calls that order, activate, reorder, select, add and clear messages. Each message group (global,
 * POU, rung, ladder, IL and grafcet) declares a request event beside its methods. DebugMessageType
 * names warning and error as bits that can be combined.
 */
using System.Collections.Generic;
using System;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    /// <summary>
    /// This flags type determines what kind of messages will be displayed.
    /// </summary>
    [Flags]
    public enum DebugMessageType
    {
        /// <summary>
        /// Zero has no bits set, so Enum.HasFlag(None) returns true for every value and cannot test
        /// for None; compare with equality instead.
        /// </summary>
        None = 0,
        Warning = 1,
        Error = 2,
        
        /// <summary>
        /// Warning | Error is 1 | 2 = 3, so (All &amp; Error) != 0 and (All &amp; Warning) != 0
        /// both hold, while (Error &amp; Warning) == 0.
        /// </summary>
        All = Warning | Error
    }

    public interface IDebugMessageService
    {
        #region IsValidForCompilation management

        /// <summary>
        /// Setter for the IsValidForCompilation flag below, which the interface exposes read-only,
        /// so changes go through this call.
        /// </summary>
        void UpdateIsValidForCompilation(bool isValid);

        Boolean IsValidForCompilation { get; }

        #endregion

        #region All messages

        /// <summary>
        /// Supplies the error messages that are read back through AllMessagesError.
        /// </summary>
        void UpdateAllMessagesError(IEnumerable<DebugMessageViewModel> errorMessages);

        IEnumerable<DebugMessageViewModel> AllMessagesError { get; }

        #endregion

        #region Can convert program into Il

        /// <summary>
        /// Uses the same setter and read-only property pattern as the compilation-validity flag,
        /// here for whether every rung can be converted to IL.
        /// </summary>
        void UpdateCanConvertAllRungsInIl(Boolean canConvert);

        Boolean CanConvertAllRungsInIl { get; }

        #endregion

        #region Messages ordering

        /// <summary>
        /// This event is used to inform the DebugView that message must be ordered on its next update.
        /// </summary>
        event EventHandler<DebugMessageOrderingEventArgs> OnDebugMessageActivationOrdered;

        /// <summary>
        /// Takes an untyped locker object rather than an on/off flag, as
        /// ActivateDebugMessageOrdering does.
        /// </summary>
        void DeactivateDebugMessagesOrdering(object locker);

        void ActivateDebugMessageOrdering(object locker);

        #endregion

        #region Messages activation

        /// <summary>
        /// This event is used to inform the DebugView that its shown messages set changed.
        /// </summary>
        event EventHandler<DebugMessageActivationEventArgs> OnDebugMessageActivated;

        /// <summary>
        /// Activation is chosen through four parameterless calls, not by passing a DebugMessageType
        /// value.
        /// </summary>
        void ActivateErrorMessage();

        void ActivateWarningMessage();

        void ActivateEverything();

        void DesactivateEverything();

        #endregion

        #region Messages reordering

        event EventHandler<DebugMessageReorderingEventArgs> OnDebugMessageReordered;

        void ReorderedMessages();

        #endregion

        #region Message selection

        /// <summary>
        /// This event is used to inform the DebugView that its shown messages set changed.
        /// </summary>
        event EventHandler<DebugMessageSelectionEventArgs> OnDebugMessageSelectionChanged;

        /// <summary>
        /// Selection goes both ways: from a message to its entity, and from a rung controller to
        /// its message.
        /// </summary>
        void SelectEntityByMessage(DebugMessageViewModel messageViewModel);

        void SelectMessageByRungController(IRungController rungController);

        #endregion

        #region Add messages

        event EventHandler<GlobalDebugMessageEventArgs> OnGlobalDebugMessageRequested;

        void AddMessage(DebugMessageViewModel message);

        /// <summary>
        /// These global additions take an address or location string plus message text, not a view
        /// model as AddMessage does.
        /// </summary>
        void AddEventMessage(string eventAddress, string message);

        void AddMissingPouMessage(string location, string message);

        void AddMissingRungMessage(string location, string message);

        void AddOnlineModifErrorsMessage();
        
        #region Pou Messages

        event EventHandler<PouDebugMessageEventArgs> OnPouDebugMessageRequested;

        void AddPouMessage(DebugMessageViewModel message, IlLadderPou pou);

        /// <summary>
        /// Unlike ClearPouMessages, this takes a MessageSource, so removal can be limited to one
        /// source of the POU's messages.
        /// </summary>
        void RemovePouMessages(IlLadderPou pou, MessageSource source);

        void ClearPouMessages(IlLadderPou pou);

        #endregion

        #region Rung Messages

        event EventHandler<RungDebugMessageEventArgs> OnRungDebugMessageRequested;

        /// <summary>
        /// There are three rung overloads: this one takes a List of DebugMessageViewModel, and the
        /// next two take one DebugMessageViewModelBase or an IList of them.
        /// </summary>
        void AddRungMessages(IRungController rung, List<DebugMessageViewModel> messages);

        void AddRungMessage(IRungController rung, DebugMessageViewModelBase message);

        void AddRungMessage(IRungController rung, IList<DebugMessageViewModelBase> messages);

        void RemoveRungMessages(IRungController rung, MessageSource messageSource);

        void ClearRungMessages(IRungController rung);

        #endregion

        #region Ladder Messages

        event EventHandler<LadderDebugMessageEventArgs> OnLadderDebugMessageRequested;

        void AddLadderMessage(IRungController rung, DebugMessageViewModelBase debugMessageViewModelBase);

        /// <summary>
        /// This overload takes the ladder element without a message, as the update and remove calls
        /// below do.
        /// </summary>
        void AddLadderMessage(IRungController rung,
                              LadderElementViewModel ladderElement);

        void UpdateLadderMessage(IRungController rung,
                                 LadderElementViewModel ladderElement);

        void RemoveLadderMessage(IRungController rung,
                                 LadderElementViewModel ladderElement);
        #endregion

        #region IL Messages

        /// <summary>
        /// This event is used to add new messages to the debug message view model.
        /// </summary>
        event EventHandler<IlDebugMessageEventArgs> OnIlDebugMessageRequested;

        void AddInstructionMessages(IRungController rung, IList<DebugMessageViewModelBase> messages);

        #endregion

        #region Grafcet messages

        event EventHandler<GrafcetDebugMessageEventArgs> OnGrafcetDebugMessageRequested;

        void AddGrafcetMessage(GrafcetPou grafcetPou, DebugMessageViewModelBase message);

        /// <summary>
        /// Removal here works per grafcet element, while ClearGrafcetMessages works per POU and
        /// MessageSource.
        /// </summary>
        void RemoveGrafcetMessages(IGrafcetElement grafcetElement);

        void ClearGrafcetMessages(GrafcetPou grafcetPou, MessageSource messageSource);
        
        #endregion

        #endregion
        
        #region Clear Messages

        event EventHandler<ClearDebugMessageEventArgs> OnClearDebugMessageRequested;

        void ClearOnlineModifErrorsMessage();

        void ClearCompilationMessages();

        void ClearInfiniteLoopMessages();

        void ClearUdfCompiledAddressesMessages();

        void ClearIndexedFunctionBlockAllocationMessages();

        void ClearConversionMessages();

        void ClearEventMessages();

        void ClearFunctionBlockConfigurationMessages();

        void ClearLoopsAndConditionsMessages();

        /// <summary>
        /// This is the only clear call with a parameter; the ProgramTreeItemType chooses which
        /// mapping grid's messages are meant.
        /// </summary>
        void ClearMappingGridConfigurationMessages(Business.Controllers.ModuleProgramWorkspace.Mapping.ProgramTreeItemType programTreeItemType);

        void ClearUdfConfigurationMessages();

        void ClearUdfbConfigurationMessages();

        void ClearSymbolMessages();

        void ClearMissingPouMessages();

        void ClearMissingRungsMessages();

        void ClearGrafcetListMessages();

        void ClearAllMessages();

        #endregion
    }
}
