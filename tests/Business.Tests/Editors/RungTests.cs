/*
 * Exercises rung editing on a new IL/ladder POU: appending, inserting before the selection,
 * renaming, moving down and deleting. After each step it checks the order of the POU's rung
 * entities and that RungIndex is renumbered 0 to n-1. A second test checks that delete stays
 * allowed when no rung is selected.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Editors
{
    [Collection("Program")]
    public class RungTests
    {
        [Fact]
        public void RungsAreAddedInsertedRenamedMovedAndDeleted()
        {
            IlLadderController pou = EditorPou.NewIlLadderPou();
            RungEntity first = pou.Rungs.Single().Entity;

            // Add appends at the end, while insert places the new rung before the selected one.
            // That is why the first rung is reselected in between, giving the order inserted,
            // first, added.
            pou.AddNewRungCommandExecute();
            RungEntity added = pou.SelectedRung.Entity;
            pou.SelectRung(pou.GetRungController(first));
            pou.InsertRungCommandExecute();
            RungEntity inserted = pou.SelectedRung.Entity;

            Assert.Equal(new[] { inserted, first, added }, pou.Pou.RungEntities.ToArray());
            Assert.Equal(new[] { 0, 1, 2 }, pou.Pou.RungEntities.Select(r => r.RungIndex).ToArray());

            // After the rename command, a name typed into the rung's view model is written through
            // to the rung entity.
            pou.RenameSelectedRungCommandExecute();
            pou.SelectedRung.RungViewModel.Name = "Start";
            Assert.Equal("Start", inserted.Name);

            // Moving the inserted rung down swaps it with the first rung, which follows it.
            pou.MoveRungsDown(new List<RungEntity> { inserted });
            Assert.Equal(new[] { first, inserted, added }, pou.Pou.RungEntities.ToArray());

            // Deleting the first rung renumbers the rest: inserted goes from 1 to 0 and added from
            // 2 to 1.
            pou.DeleteRungCommandExecute(pou.GetRungController(first), false);
            Assert.Equal(new[] { inserted, added }, pou.Pou.RungEntities.ToArray());
            Assert.Equal(new[] { 0, 1 }, pou.Rungs.Select(r => r.Entity.RungIndex).ToArray());
        }

        [Fact]
        public void ARungCanBeDeletedWhileNoRungIsSelected()
        {
            using var view = new EditorView();
            IlLadderController pou = EditorPou.NewIlLadderPou();
            RungController rung = pou.SelectedRung;

            // With no selection, the CanExecute check can only use the rung passed to it.
            pou.SelectRung(null);

            Assert.True(pou.DeleteRungCommandCanExecute(rung));
        }
    }
}
