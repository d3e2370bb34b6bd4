/*
 * Handles two jobs in this part of the workspace controller: choosing which POUs are selected, and
 * managing watch lists. POU selection is kept in _selectedPous. SelectPou and ToggleSelectionOnPou
 * change it and keep the grafcet selection and the free subroutine numbers in step with it. Watch
 * lists are copied through the clipboard as XML and pasted back into the project between
 * ProgramTreeControllerChanges.BeginPasteWatchLists and EndPasteWatchLists. Export first stores
 * the chosen lists in _watchlistExportViewModel and opens a popup. ExportWatchlistCommandExecute
 * then writes one CSV file per list and closes that view.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    #region namespaces

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using Microsoft.Practices.Prism;
    using Microsoft.Practices.ServiceLocation;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramTree;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Symbols;
    using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
    using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files;
    using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files.Writers;
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
    using CommonLocalizationResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources;
    #endregion

    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController
    {
        #region methods

        /// <summary>
        /// Returns rungs only when the selected POU is an IL/Ladder controller; a grafcet, step or
        /// empty selection yields null, so callers must check for it.
        /// </summary>
        public ObservableCollection<RungController> GetSelectedRungControllers()
        {
            var ctrl = SelectedPouController as IlLadderController;
            if (ctrl != null)
            {
                return ctrl.SelectedRungs;
            }
            return null;
        }

        #region Pous & grafcet

        /// <summary>
        /// An already selected POU is removed only while more than one is selected, so the last
        /// selected POU can never be toggled off. For example, with [A,B,C] selected and C current,
        /// toggling C first selects B, the entry at Count-2, with multiselect and then removes C,
        /// leaving [A,B]. An unselected POU is added through SelectPou in multiselect mode.
        /// </summary>
        public void ToggleSelectionOnPou(PouController pou)
        {
            if (_selectedPous.Contains(pou))
            {
                if (_selectedPous.Count > 1)
                {
                    if (pou == SelectedPouController)
                    {
                        SelectPou(_selectedPous.Count > 1 ? _selectedPous[_selectedPous.Count - 2] : null, true);
                        // preselect the preceding pou so that the user can unselect pous one after the other
                    }
                    _selectedPous.Remove(pou);
                    // Raised after the removal even when the removed POU was not the current one,
                    // in which case SelectPou did not run and raised nothing.
                    RaisePropertyChanged("SelectedPouController");
                }
            }
            else
            {
                SelectPou(pou, true);
            }
        }

        /// <summary>
        /// Does nothing when pou is already the current POU. Passing null without multiselect
        /// clears the whole selection.
        /// </summary>
        public void SelectPou(PouController pou, bool multiselect = false)
        {
            if (SelectedPouController != pou)
            {
                // Raised before any state changes, while SelectedPouController still returns the
                // previous POU.
                RaisePropertyChanged("SelectedPouControllerChanging");//prevent to modify SelectedPouController in grafcet editor

                // Emptied on every change. The list is refilled only when the new POU is a
                // Subroutine, so for any other POU kind it stays empty.
                _availableSrNumbers.Clear();
                if (SelectedPouController != null)
                {
                    // The previous POU is unflagged now because, after the list changes below,
                    // SelectedPouController is read again as the new POU.
                    SelectedPouController.IsSelected = false;
                }

                // Without multiselect the selection is replaced. With it, pou is appended, and the
                // Contains check keeps duplicates out of the list.
                if (!multiselect)
                {
                    _selectedPous.Clear();
                }

                if (pou != null && !_selectedPous.Contains(pou))
                {
                    _selectedPous.Add(pou);
                }
                if (SelectedPouController != null)
                {
                    SelectedPouController.IsSelected = true;
                    // shows available numbers for subroutine
                    var selectedSubroutine = SelectedPouController.Pou as Subroutine;
                    if (selectedSubroutine != null)
                    {
                        // The subroutine's own number is added to the free numbers so it stays
                        // choosable, and the result is sorted. For example, number 3 with free
                        // numbers 5 and 1 gives [1,3,5].
                        var sub = new ObservableCollection<int>{selectedSubroutine.Number};
                        sub.AddRange(SubroutineHelper.GetAvailableSrNumbers(null));
                        _availableSrNumbers.AddRange(sub.OrderBy(sr => sr));
                        RaisePropertyChanged("AvailableSrNumbers");
                    }
                }

                // A selected grafcet becomes the selected grafcet and has its inner selection
                // cleared. A step POU makes its owning grafcet the selected one, and that
                // grafcet's inner selection then points at the step. Any other POU sets
                // _selectedGrafcetController to null. A null selection leaves
                // _selectedGrafcetController unchanged.
                if (SelectedPouController is GrafcetController)
                {
                    // hide configuration side view (for network or pou)
                    AttachedView.HideConfiguration();
                    _selectedGrafcetController = SelectedPouController as GrafcetController;
                    _selectedGrafcetController.SelectedPouController = null;
                }
                else if(SelectedPouController != null)
                {
                    var stepPouController = SelectedPouController as StepPouController;
                    _selectedGrafcetController = stepPouController == null ? null : stepPouController.GrafcetController;
                    if (_selectedGrafcetController != null)
                    {
                        _selectedGrafcetController.SelectedPouController = SelectedPouController;
                    }
                }

                // Raised together at the end, after the selection, flags and grafcet link are all
                // updated.
                RaisePropertyChanged("SelectedPouController");
                RaisePropertyChanged("SelectedGrafcetController");
                RaisePropertyChanged("SelectedRungs");
            }
        }


        /// <summary>
        /// Runs validation on each grafcet controller in _pouControllers; other POU kinds are
        /// skipped.
        /// </summary>
        public void ValidateGrafcetStepPouController()
        {
            foreach (var grafcetController in _pouControllers.OfType<GrafcetController>())
            {
                grafcetController.ValidateGrafcetController();
            }
        }
        #endregion

        #region WatchList
        public void SelectWatchList(WatchListViewModel watchListViewModel, bool multiselect = false)
        {
            // Selection state for watch lists lives in WatchListController, not in this
            // controller.
            WatchListController.SelectWatchList(watchListViewModel, multiselect);
        }

        /// <summary>
        /// A null watch list is ignored. The list is removed from the program tree changes first
        /// and then from the project.
        /// </summary>
        public void DeleteWatchList(WatchListEntity watchList)
        {
            if (watchList != null)
            {
                ProgramTreeControllerChanges.RemoveWatchList(watchList);

                var disableTransaction = ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable;
                ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = disableTransaction;

                CurrentProject.SoftwareConfiguration.WatchLists.Remove(watchList);

                // When nothing is left selected, the first remaining list is selected, or null if
                // the project has no watch lists.
                if (WatchListController.SelectedWatchList == null)
                {
                    WatchListController.SelectedWatchList = WatchListController.WatchLists.FirstOrDefault();
                }
            }
        }
        
        public void CopyWatchLists(List<WatchListEntity> watchLists)
        {
            WatchListController.CopyWatchLists(CurrentProject, watchLists);
        }

        /// <summary>
        /// Follows the same toggle rules as ToggleSelectionOnPou, but applied to
        /// WatchListController's selection: the last selected list cannot be deselected. Unlike the
        /// POU version, it raises no property change here.
        /// </summary>
        public void ToggleSelectionOnWatchList(WatchListViewModel pou)
        {
            if (WatchListController.SelectedWatchLists.Contains(pou))
            {
                if (WatchListController.SelectedWatchLists.Count > 1)
                {
                    if (pou == WatchListController.SelectedWatchList)
                    {
                        SelectWatchList(WatchListController.SelectedWatchLists.Count > 1 ? WatchListController.SelectedWatchLists[WatchListController.SelectedWatchLists.Count - 2] : null, true); // preselect the preceding pou so that the user can unselect pous one after the other
                    }
                    WatchListController.SelectedWatchLists.Remove(pou);
                }
            }
            else
            {
                SelectWatchList(pou, true);
            }
        }

        /// <summary>
        /// An index of -1 appends the pasted lists, and an index of 0 or more inserts them at that
        /// position. The operation lock is taken first and released on both the normal path and the
        /// throw path.
        /// </summary>
        public void PasteWatchLists(int index = -1)
        {
            AsyncHelper.LockOperation();
            var pastedWatchLists = new List<WatchListEntity>();
            var typeOnclipboard = ClipboardHelper.GetClipboardType();
            ProgramCopyPaste copyPasteResult = null;

            if (typeOnclipboard == typeof(WatchListCopyPaste))
            {
                // The clipboard content is cloned and sanitized before its entities are collected.
                var pouCopyPaste = ClipboardHelper.GetCloneXmlDataFromClipboard<WatchListCopyPaste>();
                pouCopyPaste.SanitizeBeforePasting();
                pastedWatchLists.AddRange(pouCopyPaste.WatchListEntities);
                copyPasteResult = pouCopyPaste;
            }

            // Thrown when the clipboard holds no WatchListCopyPaste or one with no entries. This
            // happens before BeginPasteWatchLists, so no End call is needed.
            if (!pastedWatchLists.Any())
            {
                AsyncHelper.UnlockOperation();
                throw new NotSupportedException("Unable to paste watch list");
            }

            ProgramTreeControllerChanges.BeginPasteWatchLists();
            
            // The user is asked before anything is inserted. The answer is used only after
            // insertion, to decide whether RestoreProgramCopyPaste brings in the other program
            // data carried with the copy.
            var copyOptions = new ProgramOptionViewModel(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>(), copyPasteResult);
            var answer = AttachedView.AskUserBeforePaste(copyOptions);
            // Each Insert at the same index pushes earlier inserts down. Inserting [A,B] at 2 in
            // reverse puts B at 2 and then A at 2, which keeps the order A,B.
            if (index >= 0) // we need to reverse the order because we insert one an index
            {
                pastedWatchLists.Reverse();
            }

            WatchListEntity clone = null;

            foreach (var watchList in pastedWatchLists)
            {
                // Each name is made free against the existing watch lists before the list is
                // added, so a paste never duplicates a name already in the list.
                watchList.Name = WatchListController.GetFreeWatchlistName(watchList.Name);
                // After the loop, clone holds the last list inserted. With an index that is the
                // first list in clipboard order; when appending it is the last.
                clone = PasteWatchList(watchList, index);
                ProgramTreeControllerChanges.PasteWatchList(watchList, null);
            }
            
            if (answer == QuestionResponses.Yes)
            {
                CopyPasteHelper.RestoreProgramCopyPaste(copyPasteResult, copyOptions);
            }

            // clone is non-null here because an empty paste already threw above.
            WatchListController.SelectedWatchList = WatchListController.WatchLists.FirstOrDefault(w => w.Entity.Id == clone.Id);
            ProgramValidationService.RunMainValidation();
            AsyncHelper.UnlockOperation();
            // Closes the change batch opened by BeginPasteWatchLists, after validation has run and
            // the lock has been released.
            ProgramTreeControllerChanges.EndPasteWatchLists();
        }

        /// <summary>
        /// Adds the instance it was given to the project and returns that same instance; no copy is
        /// made here.
        /// </summary>
        private WatchListEntity PasteWatchList(WatchListEntity pastedWatchList, int index = -1)
        {
            if (index < 0)
            {
                CurrentProject.SoftwareConfiguration.WatchLists.Add(pastedWatchList);
            }
            else
            {
                CurrentProject.SoftwareConfiguration.WatchLists.Insert(index, pastedWatchList);
            }
            return pastedWatchList;
        }

        /// <summary>
        /// Does nothing without a controller or a selection. Entries without an entity are skipped.
        /// </summary>
        public void CopySelectedWatchLists()
        {
            if (WatchListController != null && WatchListController.SelectedWatchLists.Any())
            {
                var watchLists = CurrentProject;
                // Sorted by position in the project, so the clipboard keeps project order rather
                // than the order in which the lists were clicked.
                var wlvm = WatchListController.SelectedWatchLists.Where(w => w.Entity != null).
                    OrderBy(w => CurrentProject.SoftwareConfiguration.WatchLists.IndexOf(w.Entity)).Select(w => w.Entity).ToList();

                // Despite its name, watchLists holds the current project, which is passed with the
                // ordered entities.
                WatchListCopyPaste pouCopyPaste = CopyPasteHelper.ExtractWatchListCopyPaste(watchLists, wlvm);
                ClipboardHelper.SetXmlDataToClipboard(pouCopyPaste, null);
            }
        }

        /// <summary>
        /// Import all watch lists from .csv file
        /// </summary>
        public void ImportAllWatchLists()
        {
            // Passes the current count as the index, so imported lists go after all existing ones.
            ImportSelectedWatchLists(CurrentProject.SoftwareConfiguration.WatchLists.Count);
        }

        /// <summary>
        /// Import watch lists from .csv file
        /// </summary>
        /// <param name="index"> Insert index of watch lists </param>
        public void ImportSelectedWatchLists(int index = -1)
        {
            // The index is forwarded unchanged to the import popup.
            ShowWatchlistImportPopup(index);
        }

        /// <summary>
        /// Export all watch lists to .csv file
        /// </summary>
        public void ExportAllWatchLists()
        {
            // Exports only view models whose entity is still in the project, ordered by project
            // position. An empty list does nothing.
            if (WatchListController.WatchLists != null && WatchListController.WatchLists.Any())
            {
                var watchListsIds = CurrentProject.SoftwareConfiguration.WatchLists.Select(w => w.Id);
                var watchLists = WatchListController.WatchLists.Where(vm => vm.Entity != null && watchListsIds.Contains(vm.Entity.Id)).OrderBy(vm => CurrentProject.SoftwareConfiguration.WatchLists.IndexOf(vm.Entity)).ToList();
                // Stored here and read back by ExportWatchlistsToCsv when the export command runs.
                _watchlistExportViewModel.DefineWatchlistsToExport(watchLists);
                ShowWatchlistsExportPopup();
            }
        }

        /// <summary>
        /// Export selected watch lists to .csv file
        /// </summary>
        public void ExportSelectedWatchLists()
        {
            if (WatchListController.SelectedWatchLists != null && WatchListController.SelectedWatchLists.Any())
            {
                var wlvm = WatchListController.SelectedWatchLists.Where(w => w.Entity != null)
                    .OrderBy(w => CurrentProject.SoftwareConfiguration.WatchLists.IndexOf(w.Entity)).ToList();
                _watchlistExportViewModel.DefineWatchlistsToExport(wlvm);
                ShowWatchlistsExportPopup();
            }
        }

        /// <summary>
        /// Show Popup that manage .csv export
        /// </summary>
        public void ShowWatchlistsExportPopup()
        {
            // CanShowWatchlistsExportPopup returns true, so this guard never throws.
            if (!CanShowWatchlistsExportPopup())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand,
                    "ShowWatchlistsExportPopup", "CanShowWatchlistsExportPopup"));
            }

            // Each opening resets the separator to semicolon and turns headers on, discarding
            // choices from the last export.
            _watchlistExportViewModel.Separator = CsvSeparator.Semicolon;
            _watchlistExportViewModel.Headers = true;
            // Without an attached view the defaults are still reset, but no popup is shown.
            if (AttachedView != null)
            {
                AttachedView.ShowExportWatchlistsPopup();
            }
        }

        public bool CanShowWatchlistsExportPopup()
        {
            return true;
        }

        /// <summary>
        /// Export selected watch lists to .csv file
        /// </summary>
        public void ExportWatchlistCommandExecute()
        {
            if (!ExportWatchlistCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand,
                    "ExportWatchlistCommandExecute", "ExportWatchlistCommandCanExecute"));
            }
            ExportWatchlistsToCsv();
        }

        public bool ExportWatchlistCommandCanExecute()
        {
            // Export is blocked while the project is password-locked or the export settings are
            // invalid.
            return !CurrentProject.IsPasswordLocked && _watchlistExportViewModel.IsValid;
        }

        /// <summary>
        /// Opens the select directory window to select export directory
        /// </summary>
        public void ChooseExportDirectoryCommandExecute()
        {
            if (!ChooseExportDirectoryCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand,
                    "ChooseExportDirectoryCommandExecute", "ChooseExportDirectoryCommandCanExecute"));
            }
            var newDirectoryPath = AttachedView.GetDirectoryPath();
            // A null or empty path, such as from a cancelled dialog, keeps the previous export
            // directory.
            if (!string.IsNullOrEmpty(newDirectoryPath))
            {
                _watchlistExportViewModel.ExportDirectory = newDirectoryPath;
            }
        }

        public bool ChooseExportDirectoryCommandCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Close watchlist exportation view
        /// </summary>
        public void CloseWatchlistCommandExecute()
        {
            if (!CloseWatchlistCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand,
                    "CloseWatchlistCommandExecute", "CloseWatchlistCommandCanExecute"));
            }
            // CloseWatchlistCommandCanExecute returns true, so the view is always closed.
            AttachedView.CloseCsvView();
        }

        public bool CloseWatchlistCommandCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Writes watchlist items to csv file
        /// </summary>
        private void ExportWatchlistsToCsv()
        {
            // Writes one file per list, named from the cleaned list name plus .csv in the chosen
            // directory. Two lists whose names clean to the same value target the same file, so
            // the second one hits the existing-file prompt.
            List<WatchListViewModel> exportWatchlists = _watchlistExportViewModel.WatchlistsToExport;
            foreach (WatchListViewModel watchlist in exportWatchlists)
            {
                string cleanFilename = FileHelper.CleanFilename(watchlist.Entity.Name);
                var csvFilePath = Path.Combine(_watchlistExportViewModel.ExportDirectory, cleanFilename + ".csv");

                // Defaults to Yes, so a new file is written without asking. For an existing file,
                // Yes checks that it is writable and otherwise shows an error and skips that list.
                // No skips just that list, and Cancel stops all remaining lists.
                QuestionResponses answer = QuestionResponses.Yes;
                if (FileHelper.IsFileExists(csvFilePath))
                {
                    answer = AttachedView.ExecuteAndReturn(view => view.Ask("FileAlreadyExistsReplaceQuestionParameter", new object[] { cleanFilename + ".csv" }, "WarningPopupTitle", InformationLevel.Warning, QuestionResponses.Yes | QuestionResponses.No | QuestionResponses.Cancel), true);
                    if (answer == QuestionResponses.Yes)
                    {
                        if (!FileHelper.IsWritable(csvFilePath))
                        {
                            AttachedView.Display(CommonLocalizationResources.ImpossibleSaveFileMessage, CommonLocalizationResources.ImpossibleSaveFileTitle, InformationLevel.Error);
                            continue;
                        }
                    }
                    else if (answer == QuestionResponses.Cancel) break;
                }

                if (answer == QuestionResponses.Yes)
                {
                    // If the writer is not ready, nothing is written for this list and no message
                    // is shown.
                    using (var streamWriter = new CsvFileWriter(csvFilePath, SymbolListController.CodepageToEncoding(CsvCodepage.Unicode), true))
                    {
                        if (streamWriter.IsReady)
                        {
                            streamWriter.Separator = SymbolListController.CsvSeparatorToChar(_watchlistExportViewModel.Separator);

                            if (_watchlistExportViewModel.Headers)
                            {
                                // One header line holding the address label is written, followed
                                // by one line per item with its expression.
                                streamWriter.WriteLine(LocalizationResources.CsvAddressLabel);
                            }

                            foreach (WatchListItemViewModel item in watchlist.WatchListItemsViewModel)
                            {
                                streamWriter.WriteLine(item.Expression);
                            }
                        }
                    }
                }
            }
            // Runs after the loop finishes or after Cancel breaks out of it, so the export view
            // closes in both cases.
            AttachedView.CloseCsvView();
        }
        #endregion

        #endregion
    }
}
