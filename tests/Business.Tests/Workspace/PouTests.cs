/*
 * Checks POU commands against the lists of the project's SoftwareConfiguration. These cover adding
 * and deleting MAST POUs, adding fast, event and free POUs, and moving MAST POUs. They also cover
 * assigning a free POU to the fast task or an event and back, and undo and redo of POUs added from
 * the program tree. The last two check renumbering of user functions after a deletion and deleting
 * a free POU with no POU selected.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramTree;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Workspace
{
    [Collection("Program")]
    public class PouTests : SuspendedValidation
    {
        [Fact]
        public void AddsLadderAndIlMastPousAndDeletesOne()
        {
            var workspace = Workspace.Open(out ProjectDescriptor project);
            // Counts are taken relative to this value because the opened project may already hold
            // MAST POUs.
            int before = project.SoftwareConfiguration.MastPous.Count;

            workspace.AddNewMastPou(LanguageType.Ladder);
            workspace.AddNewMastPou(LanguageType.InstructionList);

            Assert.Equal(before + 2, project.SoftwareConfiguration.MastPous.Count);
            var il = project.SoftwareConfiguration.MastPous.Last();
            // Last() is the IL POU, added after the ladder one.
            Assert.Equal(LanguageType.InstructionList, ((IlLadderPou)il).LanguageType);
            workspace.DeletePou(il);
            Assert.Equal(before + 1, project.SoftwareConfiguration.MastPous.Count);
        }

        [Fact]
        public void AddsFastEventAndFreePous()
        {
            var workspace = Workspace.Open(out ProjectDescriptor project);
            SoftwareConfiguration software = project.SoftwareConfiguration;

            workspace.AddNewFastPou(LanguageType.Ladder);
            workspace.AddNewEventPou(LanguageType.Ladder, "%I0.2");
            workspace.AddNewFreePou(LanguageType.Ladder);

            // A fast POU lands in PeriodicPous, and the event POU keeps its linked input %I0.2.
            Assert.Single(software.PeriodicPous);
            Assert.Equal("%I0.2", software.EventPous.Single().LinkedEvent);
            Assert.Single(software.FreePous);
        }

        [Fact]
        public void MovesMastPousDownAndUp()
        {
            var workspace = Workspace.Open(out ProjectDescriptor project);
            workspace.AddNewMastPou(LanguageType.Ladder);
            workspace.AddNewMastPou(LanguageType.Ladder);
            var pous = project.SoftwareConfiguration.MastPous;
            ProgramOrganizationUnits first = pous[0];
            // PouIndex counts from 1. Moving the first POU down swaps it with the second, giving
            // 2, and moving it up gives 1 again.
            Assert.Equal(1, first.PouIndex);

            workspace.MoveDownMastPous(new List<ProgramOrganizationUnits> { first });
            Assert.Same(first, pous[1]);
            Assert.Equal(2, first.PouIndex);

            workspace.MoveUpMastPous(new List<ProgramOrganizationUnits> { first });
            Assert.Same(first, pous[0]);
            Assert.Equal(1, first.PouIndex);
        }

        [Fact]
        public void AssignsAFreePouToTheFastTaskAndAnEventAndBack()
        {
            var workspace = Workspace.Open(out ProjectDescriptor project);
            SoftwareConfiguration software = project.SoftwareConfiguration;
            workspace.AddNewFreePou(LanguageType.Ladder);

            // Assigning takes the POU out of FreePous, and unassigning puts it back, so FreePous
            // holds it again for the event assignment.
            workspace.AssignPouToFast(software.FreePous.Single());
            Assert.Empty(software.FreePous);
            workspace.UnassignPouToFast(software.PeriodicPous.Single());
            Assert.Empty(software.PeriodicPous);

            workspace.AssignPouToEvent(software.FreePous.Single(), "%I0.3");
            Assert.Equal("%I0.3", software.EventPous.Single().LinkedEvent);
            workspace.UnassignPouToEvent(software.EventPous.Single());
            Assert.Empty(software.EventPous);
            Assert.Single(software.FreePous);
        }

        [Fact]
        public void TreeAddsPousThatUndoRemovesAndRedoRestores()
        {
            Workspace.Open(out ProjectDescriptor project);
            var tree = TestStart.Container.GetInstance<ProgramTreeController>();
            var undo = TestStart.Container.GetInstance<IUndoManager>();
            // The undo stack is cleared so the only entries are the two additions made by the tree
            // below.
            undo.Clear();
            var software = project.SoftwareConfiguration;
            int mast = software.MastPous.Count;

            tree.AddNewPouCommandExecute();
            tree.AddNewFreePouCommandExecute();
            Assert.Equal(mast + 1, software.MastPous.Count);
            Assert.Single(software.FreePous);

            // Undo runs last first: the free POU goes, then the MAST POU. Redo brings the MAST POU
            // back.
            undo.CurrentUndo.Undo();
            Assert.Empty(software.FreePous);
            undo.CurrentUndo.Undo();
            Assert.Equal(mast, software.MastPous.Count);
            undo.CurrentRedo.Redo();
            Assert.Equal(mast + 1, software.MastPous.Count);
        }

        [Fact]
        public void DeletingTheFirstOfTwoUserFunctionsRenumbersTheOther()
        {
            // The prepare callback adds two user functions with PouIndex 1 and 2.
            ProjectDescriptor project = TestProject.Open(prepare: p =>
            {
                p.SoftwareConfiguration.UserFunctionPous.Add(new UserFunctionPou("UF_A") { PouIndex = 1 });
                p.SoftwareConfiguration.UserFunctionPous.Add(new UserFunctionPou("UF_B") { PouIndex = 2 });
            });
            var workspace = TestStart.Container.GetInstance<IProgramWorkspaceController>();
            var software = project.SoftwareConfiguration;
            var first = software.UserFunctionPous[0];
            var second = software.UserFunctionPous[1];
            // The list holds zero-based positions, so PouIndex 1 gives 0.
            var deleted = new List<int> { first.PouIndex - 1 };

            // Prepare, delete and finalize are called in this order around the removal. Afterwards
            // UF_B moves from PouIndex 2 to 1.
            workspace.PrepareUserFunctionRemoving(deleted);
            workspace.DeleteUserFunctionPou(first);
            workspace.FinalizeUserFunctionRemoving(deleted);

            Assert.Same(second, software.UserFunctionPous.Single());
            Assert.Equal(1, second.PouIndex);
        }

        [Fact]
        public void DeletesAFreePouWhileNoPouIsSelected()
        {
            var workspace = Workspace.Open(out ProjectDescriptor project);
            workspace.AddNewFreePou(LanguageType.Ladder);
            var free = project.SoftwareConfiguration.FreePous.Single();

            // The selection is cleared so the free POU is deleted with no POU controller selected.
            workspace.SelectedPouController = null;
            workspace.DeleteFreePou(free);

            Assert.Empty(project.SoftwareConfiguration.FreePous);
        }
    }
}
