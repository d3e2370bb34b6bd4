/*
 * Copies a normally-closed contact from one ladder rung and pastes it into a new rung of the same
 * POU. The test checks that the paste adds a new entity, leaves the source rung's contact in
 * place, and can be undone. The clipboard is bypassed: the selected elements' entities are handed
 * straight to the target rung.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram;
using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Editors
{
    [Collection("Program")]
    public class LadderPasteTests
    {
        [Fact]
        public void CopiedContactIsPastedIntoAnotherRungAndThePasteUndone()
        {
            using var view = new EditorView();
            IlLadderController pou = EditorPou.NewIlLadderPou();
            RungController first = pou.SelectedRung;
            first.AddNewElement(new LadderProgramElement(ProgramElementTypes.ContactNC), Connections.Left);
            pou.SwitchFloatingState(false);
            // Selecting the contact's view model is what puts it into first.SelectedElements.
            pou.UpdateLadderSelection(first.LadderElements.Single(e => e.ElementType == ProgramElementTypes.ContactNC));
            // The copy puts the entities of the selected elements on the clipboard (WPF); the paste hands them to the rung.
            List<LadderEntity> copied = first.SelectedElements.Select(e => e.Entity).ToList();
            // The added rung becomes the selected rung, which is the paste target.
            pou.AddNewRungCommandExecute();
            RungController second = pou.SelectedRung;

            Assert.True(second.CanPasteEntities(copied));
            second.PasteEntities(copied);

            LadderEntity pasted = second.Entity.LadderElements.Single(e => e.ElementType == ProgramElementTypes.ContactNC);
            // The paste adds a new entity rather than the copied one, and the source rung still
            // holds exactly one such contact.
            Assert.NotSame(copied.Single(), pasted);
            Assert.Single(first.Entity.LadderElements, e => e.ElementType == ProgramElementTypes.ContactNC);
            TestStart.Container.GetInstance<IUndoManager>().CurrentUndo.Undo();
            Assert.DoesNotContain(second.Entity.LadderElements, e => e.ElementType == ProgramElementTypes.ContactNC);
        }
    }
}
