/*
 * Handles the event-pou side of the program workspace: exporting periodic pous to a file, copying
 * event pous to the clipboard, pasting clipboard pous into an event, and adding new or existing
 * event pous. A paste runs through CanPasteToEventPou, then PreparePasteAction turns the clipboard
 * content into EventPou objects, and PastePousToEvent inserts them, selects the result and
 * validates. Adding goes through AddEventPou, which brackets its tree updates between
 * BeginAddEventPou and EndAddEventPou. AddNewEventPou and PastePousToEvent lock the operation with
 * AsyncHelper and unlock it at the end. All methods read and change
 * CurrentProject.SoftwareConfiguration and the pou controller collections.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramTree;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

    using Microsoft.Practices.ServiceLocation;

    public partial class ProgramWorkspaceController
    {
        #region EventPou

        #region --- Methods ---

        #region --- ExportAllPeriodicPous ---
        /// <summary>
        /// Export all periodic pous of the current project in a file chosen by user
        /// </summary>
        public void ExportAllPeriodicPous()
        {
            // Nothing is exported when there are no pou controllers at all, and the user is not
            // asked for a file.
            if (PouControllers == null || !PouControllers.Any())
            {
                return;
            }
            List<IlLadderController> periodicPousToExport;
            // Ids of the project's periodic pous, used to keep only the controllers that belong to
            // periodic pous.
            IEnumerable<Guid> periodicPouIds = from p in CurrentProject.SoftwareConfiguration.PeriodicPous select p.Id;
            // Controllers are sorted by the position of their pou in PeriodicPous, so the file
            // keeps project order; OfType then drops any controller that is not an
            // IlLadderController.
            periodicPousToExport = (from p in PouControllers where p.Pou != null && periodicPouIds.Contains(p.Pou.Id) orderby CurrentProject.SoftwareConfiguration.PeriodicPous.IndexOf(p.Pou as PeriodicPou) select p).OfType<IlLadderController>().ToList();
            if (!periodicPousToExport.Any())
            {
                return;
            }
            // Get export file name
            var filename = AttachedView.AskExportPouFilename(periodicPousToExport.Count == 1 ? periodicPousToExport[0].Pou.Name : null);
            // A file name is suggested only when exactly one pou is exported; an empty or null
            // name is treated as a cancel and nothing is written.
            if (!string.IsNullOrEmpty(filename))
            {
                // Launch export
                ImportExportHelper.Export(filename, CopyPasteHelper.ExtractPeriodicPouCopyPaste(CurrentProject, periodicPousToExport));
            }
        }
        #endregion

        /// <summary>
        /// Export the selected periodic pous in a file chosen by user
        /// </summary>
        public void ExportSelectedPeriodicPous()
        {
            // Works on the current selection rather than on all periodic pous.
            if (SelectedPouControllers == null || !SelectedPouControllers.Any())
            {
                return;
            }
            // Get export file name
            var filename = AttachedView.AskExportPouFilename(SelectedPouControllers.Count == 1 ? SelectedPouControllers[0].Pou.Name : null);
            // An empty or null file name means the dialog was cancelled, so no export happens.
            if (!string.IsNullOrEmpty(filename))
            {
                // Launch export
                var periodicPouCopyPaste =
                    CopyPasteHelper.ExtractPeriodicPouCopyPaste(CurrentProject,
                        (from p in SelectedPouControllers where p.Pou != null orderby CurrentProject.SoftwareConfiguration.PeriodicPous.IndexOf(p.Pou as PeriodicPou) select p).OfType<IlLadderController>().ToList());
                // Controllers without a pou are skipped, and the rest are ordered by their pou's
                // position in PeriodicPous before extraction.
                ImportExportHelper.Export(filename, periodicPouCopyPaste);
            }
        }

        #region <RegionPasteAction>
        /// <summary>
        /// true if paste value are correct
        /// </summary>
        /// <returns></returns>
        private bool CanPasteToEventPou()
        {
            // Reads the pous currently held on the clipboard, whatever copy-paste type they came
            // from.
            var eventPous = GetClipboardIlLadderPous();
            // Check Pou List
            if (!eventPous.Any())
            {
                // An empty clipboard list is raised as an exception instead of returning false, so
                // callers get no message box in this case.
                throw new NotSupportedException("Unable to past FastPou");
            }

            //Check IL Ladder
            string rErrPastingRisingFalling = GetRisingFallingPasteError(eventPous);
            // Any rising/falling edge problem in the pasted IL/Ladder content blocks the paste and
            // is shown to the user.
            if (!string.IsNullOrEmpty(rErrPastingRisingFalling))
            {
                AttachedView.Display(rErrPastingRisingFalling, LocalizationResources.Error, InformationLevel.Error);
                return false;
            }

            // Check subroutine number
            if (CurrentProject.SoftwareConfiguration.AllSubroutines.Count() + eventPous.Count() > PlcObjectLimitationConstants.SubroutineLimitation)
            {
                // The total after pasting must not exceed SubroutineLimitation; for example, with
                // a limit of 10 and 9 existing subroutines, pasting 2 pous is refused.
                AttachedView.Display(string.Format(CultureInfo.CurrentCulture, LocalizationResources.PasteImpossibleTooMuchSubroutines, PlcObjectLimitationConstants.SubroutineLimitation), LocalizationResources.Error, InformationLevel.Error);
                return false;
            }
            // Only a single pou may be pasted into an event, so the count check runs after the
            // subroutine limit check and rejects anything above one.
            if (eventPous.Count() > 1)
            {
                // If more than one pou is being pasted, cancel
                AttachedView.Display(LocalizationResources.PreviousOperationFailed, LocalizationResources.Error, InformationLevel.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Do the paste
        /// </summary>
        /// <param name="linkedAddress">linked event of the pou</param>
        /// <returns></returns>
        private List<EventPou> PreparePasteAction(string linkedAddress)
        {
            // Collects the IL/Ladder pous from whichever clipboard section type is present; each
            // branch clones the clipboard data, sanitizes it, and keeps the section for the option
            // dialog.
            var eventPous = new List<IlLadderPou>();
            var lCopyPasteType = ClipboardHelper.GetClipboardType();
            ProgramCopyPaste copyPasteSection = null;
            // If the clipboard type matches none of these branches, the list stays empty and
            // copyPasteSection stays null.
            if (lCopyPasteType == typeof(FreePouCopyPaste))
            {
                var freePous = ClipboardHelper.GetCloneXmlDataFromClipboard<FreePouCopyPaste>();
                freePous.SanitizeBeforePasting();
                eventPous.AddRange(freePous.FreePous);
                copyPasteSection = freePous;
            }
            else if (lCopyPasteType == typeof(EventPouCopyPaste))
            {
                var events = ClipboardHelper.GetCloneXmlDataFromClipboard<EventPouCopyPaste>();
                events.SanitizeBeforePasting();
                eventPous.AddRange(events.EventPous);
                copyPasteSection = events;
            }
            else if (lCopyPasteType == typeof(PeriodicPouCopyPaste))
            {
                var events = ClipboardHelper.GetCloneXmlDataFromClipboard<PeriodicPouCopyPaste>();
                events.SanitizeBeforePasting();
                eventPous.AddRange(events.PeriodicPous);
                copyPasteSection = events;
            }
            else if (lCopyPasteType == typeof(MastIlLadderPouCopyPaste))
            {
                var events = ClipboardHelper.GetCloneXmlDataFromClipboard<MastIlLadderPouCopyPaste>();
                events.SanitizeBeforePasting();
                eventPous.AddRange(events.Pous);
                copyPasteSection = events;
            }
            else if (lCopyPasteType == typeof(UserFunctionPouCopyPaste))
            {
                var events = ClipboardHelper.GetCloneXmlDataFromClipboard<UserFunctionPouCopyPaste>();
                events.SanitizeBeforePasting();
                eventPous.AddRange(events.UserFunctionPous);
                copyPasteSection = events;
            }
            else if (lCopyPasteType == typeof(UserFunctionBlockPouCopyPaste))
            {
                var events = ClipboardHelper.GetCloneXmlDataFromClipboard<UserFunctionBlockPouCopyPaste>();
                events.SanitizeBeforePasting();
                eventPous.AddRange(events.UserFunctionBlockPous);
                copyPasteSection = events;
            }

            // The view model wraps the clipboard section so the user can choose how the pasted
            // program objects are handled.
            var viewModel = new ProgramOptionViewModel(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>(), copyPasteSection);
            // Show form only in few paste cases
            var replaceExisting = AttachedView.AskUserBeforePaste(viewModel);
            // The clipboard section is restored into the project only when the user answers
            // YesToAll.
            if (replaceExisting == QuestionResponses.YesToAll)
            {
                CopyPasteHelper.RestoreProgramCopyPaste(copyPasteSection, viewModel);
            }

            // Adapt and create pous
            var eventPousToReturn = new List<EventPou>();
            foreach (var pou in eventPous)
            {
                // Builds a new EventPou through its constructor that takes the source IL/Ladder
                // pou, then links it to the target event address.
                var eventPou = Activator.CreateInstance(typeof(EventPou), pou) as EventPou;
                eventPou.LinkedEvent = linkedAddress;
                eventPousToReturn.Add(eventPou);
            }
            return eventPousToReturn;
        }

        /// <summary>
        /// Paste pous in the selected event
        /// </summary>
        /// <param name="eventAddress"></param>
        /// <param name="index"></param>
        public void PastePousToEvent(string eventAddress, int index = -1)
        {
            // Validation messages are shown inside CanPasteToEventPou; here a refusal simply stops
            // the paste before anything is locked.
            if (!CanPasteToEventPou())
            {
                return;
            }

            // Initialize
            ProgramTreeControllerChanges.BeginPastePous(false);
            // Lock is taken after BeginPastePous and released before EndPastePous, so both pairs
            // stay nested in the same order.
            AsyncHelper.LockOperation();

            // Do the paste
            var resultPasteList = PreparePasteAction(eventAddress);
            // With index 2 and a list [A, B], B is pasted first and A second; when both are
            // inserted at index 2, A ends up above B, which keeps the original top-to-bottom
            // order.
            if (index >= 0)
            {
                // Get items from top to bottom, so reverse them before adding
                resultPasteList.Reverse();
            }

            // Holds the last pou pasted, which becomes the selected one after the loop.
            EventPou eventPou = null;
            foreach (var resultPaste in resultPasteList)
            {
                eventPou = PasteIlLadderPou(resultPaste, index);
            }

            // The new pou's controller is shown with symbols and comments and becomes the
            // selection.
            var filterPouController = GetPouController(eventPou) as IlLadderController;
            filterPouController.DisplaySymbols = true;
            filterPouController.DisplayComments = true;

            SelectedPouController = filterPouController;
            ProgramValidationService.RunMainValidation();

            // End of operation
            AsyncHelper.UnlockOperation();
            // Closes the paste change started by BeginPastePous once validation and unlock are
            // done.
            ProgramTreeControllerChanges.EndPastePous();
        }
        #endregion

        /// <summary>
        /// Copy selected event pous
        /// </summary>
        public void CopySelectedEventPous()
        {
            // Nothing is copied when no pou is selected, so the clipboard keeps its previous
            // content.
            if (SelectedPouControllers == null || !SelectedPouControllers.Any())
            {
                return;
            }

            // Selected pous are ordered by their position in EventPous so a later paste keeps
            // project order; controllers without a pou or that are not IlLadderController are left
            // out.
            EventPouCopyPaste eventPouCopyPaste = CopyPasteHelper.ExtractEventPouCopyPaste(CurrentProject,
                (from p in SelectedPouControllers where p.Pou != null orderby CurrentProject.SoftwareConfiguration.EventPous.IndexOf(p.Pou as EventPou) select p).OfType<IlLadderController>().ToList());
            // Stores the extracted section as XML, which PreparePasteAction later reads back
            // through its EventPouCopyPaste branch.
            ClipboardHelper.SetXmlDataToClipboard(eventPouCopyPaste);
        }

        /// <summary>
        /// Create an event pou and add it to the tree
        /// </summary>
        /// <param name="languageType">language type of the pou</param>
        /// <param name="eventAddress">event address</param>
        public void AddNewEventPou(LanguageType languageType, string eventAddress)
        {
            // Initialize
            AsyncHelper.LockOperation();

            // Add the pou
            var myPou = AddEventPou(null, languageType, eventAddress);
            // Passing null to AddEventPou makes it create the pou from nothing.
            SelectedPouController = GetPouController(myPou);
            // Only label/subroutine and pou/rung validation runs here; AddEventPou has already run
            // the event validation when an address was given.
            this._programValidationService.ValidationProgram(ValidationTypes.LabelOrSubroutine | ValidationTypes.PouAndRung);

            // End of operation
            AsyncHelper.UnlockOperation();
        }

        /// <summary>
        /// Add an event pou to project, eventPou could be undefined : in that case, it is created from nothing
        /// </summary>
        /// <param name="eventPou">eventPou to add</param>
        /// <param name="languageType">language type of the pou</param>
        /// <param name="eventAddress">linked event of the pou</param>
        /// <returns>eventPou added</returns>
        public EventPou AddEventPou(EventPou eventPou, LanguageType languageType, string eventAddress)
        {
            // Start the change
            ProgramTreeControllerChanges.BeginAddEventPou();

            // A null eventPou means a new pou is built as a free pou and then linked to the event;
            // otherwise the given pou is added as is.
            if (eventPou == null)
            {
                // Create the pou from nothing
                string name = SubroutineHelper.GetNextFreePouDefaultName(CurrentProject);
                // The new pou takes the default name and the first subroutine number not yet used
                // in the project.
                var freeSubroutineNumber = SubroutineHelper.GetFirstAvailableSrNumber();
                // The ladder column count comes from the user's stored setting.
                FreePou tempFreePous = new FreePou(freeSubroutineNumber) { Name = name, LanguageType = languageType, ColumnCount = UserDataHelper.RetrieveLadderColumnCount() };

                // Add the freePous
                CurrentProject.SoftwareConfiguration.FreePous.Add(tempFreePous);

                // If event Pou could exist
                if (!string.IsNullOrEmpty(eventAddress))
                {
                    // Check if pou is not already linked to another event or Free Pou
                    eventPou = SubroutineHelper.SetSubroutineLinkedEvent(tempFreePous, eventAddress);
                    // When eventAddress is empty, no event pou is created, the new free pou stays
                    // in FreePous and the method returns null.
                    ProgramTreeControllerChanges.AddEventPou(eventPou, eventAddress);

                    var filterPouController = GetPouController(eventPou) as IlLadderController;
                    // Symbols and comments are switched on only outside project loading.
                    if (!_isProjectLoading)
                    {
                        filterPouController.DisplayComments = true;
                        filterPouController.DisplaySymbols = true;
                    }

                    // load it with the validation disabled, because in that case, we will wait for the new rung to be added to start the validation of lib
                    var save = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
                    // Validation is turned off while the first rung is added; the previous value
                    // is saved so an outer caller that had already disabled it keeps it disabled.
                    ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;
                    AddRung(eventPou.Id);
                    // Restores the saved flag, not simply false.
                    ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = save;

                    // Event validation runs once, after the rung exists.
                    _programValidationService.ValidationProgram(ValidationTypes.Events);
                }
            }
            else
            {
                // An existing pou is added directly to EventPous, with no new subroutine number or
                // name.
                CurrentProject.SoftwareConfiguration.EventPous.Add(eventPou);
                // Objects that refer to this subroutine are updated with the pou's name.
                SubroutineHelper.UpdateSubroutineNameInLinkedObject(eventPou);
                ProgramTreeControllerChanges.AddEventPou(eventPou, eventAddress);
                var filterPouController = GetPouController(eventPou) as IlLadderController;
                if (!_isProjectLoading)
                {
                    filterPouController.DisplayComments = true;
                    filterPouController.DisplaySymbols = true;
                }

                // Each rung recalculates its position inside the newly added pou.
                foreach (var rung in filterPouController.Rungs)
                {
                    rung.UpdatePositionInPou();
                }
            }
            // End or the change
            ProgramTreeControllerChanges.EndAddEventPou();

            // Returns the pou that was added, or null when a new pou was requested without an
            // event address.
            return eventPou;
        }
        #endregion
        #endregion 
    }
}
