/*
 * Checks search and replace over the rungs of the program. A hand-built IL POU with three lines is
 * added to the workspace. SearchInRungs finds the one line that holds %I0.1, and SearchAndReplace
 * turns it into %I0.5, after which the same search finds nothing. A view is attached to the
 * controller for the test and detached in the finally.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.CrossReferences;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Workspace
{
    [Collection("Program")]
    public class CrossReferenceTests : SuspendedValidation
    {
        [Fact]
        public void AddressIsFoundInTheRungsAndReplacedThere()
        {
            var workspace = (ProgramWorkspaceController)Workspace.Open(out ProjectDescriptor project);
            workspace.AttachedView = new WorkspaceView();
            try
            {
                // The rung is set to IL rather than ladder and has an empty name. Each text
                // becomes one instruction line entity.
                var rung = new RungEntity { Name = string.Empty, IsLadderSelected = false };
                foreach (string line in new[] { "LD %I0.0", "AND %I0.1", "ST %Q0.0" })
                {
                    rung.InstructionLines.Add(new InstructionLineEntity { InstructionLine = line });
                }
                var pou = new IlLadderPou("IL") { LanguageType = LanguageType.InstructionList, ColumnCount = 11 };
                pou.RungEntities.Add(rung);
                workspace.AddIlLadderMastPou(pou, LanguageType.InstructionList, -1);

                // The search and replace commands show a wait cursor around this search of the rungs.
                var found = BusinessSearchAndReplaceTools.SearchInRungs(SearchOptions.Program, "%I0.1", false).ToList();
                Assert.Equal("AND %I0.1", found.Single().DisplayedCode);

                // The new address is given in lower case, yet the line reads %I0.5 afterwards, so
                // the replaced text is stored in upper case.
                BusinessSearchAndReplaceTools.SearchAndReplace("%I0.1", "%i0.5");

                Assert.Equal(new[] { "LD %I0.0", "AND %I0.5", "ST %Q0.0" }, rung.InstructionLines.Select(l => l.InstructionLine).ToArray());
                // The old address must no longer be found anywhere in the program.
                Assert.Empty(BusinessSearchAndReplaceTools.SearchInRungs(SearchOptions.Program, "%I0.1", false));
            }
            finally
            {
                workspace.AttachedView = null;
            }
        }
    }
}
