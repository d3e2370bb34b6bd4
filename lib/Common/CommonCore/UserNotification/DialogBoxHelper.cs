using System;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification
{
    /// <summary>
    /// Shows message and question boxes. The boxes themselves belong to the window layer: the start
    /// sets <see cref="DisplayHandler"/> and <see cref="AskHandler"/>. While none is set, the message
    /// or question is logged and a question gets the answer of a box closed without a choice.
    /// </summary>
    public static class DialogBoxHelper
    {
        private static readonly ILogger Logger = LoggerManager.Get("DialogBoxHelper");

        /// <summary>
        /// Gets or sets what shows a message box (message, title, level).
        /// </summary>
        public static Action<string, string, InformationLevel> DisplayHandler { get; set; }

        /// <summary>
        /// Gets or sets what shows a question box (question, title, buttons) and returns the answer.
        /// </summary>
        public static Func<string, string, QuestionResponses, QuestionResponses> AskHandler { get; set; }

        /// <summary>
        /// Shows a message box.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="title">The title of the box.</param>
        /// <param name="level">The level of the message.</param>
        public static void Display(string message, string title, InformationLevel level)
        {
            var handler = DisplayHandler;
            if (handler != null)
            {
                handler(message, title, level);
                return;
            }
            Logger.LogInfo("{0} [{1}] {2}", title, level, message);
        }

        /// <summary>
        /// Shows a question box with the given buttons and returns the button chosen.
        /// </summary>
        /// <param name="question">The question.</param>
        /// <param name="title">The title of the box.</param>
        /// <param name="buttons">The buttons of the box.</param>
        public static QuestionResponses Ask(string question, string title, QuestionResponses buttons)
        {
            var handler = AskHandler;
            if (handler != null)
            {
                return handler(question, title, buttons);
            }
            QuestionResponses answer = DefaultAnswer(buttons);
            Logger.LogInfo("{0}: {1} [{2}] -> {3}", title, question, buttons, answer);
            return answer;
        }

        /// <summary>
        /// The answer of a box closed without a choice: Cancel, else No, else Ok.
        /// </summary>
        private static QuestionResponses DefaultAnswer(QuestionResponses buttons)
        {
            if ((buttons & QuestionResponses.Cancel) != 0)
            {
                return QuestionResponses.Cancel;
            }
            if ((buttons & QuestionResponses.No) != 0)
            {
                return QuestionResponses.No;
            }
            return QuestionResponses.Ok;
        }
    }
}
