/*
 * Shows that a new transition's default ladder rung converts to IL ending in ENDT without errors.
 * The same ladder elements, rebuilt under a rung of an ordinary ladder POU, give an error that
 * mentions the END transition. The transition's rung is found among the chart's element
 * controllers by matching the transition POU's id, and its one contact or coil gets a descriptor
 * before the conversion.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Editors
{
    [Collection("Program")]
    public class GrafcetTransitionRungTests
    {
        [Fact]
        public void ANewTransitionsDefaultRungEndsInEndtWhichAProgramRungRefuses()
        {
            using var view = new EditorView();
            EditorPou.NewIlLadderPou();
            EditorPou.Workspace.AddNewGrafcetPou();
            var chart = (GrafcetController)EditorPou.Workspace.SelectedPouController;
            chart.AddLinkStep(chart.AddStep(0, 0), chart.AddStep(2, 0));
            GrafcetTransition transition = chart.Pou.Elements.OfType<GrafcetTransition>().Single();
            RungController rung = chart.GrafcetElementControllers.Single(c => c.Pou.Id == transition.TransitionPou.Id).Rungs.Single();
            // Single requires the default rung to hold exactly one contact or coil view model.
            rung.LadderElements.OfType<LadderContactOrCoilViewModel>().Single().Descriptor = "%M0";

            // Both conversions pass the transition POU's column count and the same two true flags,
            // so the only difference between them is the rung that hosts the elements.
            ILConversionResult result = ProgramConverter.ConvertLadderToIL(rung.LadderElements, rung.PouController.Pou.ColumnCount, rung, true, true);
            // The added ordinary ladder POU supplies the rung that takes the transition rung's
            // elements.
            RungController program = EditorPou.NewIlLadderPou().SelectedRung;
            // GenerateViewModels rebuilds view models from the transition rung's entities under
            // the program rung, so this conversion sees the same elements in a rung that does not
            // belong to a transition.
            ILConversionResult refused = ProgramConverter.ConvertLadderToIL(program.GenerateViewModels(rung.Entity.LadderElements, false, true), rung.PouController.Pou.ColumnCount, program, true, true);

            Assert.Empty(result.Errors.Select(e => e.Message));
            // At the level a new project gets, a registered rung is written as a multi-function-block rung (LD 1 / MULTIFB … MULTIFB).
            Assert.Equal(new[] { "LD 1", "MULTIFB", "LD 1", "AND %M0", "ENDT", "MULTIFB" }, result.Instructions.Select(i => i.Instruction.Trim()).ToArray());
            // The error is matched on a fragment of its message rather than on the whole text.
            Assert.Contains(refused.Errors, e => e.Message.Contains("END transition"));
        }
    }
}
