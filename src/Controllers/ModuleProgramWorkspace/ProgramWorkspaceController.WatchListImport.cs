/*
 * Imports watchlists from CSV files into the current project, and rebuilds the data-object view
 * models the workspace shows for the selected mapping type. ShowWatchlistImportPopup prepares the
 * import view model with a separator and an insertion index.
 * ChooseWatchlistImportFilePathCommandExecute fills in the path, and ImportWatchlistCommandExecute
 * turns each listed file into a uniquely named watchlist, bracketed by the program tree's
 * BeginAddWatchList and EndAddWatchList calls. UpdateSelectedMappingType picks the mapping type.
 * UpdateDataObjectsViewModel then drops the old view models, builds new ones from a function block
 * factory or from mapping data, and passes them to SetAllViewModel, which subscribes to them and
 * groups them into rows of ten for the mapping view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramTree;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Symbols;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files.Readers;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files.Readers.CsvGrammar;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files.Writers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// Class used to manage program operations for the Workspace
    /// </summary>
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController, INotifyPropertyChanged
    {
        /// <summary>
        /// Specifies if we can show the watchlist import filePath popup
        /// </summary>
        /// <returns></returns>
        public bool CanShowWatchlistImportPopup()
        {
            // The popup and its command need the import view model to exist;
            // ShowWatchlistImportPopup throws InvalidOperationException when this returns false.
            return _watchlistImportViewModel != null;
        }

        /// <summary>
        /// Method used to create a new watchlist from an imported file
        /// </summary>
        public void ShowWatchlistImportPopup(int index)
        {
            if (!CanShowWatchlistImportPopup())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "ShowWatchlistImportPopup", "CanShowWatchlistImportPopup"));
            }
            // Each opening resets the separator to semicolon and stores the insertion index, so
            // choices from an earlier import are not kept; an index of -1 makes the import append
            // at the end of the project's watchlists.
            _watchlistImportViewModel.Separator = CsvSeparator.Semicolon;
            _watchlistImportViewModel.Index = index;
            // With no attached view, the view model is still prepared but no popup is shown.
            if (AttachedView != null)
            {
                AttachedView.ShowImportWatchlistsPopup();
            }
        }

        /// <summary>
        /// Method used to create watchlists from an imported file
        /// </summary>
        public void ImportWatchlistCommandExecute()
        {
            if (!ImportWatchlistCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "ImportWatchlistCommandExecute", "ImportWatchlistCommandCanExecute"));
            }

            var wrongFileNames = new List<string>();
            // The separator is converted once and applied to every file in the path list.
            var separator = SymbolListController.CsvSeparatorToChar(_watchlistImportViewModel.Separator);

            // ImportFilePath may hold several paths joined by FileHelper.FileListSeparator; each
            // path is read on its own and can yield one watchlist.
            var listImportDatas = _watchlistImportViewModel.ImportFilePath.Split(FileHelper.FileListSeparator);
            foreach (var importData in listImportDatas)
            {
                // csvFile stays null when the reader is not ready, and that file is then skipped
                // without adding a message to wrongFileNames.
                CsvFile csvFile = null;
                using (var csvFileReader = new CsvFileReader(importData))
                {
                    if (csvFileReader.IsReady)
                    {
                        csvFileReader.Separator = separator;
                        csvFile = (CsvFile)csvFileReader.Read();
                    }
                }     
           
                if (csvFile != null)
                {
                    var recordsOk = new List<CsvRecord>();
                    // Fills recordsOk with the records that pass CheckWatchlistCsvFile; an
                    // optional header line is left out.
                    CheckWatchlistCsvFile(csvFile, recordsOk);
                    if (recordsOk.Count > 0)
                    {
                        JaldeMex.CustomerSoftware.Pace.ShellToolkit.Controls.Input.SECursor.OverrideCursor = null;
                        // a watchlist cannot hold more than 64 objects: warn the user
                        if (recordsOk.Count > WatchListController.WatchListMaxSize)
                        {
                            // Only a warning is recorded here; the watchlist is still created, and
                            // each name is still offered to the watch list controller, whose
                            // can-execute check decides whether it is added.
                            wrongFileNames.Add(string.Format(LocalizationResources.WatchlistImportMaxObjectsError, WatchListController.WatchListMaxSize, importData));
                        }

                        var watchlist = new WatchListEntity();

                        // The name comes from the file name after the last backslash, minus the
                        // last extension, for example "C:\lists\motors.csv" gives "motors" and
                        // "pumps.v2.csv" gives "pumps.v2"; a path with no backslash is used whole
                        // because LastIndexOf returns -1.
                        var watchlistName = importData.Substring(importData.LastIndexOf('\\') + 1);
                        var extensionIndex = watchlistName.LastIndexOf('.');
                        if (extensionIndex >= 0)
                        {
                            watchlistName = watchlistName.Remove(extensionIndex); // Remove .csv
                        }
                        // GetFreeWatchlistName is given the derived name so that the new
                        // watchlist's name does not repeat one already in use.
                        watchlist.Name = _watchListController.GetFreeWatchlistName(watchlistName);

                        // The add is bracketed by BeginAddWatchList and EndAddWatchList, with
                        // AddWatchList called between them once the objects are in place.
                        ProgramTreeControllerChanges.BeginAddWatchList();
                        // Index is not changed inside the loop, so with several files and an index
                        // such as 2, each new watchlist is inserted at 2 and later files end up
                        // before earlier ones.
                        if (_watchlistImportViewModel.Index == -1)
                        {
                            CurrentProject.SoftwareConfiguration.WatchLists.Add(watchlist);
                        }
                        else
                        {
                            CurrentProject.SoftwareConfiguration.WatchLists.Insert(_watchlistImportViewModel.Index, watchlist);
                        }
                        // The new watchlist is selected by Id before its objects are added; its
                        // Entity is passed to the program tree afterwards, and SelectedWatchList
                        // is null if no wrapper matches.
                        _watchListController.SelectedWatchList = _watchListController.WatchLists.FirstOrDefault(wl => wl.Entity.Id == watchlist.Id);
                        foreach (var csvRecord in recordsOk)
                        {
                            // Records reaching this point have exactly one field, which holds the
                            // variable name.
                            var btVariableName = csvRecord.Fields[0].Value;
                            // Empty records, and names the controller refuses, are skipped without
                            // a message.
                            if ((!SymbolListController.IsAnEmptyRecord(csvRecord)) && (_watchListController.AddNewObjectToWatchListCommandCanExecute(btVariableName)))
                            {
                                _watchListController.AddNewObjectToWatchListCommandExecute(btVariableName);
                            }
                        }
                        ProgramTreeControllerChanges.AddWatchList(_watchListController.SelectedWatchList.Entity, _watchlistImportViewModel.Index);
                        ProgramTreeControllerChanges.EndAddWatchList();
                    }
                    else
                    {
                        // A file that was read but has no valid record gets a warning naming its
                        // path.
                        wrongFileNames.Add(string.Format(LocalizationResources.ConstantImportNoCorrectEntry, importData));
                    }
                }
            }

            // All warnings are joined with newlines and shown in one message after every file has
            // been processed.
            if (wrongFileNames.Any())
            {
                if (AttachedView != null)
                {
                    AttachedView.Display(String.Join("\n", wrongFileNames), LocalizationResources.Warning, JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.InformationLevel.Warning);
                }
            }
            // The CSV view is closed whether or not warnings were shown.
            AttachedView.CloseCsvView();
        }

        /// <summary>
        /// Method used to check if ImportWatchlistCommandExecute can be done accordingly to viewmodel validation
        /// </summary>
        /// <returns>true if ImportWatchlistCommandExecute can be done accordingly to viewmodel validation</returns>
        public bool ImportWatchlistCommandCanExecute()
        {
            // Import is refused while the project is password locked or while the import view
            // model reports itself invalid.
            return !CurrentProject.IsPasswordLocked && _watchlistImportViewModel.IsValid;
        }

        /// <summary>
        /// Method to call popup to specify csv file path
        /// </summary>
        public void ChooseWatchlistImportFilePathCommandExecute()
        {
            if (!ChooseWatchlistImportFilePathCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "ChooseWatchlistImportFilePathCommandExecute", "ChooseWatchlistImportFilePathCommandCanExecute"));
            }

            // A null or empty result leaves the previously chosen path unchanged.
            var importData = AttachedView.GetFilePath(true);
            if (string.IsNullOrEmpty(importData) == false)
            {
                _watchlistImportViewModel.ImportFilePath = importData;
            }
        }

        /// <summary>
        /// Method to check authorisation on ChooseImportFilePathCommand
        /// </summary>
        /// <returns>always true</returns>
        public bool ChooseWatchlistImportFilePathCommandCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Only the first record may be a header: it is dropped if SymbolListController.IsAnHeader
        /// says so, and otherwise checked like the rest, so "Name", "%M0", "%MW3" yields two
        /// records; a header-like line further down is checked as data.
        /// </summary>
        private void CheckWatchlistCsvFile(CsvFile file, List<CsvRecord> recordsOK)
        {
            var first = true;
            foreach (var record in file.Records)
            {
                if (first)
                {
                    if (!SymbolListController.IsAnHeader(record))
                    {
                        if (CheckWatchlistCsvRecord(record))
                        {
                            recordsOK.Add(record);
                        }
                    }
                    first = false;
                }
                else
                {
                    if (CheckWatchlistCsvRecord(record))
                    {
                        recordsOK.Add(record);
                    }
                }
            }
        }

        /// <summary>
        /// A record passes when it has exactly one field, so "%M0" is kept and "%M0;x" is rejected;
        /// a null record also passes because the field count is checked only for non-null records.
        /// </summary>
        private bool CheckWatchlistCsvRecord(CsvRecord record)
        {
            var csvLineOK = true;
            if ((record != null) && (record.Fields.Count != 1))
            {
                csvLineOK = false;
            }
            return csvLineOK;
        }

        /// <summary>
        /// Method to add a watchlist
        /// </summary>
        public void AddWatchlistExecute()
        {
            // The watchlist add and remove commands hand off directly to the watch list
            // controller.
            _watchListController.AddWatchlistExecute();
        }

        /// <summary>
        /// Method to check if a watchlist can be added
        /// </summary>
        /// <returns></returns>
        public bool AddWatchlistCanExecute()
        {
            return _watchListController.AddWatchlistCanExecute();
        }

        /// <summary>
        /// Method to remove a new watchlist
        /// </summary>
        public void RemoveWatchlistExecute(Guid wathlistId)
        {
            _watchListController.RemoveWatchlistExecute(wathlistId);
        }

        /// <summary>
        /// Method to check if a watchlist can be removed 
        /// </summary>
        /// <returns>true if watchlist can be removed</returns>
        public bool RemoveWatchlistCanExecute(Guid wathlistId)
        {
            return _watchListController.RemoveWatchlistCanExecute(wathlistId);
        }

        public void UpdateProgramDataPropertiesView(IProgramDataPropertiesView view)
        {
            // Replaces any earlier properties view reference with the given one.
            _dataPropertiesView = view;
        }

        private void ClearAllViewModel()
        {
            // Handlers are removed before the collections are cleared so that discarded view
            // models no longer call DataObjectViewModelPropertyChanged; this also replaces the
            // memory allocation view model with a new empty one.
            UnSubscribeAllViewModel(_allDataObjectsVm);  
            _allDataObjectsVm.Clear();
            _mappingViewModels.Clear();
        }

        private void SetAllViewModel(IList<IDataConfigurationViewModel> tempList)
        {
            // Subscribe before to set AllDataObjectsVm to update MemoryAllocationViewModel
            SubscribeAllViewModel(tempList);

            // Assigned after subscription, so any change raised while the list is being bound is
            // already handled.
            AllDataObjectsVm = tempList;

            // compute mappingViewModel only in mapping view mode to gain performance
            // We can't update only in display mode due to the mapping/unmapping process
            if (IsViewDisplayed(WorkspaceViewType.Mapping))
            {
                var tempListMapping = new List<MappingViewModel>();
                var workList = new List<IDataConfigurationViewModel>();

                // View models are grouped into rows of ten, with a shorter final row, so 23 items
                // give rows of 10, 10 and 3, and an empty list gives no rows.
                for (int i = 0; i < tempList.Count; i++)
                {
                    workList.Add(tempList.ElementAt(i));
                    if ((workList.Count == 10) || (i == (tempList.Count - 1)))
                    {
                        var line = new MappingViewModel(workList);
                        tempListMapping.Add(line);
                        workList.Clear();
                    }
                }
                MappingViewModels = tempListMapping;
            }
            else
            {
                // Outside the mapping view, MappingViewModels is not rebuilt and the mapping view
                // flag is cleared.
                IsMappingView = false;
            }
        }

        public void UpdateDataObjectsViewModel()
        {
            // Unsubscribe to old AvailableData
            if (_ptoObjectsAllocationViewModel != null)
            {
                // The previous PTO allocation view model releases its subscriptions before a new
                // one replaces it below.
                _ptoObjectsAllocationViewModel.UnsubscribeEvent();
            }

            // ClearAllViewModel calls UnsubscribeEvent on _memoryAllocationViewModel, so that
            // field must be non-null here; afterwards it holds a fresh empty instance.
            ClearAllViewModel();

            List<IDataConfigurationViewModel> tempList = new List<IDataConfigurationViewModel>();

            // A non-null factory means the selected type is a function block type, and its view
            // models are built from the project's function blocks that the factory matches; if the
            // type has no program element type the list stays empty.
            var fbFactory = FbConfigurationViewModelManager.Instance.GetFactory(SelectedMappingType);
            if (fbFactory != null)
            {
                ProgramElementTypes programElementType;
                if (ProgramTreeItemTypeHelper.TryGetProgramElementType(SelectedMappingType, out programElementType))
                {
                    tempList.AddRange(
                        CurrentProject.SoftwareConfiguration.FunctionBlocks[programElementType]
                        .Where(fb => fbFactory.GetMatch(fb))
                        .Select(fb => fbFactory.Create(fb)));
                }
            }
            else
            {
                // Other mapping types fill the list from mapping-type data; the memory allocation
                // view model is then computed from that full list so that RealForcedCount counts
                // every object.
                SetMemoryRepresentation(SelectedMappingType);

                // Create a buffer list of IDataConfigurationViewModel with the list of GlobalVariableEntities filtered
                tempList.AddRange(GetViewModelsFromMappingType(SelectedMappingType));

                // Set MemoryRepresentation by using Buffer List to get RealForcedCount
                _memoryAllocationViewModel = GetMemoryAllocationViewModel(SelectedMappingType, tempList);

                // Filter the buffer list if IsForcing 
                if (_memoryAllocationViewModel.Allocation == AllocationModeEnum.Forcing)
                {
                    // In forcing mode only the first min(RealForcedCount, Max) objects are kept,
                    // for example 40 objects with RealForcedCount 12 and Max 8 leave the first 8.
                    tempList = tempList.GetRange(0, Math.Min(_memoryAllocationViewModel.RealForcedCount, _memoryAllocationViewModel.Max)).ToList();
                }
            }

            // Built on the final, possibly truncated list; for function block types
            // _memoryAllocationViewModel keeps the empty instance set during clearing.
            _ptoObjectsAllocationViewModel = new PtoObjectsAllocationViewModel(CurrentProject, tempList, SelectedMappingType);

            this.RaisePropertyChanged("PtoObjectsAllocationViewModel");

            // Refresh symbol unicity with real list
            Helpers.SymbolValidationHelper.RefreshSymbolUnicity<BasePlcObject>(tempList);

            // The list of all data objects that will be displayed is ready
            // Update data objects collection by this list
            SetAllViewModel(tempList);

            // reinitialize current elements
            SelectedDataObjectVm = null;
        }

        private void SubscribeAllViewModel(IEnumerable<IDataConfigurationViewModel> configurationViewModels)
        {
            // Subscribe to property changes of all view models
            foreach (var configurationViewModel in configurationViewModels)
            {
                var notifyPropertyChange = configurationViewModel as INotifyPropertyChanged;
                if (notifyPropertyChange != null)
                {
                    notifyPropertyChange.PropertyChanged += DataObjectViewModelPropertyChanged;
                }
            }

            // Raised after the new view models are subscribed, so bindings read the allocation
            // view model assigned in UpdateDataObjectsViewModel.
            this.RaisePropertyChanged("MemoryAllocationViewModel");
        }

        private void UnSubscribeAllViewModel(IEnumerable<IDataConfigurationViewModel> configurationViewModels)
        {
            // Releases the current allocation view model and puts an empty one in its place, so
            // the field is never left null.
            _memoryAllocationViewModel.UnsubscribeEvent();
            _memoryAllocationViewModel = new MemoryAllocationViewModel();

            foreach (var configurationViewModel in configurationViewModels)
            {
                var notifyPropertyChange = configurationViewModel as INotifyPropertyChanged;
                if (notifyPropertyChange != null)
                {
                    notifyPropertyChange.PropertyChanged -= DataObjectViewModelPropertyChanged;
                }

                // Each view model also releases its own subscriptions, whether or not it
                // implements INotifyPropertyChanged.
                configurationViewModel.UnsubscribeEvent();
            }
        }

        public void UpdateSelectedMappingType()
        {
            var factory = FbConfigurationViewModelManager.Instance.GetFactory(SelectedProgramTreeItemType);
            // A function block type becomes the mapping type only if it maps to a program element
            // type; otherwise SelectedMappingType is left unchanged.
            if (factory != null)
            {
                ProgramElementTypes programElementType;
                if (ProgramTreeItemTypeHelper.TryGetProgramElementType(SelectedProgramTreeItemType, out programElementType))
                {
                    SelectedMappingType = SelectedProgramTreeItemType;
                }
            }
            else
            {
                // !!! All these types must correspond to IDataConfigurationViewModel implementations in the factories below
                switch (SelectedProgramTreeItemType)
                {
                    // Mapping
                    case ProgramTreeItemType.MemoryBit:
                    case ProgramTreeItemType.MemoryWord:
                    case ProgramTreeItemType.ConstantWord:

                    // FB
                    case ProgramTreeItemType.Timer:
                    case ProgramTreeItemType.Counter:
                    case ProgramTreeItemType.FastCounter:
                    case ProgramTreeItemType.Register:
                    case ProgramTreeItemType.Drum:
                    case ProgramTreeItemType.ShiftBitRegister:
                    case ProgramTreeItemType.Msg:
                    case ProgramTreeItemType.StepCounter:
                    case ProgramTreeItemType.AnalogInput:
                    case ProgramTreeItemType.AnalogOutput:
                    case ProgramTreeItemType.DigitalInput:
                    case ProgramTreeItemType.InputAssembly:
                    case ProgramTreeItemType.OutputAssembly:
                    case ProgramTreeItemType.InputRegister:
                    case ProgramTreeItemType.HoldingRegister:
                    case ProgramTreeItemType.DigitalOutput:
                    case ProgramTreeItemType.DigitalInputIoScanner:
                    case ProgramTreeItemType.DigitalOutputIoScanner:
                    case ProgramTreeItemType.RegisterInputIoScanner:
                    case ProgramTreeItemType.RegisterOutputIoScanner:
                    case ProgramTreeItemType.HighSpeedCounter:
                    case ProgramTreeItemType.PulseTrainOutput:
                    case ProgramTreeItemType.ScheduleBlock:
                    case ProgramTreeItemType.PID:

                    // Status
                    case ProgramTreeItemType.SystemBit:
                    case ProgramTreeItemType.SystemWord:
                    case ProgramTreeItemType.GrafcetStep:
                    case ProgramTreeItemType.MotionTaskTables:
                    case ProgramTreeItemType.InputStatus:
                    case ProgramTreeItemType.OutputStatus:
                    case ProgramTreeItemType.IoScannerStatus:

                    // Devices
                    case ProgramTreeItemType.Drive:

                    // Types
                    case ProgramTreeItemType.UserDefineFunctionBlock:
                        // Each listed type becomes the mapping type directly; the list must stay
                        // in step with the types the view model factories can build.
                        SelectedMappingType = SelectedProgramTreeItemType;
                        break;
                    default:
                        // For any other type, the previous mapping type is kept while the mapping
                        // view is displayed and reset to None otherwise.
                        if (!IsViewDisplayed(WorkspaceViewType.Mapping))
                        {
                            // No need to refresh IDataConfigurationViewModels since PrgTreeView is not visible at all
                            SelectedMappingType = ProgramTreeItemType.None;
                        }
                        break;
                }
            }
        }
    }
}
