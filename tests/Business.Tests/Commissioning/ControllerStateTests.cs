/*
 * Checks the controller state panels against the simulated controller. It covers a manual clock
 * applied through RtcTimeController and read back via PlcStatusHelper after a poll. It also covers
 * the backup flag before and after a backup, and the change notifications of the clock and check
 * panels. Those notifications come when the project's system words change or the context becomes
 * connected. Each test that connects disconnects in finally, so the shared simulator starts the
 * next test offline.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.CheckPlc;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.RtcTime;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.RtcTimeManagement;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Commissioning
{
    [Collection("Program")]
    public class ControllerStateTests
    {
        [Fact]
        public void AppliedManualClockIsReadBackFromTheSystemWords()
        {
            Commissioning.OpenProject("LD %I0.0", "ST %Q0.0");
            Commissioning.Connect();
            try
            {
                var rtc = new RtcTimeController();
                // Only the date part of PlcDate and the time of day of PlcTime are expected back,
                // as the range below shows; the year given in PlcTime plays no part.
                rtc.RtcTimeVm.IsAuto = AutomaticTypeEnum.Manual;
                rtc.RtcTimeVm.PlcDate = new DateTime(2024, 7, 4);
                rtc.RtcTimeVm.PlcTime = new DateTime(2000, 1, 1, 13, 5, 9);

                rtc.ApplyCommandExecute();
                // Waiting for the operation to end before polling keeps the read from racing the
                // apply.
                Commissioning.WaitFor(() => !Commissioning.ApplicationContext.OperationInProgress);
                Commissioning.Poll();

                DateTime read = DateTime.Parse(PlcStatusHelper.GetDateTimeFromPlc(), CultureInfo.CurrentCulture);
                // The upper bound allows 21 seconds after the applied time for the controller's
                // clock to run between the apply and the read.
                Assert.InRange(read, new DateTime(2024, 7, 4, 13, 5, 9), new DateTime(2024, 7, 4, 13, 5, 30));
                // After the apply, the edited values no longer count as pending changes.
                Assert.False(rtc.RtcTimeVm.Dirty);
            }
            finally
            {
                Commissioning.Disconnect();
            }
        }

        [Fact]
        public void ControllerStateShowsTheApplicationSavedInBackupMemoryOnlyAfterABackup()
        {
            ProjectDescriptor project = Commissioning.OpenProject("LD %I0.0", "ST %Q0.0");
            Commissioning.Connect();
            try
            {
                IAsyncCodeGeneratorService plc = Commissioning.Plc;
                plc.EndSetCodeIl(plc.BeginSetCodeIl(project, null, null, null));
                plc.EndCompileProject(plc.BeginCompileProject(project, MetadatasHelper.BuildMetadata(project), null, null, null));
                Assert.True(plc.EndPcToPlcTransfert(plc.BeginPcToPlcTransfert(project, null, null, null)).Success);
                Commissioning.Poll();
                // Captured after the download but asserted only later, so both readings are taken
                // before any assert can stop the test.
                bool savedAfterDownload = PlcStatusHelper.GetIsRamSynchronized();

                Assert.True(plc.EndBackUpPlc(plc.BeginBackUpPlc(null, null)).Success);
                Commissioning.Poll();

                // A download alone leaves the flag false; only the backup sets it, as the next
                // assert shows.
                Assert.False(savedAfterDownload);
                Assert.True(PlcStatusHelper.GetIsRamSynchronized());
                Assert.True(PlcStatusHelper.GetDeviceExecutable());
            }
            finally
            {
                Commissioning.Disconnect();
            }
        }

        [Fact]
        public void ClockAndCheckPanelsFollowTheProjectsSystemWordsAndTheConnection()
        {
            ProjectDescriptor project = Commissioning.OpenProject("LD %I0.0", "ST %Q0.0");
            // Its versioning controller's handlers are unsubscribed in finally, so they don't
            // outlive this test.
            var connection = new ConnectionController();
            try
            {
                var rtc = new RtcTimeController().RtcTimeVm;
                var check = new CheckPlcController(connection).CheckPlcVm;
                var changed = new List<string>();
                rtc.PropertyChanged += (s, e) => changed.Add("clock " + e.PropertyName);
                check.PropertyChanged += (s, e) => changed.Add("check " + e.PropertyName);

                // Changing the project's system words directly, with no connection, is enough for
                // the clock panel to raise CurrentPlcTime and the check panel to raise
                // CurrentScan.
                project.SoftwareConfiguration.SystemWords.Single(w => w.Address == "%SW50").Value = 3;
                project.SoftwareConfiguration.SystemWords.Single(w => w.Address == "%SW30").Value = 2;

                Assert.Contains("clock CurrentPlcTime", changed);
                Assert.Contains("check CurrentScan", changed);

                changed.Clear();
                // The list was just cleared, so only notifications caused by turning IsConnected
                // on are counted.
                Commissioning.ApplicationContext.IsConnected = true;

                Assert.Contains("check LastStoppedReason", changed);
                Assert.Contains("check EthernetStatus", changed);
            }
            finally
            {
                connection.VersioningController.UnsubscribeAllEventHandlers();
                // Resetting the flag lets the shared context start the next test disconnected.
                Commissioning.ApplicationContext.IsConnected = false;
            }
        }
    }
}
