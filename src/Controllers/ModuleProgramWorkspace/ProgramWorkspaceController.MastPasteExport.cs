/*
 * Pastes clipboard POUs into the MAST task and exports MAST POUs to files. PastePousToMast checks
 * that pasting is allowed, pauses automatic group generation in the program tree and locks async
 * operations. It then calls PreparePasteMastPouAction, which reads the typed clipboard payload,
 * sanitizes it, offers to restore its program options, and returns copies of its POUs. Either the
 * IL/Ladder or the Grafcet POUs are inserted, the last one is selected and validation runs, and
 * then the lock and the paste mode end. The export methods filter the POU controllers to MAST POUs
 * in MAST order before asking the view for a file name, and ImportAllMastPous forwards to the
 * selected-import routine.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramTree;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;


using QuestionResponses = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.QuestionResponses;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// Program Workspace Controller
    /// </summary>
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController, INotifyPropertyChanged
    {
        #region Pou Management

        /// <summary>
        /// Paste copied MAST pous.
        /// </summary>
        private Tuple<List<IlLadderPou>, List<GrafcetPou>> PreparePasteMastPouAction()
        {
            // These lists hold the POUs taken straight from the payload. At most one of them is
            // filled, because the type chain below takes at most one branch.
            var pastedIlLadderPous = new List<IlLadderPou>();
            var pastedGrafcetPous = new List<GrafcetPou>();

            // If the clipboard type matches none of the branches, programCopyPaste stays null and
            // both lists stay empty, so PastePousToMast skips both insert branches.
            var mastPouCopyType = ClipboardHelper.GetClipboardType();
            ProgramCopyPaste programCopyPaste = null;

            if (mastPouCopyType == typeof(FreePouCopyPaste))
            {
                // Each branch follows the same steps: fetch the payload as its concrete type,
                // sanitize it, add its POU collection to the matching list, and keep it as the
                // base ProgramCopyPaste for the options dialog.
                var freePouCopyPaste = ClipboardHelper.GetCloneXmlDataFromClipboard<FreePouCopyPaste>();
                freePouCopyPaste.SanitizeBeforePasting();
                pastedIlLadderPous.AddRange(freePouCopyPaste.FreePous);
                programCopyPaste = freePouCopyPaste;
            }
            else if (mastPouCopyType == typeof(EventPouCopyPaste))
            {
                var eventPouCopyPaste = ClipboardHelper.GetCloneXmlDataFromClipboard<EventPouCopyPaste>();
                eventPouCopyPaste.SanitizeBeforePasting();
                pastedIlLadderPous.AddRange(eventPouCopyPaste.EventPous);
                programCopyPaste = eventPouCopyPaste;
            }
            else if (mastPouCopyType == typeof(PeriodicPouCopyPaste))
            {
                var periodicPouCopyPaste = ClipboardHelper.GetCloneXmlDataFromClipboard<PeriodicPouCopyPaste>();
                periodicPouCopyPaste.SanitizeBeforePasting();
                pastedIlLadderPous.AddRange(periodicPouCopyPaste.PeriodicPous);
                programCopyPaste = periodicPouCopyPaste;
            }
            else if (mastPouCopyType == typeof(MastIlLadderPouCopyPaste))
            {
                var mastIlLadderPouCopyPaste = ClipboardHelper.GetCloneXmlDataFromClipboard<MastIlLadderPouCopyPaste>();
                mastIlLadderPouCopyPaste.SanitizeBeforePasting();
                pastedIlLadderPous.AddRange(mastIlLadderPouCopyPaste.Pous);
                programCopyPaste = mastIlLadderPouCopyPaste;
            }
            else if (mastPouCopyType == typeof(UserFunctionPouCopyPaste))
            {
                var userFunctionPouCopyPaste = ClipboardHelper.GetCloneXmlDataFromClipboard<UserFunctionPouCopyPaste>();
                userFunctionPouCopyPaste.SanitizeBeforePasting();
                pastedIlLadderPous.AddRange(userFunctionPouCopyPaste.UserFunctionPous);
                programCopyPaste = userFunctionPouCopyPaste;
            }
            else if (mastPouCopyType == typeof(UserFunctionBlockPouCopyPaste))
            {
                var functionBlockPouCopyPaste = ClipboardHelper.GetCloneXmlDataFromClipboard<UserFunctionBlockPouCopyPaste>();
                functionBlockPouCopyPaste.SanitizeBeforePasting();
                pastedIlLadderPous.AddRange(functionBlockPouCopyPaste.UserFunctionBlockPous);
                programCopyPaste = functionBlockPouCopyPaste;
            }
            else if (mastPouCopyType == typeof(MastGrafcetPouCopyPaste))
            {
                // This is the only branch that fills the Grafcet list. Every other payload type
                // feeds the IL/Ladder list.
                var mastGrafcetPouCopyPaste = ClipboardHelper.GetCloneXmlDataFromClipboard<MastGrafcetPouCopyPaste>();
                mastGrafcetPouCopyPaste.SanitizeBeforePasting();
                pastedGrafcetPous.AddRange(mastGrafcetPouCopyPaste.GrafcetPous);
                programCopyPaste = mastGrafcetPouCopyPaste;
            }

            // These lists receive the copies that are returned to the caller.
            var pasteIlLadderPous = new List<IlLadderPou>();
            var pasteGrafcetPous = new List<GrafcetPou>();

            // The view model wraps the payload's program options and is registered with the
            // payload's future user function blocks before the user is asked anything.
            var programOptionViewModel = new ProgramOptionViewModel(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>(), programCopyPaste, true);
            CopyPasteHelper.RegisterFutureUserFunctionBlocks(programCopyPaste, programOptionViewModel);

            // Only a Yes answer restores the payload's program settings into the project. Any
            // other answer skips that step, but the POUs below are still copied and returned for
            // pasting.
            var question = this.AttachedView.AskUserBeforePaste(programOptionViewModel);
            if (question == QuestionResponses.Yes)
            {
                CopyPasteHelper.RestoreProgramCopyPaste(programCopyPaste, programOptionViewModel);
            }

            // copy the pous for the tree insert
            foreach (var pastedIlLadderPou in pastedIlLadderPous)
            {
                // Each POU is rebuilt through its copy constructor, so the tree insert gets new
                // instances rather than the payload objects.
                pasteIlLadderPous.Add(new IlLadderPou(pastedIlLadderPou));
            }

            // copy the pous for the tree insert
            foreach (var pastedGrafcetPou in pastedGrafcetPous)
            {
                pasteGrafcetPous.Add(new GrafcetPou(pastedGrafcetPou));
            }

            // Item1 carries the IL/Ladder copies and Item2 carries the Grafcet copies; at most one
            // of them is non-empty.
            return new Tuple<List<IlLadderPou>, List<GrafcetPou>>(pasteIlLadderPous, pasteGrafcetPous);
        }

        /// <summary>
        /// Paste copied MAST pous.
        /// </summary>
        /// <param name="index"></param>
        public void PastePousToMast(int index = -1)
        {
            // This returns before any locking or paste mode starts, so there is nothing to undo on
            // this path.
            if (!this.CanPasteToMastPou())
            {
                return;
            }

            //Deactivate the automatic group generation
            ProgramTreeControllerChanges.BeginPastePous(false);
            // This lock is paired with UnlockOperation and EndPastePous at the end of the method,
            // which run whichever branch is taken.
            AsyncHelper.LockOperation();

            var pasteMastPouAction = PreparePasteMastPouAction();
            var pasteIlLadderPous = pasteMastPouAction.Item1;
            var pasteGrafcetPous = pasteMastPouAction.Item2;

            // Only one branch runs. IL/Ladder POUs are checked first.
            if (pasteIlLadderPous.Any())
            {
                var resetIndex = index;

                // The transaction manager stays disabled while each POU is inserted and is
                // re-enabled before the tree is told about the pasted POUs.
                Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
                // The group position is captured before the loop changes index. For example, with
                // index -1 and 5 MAST POUs the group goes to 5, the end; with index 2 it goes to
                // 2.
                var groupIndex = resetIndex != -1 ? resetIndex : CurrentProject.SoftwareConfiguration.MastPous.Count;

                // reset basic information
                var newIlLadderPous = new List<IlLadderPou>();
                IlLadderPou lastIlLadderPouToBeAdded = null;
                foreach (var pasteIlLadderPou in pasteIlLadderPous)
                {
                    // A negative index is passed unchanged for every POU. A non-negative index is
                    // advanced after each insert, so clipboard order is kept: index 2 with three
                    // POUs gives 2, 3 and 4.
                    lastIlLadderPouToBeAdded = this.PasteIlLadderPou(pasteIlLadderPou, index);

                    if (index >= 0)
                    {
                        index++;
                    }

                    newIlLadderPous.Add(lastIlLadderPouToBeAdded);
                }

                Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = true;

                ProgramTreeControllerChanges.PastePous(newIlLadderPous, groupIndex);

                // The list is non-empty here, so the last pasted POU exists. Its controller gets
                // symbols and comments turned on and becomes the selected POU.
                var ctrl = GetPouController(lastIlLadderPouToBeAdded);

                //enable symbols/comments after paste for the first MAST to be pasted
                ctrl.DisplaySymbols = true;
                ctrl.DisplayComments = true;

                //selects a pou
                SelectedPouController = ctrl;

                // Main validation runs after the new POU is selected.
                _programValidationService.RunMainValidation();
            }
            else if (pasteGrafcetPous.Any())
            {
                // This mirrors the IL/Ladder branch, with the same group index rule and index
                // advancing.
                var resetIndex = index;

                Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
                var groupIndex = resetIndex != -1 ? resetIndex : CurrentProject.SoftwareConfiguration.MastPous.Count;

                // reset basic information
                var newGrafcetPous = new List<GrafcetPou>();
                GrafcetPou lastGrafcetPouToBeAdded = null;
                foreach (var pasteGrafcetPou in pasteGrafcetPous)
                {
                    lastGrafcetPouToBeAdded = PasteGrafcetPou(pasteGrafcetPou, index);

                    if (index >= 0)
                    {
                        index++;
                    }

                    newGrafcetPous.Add(lastGrafcetPouToBeAdded);
                }

                Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = true;

                ProgramTreeControllerChanges.PastePous(newGrafcetPous, groupIndex);

                var ctrl = GetPouController(lastGrafcetPouToBeAdded);
                // Display of comments and symbols is switched on for each element controller of
                // the last pasted chart, each treated as an IlLadderController.
                foreach (IlLadderController igrafcetCtrl in ctrl.GrafcetElementControllers)
                {
                    igrafcetCtrl.DisplayComments = true;
                    igrafcetCtrl.DisplaySymbols = true;
                }

                //selects a pou
                SelectedPouController = ctrl;

                // Main validation runs first, then the chart validation of the controller that has
                // just been selected.
                _programValidationService.RunMainValidation();

                //Validate grafcet after the pou has been selected for design
                ctrl.ValidateAllGrafcetController();
            }

            // This runs even when nothing was pasted.
            _programValidationService.ValidateAllGrafcetController();

            // A further chart check runs when the current selection is a Grafcet controller,
            // whichever branch ran.
            if (SelectedPouController is GrafcetController)
            {
                (SelectedPouController as GrafcetController).DoValidateChart();
            }

            // Async operations are unlocked before paste mode ends in the program tree.
            AsyncHelper.UnlockOperation();
            ProgramTreeControllerChanges.EndPastePous();
        }

        /// <summary>
        /// Export all the MAST pous that have been set in the project.
        /// </summary>
        public void ExportAllMastPous()
        {
            // With no controllers there is nothing to export, and no dialog is shown.
            if (PouControllers == null || !PouControllers.Any())
            {
                return;
            }

            // The MAST POU ids are collected once, so the filter below can test membership by id.
            var mastPouIds = CurrentProject.SoftwareConfiguration.MastPous.Select(p => p.Id).ToList();

            // Controllers are kept when they have a POU that is not a Subroutine and whose id is
            // in MAST. They are sorted by the POU's position in the MAST list, so the file follows
            // program order.
            var exportedPouControllers = PouControllers
                .Where(p => p.Pou != null && !(p.Pou is Subroutine) && mastPouIds.Contains(p.Pou.Id))
                .OrderBy(p => CurrentProject.SoftwareConfiguration.MastPous.IndexOf(p.Pou)).ToList();
            // If nothing matches, the user is not asked for a file name.
            if (!exportedPouControllers.Any())
            {
                return;
            }

            // A single POU proposes its own name as the file name. Several POUs pass null.
            var fileName = this.AttachedView.AskExportPouFilename(exportedPouControllers.Count == 1 ? exportedPouControllers[0].Pou.Name : null);

            // An empty or null name, such as after a cancel, ends the export without writing
            // anything.
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            // The MAST payload is built from the project and the ordered controllers, then written
            // to the chosen file.
            var copyPaste = CopyPasteHelper.ExtractMastPouCopyPaste(CurrentProject, exportedPouControllers);
            ImportExportHelper.Export(fileName, copyPaste);
        }

        /// <summary>
        /// Export all selected MAST pous that have been set in the project.
        /// </summary>
        public void ExportSelectedMastPous()
        {
            // With no selection the export does nothing.
            if (SelectedPouControllers == null || !SelectedPouControllers.Any())
            {
                return;
            }

            //Grafcet Export
            if (SelectedPouController.IsGrafcetPou)
            {
                // The branch is chosen by the single current SelectedPouController, not by the
                // whole selection. In this branch only GrafcetController entries survive OfType,
                // so selected IL/Ladder POUs are left out, and the else branch does the reverse.
                var exportedPous = SelectedPouControllers
                .Where(p => p.Pou != null && !(p.Pou is Subroutine))
                .OrderBy(p => CurrentProject.SoftwareConfiguration.MastPous.IndexOf(p.Pou)).ToList();
                var grafcetControllers = exportedPous.OfType<GrafcetController>().ToList();
                // If none of the selected controllers is a Grafcet controller, no dialog is shown
                // and no file is written.
                if (grafcetControllers.Any())
                {
                    // The same naming rule as the full export applies: one POU proposes its name,
                    // several pass null.
                    var fileName = this.AttachedView.AskExportPouFilename(grafcetControllers.Count == 1
                        ? grafcetControllers[0].Pou.Name
                        : null);

                    if (string.IsNullOrEmpty(fileName))
                    {
                        return;
                    }

                    // A Grafcet-specific payload is extracted, so the file holds only charts.
                    var mastGrafcetPouCopyPaste = CopyPasteHelper.ExtractMastGrafcetPouCopyPaste(CurrentProject, grafcetControllers);
                    ImportExportHelper.Export(fileName, mastGrafcetPouCopyPaste);
                }
            }
            else
            {
                // These are the same non-Subroutine filter and MAST ordering as the Grafcet
                // branch.
                var exportedPous = SelectedPouControllers
                .Where(p => p.Pou != null && !(p.Pou is Subroutine))
                .OrderBy(p => CurrentProject.SoftwareConfiguration.MastPous.IndexOf(p.Pou)).ToList();
                // Only IL/Ladder controllers are kept from the filtered selection.
                var ilLadderControllers = exportedPous.OfType<IlLadderController>().ToList();
                if (ilLadderControllers.Any())
                {
                    var fileName = this.AttachedView.AskExportPouFilename(ilLadderControllers.Count == 1
                        ? ilLadderControllers[0].Pou.Name
                        : null);

                    if (string.IsNullOrEmpty(fileName))
                    {
                        return;
                    }

                    // An IL/Ladder-specific payload is extracted, so the file holds only IL/Ladder
                    // POUs.
                    var mastIlLadderPouCopyPaste = CopyPasteHelper.ExtractMastIlLadderPouCopyPaste(CurrentProject, ilLadderControllers);
                    ImportExportHelper.Export(fileName, mastIlLadderPouCopyPaste);
                }
            }
        }

        /// <summary>
        /// Imports the MAST POUs.
        /// </summary>
        public void ImportAllMastPous()
        {
            // The current MAST count is passed as the index, which is the position just after the
            // last MAST POU; for example, with 4 POUs it passes 4.
            ImportSelectedMastPous(CurrentProject.SoftwareConfiguration.MastPous.Count);
        }

        #endregion
    }
}
