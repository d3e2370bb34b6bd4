/*
 * Checks the fast and mast task view models against the task entities of a fresh project. Values
 * are typed in as strings, and IsValid reports periods that are out of range. SaveCurrentViewModel
 * writes the view model into the entity, and CleanCurrentViewModel goes back to the last saved
 * value.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.FastTask;
using JaldeMex.Automation.SoMachineBasic.Entities;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Workspace
{
    [Collection("Program")]
    public class TaskSettingsTests : SuspendedValidation
    {
        [Fact]
        public void FastTaskPeriodOutOfRangeIsRefusedAndAValidOneSavedOrCancelled()
        {
            Workspace.Open(out ProjectDescriptor project);
            var fast = new FastTaskViewModel(project.SoftwareConfiguration.FastTask);

            fast.FastTaskSubroutine = "SR0";
            // A period of 300 is refused and 10 is accepted. The exact limits between them are not
            // tested here.
            fast.Period = "300";
            Assert.False(fast.IsValid);
            fast.Period = "10";
            fast.SaveCurrentViewModel();
            Assert.Equal(10, project.SoftwareConfiguration.FastTask.Period);
            Assert.Equal("SR0", project.SoftwareConfiguration.FastTask.FastTaskSubroutine);

            // After 10 has been saved, typing 20 and cleaning brings back "10" and clears
            // DeepDirty, so cleaning reverts to the saved entity.
            fast.Period = "20";
            fast.CleanCurrentViewModel();
            Assert.Equal("10", fast.Period);
            Assert.False(fast.DeepDirty);
        }

        [Fact]
        public void MastTaskPeriodIsCheckedOnlyInPeriodicMode()
        {
            Workspace.Open(out ProjectDescriptor project);
            var mast = new MastTaskViewModel(project.SoftwareConfiguration.MastTask);

            // A value of 500 passes while periodic mode is off. Switching the mode on makes the
            // same value invalid, so the range check only applies in periodic mode.
            mast.PeriodScan = "500";
            Assert.True(mast.IsValid);
            mast.UsePeriodScanMode = true;
            Assert.False(mast.IsValid);
            mast.PeriodScan = "20";
            mast.SaveCurrentViewModel();

            Assert.True(project.SoftwareConfiguration.MastTask.UsePeriodScanMode);
            Assert.Equal(20, project.SoftwareConfiguration.MastTask.PeriodScan);
        }
    }
}
