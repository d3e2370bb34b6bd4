/*
 * Exercises the timer, drum and RTC grids of the program workspace. Each test opens a fresh
 * project and shows one grid. It then enters a refused value, checks the error and the disabled
 * apply command, applies a valid value and reads it back from the project's entity. ShowGrid adds
 * an RTC block to the already-loaded project instead of using Open's prepare callback. The RTC
 * test still finds exactly one RTC row because the rows are built after the block is added.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Business.Tests.Workspace;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Mapping
{
    [Collection("Program")]
    public class FunctionBlockGridTests : SuspendedValidation
    {
        /// <summary>
        /// The project is returned through out, so tests can assert on entities and not only on
        /// view models.
        /// </summary>
        private static ProgramWorkspaceController ShowGrid(ProgramTreeItemType type, out ProjectDescriptor project)
        {
            project = TestProject.Open();
            project.SoftwareConfiguration.FunctionBlocks.Add(new RtcFunctionBlock());
            var workspace = (ProgramWorkspaceController)TestStart.Container.GetInstance<IProgramWorkspaceController>();
            workspace.SelectedMappingType = type;
            workspace.UpdateDataObjectsViewModel();
            return workspace;
        }

        [Fact]
        public void TimerPresetOutOfRangeIsRefusedAndAValidOneIsApplied()
        {
            var workspace = ShowGrid(ProgramTreeItemType.Timer, out ProjectDescriptor project);
            var timer = workspace.AllDataObjectsVm.OfType<TimerViewModel>().First();
            // The entity behind the first row is matched by address, so the later assertion reads
            // the project itself.
            TimerTM entity = project.SoftwareConfiguration.Timers.Single(t => t.Address == timer.BaseObject.Address);

            // "70000" gives a non-empty error and blocks apply-all, while "50" clears the error.
            timer.Preset = "70000";
            Assert.NotEqual(string.Empty, timer.Error);
            Assert.False(workspace.ApplyAllCommandCanExecute());

            timer.Preset = "50";
            Assert.Equal(string.Empty, timer.Error);
            workspace.ApplyAllCommandExecute(ProgramTreeItemType.Timer);

            Assert.Equal(50, entity.Preset);
            // After the apply, DeepDirty is false, so the row holds no unapplied change.
            Assert.False(timer.DeepDirty);
        }

        [Fact]
        public void DrumStepCountIsAppliedFromTheAdvancedViewAndCancelRestoresIt()
        {
            var workspace = ShowGrid(ProgramTreeItemType.Drum, out ProjectDescriptor project);
            var drum = workspace.AllDataObjectsVm.OfType<DrumViewModel>().First();
            workspace.SelectedDrumVm = drum;

            // "9" disables the drum's apply command and "4" is accepted.
            drum.DrumAdvancedViewModel.StepsNumber = "9";
            Assert.False(workspace.ApplySelectedDrumCommandCanExecute());
            drum.DrumAdvancedViewModel.StepsNumber = "4";
            workspace.ApplySelectedDrumCommandExecute();
            Assert.Equal(4, project.SoftwareConfiguration.Drums.First().StepsNumber);

            // "6" is typed but not applied, so cancel brings back the applied "4" and clears the
            // dirty state.
            drum.DrumAdvancedViewModel.StepsNumber = "6";
            workspace.CancelSelectedDrumCommandExecute();
            Assert.Equal("4", drum.DrumAdvancedViewModel.StepsNumber);
            Assert.False(drum.DeepDirty);
        }

        [Fact]
        public void RtcBlockShownThroughItsFactoryRefusesAnImpossibleDateAndAppliesAValidOne()
        {
            var workspace = ShowGrid(ProgramTreeItemType.RtcFunctionBlock, out ProjectDescriptor project);
            var rtc = workspace.AllDataObjectsVm.OfType<RtcFunctionBlockViewModel>().Single();

            // Month is set before Day, so the day is checked against April: 31 is refused and 30
            // is accepted.
            rtc.Month = 4;
            rtc.Day = 31;
            Assert.NotEqual(string.Empty, rtc["Day"]);
            Assert.False(workspace.ApplyAllCommandCanExecute());

            rtc.Day = 30;
            workspace.ApplyAllCommandExecute(ProgramTreeItemType.RtcFunctionBlock);

            var entity = project.SoftwareConfiguration.FunctionBlocks.OfType<RtcFunctionBlock>().Single();
            Assert.Equal(30, entity.Day.Value);
            Assert.Equal(4, entity.Month.Value);
        }

        [Fact]
        public void DrumStepCountTypedWrongTwiceThenRightIsApplied()
        {
            var workspace = ShowGrid(ProgramTreeItemType.Drum, out ProjectDescriptor project);
            var drum = workspace.AllDataObjectsVm.OfType<DrumViewModel>().First();
            workspace.SelectedDrumVm = drum;

            // Two non-numeric entries are followed by a valid one. The apply takes the last value,
            // so the earlier bad text leaves nothing that blocks it.
            drum.DrumAdvancedViewModel.StepsNumber = "x";
            drum.DrumAdvancedViewModel.StepsNumber = "xy";
            drum.DrumAdvancedViewModel.StepsNumber = "5";
            workspace.ApplySelectedDrumCommandExecute();

            Assert.Equal(5, project.SoftwareConfiguration.Drums.First().StepsNumber);
        }
    }
}
