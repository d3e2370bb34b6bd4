using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using QuestionResponses = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.QuestionResponses;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// Represent a rung （but indepedant from the language) using an IL row
    /// To devel concerns IRungView devel naming
    /// </summary>
    public interface IRungView: ICommonView
    {
        /// <summary>
        /// Asks the create association.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="symbol">The symbol.</param>
        /// <returns></returns>
        bool AskCreateAssociation(string address, string symbol);

        /// <summary>
        /// Notifies incorrect descriptor.
        /// </summary>
        /// <param name="descriptor">String containing the invalid descriptor.</param>
        void NotifyIncorrectDescriptor(string descriptor);

        /// <summary>
        /// Notifies incorrect symbol.
        /// </summary>
        /// <param name="symbol">The symbol.</param>
        void NotifyIncorrectSymbol(string symbol);


        /// <summary>
        /// Notifies invalid symbol.
        /// </summary>
        /// <param name="symbol">The symbol.</param>
        void NotifyInvalidSymbol(string symbol);

        /// <summary>
        /// Notifies  too long symbol.
        /// </summary>
        /// <param name="symbol">The symbol.</param>
        void NotifyTooLongSymbol(string symbol);

        /// <summary>
        /// Notifies invalid label.
        /// </summary>
        /// <param name="label">Text of the invalid label</param>
        /// <param name="alreadyUsed">if set to <c>true</c> [already used].</param>
        void NotifyInvalidLabel(string label, bool alreadyUsed = false);

        /// <summary>
        /// Requests to the user to choose the right descriptor.
        /// </summary>
        /// <param name="symbol">The symbol.</param>
        /// <param name="availableDescriptors">The available descriptors.</param>
        /// <returns></returns>
        string ChooseDescriptor(string symbol, IEnumerable<string> availableDescriptors);

        /// <summary>
        /// Gets the ladder rows count.
        /// </summary>
        /// <value>The ladder rows count.</value>
        int LadderRowsCount { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is context menu open.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is context menu open; otherwise, <c>false</c>.
        /// </value>
        bool IsContextMenuOpen { get; }

        /// <summary>
        /// Gets or sets a value indicating whether [message dialog box opened].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [message dialog box opened]; otherwise, <c>false</c>.
        /// </value>
        bool MessageDialogBoxOpened { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is drawing.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is drawing; otherwise, <c>false</c>.
        /// </value>
        bool IsDrawing { get; }

        /// <summary>
        /// Gets the current cell.
        /// </summary>
        /// <returns></returns>
        LadderCell GetCurrentCell();

        /// <summary>
        /// Shows the cross reference from IL.
        /// </summary>
        void ShowCrossRefFromIl();

        /// <summary>
        /// Gets the instruction line view model.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        InstructionLineViewModel GetInstructionLineViewModel(object source);

        /// <summary>
        /// Gets the instruction line carret position.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        int GetInstructionLineCarretPosition(object source);

        /// <summary>
        /// Starts the il animation (during online mode).
        /// </summary>
        /// <param name="action">The action.</param>
        void StartIlAnimation(IlAction action);

        /// <summary>
        /// Notifies the conversion errors.
        /// </summary>
        /// <param name="errorMessages">The error messages.</param>
        void NotifyConversionErrors(List<DebugMessageViewModelBase> errorMessages);

        /// <summary>
        /// Notifies the conversion warning message (ie: Ladder has been simplified).
        /// </summary>
        bool NotifyConversionWarning(string message);

        /// <summary>
        /// Displays the on line il errors.
        /// </summary>
        /// <param name="messages">The messages.</param>
        void DisplayOnlineIlErrors(string messages);

        /// <summary>
        /// Selects the language.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <param name="canConvert">if set to <c>true</c> [can convert].</param>
        void SelectLanguage(string language, bool canConvert);

        /// <summary>
        /// Displays the message.
        /// </summary>
        /// <param name="message">The message.</param>
        void DisplayMessage(string message);

        /// <summary>
        /// Gives the focus.
        /// </summary>
        void GiveFocus();

        /// <summary>
        /// Cancels the drawing.
        /// </summary>
        bool CancelDrawing();

        /// <summary>
        /// Starts the drawing.
        /// </summary>
        void StartDrawing();

        /// <summary>
        /// Draws in direction.
        /// </summary>
        /// <param name="direction">The direction.</param>
        void DrawInDirection(DrawingDirection direction);

        /// <summary>
        /// Stops the drawing.
        /// </summary>
        void StopDrawing();

        /// <summary>
        /// Cancels the dragging.
        /// </summary>
        void CancelDragging();

        /// <summary>
        /// Displays the on line modification errors.
        /// </summary>
        /// <param name="messages">The messages.</param>
        /// <param name="needUndo">if set to <c>true</c> [need undo].</param>
        void DisplayOnlineModificationErrors(List<string> messages, bool needUndo = false);

        /// <summary>
        /// Displays the invalid online modification.
        /// </summary>
        void DisplayInvalidOnlineModification();

        /// <summary>
        /// Displays the on line modification errors.
        /// </summary>
        /// <param name="messages">The messages.</param>
        /// <param name="needUndo">if set to <c>true</c> [need undo].</param>
        void DisplayOnlineModificationErrors(IList<string> messages, bool needUndo = false);

        /// <summary>
        /// Displays the compilation failure message.
        /// </summary>
        /// <param name="forceDisplayMessage">if set to <c>true</c> [force display message].</param>
        void DisplayCompilationFailureMessage(bool forceDisplayMessage = false);

        /// <summary>
        /// Displays the messages of the compilation of an online change the controller accepted.
        /// </summary>
        void DisplayCompilationModificationMessages();

        /// <summary>
        /// Shows the error.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="title">The title.</param>
        void ShowError(string message, string title);

        /// <summary>
        /// Confirms the send online changes.
        /// </summary>
        /// <returns></returns>
        bool ConfirmSendOnlineChanges();

        /// <summary>
        /// Updates the symbols list.
        /// </summary>
        void UpdateSymbolsList();

        /// <summary>
        /// Asks the removal of rung online.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        QuestionResponses AskDeleteRungOnline(string title, string message);

        /// <summary>
        /// Confirms the lost changes.
        /// </summary>
        /// <param name="isDisconnecting">if set to <c>true</c> [is disconnecting].</param>
        /// <returns></returns>
        bool ConfirmLostChanges(bool isDisconnecting);

        /// <summary>
        /// Requests to the user to confirm increasing of the number of columns for the conversion of the line,
        /// when this number is less than the current display column count of the ladder editor.
        /// </summary>
        /// <param name="minColumn">The minimum number of columns.</param>
        /// <returns>True if the column count should be updated.</returns>
        bool ConfirmIncreaseColumnCountForConversion(int minColumn);
    }
}
