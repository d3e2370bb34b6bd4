/*
 * Checks the PTO homing grid and the drive jog grid. ShowGrid opens a project at the highest
 * management level, configures pulse output 1 as a PTO at %PTO1, adds the given blocks while
 * preparing the project, then selects and rebuilds the grid of the given type. The homing test
 * covers the Z-phase refusal, the applied axis and position, and the allocation counter. The jog
 * test covers the 16-bit velocity range.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Drive;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto;
using JaldeMex.Automation.SoMachineBasic.Business.Tests.Workspace;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Mapping
{
    [Collection("Program")]
    public class MotionBlockTests : SuspendedValidation
    {
        private static ProgramWorkspaceController ShowGrid(ProgramTreeItemType type, params IFunctionBlock[] blocks)
        {
            TestProject.Open(prepare: p =>
            {
                // A new project gets the highest functional level, as the main controller's new project does.
                p.ManagementLevel = TestStart.Container.GetInstance<IManagementLevelService>().GetManagementLevelMax();
                // A pulse output configured as PTO carries that address (the editor's view model sets both).
                p.HardwareConfiguration.Plc.Cpu.PulseTrainOutputs[1].Type = PtoTypeEnum.Pto;
                p.HardwareConfiguration.Plc.Cpu.PulseTrainOutputs[1].Address = "%PTO1";
                // The blocks are added while the project is prepared, so they exist when the
                // project loads.
                foreach (var block in blocks)
                {
                    p.SoftwareConfiguration.FunctionBlocks.Add(block);
                }
            });
            var workspace = (ProgramWorkspaceController)TestStart.Container.GetInstance<IProgramWorkspaceController>();
            workspace.SelectedMappingType = type;
            workspace.UpdateDataObjectsViewModel();
            return workspace;
        }

        [Fact]
        public void HomeBlockOfAPulseOutputWithoutZPhaseIsRefusedThenAppliedAndCounted()
        {
            // Two home blocks and one stop block. The stop block is a PTO block but not a row of
            // the home grid.
            var workspace = ShowGrid(ProgramTreeItemType.McHomePto,
                new McHomePto { Index = 0 }, new McHomePto { Index = 1 }, new McStopPto { Index = 0 });
            var home = workspace.AllDataObjectsVm.OfType<McHomePtoViewModel>().First();

            home.Axis = PtoAxis.Pto1;
            home.Mode = HomeMode.Z;
            // Pto1 is the output configured at %PTO1 in ShowGrid, and Z homing is refused for it
            // with that address named.
            Assert.Equal("No Z phase available: %PTO1", home["Mode"]);

            // Switching to position-setting mode with a position clears the Mode error.
            home.Mode = HomeMode.PositionSetting;
            home.Position = 250;
            Assert.Equal(string.Empty, home["Mode"]);
            workspace.ApplyAllCommandExecute(ProgramTreeItemType.McHomePto);

            var entity = (McHomePto)home.AssociatedFunctionBlock;
            Assert.Equal(PtoAxis.Pto1, entity.Axis.Value);
            Assert.Equal(250, entity.Position.Value);
            // The count is 2 although three PTO blocks exist, so the stop block from the other
            // grid is not counted in the current grid.
            Assert.Equal(2, workspace.PtoObjectsAllocationViewModel.PtoObjectAllocatedInCurrentGrid);
            Assert.Equal("2 allocated, 83 remaining", workspace.PtoObjectsAllocationViewModel.PtoObjectsAllocatedText);
        }

        [Fact]
        public void JogDriveBlockRefusesAVelocityOutOfRangeAndAppliesAValidOne()
        {
            var workspace = ShowGrid(ProgramTreeItemType.McJogAtv, new McJogAtv { Index = 0 });
            var jog = workspace.AllDataObjectsVm.OfType<McJogAtvViewModel>().Single();

            // 40000 is above the 16-bit range named in the message, while -120 is inside it.
            jog.Vel = "40000";
            Assert.Equal("Enter an integer between -32768 and 32767.", jog["Vel"]);
            Assert.False(workspace.ApplyAllCommandCanExecute());

            jog.Vel = "-120";
            workspace.ApplyAllCommandExecute(ProgramTreeItemType.McJogAtv);
            Assert.Equal(-120, ((McJogAtv)jog.AssociatedFunctionBlock).Vel.Value);
        }
    }
}
