/*
 * Exports user function POUs to a file, imports them back, copies user function block POUs to the
 * clipboard, pastes them, and adds a new user function block POU. Export and copy order the chosen
 * controllers by their POU's position in the project list, keep only IL/Ladder controllers and
 * hand them to CopyPasteHelper. Import and paste first run a check that can reject the data with a
 * message. If it passes, they lock operations, disable validation and the transaction manager, and
 * bracket the per-POU pastes with the Prepare/Finalize adding calls. Afterwards they regenerate
 * the program tree, restore the validation setting, select the last added POU and run validation.
 */
#region using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramTree;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo
    {
        #region methods

        /// <summary>
        /// Does nothing when there are no POU controllers; otherwise only controllers whose POU id
        /// appears in the project's user function list are exported.
        /// </summary>
        public void ExportAllUserFunctionPous()
        {
            if (PouControllers != null && PouControllers.Any())
            {
                // This is a deferred query, so the Contains call below enumerates the project's
                // user function POUs again for each controller.
                var userFunctionPouIds = CurrentProject.SoftwareConfiguration.UserFunctionPous.Select(p => p.Id);
                var controllers =
                    PouControllers.Where(p => p.Pou != null && userFunctionPouIds.Contains(p.Pou.Id));
                // Sorting by position in the project list keeps the file in project order. OfType
                // drops controllers of other kinds after sorting, and ToList fixes the result so
                // that Count and [0] below read the same set.
                var ilLadderControllers =
                    controllers.OrderBy(
                        p => CurrentProject.SoftwareConfiguration.UserFunctionPous.IndexOf(p.Pou as UserFunctionPou))
                               .OfType<IlLadderController>()
                               .ToList();
                if (ilLadderControllers.Any())
                {
                    // With exactly one POU its name is the suggested file name; with two or more,
                    // null is passed, so the view chooses the default.
                    string fileName =
                        AttachedView.AskExportPouFilename(ilLadderControllers.Count == 1
                                                              ? ilLadderControllers[0].Pou.Name
                                                              : null);
                    // A null or empty name means the dialog was cancelled, and nothing is written.
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        ImportExportHelper.Export(fileName,
                                                  CopyPasteHelper.ExtractUserFunctionPouCopyPaste(CurrentProject,
                                                                                                  ilLadderControllers));
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the export of all POUs, this does not filter by the user function list, and it
        /// shows a global variable warning before asking for a file name.
        /// </summary>
        public void ExportSelectedUserFunctionPous()
        {
            if (SelectedPouControllers != null && SelectedPouControllers.Any())
            {
                // Collection IndexOf returns -1 for a POU that is not in the user function list,
                // so such controllers sort ahead of the listed ones. OfType then keeps only
                // IL/Ladder controllers.
                UserFunctionPouCopyPaste userFunctionPouCopyPaste =
                    CopyPasteHelper.ExtractUserFunctionPouCopyPaste(CurrentProject,
                                                                    SelectedPouControllers.Where(
                                                                        p => p.Pou != null)
                                                                                          .OrderBy(
                                                                                              p =>
                                                                                              CurrentProject.SoftwareConfiguration.UserFunctionPous.IndexOf(p.Pou as UserFunctionPou))
                                                                                          .OfType<IlLadderController>()
                                                                                          .ToList());

                // The warning is shown before the file dialog, so it appears even if the user then
                // cancels.
                AttachedView.ShowUdfGlobalVariableWarning(userFunctionPouCopyPaste.UserFunctionPous);
                // The default name is based on the count of the whole selection, not of the
                // filtered list. One selected controller suggests its POU name; otherwise the
                // localized default export name is used.
                string fileName =
                    AttachedView.AskExportPouFilename(SelectedPouControllers.Count == 1
                                                          ? SelectedPouControllers[0].Pou.Name
                                                          : global::JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.ExportUdfDefaultFileName);
                if (!string.IsNullOrEmpty(fileName))
                {
                    ImportExportHelper.Export(fileName,
                                              userFunctionPouCopyPaste);
                }
            }
        }
        
        /// <summary>
        /// Passing the current count as the index places the imported POUs after all existing ones
        /// instead of at the selection. For example, with 4 existing POUs they land at 4, 5 and so
        /// on.
        /// </summary>
        public void ImportAllUserFunctionPous()
        {
            ImportSelectedUserFunctionPous(CurrentProject.SoftwareConfiguration.UserFunctionPous.Count);
        }
        
        /// <summary>
        /// Check if the file content can be imported in an user function pou
        /// </summary>
        /// <param name="fileName">The file to check</param>
        /// <returns>True if all conditions are respected.</returns>
        private bool CanImportToUserFunctionPou(string fileName)
        {
            // Collects the POUs the file would add. The file is read here for checking and read
            // again by PrepareImportIlLadderPou during the import.
            List<IlLadderPou> ilLadderPous = new List<IlLadderPou>();

            // Any state other than Ok shows the generic import error and rejects the file.
            ImportState importState = ImportExportHelper.IsImportAvailable<UserFunctionPouCopyPaste>(fileName);
            if (importState == ImportState.Ok)
            {
                UserFunctionPouCopyPaste clipboardContent = ImportExportHelper.Import<UserFunctionPouCopyPaste>(fileName);
                // Sanitizing happens before the POUs are counted and checked, so the checks see
                // the same content that will be pasted.
                clipboardContent.SanitizeBeforePasting();
                ilLadderPous.AddRange(clipboardContent.UserFunctionPous);
            }
            else
            {
                AttachedView.Display(LocalizationResources.ImportPouErrorMessage, 
                    LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
                return false;
            }

            // A valid file holding no POUs is rejected without a message.
            if (!ilLadderPous.Any())
            {
                return false;
            }

            // A non-empty message from the rising/falling check rejects the import. The message is
            // only displayed when a view is attached.
            string errorMessage = GetRisingFallingPasteError(ilLadderPous);
            if ( !string.IsNullOrEmpty(errorMessage) && AttachedView != null)
            {
                AttachedView.Display(
                                         errorMessage , 
                                         LocalizationResources.Error,
                                         InformationLevel.Error);
                return false;
            }

            ObservableCollection<UserFunctionPou> currentProjectPous = CurrentProject.SoftwareConfiguration.UserFunctionPous;

            // Only a total above the limit is refused, so reaching the limit exactly is allowed.
            // For example, with a limit L and L-2 existing POUs, importing 2 passes and importing
            // 3 fails.
            if (currentProjectPous.Count() + ilLadderPous.Count() > PlcObjectLimitationConstants.UserFunctionPouLimitation)
            {
                AttachedView.Display(
                    string.Format(CultureInfo.CurrentCulture, LocalizationResources.PasteImpossibleTooMuchUserFunctions, PlcObjectLimitationConstants.UserFunctionPouLimitation),
                    LocalizationResources.Error,
                    InformationLevel.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Import user functions from a file
        /// </summary>
        public void ImportSelectedUserFunctionPous(int index=-1)
        {
            // Returning here, before any tree or lock call, leaves the workspace untouched on
            // cancel.
            string fileName = AttachedView.AskImportFilename();
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }           

            // The check runs before BeginImportPous, so a rejected file needs no matching
            // EndImportPous.
            if (!CanImportToUserFunctionPou(fileName))
            {
                return;
            }
            
            //// Prevent tree selection to change & update
            ProgramTreeControllerChanges.BeginImportPous(false);

            // Paired with UnlockOperation in the finally block, so the lock is released even if
            // the import throws.
            AsyncHelper.LockOperation();
            try
            {
            // Reads the file a second time and returns its POUs typed as user function POUs.
            List<UserFunctionPou> ilLadderPous = PrepareImportIlLadderPou<UserFunctionPou>(fileName);

            // With no index given, the insert position is the selected POU's place in the user
            // function list. If that POU is not a user function, the as cast yields null and
            // IndexOf gives -1, so -1 is kept.
            if (index == -1)
            {
                index = CurrentProject.SoftwareConfiguration.UserFunctionPous.IndexOf(SelectedPouController.Pou as UserFunctionPou);
            }

            // The user's own setting is saved so it can be restored afterwards. Validation stays
            // off while the POUs are inserted one by one.
            bool userValidationDisableStatus = _programValidationService.DisableValidation;
            _programValidationService.DisableValidation = true;
            // realIndex keeps the starting position because index is advanced inside the loop. The
            // Prepare/Finalize calls and the tree regeneration need the start.
            int realIndex = index;
            var transactionManager = ServiceLocator.Current.GetInstance<ITransactionManager>();
            // Turned back on after the loop and again in the finally block, so an exception cannot
            // leave it disabled.
            transactionManager.IsEnable = false;
            // Prepare and Finalize receive the same start and count, bracketing the whole batch.
            PrepareUserFunctionPouAdding(realIndex, ilLadderPous.Count);
            var pastedPous = new List<UserFunctionPou>();
            UserFunctionPou lastAddedItem = null;
            foreach (var ilLadderPou in ilLadderPous)
            {
                lastAddedItem = this.PasteIlLadderPou(ilLadderPou, index);
                // Only a real position advances. Starting at 2 with three POUs gives 2, 3, 4,
                // while -1 is passed unchanged to every paste.
                if (index >= 0)
                {
                    index++;
                }
                // The list keeps paste order so the tree can be rebuilt with all new POUs at once.
                pastedPous.Add(lastAddedItem);
            }
            FinalizeUserFunctionPouAdding(realIndex, ilLadderPous.Count);
            transactionManager.IsEnable = true;
            
            //// Regenerate all
            ProgramTreeControllerChanges.ImportPous(pastedPous, realIndex);

            // The saved setting is restored before the selection changes and before the final
            // validation runs.
            _programValidationService.DisableValidation = userValidationDisableStatus;
            // The last pasted POU's controller is shown with symbols and comments and becomes the
            // selection.
            PouController lastPouController = GetPouController(lastAddedItem);
            lastPouController.DisplaySymbols = true;
            lastPouController.DisplayComments = true;
            SelectedPouController = lastPouController;
            // Cached instruction decompositions are cleared before the main validation runs over
            // the enlarged program.
            ServiceLocator.Current.GetInstance<IInstructionParserEngine>().ClearAllDecomposition();

            _programValidationService.RunMainValidation();
            }
            finally
            {
                // Whether or not the import threw, this block re-enables transactions, releases
                // the lock and ends the tree's import mode started above.
                ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = true;
                AsyncHelper.UnlockOperation();

                //// Restore tree selection management
                ProgramTreeControllerChanges.EndImportPous();
            }
        }

        
        /// <summary>
        /// Add all selected user function block pous in clipboard
        /// </summary>
        public void CopySelectedUserFunctionBlockPous()
        {
            // POUs are ordered by their position in the project's user function block list, and
            // only IL/Ladder controllers are kept before the XML goes to the clipboard.
            if (SelectedPouControllers != null && SelectedPouControllers.Any())
            {
                UserFunctionBlockPouCopyPaste userFunctionBlockPouCopyPaste = CopyPasteHelper.ExtractUserFunctionBlockCopyPaste(CurrentProject,
                                                                                                                                SelectedPouControllers.Where(
                                                                                                                                    p => p.Pou != null)
                                                                                                                                        .OrderBy(
                                                                                                                                            p =>
                                                                                                                                            CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.IndexOf(p.Pou as UserFunctionBlockPou))
                                                                                                                                        .OfType<IlLadderController>()
                                                                                                                                        .ToList());
                // The second argument is passed as null.
                ClipboardHelper.SetXmlDataToClipboard(userFunctionBlockPouCopyPaste, null);
            }
        }

        /// <summary>
        /// Check if the clipboard content can be pasted in an user function block pou
        /// </summary>
        /// <returns>True if all conditions are respected.</returns>
        private bool CanPasteToUserFunctionBlockPou()
        {
            // Clipboard data of any other type leaves the list empty, so the paste is refused
            // without a message.
            Type dataType = ClipboardHelper.GetClipboardType();
            var ilLadderPous = new List<IlLadderPou>();

            if (dataType == typeof(UserFunctionBlockPouCopyPaste))
            {
                var clipboardContent = ClipboardHelper.GetXmlDataFromClipboard<UserFunctionBlockPouCopyPaste>();
                ilLadderPous.AddRange(clipboardContent.UserFunctionBlockPous);
            }

            if (!ilLadderPous.Any())
            {
                return false;
            }

            // The rising/falling check mirrors the import check, but the message is displayed
            // without testing whether a view is attached.
            string errorMessage = GetRisingFallingPasteError(ilLadderPous);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                AttachedView.Display(
                    errorMessage,
                    LocalizationResources.Error,
                    InformationLevel.Error);
                return false;
            }

            ObservableCollection<UserFunctionBlockPou> currentProjectPous = CurrentProject.SoftwareConfiguration.UserFunctionBlockPous;

            // Uses the same rule as for user functions: only a total strictly above the block
            // limit is refused.
            if ( 
                currentProjectPous.Count() + ilLadderPous.Count() > PlcObjectLimitationConstants.UserFunctionBlockPouLimitation)
            {
                AttachedView.Display(
                    string.Format(CultureInfo.CurrentCulture, LocalizationResources.PasteImpossibleTooMuchUserFunctionBlocks, PlcObjectLimitationConstants.UserFunctionBlockPouLimitation),
                    LocalizationResources.Error,
                    InformationLevel.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Paste user function blocks from the clipboard
        /// </summary>
        public void PastePousToUserFunctionBlockPou(int index=-1)
        {
            
            // Runs the same sequence as the user function import, but the source is the clipboard
            // and there is no try/finally around the steps.
            if (!CanPasteToUserFunctionBlockPou())
            {
                return;
            }

            //// Prevent tree selection to change & update
            ProgramTreeControllerChanges.BeginPastePous(false);

            AsyncHelper.LockOperation();

            // Reads the clipboard again and returns the POUs typed as user function blocks.
            List<UserFunctionBlockPou> ilLadderPous = PreparePasteIlLadderPouAction<UserFunctionBlockPou>();

            bool userValidationDisableStatus = _programValidationService.DisableValidation;
            _programValidationService.DisableValidation = true;
            int realIndex = index;
            var transactionManager = ServiceLocator.Current.GetInstance<ITransactionManager>();
            transactionManager.IsEnable = false;
            PrepareUserFunctionBlockPouAdding(realIndex, ilLadderPous.Count);
            // The tree needs a concrete position. -1 becomes the block count taken before pasting,
            // where the first appended POU will land. For example, with 5 existing blocks the tree
            // index is 5.
            int indexForTreeProgramRegeneration = realIndex != -1 ? realIndex : CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Count;
            var pastedPous = new List<UserFunctionBlockPou>();
            UserFunctionBlockPou lastAddedItem = null;
            // Delayed user function block actions are initialized before the first paste and
            // executed after the last, bracketing every paste in the batch.
            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.InitializeDelayedUserFunctionBlockActions();
            foreach (var ilLadderPou in ilLadderPous)
            {
                // Advances the same way as the import loop: a non-negative start increases by one
                // per POU, and -1 stays -1.
                lastAddedItem = this.PasteIlLadderPou(ilLadderPou, index);
                if (index >= 0)
                {
                    index++;
                }
                pastedPous.Add(lastAddedItem);
            }
            // Executed before FinalizeUserFunctionBlockPouAdding, matching the order used when
            // adding a single new block below.
            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.ExecuteDelayedUserFunctionBlockActions();
            FinalizeUserFunctionBlockPouAdding(realIndex, ilLadderPous.Count);
            transactionManager.IsEnable = true;
            
            //// Regenerate all
            ProgramTreeControllerChanges.PastePous(pastedPous, indexForTreeProgramRegeneration);

            // The user's validation setting is restored before the pasted block is selected and
            // the main validation runs.
            _programValidationService.DisableValidation = userValidationDisableStatus;
            PouController lastPouController = GetPouController(lastAddedItem);
            lastPouController.DisplaySymbols = true;
            lastPouController.DisplayComments = true;
            SelectedPouController = lastPouController;
            ProgramValidationService.RunMainValidation();
            AsyncHelper.UnlockOperation();

            //// Restore tree selection management
            ProgramTreeControllerChanges.EndPastePous();
        }

        /// <summary>
        /// Add a new user function block pou for a given language.
        /// </summary>
        /// <param name="language">The pou language.</param>
        /// <param name="index">The index to add the pou (-1 for add to end)</param>
        public void AddNewUserFunctionBlockPou(LanguageType language, int index = -1)
        {
            // Adding one block reuses the batch bracket with a count of 1 and the same
            // delayed-action pair. The transaction manager and validation setting are left as they
            // are.
            AsyncHelper.LockOperation();
            PrepareUserFunctionBlockPouAdding(index, 1);
            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.InitializeDelayedUserFunctionBlockActions();
            // A null first argument is passed along with the language and the index. Here -1 means
            // add at the end, as the parameter documents.
            UserFunctionBlockPou newUserFunctionBlockPou = AddUserFunctionBlockPou(null, language, index);
            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.ExecuteDelayedUserFunctionBlockActions();

            FinalizeUserFunctionBlockPouAdding(index, 1);
            SelectedPouController = GetPouController(newUserFunctionBlockPou);

            // Only the label-or-subroutine and POU-and-rung validations run here, instead of the
            // main validation used after import and paste.
            _programValidationService.ValidationProgram(ValidationTypes.LabelOrSubroutine | ValidationTypes.PouAndRung);

            AsyncHelper.UnlockOperation();
        }

        #endregion
    }
}
