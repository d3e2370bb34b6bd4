/*
 * Exercises ladder editing on a new rung. The first test places a contact and a coil, undoes and
 * redoes them, and checks that the coil is right-aligned; the second inserts a column and a line
 * around a contact, undoes the line insert and deletes the contact. Count counts the rung entity's
 * elements of one type. Undo is the container's shared undo manager, so it holds whatever the
 * workspace recorded last.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram;
using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Editors
{
    [Collection("Program")]
    public class LadderTests
    {
        private static IUndoManager Undo
        {
            get { return TestStart.Container.GetInstance<IUndoManager>(); }
        }

        private static int Count(RungController rung, ProgramElementTypes type)
        {
            return rung.Entity.LadderElements.Count(e => e.ElementType == type);
        }

        [Fact]
        public void PlacedContactAndCoilAreUndoneAndRedone()
        {
            using var view = new EditorView();
            IlLadderController pou = EditorPou.NewIlLadderPou();
            RungController rung = pou.SelectedRung;
            // The undo history is cleared so that the loop below undoes only this test's
            // placements.
            Undo.Clear();

            rung.AddNewElement(new LadderProgramElement(ProgramElementTypes.ContactNO), Connections.Left);
            pou.SwitchFloatingState(false);
            pou.UnselectAllLadderItems();
            rung.AddNewElement(new LadderProgramElement(ProgramElementTypes.Coil), Connections.Right);
            pou.SwitchFloatingState(false);

            LadderElementViewModel coil = rung.LadderElements.Single(e => e.ElementType == ProgramElementTypes.Coil);
            // The coil is right-aligned: its column is ColumnCount minus its width, so for 11
            // columns and a width of 1 it sits at column 10.
            Assert.Equal(pou.ColumnCount - coil.Width, coil.Column);
            Assert.Equal(1, Count(rung, ProgramElementTypes.ContactNO));

            // The number of undo steps one placement records is not fixed here, so undo repeats
            // until the coil is gone, capped at 5 steps; the contact surviving shows the coil's
            // steps were the only ones undone.
            int steps = 0;
            while (Count(rung, ProgramElementTypes.Coil) > 0 && steps < 5)
            {
                Undo.CurrentUndo.Undo();
                steps++;
            }
            Assert.Equal(0, Count(rung, ProgramElementTypes.Coil));
            Assert.Equal(1, Count(rung, ProgramElementTypes.ContactNO));
            // Redo runs the same number of steps that undo took, which brings the coil back.
            for (int i = 0; i < steps; i++)
            {
                Undo.CurrentRedo.Redo();
            }
            // The entity's column after the redo is ColumnCount - 1, the same as the view-model
            // column checked earlier when the coil's width is 1.
            Assert.Equal(pou.ColumnCount - 1, rung.Entity.LadderElements.Single(e => e.ElementType == ProgramElementTypes.Coil).Column);
        }

        [Fact]
        public void LinesAndColumnsAreInsertedAndDeletedAroundTheSelectedElement()
        {
            using var view = new EditorView();
            IlLadderController pou = EditorPou.NewIlLadderPou();
            RungController rung = pou.SelectedRung;
            rung.AddNewElement(new LadderProgramElement(ProgramElementTypes.ContactNO), Connections.Left);
            pou.SwitchFloatingState(false);
            LadderEntity contact = rung.Entity.LadderElements.Single(e => e.ElementType == ProgramElementTypes.ContactNO);

            // Inserting a column shifts the contact placed at the left by one column, to column 1.
            pou.InsertLadderColumnCommandExecute();
            Assert.Equal(1, contact.Column);
            pou.UpdateLadderSelection(rung.LadderElements.Single(e => e.ElementType == ProgramElementTypes.ContactNO));
            // With the contact selected, inserting a line moves it down to row 1.
            pou.InsertLadderLineCommandExecute();
            Assert.Equal(1, contact.Row);
            // Undoing the line insert returns the contact, fetched again from the rung entity, to
            // row 0.
            Undo.CurrentUndo.Undo();
            Assert.Equal(0, rung.Entity.LadderElements.Single(e => e.ElementType == ProgramElementTypes.ContactNO).Row);

            pou.UpdateLadderSelection(rung.LadderElements.Single(e => e.ElementType == ProgramElementTypes.ContactNO));
            // Deleting the selection removes the contact from the rung entity.
            pou.DeleteSelectedLadderItemsExecute();
            Assert.Equal(0, Count(rung, ProgramElementTypes.ContactNO));
        }
    }
}
