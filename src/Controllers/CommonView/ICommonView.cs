using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView
{
    /// <summary>
    /// Common interface between presenters and views allowing to display a message.
    /// </summary>
    public interface ICommonView
    {
        /// <summary>
        /// Displays a message related to the module currently in a Module.
        /// </summary>
        /// <param name="message">Message to display.</param>
        /// <param name="title">Title associated to the message to display.</param>
        /// <param name="level">Level associated to the message to display.</param>
        void Display(string message, string title, InformationLevel level);

        /// <summary>
        /// Ask a question related to the module currently in a Module and get the answer.
        /// </summary>
        /// <param name="message">Message/question to display.</param>
        /// <param name="title">Title associated to the message/question to display.</param>
        /// <param name="level">Level associated to the message/question to display.</param>
        /// <param name="possibleResponses">Allowed user answers (Yes or/and No or/and Cancel)</param>
        /// <returns>User answer.</returns>
        QuestionResponses Ask(string message, string title, InformationLevel level, QuestionResponses possibleResponses);
        
        /// <summary>
        /// Displays the report messages.
        /// </summary>
        /// <param name="messages">The messages.</param>
        /// <param name="reportName">Name of the report.</param>
        /// <param name="allowSave">indicate whether to allow saving or not</param>
        void ShowReportMessages(IEnumerable<ReportMessage> messages, string reportName, bool allowSave = false);

        /// <summary>
        /// Focuses the view
        /// </summary>
        bool Focus();
    }
}
