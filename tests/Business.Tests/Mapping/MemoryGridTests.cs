/*
 * Checks that memory words applied from the grid show up in the double words that share their
 * storage.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Business.Tests.Workspace;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Mapping
{
    [Collection("Program")]
    public class MemoryGridTests : SuspendedValidation
    {
        [Fact]
        public void MemoryWordsAppliedFromTheGridMakeTheDoubleWordOverThem()
        {
            var workspace = Workspace.Workspace.ShowGrid(ProgramTreeItemType.MemoryWord, out ProjectDescriptor project);
            var words = workspace.AllDataObjectsVm.OfType<MemoryWordViewModel>().ToList();
            // The grid for this project lists four memory words.
            Assert.Equal(4, words.Count);

            words[0].Value = 0x1234;
            words[1].Value = 1;
            workspace.ApplyAllCommandExecute(ProgramTreeItemType.MemoryWord);

            // Word 0 = 0x1234 and word 1 = 1 give double word 0 = 0x00011234, so word 1 is the
            // high half and word 0 the low half. Double word 1's low 16 bits equal 1, so double
            // word 1 starts at word 1 and the double words overlap by one word.
            Assert.Equal((short)0x1234, project.SoftwareConfiguration.MemoryWords[0].Value);
            Assert.Equal(0x00011234, project.SoftwareConfiguration.MemoryDoubleWords[0].Value);
            Assert.Equal(1, project.SoftwareConfiguration.MemoryDoubleWords[1].Value & 0xFFFF);
        }
    }
}
