namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification
{
    /// <summary>
    /// Tells the user something, or asks the user a question, from a business task.
    /// </summary>
    public interface INotifyUser
    {
        /// <summary>
        /// Shows a message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="level">The kind of message.</param>
        void Display(string message, InformationLevel level);

        /// <summary>
        /// Asks a question and returns the answer.
        /// </summary>
        /// <param name="question">The question.</param>
        /// <param name="possibleResponses">The answers offered.</param>
        /// <param name="msgId">The identifier of the message.</param>
        QuestionResponses Ask(string question, QuestionResponses possibleResponses, int msgId = 0);
    }
}
