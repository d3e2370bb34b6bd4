/*
 * Drives the data logging mapping view of the program workspace against a project that holds one
 * data logging block. It checks that a value the view model refuses never reaches the block, while
 * an accepted value is written to it. Each test opens a fresh project, selects the data logging
 * mapping type and rebuilds the view models before it edits anything. The block added in the
 * prepare step is the same object that is read back at the end.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.DataLogging;
using JaldeMex.Automation.SoMachineBasic.Business.Tests.Workspace;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.DataLogging;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Mapping
{
    [Collection("Program")]
    public class DataLoggingTests : SuspendedValidation
    {
        [Fact]
        public void FileSizeOutOfBoundsIsRefusedAndAValidOneIsApplied()
        {
            var block = new DataLoggingBlock { Index = 0 };
            TestProject.Open(prepare: p => p.SoftwareConfiguration.FunctionBlocks.Add(block));
            // The cast gives access to the concrete controller, which the apply calls below are
            // made on.
            var workspace = (ProgramWorkspaceController)TestStart.Container.GetInstance<IProgramWorkspaceController>();
            workspace.SelectedMappingType = ProgramTreeItemType.DataLoggingBlock;
            workspace.UpdateDataObjectsViewModel();
            // Single fails the test unless exactly one data logging view model was built.
            var advanced = workspace.AllDataObjectsVm.OfType<DataLoggingViewModel>().Single().DataLoggingAdvancedViewModel;

            advanced.MaxFileSize = 600;
            // The indexer returns the error text for the named property, and while that error
            // stands the workspace refuses to apply.
            Assert.Equal("The value 600 is out of bounds.", advanced["MaxFileSize"]);
            Assert.False(workspace.ApplyAllCommandCanExecute());

            advanced.MaxFileSize = 200;
            workspace.ApplyAllCommandExecute(ProgramTreeItemType.DataLoggingBlock);
            // Apply writes the accepted size straight to the block object that was added in the
            // prepare step.
            Assert.Equal(200, block.MaxFileSize);
        }

        [Fact]
        public void SaveWithAnInvalidSymbolKeepsTheEditUnsaved()
        {
            var block = new DataLoggingBlock { Index = 0 };
            TestProject.Open(prepare: p => p.SoftwareConfiguration.FunctionBlocks.Add(block));
            var workspace = (ProgramWorkspaceController)TestStart.Container.GetInstance<IProgramWorkspaceController>();
            workspace.SelectedMappingType = ProgramTreeItemType.DataLoggingBlock;
            workspace.UpdateDataObjectsViewModel();
            var dataLogging = workspace.AllDataObjectsVm.OfType<DataLoggingViewModel>().Single();

            dataLogging.Symbol = "1LOG";
            Assert.False(dataLogging.IsValid);
            dataLogging.SaveCurrentViewModel();

            // Saving an invalid view model leaves it dirty, and the block keeps the symbol it had.
            Assert.True(dataLogging.DeepDirty);
            Assert.Equal(string.Empty, block.Symbol);
        }
    }
}
