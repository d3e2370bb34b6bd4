/*
 * Checks the PID advanced view. A PID is added to a project already shown in the memory word grid,
 * and the grid is switched to PID and rebuilt so the PID gets a row. Every field is filled, an
 * out-of-range proportional coefficient blocks the apply and a valid one is applied. Cancel then
 * drops a later unapplied edit.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.Tests.Workspace;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Mapping
{
    [Collection("Program")]
    public class PidTests : SuspendedValidation
    {
        [Fact]
        public void PidIsConfiguredInTheAdvancedViewRefusedOutOfRangeAndApplied()
        {
            var workspace = Workspace.Workspace.ShowGrid(ProgramTreeItemType.MemoryWord, out ProjectDescriptor project);
            // The PID is added after the load, so the switch and rebuild below are what give it a
            // row.
            project.SoftwareConfiguration.Pids.Add(new Pid());
            workspace.SelectedMappingType = ProgramTreeItemType.PID;
            workspace.UpdateDataObjectsViewModel();
            var pid = workspace.AllDataObjectsVm.OfType<PidViewModel>().Single();
            // The selected PID is the one the apply-selected and cancel-selected commands act on.
            workspace.SelectedPidVm = pid;
            var advanced = pid.PidAdvancedViewModel;

            advanced.Type = PidTypeEnum.Pid;
            advanced.Measurement = "%MW0";
            // Entered in lower case. The applied entity holds "%MW1", so the address is
            // upper-cased on apply.
            advanced.Setpoint = "%mw1";
            advanced.IntegralActionCoefficient = "0";
            advanced.DerivativeActionCoefficient = "0";
            advanced.SamplingPeriod = "100";
            advanced.MinLimit = "1";
            advanced.MaxLimit = "100";
            advanced.ManualModeOutput = "0";
            advanced.AnalogOutput = "%MW3";
            // "20000" leaves an error and disables apply, while "100" is accepted.
            advanced.ProportionalCoefficient = "20000";
            Assert.NotEqual(string.Empty, advanced["ProportionalCoefficient"]);
            Assert.False(workspace.ApplySelectedPidCommandCanExecute());

            advanced.ProportionalCoefficient = "100";
            workspace.ApplySelectedPidCommandExecute();

            Pid entity = project.SoftwareConfiguration.Pids.Single();
            Assert.Equal(PidTypeEnum.Pid, entity.Type);
            Assert.Equal("%MW1", entity.Setpoint);
            // "%MW2" is not applied, so cancel shows the applied "%MW1" again.
            advanced.Setpoint = "%MW2";
            workspace.CancelSelectedPidCommandExecute();
            Assert.Equal("%MW1", advanced.Setpoint);
        }
    }
}
