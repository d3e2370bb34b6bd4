using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Hardware
{
    /// <summary>
    /// The view of the hardware editors for the tests: records what the controller shows and gives the set answer.
    /// </summary>
    internal class RecordingView : ICommonView
    {
        public List<string> Messages { get; } = new List<string>();
        public QuestionResponses Answer { get; set; } = QuestionResponses.Yes;

        public void Display(string message, string title, InformationLevel level) => Messages.Add(message);
        public QuestionResponses Ask(string message, string title, InformationLevel level, QuestionResponses possibleResponses)
        {
            Messages.Add(message);
            return Answer;
        }
        public void ShowReportMessages(IEnumerable<ReportMessage> messages, string reportName, bool allowSave = false) { }
        public bool Focus() => true;
    }
}
