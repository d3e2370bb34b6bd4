/*
 * Exports free POUs to a file, imports POU files into the free POU list, unlocks a protected user
 * function, and copies selected user function POUs to the clipboard. Both exports keep only
 * IlLadderController instances, order them by their position in the project's FreePous list, ask
 * the attached view for a file name and hand the extracted copy-paste object to
 * ImportExportHelper. Import runs in two stages: CanImportToFreePou probes and checks the file,
 * then ImportSelectedFreePous pastes its POUs one after another from a start index. The methods
 * share CurrentProject, the POU controller collections, SelectedPouController and AttachedView.
 */
using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramTree;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using Microsoft.Practices.ServiceLocation;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    public partial class ProgramWorkspaceController
    {
        /// <summary>
        /// Performs the export all free pous action.
        /// </summary>
        public void ExportAllFreePous()
        {
            // Nothing happens when there are no POU controllers, so the view is never asked for a
            // file name in that case.
            if (PouControllers != null && PouControllers.Any())
            {
                // The id sequence is lazy, so it is enumerated again for each controller tested by
                // Contains in the filter below.
                var ids = CurrentProject.SoftwareConfiguration.FreePous.Select(p => p.Id);
                // Keeps only controllers whose POU id belongs to a free POU and sorts them by that
                // POU's position in FreePous. The type filter is applied after sorting, so only
                // IlLadderController instances reach the export.
                var controllers =
                    PouControllers.Where(p => p.Pou != null && ids.Contains(p.Pou.Id)).OrderBy(
                        p => CurrentProject.SoftwareConfiguration.FreePous.IndexOf(p.Pou as FreePou)).OfType
                        <IlLadderController>().
                        ToList();

                // When no controller passes the filter, the export is dropped without any prompt.
                if (controllers.Any())
                {
                    // With exactly one POU, its name is offered as the default file name; with
                    // several, null is passed and the view chooses the default.
                    var fileName = AttachedView.AskExportPouFilename(controllers.Count == 1 ? controllers[0].Pou.Name : null);
                    // An empty or null name means the user cancelled, so nothing is written.
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        ImportExportHelper.Export(fileName, CopyPasteHelper.ExtractFreePouCopyPaste(CurrentProject, controllers));
                    }
                }
            }
        }

        /// <summary>
        /// Performs the export selected free pous action.
        /// </summary>
        public void ExportSelectedFreePous()
        {
            if (SelectedPouControllers != null && SelectedPouControllers.Any())
            {
                // As in the export of all POUs, a single selection suggests that POU's name as the
                // file name.
                var fileName = AttachedView.AskExportPouFilename(SelectedPouControllers.Count == 1 ? SelectedPouControllers[0].Pou.Name : null);
                if (!string.IsNullOrEmpty(fileName))
                {
                    // The selection is sorted by position in FreePous, so the file order follows
                    // the project order and not the order of selection. Controllers that are not
                    // IlLadderController instances are dropped before extraction.
                    var exportObject = CopyPasteHelper.ExtractFreePouCopyPaste(CurrentProject,
                        SelectedPouControllers.Where(p => p.Pou != null).OrderBy(
                        p => CurrentProject.SoftwareConfiguration.FreePous.IndexOf(p.Pou as FreePou)).OfType
                        <IlLadderController>().
                        ToList());
                    ImportExportHelper.Export(fileName, exportObject);
                }
            }
        }

        /// <summary>
        /// Performs the import all free pous action.
        /// </summary>
        public void ImportAllFreePous()
        {
            // Passing the current count as the start index appends the imported POUs at the end.
            // For example, with 3 free POUs, two imported POUs are pasted at indexes 3 and 4.
            ImportSelectedFreePous(CurrentProject.SoftwareConfiguration.FreePous.Count);
        }

        /// <summary>
        /// Check if the file is a valid free pou.
        /// </summary>
        /// <param name="fileName">Name of the file to be imported.</param>
        /// <returns>True if its can be imported.</returns>
        private bool CanImportToFreePou(string fileName)
        {
            // Collects every POU the file would add, so that the checks below can count them and
            // scan them before anything is pasted.
            List<IlLadderPou> pouFiles = new List<IlLadderPou>();

            // For pou
            var importState = ImportExportHelper.IsImportAvailable<MastPouCopyPaste>(fileName);
            // The file kinds are probed in a fixed order: mast POU, mast ladder, Grafcet,
            // periodic, event, free POU, user function and user function block. The code moves to
            // the next kind only when the state is WrongType, and any other state shows the
            // generic import error and returns false.
            if (importState == ImportState.Ok)
            {
                // A mast POU file supplies both its first and its last POU lists, and both are
                // added.
                var importObject = ImportExportHelper.Import<MastPouCopyPaste>(fileName);
                pouFiles.AddRange(importObject.FirstPous);
                pouFiles.AddRange(importObject.LastPous);
            }
            else if (importState == ImportState.WrongType)
            {
                // For ladder
                var ladderState = ImportExportHelper.IsImportAvailable<MastIlLadderPouCopyPaste>(fileName);
                if (ladderState == ImportState.Ok)
                {
                    pouFiles.AddRange(ImportExportHelper.Import<MastIlLadderPouCopyPaste>(fileName).Pous);
                }
                else if (ladderState == ImportState.WrongType)
                {
                    // For Grafcet
                    var grafcetState = ImportExportHelper.IsImportAvailable<MastGrafcetPouCopyPaste>(fileName);
                    // A file recognised as Grafcet is refused, and unlike the other refusals no
                    // message is shown.
                    if (grafcetState == ImportState.Ok)
                    {
                        // Not supported.
                        return false;
                    }
                    if (grafcetState == ImportState.WrongType)
                    {
                        // For period
                        var periodState = ImportExportHelper.IsImportAvailable<PeriodicPouCopyPaste>(fileName);
                        if (periodState == ImportState.Ok)
                        {
                            pouFiles.AddRange(ImportExportHelper.Import<PeriodicPouCopyPaste>(fileName).PeriodicPous);
                        }
                        else if (periodState == ImportState.WrongType)
                        {
                            // For event
                            var eventState = ImportExportHelper.IsImportAvailable<EventPouCopyPaste>(fileName);
                            if (eventState == ImportState.Ok)
                            {
                                pouFiles.AddRange(ImportExportHelper.Import<EventPouCopyPaste>(fileName).EventPous);
                            }
                            else if (eventState == ImportState.WrongType)
                            {
                                // For free pou
                                var freePouState = ImportExportHelper.IsImportAvailable<FreePouCopyPaste>(fileName);
                                if (freePouState == ImportState.Ok)
                                {
                                    pouFiles.AddRange(ImportExportHelper.Import<FreePouCopyPaste>(fileName).FreePous);
                                }
                                else if (freePouState == ImportState.WrongType)
                                {
                                    // For user function
                                    var userFunctionpouState =
                                        ImportExportHelper.IsImportAvailable<UserFunctionPouCopyPaste>(fileName);
                                    if (userFunctionpouState == ImportState.Ok)
                                    {
                                        pouFiles.AddRange(ImportExportHelper.Import<UserFunctionPouCopyPaste>(fileName).UserFunctionPous);
                                    }
                                    else if (userFunctionpouState == ImportState.WrongType)
                                    {
                                        // For user function block
                                        var userFunctionBlockpouState =
                                            ImportExportHelper.IsImportAvailable<UserFunctionBlockPouCopyPaste>(fileName);
                                        if (userFunctionBlockpouState == ImportState.Ok)
                                        {
                                            pouFiles.AddRange(
                                                ImportExportHelper.Import<UserFunctionBlockPouCopyPaste>(fileName).
                                                    UserFunctionBlockPous);
                                        }
                                        else
                                        {
                                            // The file matched none of the known kinds, so the
                                            // generic import error is shown.
                                            AttachedView.Display(LocalizationResources.ImportPouErrorMessage, LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
                                            return false;
                                        }
                                    }
                                }
                                else
                                {
                                    AttachedView.Display(LocalizationResources.ImportPouErrorMessage, LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
                                    return false;
                                }
                            }
                            else
                            {
                                AttachedView.Display(LocalizationResources.ImportPouErrorMessage, LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
                                return false;
                            }
                        }
                        else
                        {
                            AttachedView.Display(LocalizationResources.ImportPouErrorMessage, LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
                            return false;
                        }
                    }
                    else
                    {
                        AttachedView.Display(LocalizationResources.ImportPouErrorMessage, LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
                        return false;
                    }
                }
                else
                {
                    AttachedView.Display(LocalizationResources.ImportPouErrorMessage, LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
                    return false;
                }
            }
            else
            {
                AttachedView.Display(LocalizationResources.ImportPouErrorMessage, LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
                return false;
            }
            // A file of a known kind that contains no POUs is refused without a message.
            if (!pouFiles.Any())
            {
                // No pou to import.
                return false;
            }

            // A non-empty message from the rising and falling edge check is shown and stops the
            // import; the check runs over all collected POUs together.
            string errorMsg = GetRisingFallingPasteError(pouFiles);
            if (!string.IsNullOrEmpty(errorMsg) && AttachedView != null)
            {
                AttachedView.Display(errorMsg, LocalizationResources.Error, InformationLevel.Error);

                return false;
            }

            // Counts all subroutines already in the project plus the incoming POUs. For example, 5
            // existing and 3 incoming give 8, which is refused only if it is greater than the
            // limit, so reaching the limit exactly is allowed.
            if (CurrentProject.SoftwareConfiguration.AllSubroutines.Count() + pouFiles.Count() >
                PlcObjectLimitationConstants.SubroutineLimitation)
            {
                AttachedView.Display(
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, LocalizationResources.PasteImpossibleTooMuchSubroutines,
                                  PlcObjectLimitationConstants.SubroutineLimitation),
                    LocalizationResources.Error, InformationLevel.Error);
                return false;
            }

            // Only after every check has passed may the caller start changing the project.
            return true;
        }

        /// <summary>
        /// Perform the import selected free pous action.
        /// </summary>
        /// <param name="index">The index.</param>
        public void ImportSelectedFreePous(int index = -1)
        {
            // The file is chosen before any lock or tree change is made, so cancelling here leaves
            // no state to undo.
            string fileName = AttachedView.AskImportFilename();
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            // On refusal the validation has already shown any message the user needs, so this
            // method just returns.
            if (!CanImportToFreePou(fileName))
            {
                return;
            }

            IlLadderController freePouController;
            // BeginImportPous and LockOperation are matched by UnlockOperation and EndImportPous
            // at the end, in reverse order, also when an exception occurs.
            ProgramTreeControllerChanges.BeginImportPous(true);
            AsyncHelper.LockOperation();
            try
            {
            // The file is read again, this time as POUs typed as FreePou, after CanImportToFreePou
            // has accepted it.
            var freePous = this.PrepareImportIlLadderPou<FreePou>(fileName);
            // if index == -1, this is an import of one free pou.
            if (index == -1)
            {
                // For a single import, the start index is the position of the selected POU in
                // FreePous, so the imported POUs are pasted starting at that position.
                index = CurrentProject.SoftwareConfiguration.FreePous.IndexOf(SelectedPouController.Pou as FreePou);
            }
            // The start index is kept because the index below is advanced once per pasted POU and
            // the tree needs the original position.
            var initialIndex = index;
            // Transactions are turned off while each unit is pasted, so the pastes are not
            // recorded one by one. They are turned back on afterwards, also when an exception
            // occurs.
            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
            List<FreePou> pous = new List<FreePou>();
            FreePou pou = null;
            foreach (var pouObject in freePous)
            {
                // Each POU is pasted at the current index, which then moves up by one. Starting at
                // 2, three POUs are passed indexes 2, 3 and 4, keeping the file's order.
                pou = this.PasteIlLadderPou(pouObject, index);
                index++;
                pous.Add(pou);
            }
            // Transactions are turned back on before the tree is told about the import; the
            // finally block sets the flag again in case an exception was thrown before this line.
            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = true;
            // The tree receives the whole list together with the start index in a single call.
            ProgramTreeControllerChanges.ImportPous(pous, initialIndex);
            // The pou variable holds the last pasted POU, so its controller is the one selected
            // and shown with symbols and comments.
            freePouController = GetPouController(pou);
            freePouController.DisplaySymbols = true;
            freePouController.DisplayComments = true;
            SelectedPouController = freePouController;
            // Validation runs once, after all POUs are in place, and not after each paste.
            ProgramValidationService.RunMainValidation();
            }
            finally
            {
                // Unlocking happens before EndImportPous, which is the reverse of the order in
                // which they were started.
                ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = true;
                AsyncHelper.UnlockOperation();
                ProgramTreeControllerChanges.EndImportPous();
            }
        }

        /// <summary>
        /// Unlock user function.
        /// </summary>
        public void UnlockUserFunctionExecute()
        {
            // Nothing happens when there is no selection, or when the selected controller is not a
            // user function controller whose POU is protected.
            if (SelectedPouController != null)
            {
                {
                    var uf = SelectedPouController as UserFunctionPouController;
                    if ((uf != null) && (uf.Pou.IsProtected))
                    {
                        //Ask for the password
                        if (!AttachedView.AskPassword(PasswordType.UserFunction,
                                                 (password => string.Equals(password, uf.Pou.Password))))
                        {
                            return;
                        }

                        // Unlock is reached only after the password has been accepted.
                        uf.Pou.Unlock();
                    }
                }
            }
        }

        /// <summary>
        /// Check unlock function can execute.
        /// </summary>
        /// <returns>True if the function can be unlocked.</returns>
        public bool UnlockUserFunctionCanExecute()
        {
            // The command is always enabled; UnlockUserFunctionExecute performs the selection and
            // protection checks itself.
            return true;
        }

        /// <summary>
        /// Adds the new user function pou execute.
        /// </summary>
        public void AddNewUserFunctionPouExecute()
        {
            // The new user function is created as a Ld POU, and -1 is passed as the position
            // argument.
            AddNewUserFunctionPou(LanguageType.Ld, -1);
        }

        /// <summary>
        /// Copies the selected user function pous.
        /// </summary>
        public void CopySelectedUserFunctionPous()
        {
            if (SelectedPouControllers != null && SelectedPouControllers.Any())
            {
                // The selected POUs are sorted by their position in UserFunctionPous, and only
                // IlLadderController instances are extracted.
                UserFunctionPouCopyPaste clipboardData = CopyPasteHelper.ExtractUserFunctionPouCopyPaste(CurrentProject,
                        SelectedPouControllers.Where(p => p.Pou != null).OrderBy(
                        p => CurrentProject.SoftwareConfiguration.UserFunctionPous.IndexOf(p.Pou as UserFunctionPou)).OfType
                        <IlLadderController>().
                        ToList());

                // The clipboard receives the data as XML, with null passed as the second argument.
                ClipboardHelper.SetXmlDataToClipboard(clipboardData, null);
            }
        }
    }
}
