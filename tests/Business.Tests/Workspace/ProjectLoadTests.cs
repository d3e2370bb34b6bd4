/*
 * Checks that a project opened after the workspace already exists shows up in that workspace. The
 * test opens the workspace on one CPU, then opens a second project whose task periods, watch
 * lists, pulse train output and schedule block are altered in the prepare callback. It reads these
 * values back through the workspace's task view models, its watch list controller and the pulse
 * train output provider. Because it inherits SuspendedValidation, whole-program validation stays
 * suspended while it runs.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Services.IoProvider;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Workspace
{
    [Collection("Program")]
    public class ProjectLoadTests : SuspendedValidation
    {
        [Fact]
        public void AnotherProjectLoadedShowsItsTasksWatchListsAndPulseOutputs()
        {
            // The cast is needed because MastTaskVm, FastTaskVm and WatchListController belong to
            // the concrete controller and not to the interface that Workspace.Open returns.
            var workspace = (ProgramWorkspaceController)Workspace.Open(out _, "TM221C16R");
            // The provider is fetched before the second project opens, and its assignable IOs are
            // read only after that load.
            var ptoProvider = (PulseTrainOutputIoProvider)IoProviderManager.Instance.GetIoProvider(typeof(PulseTrainOutput));

            var project = TestProject.Open(prepare: p =>
            {
                p.SoftwareConfiguration.MastTask.PeriodScan = 15;
                p.SoftwareConfiguration.FastTask.Period = 7;
                p.SoftwareConfiguration.WatchLists.Add(new WatchListEntity { Name = "Second" });
                // Index 1 needs a CPU with at least two pulse train outputs. Setting that output's
                // type to Pto is what should make it one of the provider's assignable IOs.
                p.HardwareConfiguration.Plc.Cpu.PulseTrainOutputs[1].Type = PtoTypeEnum.Pto;
                p.SoftwareConfiguration.ScheduleBlocks[0].Configured = true;
            });

            // The view models hold periods as text, so a scan period of 15 is compared as "15".
            Assert.Equal("15", workspace.MastTaskVm.PeriodScan);
            Assert.Equal("7", workspace.FastTaskVm.Period);
            Assert.Equal("Second", workspace.WatchListController.WatchLists.Single().Entity.Name);
            Assert.Contains(project.HardwareConfiguration.Plc.Cpu.PulseTrainOutputs[1], ptoProvider.AssignableIos.Keys);
            // This flag is read from the loaded project itself, not from a view model.
            Assert.True(project.SoftwareConfiguration.ScheduleBlocks[0].Configured);
        }
    }
}
