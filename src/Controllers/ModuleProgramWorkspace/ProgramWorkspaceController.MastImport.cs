/*
 * Reads an exported program file and turns its units into lists that can be pasted into the master
 * task. Both methods probe the file against the same ordered chain of copy-paste formats through
 * ImportExportHelper and stop at the first format that reports Ok. CanImportToMastPou only loads
 * the file to validate it. It rejects the file when no format matches, when the file holds no
 * units, or when the rising/falling paste check reports an error. PrepareImportMastPou loads the
 * file again and sanitizes the matched content. It then registers future user function blocks,
 * asks the user to confirm, and returns copies of the units split into first, Grafcet and last
 * lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// Class ProgramWorkspaceController
    /// Implements <see cref="JaldeMex.Automation.SoMachineBasic.Common.BaseController{IProgramWorkspaceView}" /> and
    /// implements interface <see cref="JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IProgramWorkspaceController" />
    /// </summary>
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController, INotifyPropertyChanged
    {
        #region Private methods

        /// <summary>
        /// Returns true only when a format matches, at least one unit was found, and neither
        /// rising/falling check produced a message. Each else-if runs only while importState is
        /// still WrongType and then overwrites it with the next probe's result. Any other probe
        /// result therefore skips every later branch and reaches the error branch. For example, a
        /// Periodic export gives WrongType for the three Mast probes and Ok on the fourth.
        /// </summary>
        private bool CanImportToMastPou(string fileName)
        {
            // First and last units share this one list because validation treats them alike and
            // their order does not matter here.
            var ilLadderPous = new List<IlLadderPou>();
            var grafcetPous = new List<GrafcetPou>();
            // The full Mast format is probed first; every other format is tried only if this one
            // reports WrongType.
            ImportState importState = ImportExportHelper.IsImportAvailable<MastPouCopyPaste>(fileName);

            // Mast Pou
            if (importState == ImportState.Ok)
            {
                MastPouCopyPaste mastPouCopyPaste = ImportExportHelper.Import<MastPouCopyPaste>(fileName);
                // FirstPous and LastPous both land in ilLadderPous, while Grafcet units are kept
                // apart so their nested IL/Ladder units can be checked separately below.
                ilLadderPous.AddRange(mastPouCopyPaste.FirstPous);
                grafcetPous.AddRange(mastPouCopyPaste.GrafcetPous);
                ilLadderPous.AddRange(mastPouCopyPaste.LastPous);
            }
            // Mast IlLadderPou
            else if (importState == ImportState.WrongType &&
                     (importState = ImportExportHelper.IsImportAvailable<MastIlLadderPouCopyPaste>(fileName)) == ImportState.Ok)
            {
                MastIlLadderPouCopyPaste mastIlLadderPouCopyPaste =
                    ImportExportHelper.Import<MastIlLadderPouCopyPaste>(fileName);
                ilLadderPous.AddRange(mastIlLadderPouCopyPaste.Pous);
            }
            // Mast GrafcetPou
            else if (importState == ImportState.WrongType &&
                     (importState = ImportExportHelper.IsImportAvailable<MastGrafcetPouCopyPaste>(fileName)) == ImportState.Ok)
            {
                MastGrafcetPouCopyPaste mastGrafcetPouCopyPaste =
                    ImportExportHelper.Import<MastGrafcetPouCopyPaste>(fileName);
                grafcetPous.AddRange(mastGrafcetPouCopyPaste.GrafcetPous);
            }
            // Periodic
            else if (importState == ImportState.WrongType &&
                     (importState = ImportExportHelper.IsImportAvailable<PeriodicPouCopyPaste>(fileName)) == ImportState.Ok)
            {
                // Periodic, event, free, user function and function block exports carry only
                // IL/Ladder units, so each of these branches fills ilLadderPous alone.
                PeriodicPouCopyPaste periodicPouCopyPaste = ImportExportHelper.Import<PeriodicPouCopyPaste>(fileName);
                ilLadderPous.AddRange(periodicPouCopyPaste.PeriodicPous);
            }
            // Event
            else if (importState == ImportState.WrongType &&
                     (importState = ImportExportHelper.IsImportAvailable<EventPouCopyPaste>(fileName)) == ImportState.Ok)
            {
                EventPouCopyPaste eventPouCopyPaste = ImportExportHelper.Import<EventPouCopyPaste>(fileName);
                ilLadderPous.AddRange(eventPouCopyPaste.EventPous);
            }
            // Free
            else if (importState == ImportState.WrongType &&
                     (importState = ImportExportHelper.IsImportAvailable<FreePouCopyPaste>(fileName)) == ImportState.Ok)
            {
                FreePouCopyPaste freePouCopyPaste = ImportExportHelper.Import<FreePouCopyPaste>(fileName);
                ilLadderPous.AddRange(freePouCopyPaste.FreePous);
            }
            else if (importState == ImportState.WrongType &&
                     (importState = ImportExportHelper.IsImportAvailable<UserFunctionPouCopyPaste>(fileName)) == ImportState.Ok)
            {
                // UserFunction
                UserFunctionPouCopyPaste userFunctionPouCopyPaste = ImportExportHelper.Import<UserFunctionPouCopyPaste>(fileName);
                ilLadderPous.AddRange(userFunctionPouCopyPaste.UserFunctionPous);
            }
            else if (importState == ImportState.WrongType &&
                     ImportExportHelper.IsImportAvailable<UserFunctionBlockPouCopyPaste>(fileName) == ImportState.Ok)
            {
                // UserFunctionBlock
                UserFunctionBlockPouCopyPaste userFunctionBlockPouCopyPaste =
                    ImportExportHelper.Import<UserFunctionBlockPouCopyPaste>(fileName);
                ilLadderPous.AddRange(userFunctionBlockPouCopyPaste.UserFunctionBlockPous);
            }
            else
            {
                // Reached when the first probe fails with a result other than WrongType, or when
                // no format in the chain reports Ok.
                AttachedView.Display(
                    LocalizationResources.ImportPouErrorMessage,
                    LocalizationResources.ErrorMessageTitle,
                    InformationLevel.Error);
                return false;
            }

            // A file that matches a format but contains no units is rejected without showing any
            // message.
            if (!ilLadderPous.Any() && !grafcetPous.Any())
            {
                return false;
            }

            // Validate IL/LD POUs
            string pasteError = GetRisingFallingPasteError(ilLadderPous);
            if (!string.IsNullOrEmpty(pasteError) && AttachedView != null)
            {
                AttachedView.Display(pasteError, LocalizationResources.Error, InformationLevel.Error);
                return false;
            }

            // Grafcet units hold IL/Ladder units inside them. These are flattened with SelectMany
            // and run through the same rising/falling check as the top-level units.
            pasteError = GetRisingFallingPasteError(grafcetPous.SelectMany(g => g.GetAllIlLadderPous));
            if (!string.IsNullOrEmpty(pasteError) && AttachedView != null)
            {
                AttachedView.Display(pasteError, LocalizationResources.Error, InformationLevel.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Item1 holds the units placed before the Grafcet part, Item2 the Grafcet units, and Item3
        /// the units placed after. The probing chain matches CanImportToMastPou but has no error
        /// branch. When nothing matches, copyOfProgram stays null, all lists stay empty, and three
        /// empty lists come back without the user being asked.
        /// </summary>
        private Tuple<List<IlLadderPou>, List<GrafcetPou>,  List<IlLadderPou>> PrepareImportMastPou(string fileName)
        {
            List<IlLadderPou> firstPous = new List<IlLadderPou>();
            List<GrafcetPou> grafcetPous = new List<GrafcetPou>();
            List<IlLadderPou> lastPous = new List<IlLadderPou>();
            // Keeps the matched content as its ProgramCopyPaste base type, so the view model,
            // registration and restore below work the same for every format.
            ProgramCopyPaste copyOfProgram = null;
            ImportState importState = ImportExportHelper.IsImportAvailable<MastPouCopyPaste>(fileName);

            // Mast Pou
            if (importState == ImportState.Ok)
            {
                var mastPouCopyPaste = ImportExportHelper.Import<MastPouCopyPaste>(fileName);
                // Sanitizing happens before the units are read out, so the lists and the later
                // copies see the sanitized content.
                mastPouCopyPaste.SanitizeBeforePasting();
                firstPous.AddRange(mastPouCopyPaste.FirstPous);
                grafcetPous.AddRange(mastPouCopyPaste.GrafcetPous);
                // Only the full Mast format fills lastPous. For every other format, Item3 of the
                // result is empty.
                lastPous.AddRange(mastPouCopyPaste.LastPous);
                copyOfProgram = mastPouCopyPaste;
            }
            // Mast IlLadderPou
            else if (importState == ImportState.WrongType &&
                     (importState = ImportExportHelper.IsImportAvailable<MastIlLadderPouCopyPaste>(fileName)) == ImportState.Ok)
            {
                var mastIlLadderPouCopyPaste = ImportExportHelper.Import<MastIlLadderPouCopyPaste>(fileName);
                mastIlLadderPouCopyPaste.SanitizeBeforePasting();
                firstPous.AddRange(mastIlLadderPouCopyPaste.Pous);
                copyOfProgram = mastIlLadderPouCopyPaste;
            }
            // Mast GrafcetPou
            else if (importState == ImportState.WrongType &&
                     (importState = ImportExportHelper.IsImportAvailable<MastGrafcetPouCopyPaste>(fileName)) == ImportState.Ok)
            {
                var mastGrafcetPouCopyPaste = ImportExportHelper.Import<MastGrafcetPouCopyPaste>(fileName);
                mastGrafcetPouCopyPaste.SanitizeBeforePasting();
                grafcetPous.AddRange(mastGrafcetPouCopyPaste.GrafcetPous);
                copyOfProgram = mastGrafcetPouCopyPaste;
            }
            // Periodic
            else if (importState == ImportState.WrongType &&
                     (importState = ImportExportHelper.IsImportAvailable<PeriodicPouCopyPaste>(fileName)) == ImportState.Ok)
            {
                var periodicPouCopyPaste = ImportExportHelper.Import<PeriodicPouCopyPaste>(fileName);
                periodicPouCopyPaste.SanitizeBeforePasting();
                // Non-Mast single-kind exports are all placed in firstPous, so they end up in
                // Item1 of the result.
                firstPous.AddRange(periodicPouCopyPaste.PeriodicPous);
                copyOfProgram = periodicPouCopyPaste;
            }
            // Event
            else if (importState == ImportState.WrongType &&
                     (importState = ImportExportHelper.IsImportAvailable<EventPouCopyPaste>(fileName)) == ImportState.Ok)
            {
                var eventPouCopyPaste = ImportExportHelper.Import<EventPouCopyPaste>(fileName);
                eventPouCopyPaste.SanitizeBeforePasting();
                firstPous.AddRange(eventPouCopyPaste.EventPous);
                copyOfProgram = eventPouCopyPaste;
            }
            // Free
            else if (importState == ImportState.WrongType &&
                     (importState = ImportExportHelper.IsImportAvailable<FreePouCopyPaste>(fileName)) == ImportState.Ok)
            {
                var freePouCopyPaste = ImportExportHelper.Import<FreePouCopyPaste>(fileName);
                freePouCopyPaste.SanitizeBeforePasting();
                firstPous.AddRange(freePouCopyPaste.FreePous);
                copyOfProgram = freePouCopyPaste;
            }
            else if (importState == ImportState.WrongType &&
                     (importState = ImportExportHelper.IsImportAvailable<UserFunctionPouCopyPaste>(fileName)) == ImportState.Ok)
            {
                // UserFunction
                var userFunctionPouCopyPaste = ImportExportHelper.Import<UserFunctionPouCopyPaste>(fileName);
                userFunctionPouCopyPaste.SanitizeBeforePasting();
                firstPous.AddRange(userFunctionPouCopyPaste.UserFunctionPous);
                copyOfProgram = userFunctionPouCopyPaste;
            }
            else if (importState == ImportState.WrongType &&
                     ImportExportHelper.IsImportAvailable<UserFunctionBlockPouCopyPaste>(fileName) == ImportState.Ok)
            {
                // UserFunctionBlock
                var userFunctionBlockPouCopyPaste = ImportExportHelper.Import<UserFunctionBlockPouCopyPaste>(fileName);
                userFunctionBlockPouCopyPaste.SanitizeBeforePasting();
                firstPous.AddRange(userFunctionBlockPouCopyPaste.UserFunctionBlockPous);
                copyOfProgram = userFunctionBlockPouCopyPaste;
            }

            List<IlLadderPou> clonedIlPousToImport = new List<IlLadderPou>();
            List<GrafcetPou> clonedGrafcetPousToImport = new List<GrafcetPou>();
            List<IlLadderPou> clonedLastPousToImport = new List<IlLadderPou>();

            // Skips the view model, the registration and the user prompt entirely when the matched
            // file held no units.
            if (firstPous.Any() || grafcetPous.Any() || lastPous.Any())
            {
                // Check for data consistency into copied program
                var programViewModel = new ProgramOptionViewModel(
                    ServiceLocator.Current.GetInstance<ISoMachineBasicContext>(),
                    copyOfProgram,
                    true);
                // Registration happens before the user is asked, so the confirmation sees the
                // function blocks that the paste would add. A Cancel answer undoes it through
                // RestoreProgramCopyPaste.
                Program.CopyPasteHelper.RegisterFutureUserFunctionBlocks(copyOfProgram, programViewModel);
                // The answer decides whether anything is returned: Cancel yields empty lists, and
                // any other response goes on to copy the units.
                var userNotificationTest = AttachedView.AskUserBeforePaste(programViewModel);
                // Only Cancel reverts the registration. Any other answer keeps it. On Cancel no
                // units are cloned and the three returned lists are empty.
                if (userNotificationTest == QuestionResponses.Cancel)
                {
                    // Cancel or close, revert changes.
                    Program.CopyPasteHelper.RestoreProgramCopyPaste(copyOfProgram, programViewModel);
                    return new Tuple<List<IlLadderPou>, List<GrafcetPou>, List<IlLadderPou>>(clonedIlPousToImport,
                        clonedGrafcetPousToImport, clonedLastPousToImport);
                }
                // Clone the pous to import.
                foreach (IlLadderPou pou in firstPous)
                {
                    // Each unit goes through its copy constructor, so the returned lists hold new
                    // objects rather than the instances that were deserialized and registered
                    // above.
                    clonedIlPousToImport.Add(new IlLadderPou(pou));
                }
                foreach (GrafcetPou pou in grafcetPous)
                {
                    // Grafcet units are copied the same way, keeping their order from the file.
                    clonedGrafcetPousToImport.Add(new GrafcetPou(pou));
                }
                foreach (IlLadderPou pou in lastPous)
                {
                    // Last units are copied into their own list, so Item3 keeps its place after
                    // the Grafcet part.
                    clonedLastPousToImport.Add(new IlLadderPou(pou));
                }
            }

            // Reached after a confirmed paste, with one copy per imported unit, or with three
            // empty lists when the file matched no format or held no units.
            return new Tuple<List<IlLadderPou>, List<GrafcetPou>, List<IlLadderPou>>(clonedIlPousToImport,
                clonedGrafcetPousToImport, clonedLastPousToImport);
        }
        #endregion

    }

}
