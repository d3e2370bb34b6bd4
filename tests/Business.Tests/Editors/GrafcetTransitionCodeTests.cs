/*
 * Checks the IL that a Grafcet transition contributes. Two steps are linked and the transition's
 * single rung is given the IL "LD %I0.0", "ENDT"; generation then stores the transition's code
 * under the source step's id and copies the same lines into the source step's -2 slot, leaving the
 * target step's -2 slot empty.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Editors
{
    [Collection("Program")]
    public class GrafcetTransitionCodeTests
    {
        [Fact]
        public void TransitionCodeTestsItsConditionAndActivatesTheNextStep()
        {
            using var view = new EditorView();
            EditorPou.NewIlLadderPou();
            EditorPou.Workspace.AddNewGrafcetPou();
            var chart = (GrafcetController)EditorPou.Workspace.SelectedPouController;
            GrafcetNodeStep first = chart.AddStep(0, 0);
            GrafcetNodeStep second = chart.AddStep(2, 0);
            chart.AddLinkStep(first, second);
            GrafcetTransition transition = chart.Pou.Elements.OfType<GrafcetTransition>().Single();
            // The transition's IL, stored as the ladder-to-IL build (wait cursor) stores it.
            chart.GrafcetElementControllers.Single(c => c.Pou.Id == transition.TransitionPou.Id).Rungs.Single()
                .UpdateInstructions(new[] { "LD %I0.0", "ENDT" }, true, true);

            chart.GenerateAllGrafcetStepsIlCode();

            // For example, a transition at row 1, column 0 leading to step number 2 gives
            // "TRANSITION 1 0", "LD %I0.0", "TRANSITION 1 0", "# 2". The ENDT line does not
            // appear, and the position line comes both before and after the condition.
            string position = "TRANSITION " + transition.Row + " " + transition.Column;
            var expected = new[] { position, "LD %I0.0", position, "# " + second.StepIlLadderPou.StepNumber };
            Assert.Equal(expected, transition.CompiledInstructions[first.Id]);
            Assert.Equal(expected, first.CompiledInstructions[-2]);
            Assert.Empty(second.CompiledInstructions[-2]);
        }
    }
}
