using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.FirmwareUpdate;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Commissioning
{
    [Collection("Program")]
    public class FirmwareUpdateTests
    {
        private class FirmwareUpdateView : IFirmwareUpdateView
        {
            public readonly List<InformationLevel> Shown = new List<InformationLevel>();

            public string PathToOpen;

            public string GetPathFileToOpen()
            {
                return PathToOpen;
            }

            public void Display(string message, string title, InformationLevel level)
            {
                Shown.Add(level);
            }

            public QuestionResponses Ask(string message, string title, InformationLevel level, QuestionResponses possibleResponses)
            {
                // Questions are answered No, so the update never goes on from a confirmation.
                return QuestionResponses.No;
            }

            public void ShowReportMessages(IEnumerable<ReportMessage> messages, string reportName, bool allowSave = false)
            {
            }

            public bool Focus()
            {
                return true;
            }
        }

        [Fact]
        public void ChosenFirmwareFileIsKeptAndAMissingLoaderIsReportedAsNoController()
        {
            Commissioning.OpenProject("LD %I0.0", "ST %Q0.0");
            var view = new FirmwareUpdateView { PathToOpen = "/tmp/firmware.fw" };
            var firmware = new FirmwareUpdateController { AttachedView = view };

            firmware.ChangeFilePathCommandExecute();
            // An empty path from the view leaves the previously chosen file in place.
            view.PathToOpen = string.Empty;
            firmware.ChangeFilePathCommandExecute();
            Assert.Equal("/tmp/firmware.fw", firmware.FileLocation);

            Assert.True(firmware.UpdateCommandCanExecute());
            // With no loader behind it, the update must show exactly one message, at Exclamation
            // level.
            firmware.UpdateCommandExecute();
            Assert.Equal(InformationLevel.Exclamation, Assert.Single(view.Shown));

            firmware.ResetCommandExecute();
            // After a reset, resetting again is not possible.
            Assert.False(firmware.ResetCommandCanExecute());
        }
    }
}
