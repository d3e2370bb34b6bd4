/*
 * Shows messages and questions to the user as dialog boxes, passing each dialog to AsyncHelper to
 * run on the main thread. Display picks a localized title from the information level. Ask reduces
 * the allowed responses to one button set, and if an operation is in progress it unlocks it around
 * the dialog and locks it again afterwards. The constructor is private, so instances come from
 * CreateInstance.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonControls;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services
{
    /// <summary>
    /// The UserNotificationService provides the capability to notify the user from a Business task.
    /// This class is an implementation of <see cref="INotifyUser"/> using dialog boxes.
    /// The creation of this object should be done via the <see cref="CreateInstance"/> because
    /// the dialog boxes must be shown on the main thread.
    /// </summary>
    public class UserNotificationService : INotifyUser
    {
        /// <summary>
        /// Read by Ask to learn whether an operation is in progress.
        /// </summary>
        private readonly ISoMachineBasicContext _soMachineBasicContext;

        private UserNotificationService(ISoMachineBasicContext soMachineBasicContext)
        {
            _soMachineBasicContext = soMachineBasicContext;
        }

        public static INotifyUser CreateInstance(ISoMachineBasicContext soMachineBasicContext)
        {
            return new UserNotificationService(soMachineBasicContext);
        }

        public void Display(string message, InformationLevel level)
        {
            string messageTitle;
            switch (level)
            {
                case InformationLevel.Information:
                    messageTitle = LocalizationResources.InformationMessageTitle;
                    break;
                case InformationLevel.Warning:
                    messageTitle = LocalizationResources.WarningMessageTitle;
                    break;
                case InformationLevel.Error:
                    messageTitle = LocalizationResources.ErrorMessageTitle;
                    break;
                case InformationLevel.FatalError:
                    messageTitle = LocalizationResources.FatalErrorMessageTitle;
                    break;
                // Unknown levels get the Information title, but the original level is still passed
                // to the dialog.
                default:
                    messageTitle = LocalizationResources.InformationMessageTitle;
                    break;
            }

	        // The lambda captures message, title and level for the main-thread call.
	        Action showMessageBox = () => DialogBoxHelper.Display(message, messageTitle, level);
	        AsyncHelper.ExecuteActionInMainThread(showMessageBox);
        }

        public QuestionResponses Ask(string question, QuestionResponses possibleResponses, int msgId = 0)
        {
	        // Returned as is unless the dialog action assigns it first.
	        var response = default(QuestionResponses);

	        // Ok is the default. Ok|Cancel is tested last, so it wins when all four flags are set:
	        // Yes|No|Ok|Cancel gives Ok|Cancel, while Yes alone gives just Ok.
	        var buttons = QuestionResponses.Ok;
	        if ((possibleResponses & QuestionResponses.Yes) != 0 && (possibleResponses & QuestionResponses.No) != 0)
	        {
		        buttons = QuestionResponses.Yes | QuestionResponses.No;
	        }
	        if ((possibleResponses & QuestionResponses.Ok) != 0 && (possibleResponses & QuestionResponses.Cancel) != 0)
	        {
		        buttons = QuestionResponses.Ok | QuestionResponses.Cancel;
	        }

	        // Read once, so the relock below pairs with this unlock even if the flag changes
	        // meanwhile.
	        var isOperationInProgress = _soMachineBasicContext.ApplicationContext.OperationInProgress;
	        if (isOperationInProgress)
	        {
		        // Unlock the operation, so the user can do actions
		        AsyncHelper.UnlockOperation();	        
	        }
	        Action showMessageBox = () => response =
		        DialogBoxHelper.Ask(question.Trim(), LocalizationResources.QuestionMessageTitle, buttons);
	        AsyncHelper.ExecuteActionInMainThread(showMessageBox);
	        // Restores the lock the operation held before the dialog.
	        if (isOperationInProgress)
	        {
		        AsyncHelper.LockOperation();
	        }
	        return response;
        }
    }
}
