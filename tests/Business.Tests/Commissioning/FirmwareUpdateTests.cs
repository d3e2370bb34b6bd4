/*
 * Drives the firmware update controller through a recording view that hands back a preset path as
 * the chosen file and keeps the level of every message shown. One test checks two things: an empty
 * choice keeps the earlier file, and an update with no loader beside the test binaries shows one
 * warning. The other test puts a shell script in the loader's place and reads back the argument it
 * was started with.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.FirmwareUpdate;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Commissioning
{
    /// <summary>
    /// Tests in one xUnit collection run one after another, which these need because they share the
    /// container's current project and write a fixed file next to the test binaries.
    /// </summary>
    [Collection("Program")]
    public class FirmwareUpdateTests
    {
        private class FirmwareUpdateView : IFirmwareUpdateView
        {
            /// <summary>
            /// Only the level of each Display call is kept, so the tests can count and compare
            /// those levels.
            /// </summary>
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
            // An empty path from the view must leave the file chosen first in FileLocation.
            view.PathToOpen = string.Empty;
            firmware.ChangeFilePathCommandExecute();
            Assert.Equal("/tmp/firmware.fw", firmware.FileLocation);

            Assert.True(firmware.UpdateCommandCanExecute());
            firmware.UpdateCommandExecute();
            // With no loader present, the update shows exactly one message, at Exclamation level.
            Assert.Equal(InformationLevel.Exclamation, Assert.Single(view.Shown));

            firmware.ResetCommandExecute();
            // After a reset there is nothing left to reset, so the reset command must then be
            // disabled.
            Assert.False(firmware.ResetCommandCanExecute());
        }

        [Fact]
        public void UpdateHandsTheChosenFirmwareFileToTheLoader()
        {
            Commissioning.OpenProject("LD %I0.0", "ST %Q0.0");
            string loader = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FirmwareLoader.exe");
            string received = Path.Combine(Path.GetTempPath(), "firmware-loader-argument.txt");
            // Deleting first keeps a result left by an earlier run from ending the wait below at
            // once; the script writes a .part file and renames it, so the result file appears only
            // when complete.
            File.Delete(received);
            // In the loader's place, a script that writes down the argument it is started with.
            File.WriteAllText(loader, "#!/bin/sh\nprintf %s \"$1\" > " + received + ".part && mv " + received + ".part " + received + "\n");
            try
            {
                // The script must be executable to start under the loader's name, and waiting lets
                // chmod finish first.
                System.Diagnostics.Process.Start("chmod", "+x \"" + loader + "\"").WaitForExit();
                var view = new FirmwareUpdateView { PathToOpen = "/tmp/firmware.fw" };
                var firmware = new FirmwareUpdateController { AttachedView = view };
                firmware.ChangeFilePathCommandExecute();

                firmware.UpdateCommandExecute();

                // Waits at most 100 × 50 ms = 5 s for the script's result.
                for (int i = 0; i < 100 && !File.Exists(received); i++)
                {
                    Thread.Sleep(50);
                }
                // No message may be shown, and the script must have received the chosen path as
                // its first argument.
                Assert.Empty(view.Shown);
                Assert.Equal("/tmp/firmware.fw", File.ReadAllText(received));
            }
            finally
            {
                // Removing the loader matters for the other test, which expects no loader beside
                // the test binaries.
                File.Delete(loader);
                File.Delete(received);
            }
        }
    }
}
