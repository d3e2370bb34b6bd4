/*
 * Checks Grafcet POUs in the MAST task. Adding one puts a single GrafcetPou in MastPous and
 * selects a GrafcetController. Moving a ladder POU down once carries it past both Grafcet POUs
 * below it. Each test attaches a view to the workspace controller and detaches it in the finally.
 */
using System.IO;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Workspace
{
    [Collection("Program")]
    public class GrafcetPouTests : SuspendedValidation
    {
        [Fact]
        public void AddsAGrafcetPou()
        {
            var workspace = (ProgramWorkspaceController)Workspace.Open(out ProjectDescriptor project);
            workspace.AttachedView = new WorkspaceView();
            try
            {
                workspace.AddNewGrafcetPou();

                // Single also shows that the opened project held no Grafcet POU before.
                Assert.Single(project.SoftwareConfiguration.MastPous.OfType<Entities.Program.Pou.Grafcet.GrafcetPou>());
                Assert.IsType<global::JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet.GrafcetController>(workspace.SelectedPouController);
            }
            finally
            {
                workspace.AttachedView = null;
            }
        }

        [Fact]
        public void LadderPouMovedDownJumpsOverTheWholeGrafcetArea()
        {
            var workspace = (ProgramWorkspaceController)Workspace.Open(out ProjectDescriptor project);
            workspace.AttachedView = new WorkspaceView();
            try
            {
                var pous = project.SoftwareConfiguration.MastPous;
                // The first MAST POU is deleted until none is left, so the test starts from a
                // known order.
                while (pous.Count > 0)
                {
                    workspace.DeletePou(pous[0]);
                }
                workspace.AddNewMastPou(LanguageType.Ladder);
                workspace.AddNewGrafcetPou();
                workspace.AddNewGrafcetPou();
                // The ladder POU was added first, so it is at position 0.
                ProgramOrganizationUnits ladder = pous[0];

                // A single move down takes the ladder from ladder, Grafcet, Grafcet to Grafcet,
                // Grafcet, ladder.
                workspace.MoveDownMastPous(new System.Collections.Generic.List<ProgramOrganizationUnits> { ladder });

                Assert.Same(ladder, pous[2]);
                // PouIndex is renumbered from 1 to follow the new order.
                Assert.Equal(new[] { 1, 2, 3 }, pous.Select(p => p.PouIndex));
                Assert.All(pous.Take(2), p => Assert.IsType<Entities.Program.Pou.Grafcet.GrafcetPou>(p));
            }
            finally
            {
                workspace.AttachedView = null;
            }
        }
    }
}
