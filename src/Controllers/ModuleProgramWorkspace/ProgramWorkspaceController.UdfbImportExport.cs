/*
 * Exports user function block (UDFB) POUs to a file and imports them back. It also keeps the main
 * task's template-initialization rung in step with whether any UDFB uses template function blocks.
 * Both export paths collect IlLadderController instances, order them by their POU's position in
 * the project's UDFB list, ask the view for a file name, and write a copy-paste container built by
 * CopyPasteHelper. Import first runs CanImportToUserFunctionBlockPou, then pastes each POU at
 * consecutive indexes. During the paste, validation, transactions and async operations are
 * suspended. The finally block re-enables transactions, unlocks async operations and ends the tree
 * import.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramTree;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Common.CommonUtility;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Services.ProductVersionProviderService;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using CommonResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController
    {       	
        /// <summary>
        /// Exports every UDFB that has an open controller, or does nothing when there are no
        /// controllers, none match, or no file name is returned.
        /// </summary>
        public void ExportAllUserFunctionBlockPous()
        {
            if (PouControllers != null && PouControllers.Any())
            {
                // Deferred query: it is re-enumerated inside the Where below for each controller,
                // so it always reflects the project's current UDFB list.
                var userFunctionBlockIds = CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Select(p => p.Id);

                // Keeps only controllers whose POU id is a UDFB, sorts them by that UDFB's index
                // in the project list, and then drops any controller that is not an
                // IlLadderController.
                var udfbCtrls = PouControllers.Where(p => p.Pou != null && userFunctionBlockIds.Contains(p.Pou.Id))
                                              .OrderBy(p => CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.IndexOf((p as PouController).Pou as UserFunctionBlockPou))
                                              .OfType<IlLadderController>().ToList();

                if (udfbCtrls.Any())
                {
                    var udfbPou = udfbCtrls[0].Pou as UserFunctionBlockPou;
                    // A default file name is offered only when exactly one UDFB is exported; with
                    // two or more, null is passed and the view picks its own.
                    string defaultUdfbName = udfbCtrls.Count == 1 && udfbPou != null ? (udfbPou).Name : null;
                    var fileName = AttachedView.AskExportPouFilename(defaultUdfbName);

                    // A null or empty name ends the export without writing anything.
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        var ccp = CopyPasteHelper.ExtractUserFunctionBlockCopyPaste(CurrentProject, udfbCtrls);

                        ImportExportHelper.Export(fileName, ccp);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the export-all path, selected controllers are not filtered by UDFB id: any
        /// selected controller with a POU is kept. A POU that is not a UserFunctionBlockPou casts
        /// to null, which the list does not hold, so it gets index -1 and sorts first.
        /// </summary>
        public void ExportSelectedUserFunctionBlockPous()
        {
            if (SelectedPouControllers != null && SelectedPouControllers.Any())
            {
                var udfbCtrls = SelectedPouControllers.Where(p => p.Pou != null)
                                                      .OrderBy(p => CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.IndexOf(p.Pou as UserFunctionBlockPou))
                                                      .OfType<IlLadderController>().ToList();

                var ccp = CopyPasteHelper.ExtractUserFunctionBlockCopyPaste(CurrentProject, udfbCtrls);

                // The global-variable warning is shown before the file name is asked, so it
                // appears even if no file is then chosen.
                AttachedView.ShowUdfbGlobalVariableWarning(ccp.UserFunctionBlockPous);

                var udfbPou = SelectedPouControllers[0].Pou as UserFunctionBlockPou;
                // Falls back to the localized default export name when several controllers are
                // selected or the first one's POU is not a UDFB.
                string defaultUdfbName = SelectedPouControllers.Count == 1 && udfbPou != null ? (udfbPou).Name : CommonResources.LocalizationResources.ExportUdfbDefaultFileName;
                string fileName = AttachedView.AskExportPouFilename(defaultUdfbName);

                if (!string.IsNullOrEmpty(fileName))
                {
                    ImportExportHelper.Export(fileName, ccp);
                }
            }
        }

        public void ImportAllUserFunctionBlockPous()
        {
           // Using Count as the index appends after the existing UDFBs. For example, with 3
           // existing UDFBs, imported POUs land at 3, 4, 5 and so on.
           var lastIndex = CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Count;
           ImportSelectedUserFunctionBlockPous(lastIndex);
        }

        /// <summary>
        /// Returns false, normally after showing an error, when the file cannot be imported, holds
        /// no POUs, fails the rising/falling check, or would exceed the UDFB limit. It returns true
        /// only when all checks pass.
        /// </summary>
        private bool CanImportToUserFunctionBlockPou(string fileName)
        {
            var allIlLadderPous = new List<IlLadderPou>();

            var state = ImportExportHelper.IsImportAvailable<UserFunctionBlockPouCopyPaste>(fileName);

            if (state == ImportState.Ok)
            {
                var ccp = ImportExportHelper.Import<UserFunctionBlockPouCopyPaste>(fileName);

                // Sanitizing first means the checks below count and inspect the POUs as they would
                // actually be pasted.
                ccp.SanitizeBeforePasting();

                allIlLadderPous.AddRange(ccp.UserFunctionBlockPous);
            }
            else
            {
                AttachedView.Display(LocalizationResources.ImportPouErrorMessage, LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
                return false;
            }

            // An empty file is rejected silently, with no message.
            if (!allIlLadderPous.Any())
            {
                return false;
            }

            var pasteError = GetRisingFallingPasteError(allIlLadderPous);

            // The paste error aborts the import only when a view is attached to display it.
            if (!string.IsNullOrEmpty(pasteError) && AttachedView != null)
            {
                AttachedView.Display(pasteError, LocalizationResources.Error, InformationLevel.Error);
                return false;
            }

            var userFunctionBlockPous = CurrentProject.SoftwareConfiguration.UserFunctionBlockPous;
            // Existing plus imported must not exceed the limit. If the limit were 10, 9 existing +
            // 2 imported = 11 is rejected, while 8 + 2 = 10 passes.
            if (userFunctionBlockPous.Count() + allIlLadderPous.Count() > PlcObjectLimitationConstants.UserFunctionBlockPouLimitation)
            {
                // The operation lock is released before the blocking error dialog is shown.
                AsyncHelper.UnlockOperation();
                AttachedView.Display(
                    string.Format(CultureInfo.CurrentCulture, LocalizationResources.PasteImpossibleTooMuchUserFunctionBlocks, PlcObjectLimitationConstants.UserFunctionBlockPouLimitation),
                    LocalizationResources.Error,
                    InformationLevel.Error);
                
                return false;
            }
            return true;
        }

        /// <summary>
        /// An index of -1 means insert at the position of the currently selected UDFB; any other
        /// value is the target index for the first pasted POU.
        /// </summary>
        public void ImportSelectedUserFunctionBlockPous(int index = -1)
        {
            var fileName = AttachedView.AskImportFilename();

            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            if (!CanImportToUserFunctionBlockPou(fileName))
            {
                return;
            }

            var ilLadderPous = PrepareImportIlLadderPou<UserFunctionBlockPou>(fileName);

            // BeginImportPous and LockOperation are paired with EndImportPous and UnlockOperation
            // in the finally block, so they are balanced even if pasting throws.
            ProgramTreeControllerChanges.BeginImportPous(false);
            AsyncHelper.LockOperation();
            try
            {
            AttachedView.ShowUdfbGlobalVariableWarning(ilLadderPous);

            if(index == -1)
            {
                // If the selected POU is not a UDFB this yields -1, and the index then stays -1
                // for every paste because the increment below is skipped for negative values.
                index = CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.IndexOf(SelectedPouController.Pou as UserFunctionBlockPou);
            }
            
            // The previous validation setting is saved so it can be restored once pasting and the
            // tree update are done; validation is kept off while each POU is pasted.
            bool isValidationDisable = _programValidationService.DisableValidation;
            _programValidationService.DisableValidation = true;

            // startIndex keeps the first target position, because index advances during the loop
            // and the prepare, finalize and tree calls all need the original start.
            var startIndex = index;

            // Transactions are switched off for the whole batch paste and switched back on below.
            // The finally block repeats the re-enable so an exception cannot leave them disabled.
            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;

            // Prepare and Finalize are called with the same start index and count, bracketing the
            // pastes.
            PrepareUserFunctionBlockPouAdding(startIndex, ilLadderPous.Count);

            // Async mode is forbidden at this point because we've just preapred udfb adding ie a certain number
            // of event handlers wich requres sometimes a completly up-to-date tree.
            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.InitializeDelayedUserFunctionBlockActions();

            // Each POU is pasted at the current index, which then moves up by one. Starting at 2
            // with three POUs, they land at 2, 3 and 4. ilLadderPou ends up holding the last
            // pasted POU.
            var pastedIlLadderPous = new List<UserFunctionBlockPou>();
            UserFunctionBlockPou ilLadderPou = null;

            foreach (var p in ilLadderPous)
            {
                ilLadderPou = PasteIlLadderPou(p, index);
                if (index >= 0)
                {
                    index++;
                }
                pastedIlLadderPous.Add(ilLadderPou);
            }

            // Delayed UDFB actions queued by the initialization above run only once every POU has
            // been pasted.
            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.ExecuteDelayedUserFunctionBlockActions();

            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = true;

            FinalizeUserFunctionBlockPouAdding(startIndex, ilLadderPous.Count);

            // The tree receives the whole pasted list together with the original start index.
            ProgramTreeControllerChanges.ImportPous(pastedIlLadderPous, startIndex);
            _programValidationService.DisableValidation = isValidationDisable;

            { // begin scope tree changing
                // The controller of the last pasted POU becomes the selection, with symbols and
                // comments shown.
                var ctrl = GetPouController(ilLadderPou);
                ctrl.DisplaySymbols = true;
                ctrl.DisplayComments = true;
                SelectedPouController = ctrl;

                // Cached instruction decompositions are cleared before the full validation, so
                // validation re-parses with the newly pasted UDFBs in place.
                ServiceLocator.Current.GetInstance<IInstructionParserEngine>().ClearAllDecomposition();
                _programValidationService.RunMainValidation();
            } // end scope tree changing
            }
            finally
            {
                // Runs on both success and failure, releasing the transaction, lock and import
                // state taken above.
                ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = true;
                AsyncHelper.UnlockOperation();
                ProgramTreeControllerChanges.EndImportPous();
            }
        }

        /// <summary>
        /// Method called at the load of the application (after the open project by argument or the restore of the last open project)
        /// in order to manage the compatibility with the templates functions blocks.
        /// It checks that the connection is disabled.
        /// If a least one user fonction block is a template functions block,
        /// then the functions blocks to intialize the templates functions blocks must be present in the main task at the beginning otherwise are created.
        /// If no user functions block is a template functions block,
        /// then the rung initializing the templates functions blocks is removed from the main task, and an empty main task is deleted.
        /// </summary>
        public void ManageTempateFunctionBlockInitialization()
        {
            // Nothing is changed while connected.
            if (ApplicationContext.IsConnected)
            {
                return;
            }
            // A UDFB counts as a template when its TemplateFunctionBlocks collection is non-empty.
            bool atLeastOneUdfbIsTemplate = CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Any(u => u.TemplateFunctionBlocks.Any());

            if (atLeastOneUdfbIsTemplate)
            {
                // Only the first IL/Ladder main-task POU is considered.
                var mast = CurrentProject.SoftwareConfiguration.MastPous.OfType<IlLadderPou>().FirstOrDefault();
                if (mast == null)
                {
                // The undo flags are saved, disabled while the main POU is created, and then
                // restored to their previous values. Afterwards the new POU is re-read from the
                // project.
                var isPreviousUndoStackClearingRequired = ServiceLocator.Current.GetInstance<ITransactionManager>().CanClearUndoStack;
                var isPreviousUndoRedoActive = ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable;
                ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
                ServiceLocator.Current.GetInstance<ITransactionManager>().CanClearUndoStack = false;
                AddNewMastPou(LanguageType.Ladder);
                    ServiceLocator.Current.GetInstance<ITransactionManager>().CanClearUndoStack = isPreviousUndoStackClearingRequired;
                    ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = isPreviousUndoRedoActive;
                    mast = CurrentProject.SoftwareConfiguration.MastPous.OfType<IlLadderPou>().FirstOrDefault();
                }

                // If no IlLadderController is open for the main POU, the method leaves everything
                // unchanged.
                var ctrl = _pouControllers.FirstOrDefault(p => p.Pou.Id == mast.Id) as IlLadderController;

                if (ctrl == null)
                {
                    return;
                }

                var firstRung = ctrl.Rungs.FirstOrDefault();

                // Only the first rung is examined. The init rung is added when the main POU has no
                // rungs or its first rung is not the init rung.
                if (firstRung == null || !firstRung.IsInitTemplateFunctionBlocks)
                {
                    ctrl.AddInitTemplateFunctionBlockRung();
                }
            }
            else
            {
                var mast = CurrentProject.SoftwareConfiguration.MastPous.OfType<IlLadderPou>().FirstOrDefault();
                if (mast != null)
                {
                    var ctrl = _pouControllers.FirstOrDefault(p => p.Pou.Id == mast.Id) as IlLadderController;
                    
                    if (ctrl == null)
                    {  
                        return;
                    }
                    var firstRung = ctrl.Rungs.FirstOrDefault();

                    // The init rung is removed only when it is the first rung.
                    if (firstRung != null && firstRung.IsInitTemplateFunctionBlocks)
                    {
                        ctrl.DeleteInitTemplateFunctionBlockRung();
                    }
                    // Any main POU left with no rungs is deleted, including one that was already
                    // empty before this call.
                    if (ctrl.Rungs.Count == 0)
                    {
                        // Same pattern as above: undo recording and stack clearing are suspended
                        // for the deletion and then restored.
                        var isPreviousUndoStackClearingRequired = ServiceLocator.Current.GetInstance<ITransactionManager>().CanClearUndoStack;
                        var isPreviousUndoRedoActive = ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable;
                        ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
                        ServiceLocator.Current.GetInstance<ITransactionManager>().CanClearUndoStack = false;
                        DeleteMastPou(mast);
                        ServiceLocator.Current.GetInstance<ITransactionManager>().CanClearUndoStack = isPreviousUndoStackClearingRequired;
                        ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = isPreviousUndoRedoActive;
                    }
                }
            }
        }

        /// <summary>
        /// Overloads resolve by the argument's compile-time type. Each one looks the controller up
        /// by POU Id through the id-based overload.
        /// </summary>
        public PouController GetPouController(ProgramOrganizationUnits pou)
        {
            return GetPouController(pou.Id);
        }

        /// <summary>
        /// The as-cast returns null when the controller found for this Id is not of the requested
        /// type.
        /// </summary>
        public IlLadderController GetPouController(IlLadderPou pou)
        {
            return GetPouController(pou.Id) as IlLadderController;
        }

        public GrafcetController GetPouController(GrafcetPou pou)
        {
            return GetPouController(pou.Id) as GrafcetController;
        }

        public UserFunctionPouController GetPouController(UserFunctionPou pou)
        {
            return GetPouController(pou.Id) as UserFunctionPouController;
        }

        public UserFunctionBlockPouController GetPouController(UserFunctionBlockPou pou)
        {
            return GetPouController(pou.Id) as UserFunctionBlockPouController;
        }
    }
}
