using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Project;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Commissioning
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel; these share the Commissioning
    /// connection and the test container.
    /// </summary>
    [Collection("Program")]
    public class OnlineChangeTests
    {
        /// <summary>
        /// The work of the online rung deletion (DeleteRungOnlineExecute's worker: the comparator's changes sent
        /// through the bridge to the code generator); its completion unlocks through a method that names WPF.
        /// </summary>
        [Fact]
        public void RungDeletedOnlineLeavesTheRunningApplication()
        {
            ProjectDescriptor project = Commissioning.OpenProject("LD %I0.0", "ST %Q0.0");
            var pou = (IlLadderPou)project.SoftwareConfiguration.MastPous.Last();
            RungController rung = TestStart.Container.GetInstance<IProgramWorkspaceController>().GetPouController(pou).Rungs.Single();
            Commissioning.Connect();
            try
            {
                IAsyncCodeGeneratorService plc = Commissioning.Plc;
                // Set the code, compile, then transfer, in this order, so the rung is running on
                // the controller before it is deleted online.
                plc.EndSetCodeIl(plc.BeginSetCodeIl(project, null, null, null));
                plc.EndCompileProject(plc.BeginCompileProject(project, null, null, null, null));
                Assert.True(plc.EndPcToPlcTransfert(plc.BeginPcToPlcTransfert(project, null, null, null)).Success);
                // Two lines, LD %I0.0 and ST %Q0.0, must be on the controller before the deletion;
                // the final assert is measured against this.
                Assert.Equal(2, Commissioning.Plc.Controller.Application.Code.Single(s => s.PouId == pou.Id).Lines.Count);
                int size;
                // Old lines are the rung's two IL lines and the new list is empty, so the computed
                // changes remove the whole rung.
                List<InstructionModification> changes = ProgramComparator.ComputeLadderChanges(TransactionType.DeleteLadderRung, new List<string> { "LD %I0.0", "ST %Q0.0" }, new List<string>(), true, ProjectDescriptorUtils.GetMaxLabelUsed(project), out size);

                int lastChangeIndex = -1;
                DeviceEditResult result = PlcBridgeProcedures.DeleteRungs(rung, changes, ref lastChangeIndex);

                Assert.True(result.Success);
                Assert.Empty(Commissioning.Plc.Controller.Application.Code.Single(s => s.PouId == pou.Id).Lines);
            }
            finally
            {
                // Disconnects even when an assert fails, so the next test in the collection does
                // not start connected.
                Commissioning.Disconnect();
            }
        }
    }
}
