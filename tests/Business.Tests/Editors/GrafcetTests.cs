/*
 * Drives the Grafcet chart controller on a new chart POU. The tests cover adding, linking, moving
 * and initialising steps, undoing an add, generating step IL, and the grid limits on placing steps
 * and inserting cells. NewGrafcet first adds a ladder POU, which opens the shared project through
 * EditorPou, then adds a Grafcet POU and takes the workspace's selected controller as the chart.
 * Undo uses the container's shared undo manager, so CurrentUndo is whatever action the workspace
 * recorded last.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Editors
{
    [Collection("Program")]
    public class GrafcetTests
    {
        private static GrafcetController NewGrafcet()
        {
            EditorPou.NewIlLadderPou();
            // The cast on the next line works because the newly added Grafcet POU becomes the
            // selected POU controller.
            EditorPou.Workspace.AddNewGrafcetPou();
            return (GrafcetController)EditorPou.Workspace.SelectedPouController;
        }

        [Fact]
        public void StepsAreAddedLinkedByATransitionMovedAndTheirAddingUndone()
        {
            using var view = new EditorView();
            GrafcetController chart = NewGrafcet();
            // The element count of the new chart is taken first, because the last assert expects
            // exactly three more elements: two steps and one transition, with the third step's add
            // undone.
            int before = chart.Pou.Elements.Count;

            GrafcetNodeStep first = chart.AddStep(0, 0);
            GrafcetNodeStep second = chart.AddStep(2, 0);
            // Linking the two steps creates a single transition whose From is the first step and
            // whose To is the second.
            chart.AddLinkStep(first, second);

            GrafcetTransition transition = chart.Pou.Elements.OfType<GrafcetTransition>().Single();
            Assert.Same(first, transition.From);
            Assert.Same(second, transition.To);
            // The first step added to the chart is initial and the second is not; each step gets
            // its own step number.
            Assert.True(first.IsInitialStep);
            Assert.False(second.IsInitialStep);
            Assert.NotEqual(first.StepIlLadderPou.StepNumber, second.StepIlLadderPou.StepNumber);

            chart.SetOrUnsetInitSteps(new List<GrafcetNodeStep> { second });
            Assert.True(second.IsInitialStep);
            // MoveStep takes the row and then the column, as AddStep does, so the step ends at row
            // 4, column 1.
            chart.MoveStep(second, 4, 1);
            Assert.Equal(4, second.Row);
            Assert.Equal(1, second.Column);

            GrafcetNodeStep third = chart.AddStep(6, 1);
            Assert.Contains(third, chart.Pou.Elements);
            TestStart.Container.GetInstance<IUndoManager>().CurrentUndo.Undo();
            Assert.DoesNotContain(third, chart.Pou.Elements);
            Assert.Equal(before + 3, chart.Pou.Elements.Count);
        }

        [Fact]
        public void StepCodeHoldsItsMarkPositionAndActivation()
        {
            using var view = new EditorView();
            GrafcetController chart = NewGrafcet();
            GrafcetNodeStep first = chart.AddStep(0, 0);
            GrafcetNodeStep second = chart.AddStep(2, 3);

            chart.GenerateAllGrafcetStepsIlCode();

            // CompiledInstructions is keyed by int. Key -1 holds the step's own code, headed by
            // "=*= number row column" for an initial step and "-*- number row column" for a
            // non-initial one; the initial step at row 0, column 0 also gets "LD 1" and "NOP".
            Assert.Equal(new[] { "=*= " + first.StepIlLadderPou.StepNumber + " 0 0", "LD 1", "NOP" }, first.CompiledInstructions[-1]);
            Assert.Equal("-*- " + second.StepIlLadderPou.StepNumber + " 2 3", second.CompiledInstructions[-1][0]);
            // Key -2 stays empty for a step with no outgoing transition.
            Assert.Empty(second.CompiledInstructions[-2]);
        }

        [Fact]
        public void StepsStayInsideTheGridOnFreeCellsAndLinkOnce()
        {
            using var view = new EditorView();
            GrafcetController chart = NewGrafcet();

            // Rows run from 0 to 31, so row 32 is refused, and so is column -1. AddStep returns
            // null for each refusal, including an occupied cell.
            Assert.Null(chart.AddStep(32, 0));
            Assert.Null(chart.AddStep(0, -1));
            GrafcetNodeStep first = chart.AddStep(0, 0);
            Assert.Null(chart.AddStep(0, 0));
            GrafcetNodeStep second = chart.AddStep(2, 0);

            chart.AddLinkStep(first, second);
            // Linking the same pair twice still leaves a single transition, and CanLinkStep then
            // reports the pair as not linkable.
            chart.AddLinkStep(first, second);

            GrafcetTransition transition = chart.Pou.Elements.OfType<GrafcetTransition>().Single();
            // A step can be copied, but a transition cannot.
            Assert.True(chart.CanCopy(first));
            Assert.False(chart.CanCopy(transition));
            Assert.False(chart.CanLinkStep(first, second));
        }

        [Fact]
        public void InsertedCellMovesAStepWithItsTransitionAndAnEmptyCellIsRefusedWhenTheLastRowIsTaken()
        {
            using var view = new EditorView();
            GrafcetController chart = NewGrafcet();
            GrafcetNodeStep first = chart.AddStep(0, 0);
            GrafcetNodeStep second = chart.AddStep(2, 0);
            chart.AddLinkStep(first, second);
            GrafcetTransition transition = chart.Pou.Elements.OfType<GrafcetTransition>().Single();

            // Inserting a cell at row 0, column 0 moves the first step down to row 1, and its
            // transition ends up on that same row.
            chart.InsertCellCommandExecute(0, 0);
            Assert.Equal(1, first.Row);
            Assert.Equal(first.Row, transition.Row);

            // With a step on the last row, 31, inserting a cell at row 5, column 5 is refused,
            // even though that is a different column.
            chart.AddStep(31, 3);
            Assert.False(chart.InsertCellCommandCanExecute(5, 5));
        }
    }
}
