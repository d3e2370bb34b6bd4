/*
 * Handles event POUs and free POUs in the program workspace: deleting them, linking a free POU to
 * an event address and unlinking it again, exporting event POUs to a file, copying free POUs to
 * the clipboard and pasting them back, and creating new free POUs. Each operation changes
 * CurrentProject.SoftwareConfiguration, either directly or through SubroutineHelper. It then
 * reports the change to ProgramTreeControllerChanges so the tree follows, and uses
 * GetPouController to reach the controller of each POU. Rung deletions and pastes run with the
 * transaction manager switched off, and most structural edits finish with a program validation
 * pass.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
    using Helpers;
    using ModuleProgramTree;
    using Program;
    using Program.Pou;
    using Program.Pou.IlLadder;
    using Entities.PLCObjects;
    using Entities.Program;
    using Entities.Program.CopyPaste;
    using Entities.Program.Pou;
    using Entities.Program.Pou.IlLadder;
    using Microsoft.Practices.ServiceLocation;
    using Resources;
    using Services.Program;

    /// <summary>
    /// Manages program Model/View interractions.
    /// </summary>
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController
    {
        #region EventPou

        /// <summary>
        /// Deletes the event pou.
        /// </summary>
        /// <param name="eventPou">the event pou.</param>
        public void DeleteEventPou(EventPou eventPou)
        {
            // Nothing is deleted when no controller is found for the event POU.
            var eventPouController = GetPouController(eventPou);

            if (eventPouController != null)
            {
                // The tree entry is removed first, before the rungs and the linked subroutine are
                // torn down.
                ProgramTreeControllerChanges.RemoveEventPou(eventPou);

                // Delete POU will remove the data from the project, if POU was from copy from project
                // we use a local variable

                var isTransactionEnable = ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable;
                // The earlier IsEnable value is kept and written back after the rungs are gone, so
                // a caller that already had transactions off still has them off.
                ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
                eventPouController.DeleteAllRungs(false); // we don't ask confirmation, the asker is the method DeleteEventPou, we must have asked previously    
                ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = isTransactionEnable;
                
                // Unlinking the event gives back its free POU. Removing that POU from FreePous
                // keeps the deleted event's subroutine from staying in the project as a free POU.
                var orphanSubroutine = SubroutineHelper.RemoveSubroutineLinkedEvent(eventPou);

                CurrentProject.SoftwareConfiguration.FreePous.Remove(orphanSubroutine);
            }
        }

        /// <summary>
        /// Assigns the pou to event.
        /// </summary>
        /// <param name="freePou"></param>
        /// <param name="eventAddress"></param>
        public void AssignPouToEvent(FreePou freePou, string eventAddress)
        {
            // The display flags are read from the free POU's controller now, because after linking
            // the POU is reached through a different controller that must get the same settings.
            var freePouController = GetPouController(freePou);
            bool displayComments = freePouController.DisplayComments;
            bool displaySymbols = freePouController.DisplaySymbols;

            // SubroutineHelper turns the free POU into an event POU bound to eventAddress and
            // returns it. Everything after this works on that returned event POU.
            var eventPou = SubroutineHelper.SetSubroutineLinkedEvent(freePou, eventAddress);
            
            // Validation runs on the changed project before the tree and the selection are
            // updated.
            ProgramValidationService.RunMainValidation();

            // The id belongs to the new event POU, despite the variable name. The tree uses it
            // together with the address to move the entry.
            var freePouId = eventPou.Id;
            ProgramTreeControllerChanges.AssignFreePou(freePouId, eventAddress);

            // Selection is resolved by id, and the controller for the event POU is then fetched to
            // carry over the saved flags.
            SelectedPouController = GetPouController(freePouId);
            var eventPouController = GetPouController(eventPou);

            eventPouController.DisplayComments = displayComments;
            eventPouController.DisplaySymbols = displaySymbols;
        }

        /// <summary>
        /// Unassign the pou to event.
        /// </summary>
        /// <param name="eventPou">the eventPou.</param>
        public void UnassignPouToEvent(EventPou eventPou)
        {
            // This mirrors AssignPouToEvent: the flags are captured from the event POU's
            // controller before the link is removed.
            var eventPouController = GetPouController(eventPou);
            bool displayComments = eventPouController.DisplayComments;
            bool displaySymbols = eventPouController.DisplaySymbols;

            // The free POU returned here is the one that stays in the project after the event link
            // is dropped.
            var linkedFreePou = SubroutineHelper.RemoveSubroutineLinkedEvent(eventPou);

            ProgramValidationService.RunMainValidation();

            var freePouId = linkedFreePou.Id;
            ProgramTreeControllerChanges.UnassignFreePou(freePouId, eventPou.LinkedEvent);

            // The restored free POU becomes the selection and gets the display flags the event POU
            // had.
            SelectedPouController = GetPouController(freePouId);
            var freePouController = GetPouController(linkedFreePou);

            freePouController.DisplayComments = displayComments;
            freePouController.DisplaySymbols = displaySymbols;
        }
        #endregion

        /// <summary>
        /// Export all event pous
        /// </summary>
        public void ExportAllEventPous()
        {
            // When no POU controllers exist, no file dialog is shown.
            if (PouControllers != null && PouControllers.Any())
            {
                var eventPouIds = CurrentProject.SoftwareConfiguration.EventPous.Select(p => p.Id);
                // Only controllers whose POU id is one of the project's event POUs are kept. They
                // are sorted by their position in EventPous, so the file keeps project order.
                var query = PouControllers.Where(p => p.Pou != null && eventPouIds.Contains(p.Pou.Id))
                                          .OrderBy(p => CurrentProject.SoftwareConfiguration.EventPous.IndexOf(p.Pou as EventPou));
                // OfType drops every controller that is not an IlLadderController. Only IL/ladder
                // POUs reach the export.
                IEnumerable<IlLadderController> subroutinesToExportFiltered = query.OfType<IlLadderController>();
                List<IlLadderController> subroutineToExportLdControllerList = subroutinesToExportFiltered.ToList();

                if (subroutineToExportLdControllerList.Any())
                {
                    // A default file name is offered only for a single POU. For example, one
                    // controller named "Ev1" proposes "Ev1", while two or more controllers pass
                    // null.
                    string fileName = AttachedView.AskExportPouFilename(
                        subroutineToExportLdControllerList.Count == 1 ? subroutineToExportLdControllerList[0].Pou.Name : null);

                    // A null or empty name means the dialog gave no file, and nothing is written.
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        var eventPouCopyPaste = CopyPasteHelper.ExtractEventPouCopyPaste(CurrentProject, subroutineToExportLdControllerList);
                        ImportExportHelper.Export(fileName, eventPouCopyPaste);
                    }
                }
            }
        }

        /// <summary>
        /// Export selected event pous
        /// </summary>
        public void ExportSelectedEventPous()
        {
            if (SelectedPouControllers != null && SelectedPouControllers.Any())
            {
                // The file name is asked before filtering, so the single-name suggestion counts
                // every selected controller, including any that OfType drops later.
                var fileName = AttachedView.AskExportPouFilename(
                                            SelectedPouControllers.Count == 1 ? SelectedPouControllers[0].Pou.Name : null);

                if (!string.IsNullOrEmpty(fileName))
                {
                    // Selected controllers are not limited to event POUs here. Only the null-POU
                    // check and the IlLadderController filter apply.
                    var query = SelectedPouControllers.Where(p => p.Pou != null)
                                                      .OrderBy(p => CurrentProject.SoftwareConfiguration.EventPous.IndexOf(p.Pou as EventPou));

                    IEnumerable<IlLadderController> subroutinesToExportFiltered = query.OfType<IlLadderController>();
                    List<IlLadderController> subroutineToExportLdControllerList = subroutinesToExportFiltered.ToList();
                    var eventPouCopyPaste = CopyPasteHelper.ExtractEventPouCopyPaste(CurrentProject, subroutineToExportLdControllerList);
                    ImportExportHelper.Export(fileName, eventPouCopyPaste);
                }
            }
        }

        #region EventPou commands

        /// <summary>
        /// Add new free pou in ladder.
        /// </summary>
        public void AddNewFreePouCommandExecute()
        {
            AddNewFreePou(LanguageType.Ladder);
        }

        #endregion EventPou or FreePou commands end

        #region FreePou commands

        #region Paste

        /// <summary>
        /// Determines whether this instance [can paste to free pou] the specified is controller.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance [can paste to free pou] the specified is controller; otherwise, <c>false</c>.
        /// </returns>
        private bool CanPasteToFreePou()
        {
            // The POUs come from the clipboard content that CopySelectedFreePous placed there.
            var ilLadderPouToPasteList = GetClipboardIlLadderPous();

            if (!ilLadderPouToPasteList.Any())
            {
                // An empty clipboard list throws instead of returning false, so callers must only
                // offer paste when IL/ladder POUs are on the clipboard.
                throw new NotSupportedException("Unable to past FastPou");
            }

            // Any message returned by the rising/falling check blocks the paste and is shown as an
            // error.
            var risingFallingErrorMessage = GetRisingFallingPasteError(ilLadderPouToPasteList);

            if (!string.IsNullOrEmpty(risingFallingErrorMessage))
            {
                AttachedView.Display(risingFallingErrorMessage, LocalizationResources.Error, InformationLevel.Error);
                return false;
            }

            // Existing and pasted subroutines together must stay within the limit. With a limit of
            // 10 and 8 existing, pasting 3 gives 11 and is refused, while pasting 2 gives exactly
            // 10 and is allowed.
            if (CurrentProject.SoftwareConfiguration.AllSubroutines.Count()
                + ilLadderPouToPasteList.Count() >
                PlcObjectLimitationConstants.SubroutineLimitation)
            {
                AttachedView.Display(string.Format(CultureInfo.CurrentCulture, LocalizationResources.PasteImpossibleTooMuchSubroutines, PlcObjectLimitationConstants.SubroutineLimitation), LocalizationResources.Error, InformationLevel.Error);
                return false;
            }

            return true;
        }

        public void PastePousToFree(int index = -1)
        {
            // A refused paste returns before the tree paste bracket and the operation lock are
            // opened, so neither needs closing here.
            if (!CanPasteToFreePou())
            {
                return;
            }

            // BeginPastePous and LockOperation are matched by EndPastePous and UnlockOperation at
            // the end of this method.
            ProgramTreeControllerChanges.BeginPastePous(true);
            AsyncHelper.LockOperation();

            var ilLadderPouToPasteList = PreparePasteIlLadderPouAction<FreePou>();

            var subroutineIndex = index;

            // Transactions are off while the POUs are inserted, and afterwards they are set to
            // true rather than back to their earlier value.
            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;

            // Paste strategy
            var pasteIndex = subroutineIndex != -1 ? subroutineIndex : CurrentProject.SoftwareConfiguration.FreePous.Count;

            var freePouList = new List<FreePou>();
            
            FreePou ilLadderPou = null;

            foreach (var ilLadderPouControllerToPaste in ilLadderPouToPasteList)
            {
                // A non-negative index moves up after each POU so the pasted block keeps clipboard
                // order. Starting at 2 with three POUs, they land at 2, 3 and 4. With -1, each one
                // is appended.
                ilLadderPou = PasteIlLadderPou(ilLadderPouControllerToPaste, index);

                if (index >= 0)
                {
                    index++;
                }

                freePouList.Add(ilLadderPou);
            }

            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = true;

            ProgramTreeControllerChanges.PastePous(freePouList, pasteIndex);

            // Only the last pasted POU gets the display flags and becomes the selection.
            var pouController = GetPouController(ilLadderPou);
            {
                pouController.DisplaySymbols = true;
                pouController.DisplayComments = true;
            }

            // Select paste event pou
            SelectedPouController = pouController;

            // Validation runs once for the whole paste, after the tree has received all new POUs.
            ProgramValidationService.RunMainValidation();

            // Release wait
            AsyncHelper.UnlockOperation();
            ProgramTreeControllerChanges.EndPastePous();
        }
        #endregion

        #region Copy

        /// <summary>
        /// Copies selected free pous.
        /// </summary>
        public void CopySelectedFreePous()
        {
            if (this.SelectedPouControllers != null && this.SelectedPouControllers.Any())
            {
                // Sorting by position in FreePous makes the clipboard hold the POUs in project
                // order, whatever order they were selected in.
                var query = this.SelectedPouControllers.Where(p => p.Pou != null)
                                                 .OrderBy(p => CurrentProject.SoftwareConfiguration.FreePous.IndexOf(p.Pou as FreePou));

                IEnumerable<IlLadderController> freePousToCopyFiltered = query.OfType<IlLadderController>();
                List<IlLadderController> freePouToCopyControllerList = freePousToCopyFiltered.ToList();
                FreePouCopyPaste freePouCopyPaste = CopyPasteHelper.ExtractFreePouCopyPaste(CurrentProject, freePouToCopyControllerList);
                // The XML written here is read back by GetClipboardIlLadderPous when pasting.
                ClipboardHelper.SetXmlDataToClipboard(freePouCopyPaste);
            }
        }

        #endregion
        
        #endregion

        #region FreePou

        /// <summary>
        /// Adds the new free pou.
        /// </summary>
        /// <param name="languageType">The language type.</param>
        /// <param name="index">The index.</param>
        public void AddNewFreePou(LanguageType languageType, int index = -1)
        {
            // The operation lock stays held through creation, selection and validation.
            AsyncHelper.LockOperation();

            // Passing null makes AddFreePou build a new POU with a default name and one initial
            // rung.
            var newFreePou = AddFreePou(null, languageType, index);
            SelectedPouController = GetPouController(newFreePou);

            // Only the label/subroutine and POU/rung validations run here, not the main validation
            // used by assign and paste.
            _programValidationService.ValidationProgram(ValidationTypes.LabelOrSubroutine | ValidationTypes.PouAndRung);

            // Release wait
            AsyncHelper.UnlockOperation();
        }

        /// <summary>
        /// Adds the free pou.
        /// </summary>
        /// <param name="freePou">The free pou.</param>
        /// <param name="languageType">The language type.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public FreePou AddFreePou(FreePou freePou, LanguageType languageType, int index = -1)
        {
            // BeginAddFreePou is matched by EndAddFreePou just before the return.
            ProgramTreeControllerChanges.BeginAddFreePou();

            bool addRung = false;

            if (freePou == null)
            {
                // A new POU takes the next default name, the first free SR number and the ladder
                // column count stored in user data.
                var freePouDefaultName = SubroutineHelper.GetNextFreePouDefaultName(CurrentProject);
                var freePouNumber = SubroutineHelper.GetFirstAvailableSrNumber();
                freePou = new FreePou(freePouNumber) { LanguageType = languageType, Name = freePouDefaultName, ColumnCount = UserDataHelper.RetrieveLadderColumnCount() };
                // A negative index appends to FreePous. Any other index inserts at that position,
                // and the tree is told the same index.
                if (index < 0)
                {
                    CurrentProject.SoftwareConfiguration.FreePous.Add(freePou);
                }
                else
                {
                    CurrentProject.SoftwareConfiguration.FreePous.Insert(index, freePou);
                }

                ProgramTreeControllerChanges.AddFreePou(freePou, index);
                // Only newly created POUs get a first rung. A POU passed in, such as a pasted one,
                // keeps the rungs it already has.
                addRung = true;
            }
            else
            {
                if (index < 0)
                {
                    CurrentProject.SoftwareConfiguration.FreePous.Add(freePou);
                }
                else
                {
                    CurrentProject.SoftwareConfiguration.FreePous.Insert(index, freePou);
                }

                ProgramTreeControllerChanges.AddFreePou(freePou, index);
            }

            // Update controller window display, only when the pou is added and isn't a copy from another project
            var newPouController = GetPouController(freePou);
            // The display flags are turned on only when the project is not loading.
            if (!_isProjectLoading)
            {
                newPouController.DisplaySymbols = true;
                newPouController.DisplayComments = true;
            }

            if (addRung)
            {
                // Despite its name, the saved value is the DisableValidation flag. Validation is
                // switched off while the first rung is added, and the earlier setting is then
                // restored.
                var isPreviousValidationEnable = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
                ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;
                AddRung(freePou.Id);
                ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = isPreviousValidationEnable;
            }

            // Rung positions are refreshed after the add, including any rungs the POU brought with
            // it.
            foreach (var rung in newPouController.Rungs)
            {
                rung.UpdatePositionInPou();
            }

            ProgramTreeControllerChanges.EndAddFreePou();

            return freePou;
        }

        /// <summary>
        /// Delete FreePou.
        /// </summary>
        /// <param name="freePou">The free pou.</param>
        public void DeleteFreePou(FreePou freePou)
        {
            // Deletion follows the same order as DeleteEventPou: tree removal, then rung deletion
            // without confirmation and with transactions off, then removal from FreePous.
            var freePouController = GetPouController(freePou);
            // The deletion is skipped when the pou has no controller.
            if (freePouController != null)
            {
                ProgramTreeControllerChanges.RemoveFreePou(freePou);

                var isTransactionEnable = ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable;
                ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
                freePouController.DeleteAllRungs(false);
                ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = isTransactionEnable;

                // Delete POU will remove the data from the project, if POU was from copy from project
                // we use a local variable
                CurrentProject.SoftwareConfiguration.FreePous.Remove(freePou);
            }
        }
        
        #endregion FreePou
    }
}
