/*
 * Checks pasting in the workspace controller. A copied ladder MAST POU with two rungs is pasted as
 * a new last POU, with new ids for itself and its rungs. Pasting watch lists with nothing suitable
 * to paste throws NotSupportedException, leaves no operation in progress and adds no watch list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Workspace
{
    [Collection("Program")]
    public class PouCopyPasteTests : SuspendedValidation
    {
        [Fact]
        public void CopiedMastPouIsPastedAsANewPouWithItsRungs()
        {
            var workspace = (ProgramWorkspaceController)Workspace.Open(out ProjectDescriptor project);
            workspace.AttachedView = new WorkspaceView();
            try
            {
                workspace.AddNewMastPou(LanguageType.Ladder);
                var source = (IlLadderController)workspace.SelectedPouController;
                // After this the source holds the two rungs the pasted POU's controller is checked
                // for.
                source.AddNewRungCommandExecute();
                int count = project.SoftwareConfiguration.MastPous.Count;

                // The copy command puts this data on the clipboard (WPF); the paste command takes it back,
                // sanitizes it and pastes a copy of each POU.
                MastIlLadderPouCopyPaste copy = CopyPasteHelper.ExtractMastIlLadderPouCopyPaste(project, new List<IlLadderController> { source });
                copy.SanitizeBeforePasting();
                // The entity to paste is built from the copied POU and placed at the end (-1). The
                // returned POU is the one that enters the project.
                IlLadderPou pasted = workspace.PasteIlLadderPou(new IlLadderPou(copy.Pous.Single()), -1);

                Assert.Equal(count + 1, project.SoftwareConfiguration.MastPous.Count);
                Assert.Same(pasted, project.SoftwareConfiguration.MastPous.Last());
                // The pasted POU gets its own id, and none of its rung ids is shared with the
                // source.
                Assert.NotEqual(source.Pou.Id, pasted.Id);
                Assert.Equal(2, workspace.GetPouController(pasted).Rungs.Count);
                Assert.Empty(pasted.RungEntities.Select(r => r.Id).Intersect(source.Pou.RungEntities.Select(r => r.Id)));
            }
            finally
            {
                workspace.AttachedView = null;
            }
        }

        [Fact]
        public void PastingWatchListsWithoutWatchListsOnTheClipboardIsRefusedAndReleasesTheOperationLock()
        {
            var workspace = (ProgramWorkspaceController)Workspace.Open(out ProjectDescriptor project);
            var context = TestStart.Container.GetInstance<ISoMachineBasicContext>();

            Assert.Throws<NotSupportedException>(() => workspace.PasteWatchLists());

            // The operation flag is false again after the exception, so later operations are not
            // blocked.
            Assert.False(context.ApplicationContext.OperationInProgress);
            Assert.Empty(project.SoftwareConfiguration.WatchLists);
        }
    }
}
