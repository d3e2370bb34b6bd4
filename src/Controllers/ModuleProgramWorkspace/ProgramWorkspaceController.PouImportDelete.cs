/*
 * Imports IL/Ladder POUs from a file, pastes GRAFCET POUs into the mast list, and deletes POUs of
 * any kind. PrepareImportIlLadderPou probes a fixed chain of copy-paste formats, moving to the
 * next format only when the current one reports WrongType. The first format that reports Ok is
 * imported, sanitized and its POUs gathered; the user is then asked through the attached view
 * before each POU is wrapped into T. PasteGrafcetPou picks a 1-based index, inserts the POU into
 * MastPous and resets the ladder column counts of its steps and transitions. DeletePou dispatches
 * on the runtime type, falls back to a remaining POU for selection and reruns the main validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonControls;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController, INotifyPropertyChanged
    {
        #region Methods

        /// <summary>
        /// Prepares the import.
        /// </summary>
        /// <typeparam name="T">The generic type of IlPou</typeparam>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>List of pous imported with a type T</returns>
        private List<T> PrepareImportIlLadderPou<T>(string fileName) where T : IlLadderPou
        {
            // Gathered as the base IlLadderPou because each format yields a different concrete POU
            // type; every entry is converted to T only at the end.
            var ilLadderPous = new List<IlLadderPou>();

            // Stays null when no format is imported, but it is only read inside the
            // ilLadderPous.Any() branch, so a null never reaches the view model.
            ProgramCopyPaste programCopyPaste = null;

            //Import MastPou
            var freePouImportState = ImportExportHelper.IsImportAvailable<MastPouCopyPaste>(fileName);
            // Any state other than Ok or WrongType ends the probe chain here and leaves the list
            // empty. The same holds at every later level of the chain.
            if (freePouImportState == ImportState.Ok)
            {
                var freePouCopyPaste = ImportExportHelper.Import<MastPouCopyPaste>(fileName);
                // Sanitizing runs before the POU lists are read, so the gathered POUs are the
                // sanitized ones.
                freePouCopyPaste.SanitizeBeforePasting();
                // FirstPous are added before LastPous, so their relative order is kept in the
                // result.
                ilLadderPous.AddRange(freePouCopyPaste.FirstPous);
                ilLadderPous.AddRange(freePouCopyPaste.LastPous);

                programCopyPaste = freePouCopyPaste;
            }
            else if (freePouImportState == ImportState.WrongType)
            {
                //Import MastIlLadderPou
                var mastPouImportState = ImportExportHelper.IsImportAvailable<MastIlLadderPouCopyPaste>(fileName);
                if (mastPouImportState == ImportState.Ok)
                {
                    var mastPouCopyPaste = ImportExportHelper.Import<MastIlLadderPouCopyPaste>(fileName);
                    mastPouCopyPaste.SanitizeBeforePasting();
                    ilLadderPous.AddRange(mastPouCopyPaste.Pous);

                    programCopyPaste = mastPouCopyPaste;
                }
                else if (mastPouImportState == ImportState.WrongType)
                {
                    //Import GRAFCET PoU
                    var grafcetPouImportState = ImportExportHelper.IsImportAvailable<MastGrafcetPouCopyPaste>(fileName);
                    if (grafcetPouImportState == ImportState.Ok)
                    {
                        // A GRAFCET file adds no POU here and only unlocks the operation. The list
                        // stays empty, so no prompt is shown and an empty list is returned.
                        AsyncHelper.UnlockOperation();
                    }
                    else if (grafcetPouImportState == ImportState.WrongType)
                    {
                        //Import PeriodicPou
                        var periodicPouImportState = ImportExportHelper.IsImportAvailable<PeriodicPouCopyPaste>(fileName);
                        if (periodicPouImportState == ImportState.Ok)
                        {
                            var periodicPouCopyPaste = ImportExportHelper.Import<PeriodicPouCopyPaste>(fileName);
                            periodicPouCopyPaste.SanitizeBeforePasting();
                            ilLadderPous.AddRange(periodicPouCopyPaste.PeriodicPous);

                            programCopyPaste = periodicPouCopyPaste;
                        }
                        else if (periodicPouImportState == ImportState.WrongType)
                        {
                            // Import EventPou
                            var eventPouImportState = ImportExportHelper.IsImportAvailable<EventPouCopyPaste>(fileName);
                            if (eventPouImportState == ImportState.Ok)
                            {
                                var eventPouCopyPaste = ImportExportHelper.Import<EventPouCopyPaste>(fileName);
                                eventPouCopyPaste.SanitizeBeforePasting();
                                ilLadderPous.AddRange(eventPouCopyPaste.EventPous);

                                programCopyPaste = eventPouCopyPaste;
                            }
                            else if (eventPouImportState == ImportState.WrongType)
                            {
                                // Import FreePou
                                var freePouState = ImportExportHelper.IsImportAvailable<FreePouCopyPaste>(fileName);
                                if (freePouState == ImportState.Ok)
                                {
                                    var freePouCopyPaste = ImportExportHelper.Import<FreePouCopyPaste>(fileName);
                                    freePouCopyPaste.SanitizeBeforePasting();
                                    ilLadderPous.AddRange(freePouCopyPaste.FreePous);

                                    programCopyPaste = freePouCopyPaste;
                                }
                                else if (freePouState == ImportState.WrongType)
                                {
                                    //Import UserFunctionPou
                                    var userFunctionPouImportState = ImportExportHelper.IsImportAvailable<UserFunctionPouCopyPaste>(fileName);
                                    if (userFunctionPouImportState == ImportState.Ok)
                                    {
                                        var userFunctionPouCopyPaste = ImportExportHelper.Import<UserFunctionPouCopyPaste>(fileName);
                                        userFunctionPouCopyPaste.SanitizeBeforePasting();

                                        // Each UDF whose name fails IsCorrectUdfName gets the next
                                        // default name. ReplaceUdfCall must run before pou.Name is
                                        // overwritten, because it still needs the old name to find
                                        // the calls to rewrite inside the same copy-paste set.
                                        foreach (var pou in userFunctionPouCopyPaste.UserFunctionPous)
                                        {
                                            if (!IsCorrectUdfName(pou, pou.Name, userFunctionPouCopyPaste))
                                            {
                                                var newPouNanme = GetNextUserFunctionPouDefaultName(userFunctionPouCopyPaste);
                                                userFunctionPouCopyPaste.ReplaceUdfCall(pou.Name, newPouNanme);
                                                pou.Name = newPouNanme;
                                            }
                                        }

                                        ilLadderPous.AddRange(userFunctionPouCopyPaste.UserFunctionPous);

                                        programCopyPaste = userFunctionPouCopyPaste;
                                    }
                                    else if (userFunctionPouImportState == ImportState.WrongType)
                                    {
                                        //Import UserFunctionBlockPou
                                        var userFunctionBlockPouImportState = ImportExportHelper.IsImportAvailable<UserFunctionBlockPouCopyPaste>(fileName);
                                        if (userFunctionBlockPouImportState == ImportState.Ok)
                                        {
                                            var userFunctionBlockPouCopyPaste = ImportExportHelper.Import<UserFunctionBlockPouCopyPaste>(fileName);
                                            userFunctionBlockPouCopyPaste.SanitizeBeforePasting();

                                            // Same renaming pass as for UDFs. ReplaceUdfbInstance
                                            // rewrites instances of the old name before the POU
                                            // itself is renamed, so instances and their POU stay
                                            // matched.
                                            foreach (var pou in userFunctionBlockPouCopyPaste.UserFunctionBlockPous)
                                            {
                                                if (!IsCorrectUdfbName(pou, pou.Name, userFunctionBlockPouCopyPaste))
                                                {
                                                    var newPouName = GetNextUserFunctionBlockDefaultName(userFunctionBlockPouCopyPaste);
                                                    userFunctionBlockPouCopyPaste.ReplaceUdfbInstance(pou.Name, newPouName);
                                                    pou.Name = newPouName;
                                                }
                                            }

                                            ilLadderPous.AddRange(userFunctionBlockPouCopyPaste.UserFunctionBlockPous);

                                            programCopyPaste = userFunctionBlockPouCopyPaste;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Returned empty when nothing was imported, so callers get a list rather than null.
            var ladderPous = new List<T>();

            if (ilLadderPous.Any())
            {
                // True when the file held UDFBs but T is not UserFunctionBlockPou, or held UDFs
                // but T is not UserFunctionPou. For example, importing a UDF file with T = FreePou
                // gives true, while the same file with T = UserFunctionPou gives false.
                var isCopyPasteUdfbOrUdf = (programCopyPaste is UserFunctionBlockPouCopyPaste && typeof(T) != typeof(UserFunctionBlockPou)) || (programCopyPaste is UserFunctionPouCopyPaste && typeof(T) != typeof(UserFunctionPou));
                // The project context is taken from the service locator rather than from this
                // controller.
                var programOptionViewModel = new ProgramOptionViewModel(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>(), programCopyPaste, isCopyPasteUdfbOrUdf);

                // The user function blocks about to be imported are registered against the option
                // view model before the user is asked, so the prompt can take them into account.
                CopyPasteHelper.RegisterFutureUserFunctionBlocks(programCopyPaste, programOptionViewModel, ilLadderPous.OfType<UserFunctionBlockPou>());

                // The view decides the answer; the method waits for it before converting anything.
                var importResponse = this.AttachedView.AskUserBeforePaste(programOptionViewModel);

                // Only a No answer triggers RestoreProgramCopyPaste. The POUs are still wrapped
                // and returned whatever the answer is.
                if (importResponse == QuestionResponses.No)
                {
                    CopyPasteHelper.RestoreProgramCopyPaste(programCopyPaste, programOptionViewModel);
                }

                foreach (var ilLadderPou in ilLadderPous)
                {
                    // Activator.CreateInstance needs T to have a public constructor that accepts
                    // the gathered POU; if there is none, it throws MissingMethodException.
                    ladderPous.Add(Activator.CreateInstance(typeof(T), ilLadderPou) as T);
                }
            }
            
            // Holds one T per gathered POU, in gathering order.
            return ladderPous;
        }


        /// <summary>
        /// Pastes the grafcet pou
        /// </summary>
        /// <param name="pastedGrafcetPou">Pasted grafcet pou</param>
        /// <param name="index">Index to set to the pasted grafcet pou. If -1, the pased grafcet's index is computed automatically</param>
        /// <returns>The pasted grafcet pou</returns>
        private GrafcetPou PasteGrafcetPou(GrafcetPou pastedGrafcetPou, int index = -1)
        {
            // PouIndex is 1-based. With no index given, the new POU goes one past the highest
            // existing GRAFCET index; for example, existing indexes 2 and 5 give 6. With no
            // GRAFCET POU at all, GetNextPouIndex supplies the value.
            int maxValue;
            if (index < 0)
            {
                maxValue = CurrentProject.SoftwareConfiguration.MastPous.OfType<GrafcetPou>().Any() ? CurrentProject.SoftwareConfiguration.MastPous.OfType<GrafcetPou>().Max(e => e.PouIndex) + 1 : CurrentProject.SoftwareConfiguration.GetNextPouIndex();
            }
            else
            {
                // An explicit 0-based index becomes a 1-based PouIndex, so an index of 3 gives
                // PouIndex 4.
                maxValue = index + 1;
            }

            pastedGrafcetPou.PouIndex = maxValue;

            // Inserts at PouIndex - 1, so PouIndex 6 lands at list position 5. List.Insert throws
            // ArgumentOutOfRangeException if that position exceeds the MastPous count.
            CurrentProject.SoftwareConfiguration.MastPous.Insert(pastedGrafcetPou.PouIndex - 1, pastedGrafcetPou);

            //Update Il ladder pous in pasted steps and transitions
            foreach (var element in pastedGrafcetPou.Elements)
            {
                // Step ladders get their rung indexes renumbered, then their column count reset to
                // the user setting, then a max column computed against that new count. Transition
                // ladders skip only the rung renumbering.
                if (element.ElementType == GrafcetElementType.Step)
                {
                    var step = element as GrafcetNodeStep;
                    if (step != null)
                    {
                        // Rungs are renumbered before the column work, so the column helpers see
                        // the pasted rungs with consistent indexes.
                        step.StepIlLadderPou.UpdateRungIndexes();
                        // The column count is set from user data before FindIlLadderPouMaxColumn
                        // runs, so the max column is measured against the current setting rather
                        // than the one the POU was copied with.
                        step.StepIlLadderPou.ColumnCount = UserDataHelper.RetrieveLadderColumnCount();
                        var maxColumn = FindIlLadderPouMaxColumn(step.StepIlLadderPou);
                        UpdateIlLadderPouMaxColumn(step.StepIlLadderPou, maxColumn);
                    }
                }
                else if (element.ElementType == GrafcetElementType.Transition)
                {
                    var transition = element as GrafcetTransition;
                    if (transition != null)
                    {
                        transition.TransitionPou.ColumnCount = UserDataHelper.RetrieveLadderColumnCount();
                        var maxColumn = FindIlLadderPouMaxColumn(transition.TransitionPou);
                        UpdateIlLadderPouMaxColumn(transition.TransitionPou, maxColumn);
                    }
                }
            }

            // Returns the same instance that was passed in, now carrying its assigned PouIndex and
            // inserted into MastPous.
            return pastedGrafcetPou;
        }

        /// <summary>
        /// Deletes the pou.
        /// </summary>
        /// <param name="pou">The pou.</param>
        public void DeletePou(ProgramOrganizationUnits pou)
        {
            // The specific type checks come before the IsMastPou fallback. A GrafcetPou, which
            // lives in MastPous, is therefore removed through DeleteGrafcetPou and not
            // DeleteMastPou.
            if (pou is FreePou)
            {
                this.DeleteFreePou((FreePou)pou);

                // A delete can leave nothing selected. Selection then moves to the first remaining
                // free POU; if none is left, it stays null.
                if (SelectedPouController == null)
                {
                    var firstFreePou = CurrentProject.SoftwareConfiguration.FreePous.FirstOrDefault();

                    if (firstFreePou != null)
                    {
                        SelectedPouController = GetPouController(firstFreePou);
                    }
                }
            }
            else if (pou is PeriodicPou)
            {
                // After a periodic POU is deleted, the fallback selection is the first mast POU,
                // not another periodic POU.
                this.DeleteFastPou((PeriodicPou)pou);

                if (SelectedPouController == null)
                {
                    var firstMastPou = CurrentProject.SoftwareConfiguration.MastPous.FirstOrDefault();

                    if (firstMastPou != null)
                    {
                        SelectedPouController = GetPouController(firstMastPou);
                    }
                }
            }
            else if (pou is EventPou)
            {
                // Event POUs use the same fallback as periodic POUs: the first mast POU, if any
                // exists.
                this.DeleteEventPou((EventPou)pou);

                if (SelectedPouController == null)
                {
                    var firstMastPou = CurrentProject.SoftwareConfiguration.MastPous.FirstOrDefault();

                    if (firstMastPou != null)
                    {
                        SelectedPouController = GetPouController(firstMastPou);
                    }
                }
            }
            else if (pou is GrafcetPou)
            {
                // A deleted GRAFCET POU falls back to the first mast POU, which can be a GRAFCET
                // or an IL/Ladder POU.
                this.DeleteGrafcetPou((GrafcetPou)pou);

                if (SelectedPouController == null)
                {
                    var firstMastPou = CurrentProject.SoftwareConfiguration.MastPous.FirstOrDefault();

                    if (firstMastPou != null)
                    {
                        SelectedPouController = GetPouController(firstMastPou);
                    }
                }
            }
            else if (pou is UserFunctionBlockPou)
            {
                // Selection falls back to the first remaining user function block, and stays null
                // when the list is empty.
                this.DeleteUserFunctionBlockPou((UserFunctionBlockPou)pou);

                if (SelectedPouController == null)
                {
                    var firstUserFunctionBlockPou = CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.FirstOrDefault();

                    if (firstUserFunctionBlockPou != null)
                    {
                        SelectedPouController = GetPouController(firstUserFunctionBlockPou);
                    }
                }
            }
            else if (pou is UserFunctionPou)
            {
                // Selection falls back to the first remaining user function, and stays null when
                // the list is empty.
                this.DeleteUserFunctionPou((UserFunctionPou)pou);

                if (SelectedPouController == null)
                {
                    var firstUserFunctionPou = CurrentProject.SoftwareConfiguration.UserFunctionPous.FirstOrDefault();

                    if (firstUserFunctionPou != null)
                    {
                        SelectedPouController = GetPouController(firstUserFunctionPou);
                    }
                }
            }
            else if (pou.IsMastPou())
            {
                // Handles mast POUs not caught by the type checks above.
                this.DeleteMastPou(pou);

                if (SelectedPouController == null)
                {
                    var firstMastPou = CurrentProject.SoftwareConfiguration.MastPous.FirstOrDefault();

                    if (firstMastPou != null)
                    {
                        SelectedPouController = GetPouController(firstMastPou);
                    }
                }
            }
            else
            {
                // Any POU that matches no branch throws, and in that case the validation below
                // does not run.
                throw new NotSupportedException("Cannot delete this kind of Pou");
            }

            // Runs after every successful delete, whatever the POU type, so validation results
            // reflect the removed POU.
            ProgramValidationService.RunMainValidation();
        }
        #endregion
    }
}
