/*
 * Backs the symbol-list editor of the program workspace: it builds one SymbolListItemViewModel per
 * PLC object that carries a user symbol, lets the user edit, dissociate, search, apply or cancel
 * those edits, and imports or exports the list as CSV. UpdateSymbolsList is the central rebuild,
 * and the commands that change the model call it afterwards; it detaches row handlers, rereads the
 * objects, re-checks symbol unicity and republishes debug messages. Row edits flow back through
 * DataObjectViewModelPropertyChanged, guarded by the _inProcess and _inRefreshProcess flags so
 * bulk operations and unicity refreshes do not recurse. CSV import reads records, validates them
 * into a report, optionally writes a backup and applies them in Delta or Full mode, while export
 * writes the displayed rows; both show results through the attached view. Default symbols such as
 * MW_10 are derived from addresses by regex for used objects that the rungs reference, and deleted
 * only while they still equal that derivation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Practices.Prism;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Attributes;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.CrossReferences;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.SearchReplace;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using ControllersHelpers = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using CommonResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files.Readers.CsvGrammar;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files.Readers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files.Writers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using System.Collections.ObjectModel;
using System.IO;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using System.Text;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Symbols
{
    /// <summary>
    /// Acts both as the controller of ISymbolListView and as the IDataErrorInfo source for the CSV
    /// dialog fields. Handlers attached in the constructor and in UpdateSymbolsList are removed
    /// again in Dispose, so a new subscription must be added to both places.
    /// </summary>
    public class SymbolListController : BaseController<ISymbolListView>, IDataErrorInfo
    {
        /// <summary>
        /// Pattern for the import path check: any text ending in .csv, tested case-insensitively,
        /// so data.CSV passes and data.csv.bak fails.
        /// </summary>
        private const string CsvExt = @"^.*\.csv$";

        /// <summary>
        /// May be null; every use below checks it before calling AnalyseMetadataSynchronization.
        /// </summary>
        private readonly ConnectionController _connectionController;
        private readonly IProgramValidationService _programValidationService;
        private readonly IDebugMessageService _debugMessageService;
        /// <summary>
        /// The displayed rows, rebuilt by UpdateSymbolsList in address order with one row per
        /// object that has a non-empty symbol. Each row carries a
        /// DataObjectViewModelPropertyChanged handler that has to be removed before the row leaves
        /// the list.
        /// </summary>
        private readonly ObservableCollection<SymbolListItemViewModel> _symbolListItemViewModels;
        private SymbolListItemViewModel _selectedSymbolItemViewModel;
        /// <summary>
        /// Multi-selection of rows, exposed as a mutable IList through
        /// SelectedSymbolItemsViewModels; the dissociate command acts on its contents and a project
        /// load clears it.
        /// </summary>
        private readonly List<SymbolListItemViewModel> _selectedSymbolItemsViewModels;
        /// <summary>
        /// Set during ApplyAll and CancelAll so that property changes fired by rows being rewritten
        /// trigger no per-row unicity refresh or removal, and so ApplyAll cannot start again while
        /// running.
        /// </summary>
        private bool _inProcess;
        /// <summary>
        /// Re-entrancy guard for DataObjectViewModelPropertyChanged: the unicity refresh it runs
        /// can itself raise Address or Symbol changes on other rows.
        /// </summary>
        private bool _inRefreshProcess;
        /// <summary>
        /// True while the list has pending edits; it blocks switching between address and symbol
        /// editing modes and enables Cancel All.
        /// </summary>
        private bool _symbolListVmDirty;
        private string _searchText;
        private string _symbol;

        /// <summary>
        /// Shared search-and-replace manager, used by ApplyAll to rewrite rung code text when
        /// addresses move.
        /// </summary>
        private static SearchReplaceManager SearchReplace { get { return BusinessSearchAndReplaceTools.SearchAndReplaceManager; } }
        /// <summary>
        /// Resolved from the service locator on every access and never kept in a field.
        /// </summary>
        protected PlcObjects PlcObjects
        {
            get { return ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects; }
        }
        /// <summary>
        /// Also resolved on every access; the grid copy and cross-reference commands delegate to
        /// it.
        /// </summary>
        public IProgramWorkspaceController ProgramWorkspaceController
        {
            get { return ServiceLocator.Current.GetInstance<IProgramWorkspaceController>(); }
        }

        public ObservableCollection<SymbolListItemViewModel> SymbolListItemViewModels
        {
            get { return _symbolListItemViewModels; }
        }
        public SymbolListItemViewModel SelectedSymbolItemViewModel
        {
            get { return _selectedSymbolItemViewModel; }
            set
            {
                _selectedSymbolItemViewModel = value;
                RaisePropertyChanged("SelectedSymbolItemViewModel");
            }
        }
        public IList<SymbolListItemViewModel> SelectedSymbolItemsViewModels
        {
            get { return _selectedSymbolItemsViewModels; }
        }

        private EditionModeEnum _selectedEditionMode;
        private CustomSymbolItemViewModel _customSymbolItemViewModel;
        private CsvSeparator _separator;
        /// <summary>
        /// Pending matches for the address and symbol searches; each search call consumes one entry
        /// and refills the list once it is empty, and editing the matching custom input clears it.
        /// </summary>
        private readonly List<SymbolListItemViewModel> _addressSearchResults;
        private readonly List<SymbolListItemViewModel> _symbolSearchResults;
        private bool _headers;
        private bool _comments;
        private CsvCodepage _codepage;
        /// <summary>
        /// Static, so the last export folder, export file name and import path carry over when a
        /// new controller is created; the constructor resets them only when they are null or point
        /// at something that no longer exists.
        /// </summary>
        private static string _exportfile;
        private static string _exportdirectory;
        private static string _importfilepath;
        private CsvImportMode _mode;
        private bool _backup;
        /// <summary>
        /// Messages of the last CSV import or export, shown by the report view and saved by
        /// ReportCommandExecute; cleared when an import or export dialog opens and when an import
        /// starts.
        /// </summary>
        private readonly ObservableCollection<MsgResultViewModel> _resultsReport;

        public CustomSymbolItemViewModel CustomSymbolItemViewModel
        {
            get { return _customSymbolItemViewModel; }
            set
            {
                // Reference comparison: assigning the same instance raises no notification.
                if (ReferenceEquals(_customSymbolItemViewModel, value)) return;

                _customSymbolItemViewModel = value;
                RaisePropertyChanged("CustomSymbolItemViewModel");
            }
        }
        public CsvSeparator Separator
        {
            get { return _separator; }
            set
            {
                if (_separator == value) return;

                _separator = value;
                RaisePropertyChanged("Separator");
            }
        }
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                RaisePropertyChanged("SearchText");
            }
        }
        /// <summary>
        /// The editing mode may change only while offline and with no pending row edits.
        /// </summary>
        public bool IsCentricModeSwitchingAllowed
        {
            get
            {
                return !ApplicationContext.IsConnected && !_symbolListVmDirty;
            }
        }
        public bool IsSymbolListVmDirty
        {
            get { return _symbolListVmDirty; }
            set
            {
                // Both names are raised because IsCentricModeSwitchingAllowed is derived from this
                // flag.
                _symbolListVmDirty = value;
                RaisePropertyChanged("IsSymbolListVmDirty");
                RaisePropertyChanged("IsCentricModeSwitchingAllowed");
            }
        }
        public EditionModeEnum SelectedEditionMode
        {
            get { return _selectedEditionMode; }
            set
            {
                if (_selectedEditionMode == value)
                {
                    return;
                }

                // The columns are switched before the change is announced, so listeners see the
                // grid already in the new mode.
                _selectedEditionMode = value;
                UpdateGridColumnsVisibility();

                RaisePropertyChanged("SelectedEditionMode");
            }
        }

        public string SymbolText
        {
            get { return _symbol; }
            set
            {
                _symbol = value;
                RaisePropertyChanged("SymbolText");
            }
        }

        /// <summary>
        /// Export options; ShowExportSymbolsCommandExecute also resets them through the fields,
        /// which raises no notification.
        /// </summary>
        public bool Headers
        {
            get { return _headers; }
            set
            {
                if (_headers == value)
                    return;
                _headers = value;
                RaisePropertyChanged("Headers");
            }
        }
        public bool Comments
        {
            get { return _comments; }
            set
            {
                if (_comments == value)
                    return;
                _comments = value;
                RaisePropertyChanged("Comments");
            }
        }
        public CsvCodepage CodePage
        {
            get { return _codepage; }
            set
            {
                if (_codepage == value)
                    return;
                _codepage = value;
                RaisePropertyChanged("CodePage");
            }
        }
        public string ExportFile
        {
            get { return _exportfile; }
            set
            {
                // Equals is called on the stored value, which relies on the constructor having
                // replaced null with an empty string.
                if (_exportfile.Equals(value))
                    return;
                _exportfile = value;
                RaisePropertyChanged("ExportFile");
                // The error texts of both ExportFile and ExportDirectory depend on the combined
                // path length, so both names are announced whenever either one changes.
                RaisePropertyChanged("ExportDirectory");
            }
        }
        public string ExportDirectory
        {
            get { return _exportdirectory; }
            set
            {
                if (_exportdirectory.Equals(value))
                    return;
                _exportdirectory = value;
                RaisePropertyChanged("ExportDirectory");
                RaisePropertyChanged("ExportFile");
            }
        }
        public string ImportFilePath
        {
            get { return _importfilepath; }
            set
            {
                if (_importfilepath.Equals(value))
                    return;
                _importfilepath = value;
                RaisePropertyChanged("ImportFilePath");
            }
        }
        /// <summary>
        /// Delta or Full; ImportCommandExecute shows how each mode treats symbols and comments that
        /// already exist.
        /// </summary>
        public CsvImportMode ImportMode
        {
            get { return _mode; }
            set
            {
                if (_mode == value)
                    return;
                _mode = value;
                RaisePropertyChanged("ImportMode");
            }
        }
        public bool Backup
        {
            get { return _backup; }
            set
            {
                if (_backup == value)
                    return;
                _backup = value;
                RaisePropertyChanged("Backup");
            }
        }
        public ObservableCollection<MsgResultViewModel> ResultsReport { get { return _resultsReport; } }
        public bool IsSaveReportEnable { get { return true; } }

        /// <summary>
        /// Addresses eligible for a default symbol: memory, system, constant and I/O types, an
        /// index, an optional .index part and an optional :Xn bit, e.g. %MW10, %I0.3 or %MW5:X2.
        /// Group 1 captures the type letters; for %MW10 the M alternative fails on W and the match
        /// backtracks to MW.
        /// </summary>
        private readonly Regex _addressesForDefaultSymbolsRegex = new Regex(@"^%(M|MW|MD|MF|S|SW|KW|I|IW|Q|QW)\d+(\.\d+)?(:X\d+)?$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        /// <summary>
        /// Recognises symbols in the shape that GetdefaultSymbolFromAddress produces, e.g. M_3,
        /// MW_5_X2 or I_0_3, where input and output types need two numbers. DeleteDefaultSymbol
        /// also compares against the derived value, so matching this pattern alone is not enough.
        /// </summary>
        private readonly Regex _defaultSymbolsRegex = new Regex(@"^(((M|MW|MD|MF|S|SW|KW)_\d+)|((I|IW|Q|QW)_\d+_\d+))(_X\d+)?$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Subscribes to project, context, validation-service and custom-input events, resolves the
        /// services and sets the CSV dialog defaults: semicolon separator, headers and comments on,
        /// Unicode code page, Delta import with backup, and symbol editing mode.
        /// </summary>
        public SymbolListController(ConnectionController connectionController)
        {
            _connectionController = connectionController;

            CurrentProject.PropertyChanged += CurrentProjectOnPropertyChanged;
            ApplicationContext.PropertyChanged += ApplicationContextOnPropertyChanged;

            _symbolListItemViewModels = new ObservableCollection<SymbolListItemViewModel>();
            _selectedSymbolItemsViewModels = new List<SymbolListItemViewModel>();

            _programValidationService = ServiceLocator.Current.GetInstance<IProgramValidationService>();
            _programValidationService.RefreshSymbol += OnProgramValidationServiceRefreshSymbol;

            _debugMessageService = ServiceLocator.Current.GetInstance<IDebugMessageService>();

            _customSymbolItemViewModel = new CustomSymbolItemViewModel();
            _customSymbolItemViewModel.PropertyChanged += OnCustomSymbolItemViewModelPropertyChanged;

            _addressSearchResults = new List<SymbolListItemViewModel>();
            _symbolSearchResults = new List<SymbolListItemViewModel>();

            _separator = CsvSeparator.Semicolon;
            _headers = true;
            _comments = true;
            _selectedEditionMode = EditionModeEnum.Symbol;
            _symbolListVmDirty = false;
            _inProcess = false;

            _codepage = CsvCodepage.Unicode;
            _backup = true;
            _mode = CsvImportMode.Delta;
            // A stale directory or import file left in the static fields is cleared here, so the
            // dialogs start with an empty field rather than a missing location, and null becomes
            // empty so the setters can call Equals on it.
            if ((string.IsNullOrEmpty(_exportdirectory)) || (!Directory.Exists(_exportdirectory)))
                _exportdirectory = String.Empty;
            if (string.IsNullOrEmpty(_exportfile))
                _exportfile = string.Empty;
            if ((string.IsNullOrEmpty(_importfilepath)) || (!File.Exists(_importfilepath)))
                _importfilepath = String.Empty;
            _resultsReport = new ObservableCollection<MsgResultViewModel>();
        }

        /// <summary>
        /// Updates the symbol list.
        /// </summary>
        public void UpdateSymbolsList()
        {
            // Rebuilds the rows from the model. Symbol errors are re-posted below from the rebuilt
            // rows, so the earlier symbol messages are removed first.
            _debugMessageService.ClearSymbolMessages();

            // Old rows are detached from this controller and from their own subscriptions before
            // the clear, so discarded rows no longer call DataObjectViewModelPropertyChanged.
            foreach (var addressWithSymbolListViewModel in SymbolListItemViewModels)
            {
                var propertyChange = addressWithSymbolListViewModel as INotifyPropertyChanged;
                if (propertyChange != null)
                {
                    propertyChange.PropertyChanged -= DataObjectViewModelPropertyChanged;
                }
                addressWithSymbolListViewModel.UnsubscribeEvent();
            }

            SymbolListItemViewModels.Clear();

            // A freshly rebuilt list mirrors the model, so no edits are pending.
            IsSymbolListVmDirty = false;

            var elements = new List<SymbolListItemViewModel>();

            var objects = PlcObjects.GetObjectsWithSymbols();

            // Catalogue entry of the configured CPU; its prenaming tables hold a default symbol
            // and comment per system bit and word address.
            var device = ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueItem(CurrentProject.HardwareConfiguration.Plc.Cpu.Reference);

            foreach (var plcObject in objects)
            {
                // Check if the object does not exist anymore.
                // If it doesn't exist anymore, dissociate the symbol and comment.
                if (PlcObjects.GetPlcObject(plcObject.Address, true, true) == null)
                {
                    // A null lookup means the address no longer exists in the configuration; the
                    // stale association is removed from the model as a side effect of the refresh
                    // and no row is built.
                    PlcObjects.DissociateSymbolAndComment(plcObject.Address);
                    continue;
                }

                // Check if it is a default symbol or a default comment.
                var simpleOperandType = OperandTypeHelpers.ItsOperandType(plcObject.Address);
                // System bits and words whose symbol and comment still match the CPU prenaming, as
                // judged by AreSymbolAndCommentEquals, are left out of the list; once either one
                // is edited, the object appears.
                if (simpleOperandType == SimpleOperandType.SystemBit)
                {
                    if (device.SystemBitPrenaming.ContainsKey(plcObject.Address)
                        && device.SystemBitPrenaming[plcObject.Address].AreSymbolAndCommentEquals(plcObject.Symbol, plcObject.Comment))
                    {
                        // It is a default symbol or a default comment, ignore it.
                        continue;
                    }
                }
                else if (simpleOperandType == SimpleOperandType.SystemWord)
                {
                    if (device.SystemWordPrenaming.ContainsKey(plcObject.Address)
                        && device.SystemWordPrenaming[plcObject.Address].AreSymbolAndCommentEquals(plcObject.Symbol, plcObject.Comment))
                    {
                        // It is a default symbol or a default comment, ignore it.
                        continue;
                    }
                }

                // Objects that only carry a comment get no row.
                if (!string.IsNullOrEmpty(plcObject.Symbol))
                {
                    var svm = new SymbolListItemViewModel(plcObject);
                    svm.PropertyChanged += DataObjectViewModelPropertyChanged;

                    elements.Add(svm);
                }
            }
            // AddressComparer fixes the display order, so rows appear by address rather than in
            // the order PlcObjects returns them.
            elements.Sort((x, y) => AddressComparer.Instance.Compare(x.BaseObject.Address, y.BaseObject.Address));

            foreach (var element in elements.ToArray())
            {
                SymbolListItemViewModels.Add(element);
            }

            // Flags rows sharing a symbol; it has to run after all rows are added because it
            // compares across the whole list.
            SymbolValidationHelper.RefreshSymbolUnicity(SymbolListItemViewModels);

            // Each row still in error after the unicity check yields one error message tagged with
            // its address and the Symbols tree item type.
            var errors = _symbolListItemViewModels.OfType<DataConfigurationViewModelBase>().Where(vm => !string.IsNullOrEmpty(vm.Error)).ToList();
            if (errors.Any())
            {
                foreach (var vm in errors)
                {
                    _debugMessageService.AddMessage(new DebugMessageViewModel(new DebugMessageViewModelBase(vm.Error,
                                                                                                           Entities.Program.MessageLevel.Error,
                                                                                                           MessageSource.SymbolErrors,
                                                                                                           address: vm.BaseObject.Address,
                                                                                                           programTreeItemType: ProgramTreeItemType.Symbols)));
                }
            }

            // The add-symbol inputs are emptied after every rebuild, including the one following a
            // successful add.
            _customSymbolItemViewModel.CustomAddress = string.Empty;
            _customSymbolItemViewModel.CustomSymbol = string.Empty;
            _customSymbolItemViewModel.CustomComment = string.Empty;

            if (_connectionController != null)
            {
                _connectionController.AnalyseMetadataSynchronization();
            }
        }

        /// <summary>
        /// Updates the grid columns visibility.
        /// </summary>
        public void UpdateGridColumnsVisibility()
        {
            // Three layouts: address mode offline shows the editable address column, address mode
            // online shows read-only columns only, and symbol mode shows the editable symbol
            // column whatever the connection state. Without an attached view nothing happens.
            if (AttachedView != null)
            {
                if (_selectedEditionMode == EditionModeEnum.Address)
                {
                    if (ApplicationContext.IsConnected)
                    {
                        AttachedView.ShowReadOnlyColumnsOnly();
                    }
                    else
                    {
                        AttachedView.ShowEditableAddressColumnOnly();
                    }
                }
                else
                {
                    AttachedView.ShowEditableSymbolColumnOnly();
                }
            }
        }

        /// <summary>
        /// Lockers at address centric mode.
        /// </summary>
        public void LockedAtAddressCentricMode()
        {
            // Called on connection changes; while online the mode is forced back to Symbol, whose
            // setter also refreshes the columns, and the switching flag is re-announced in every
            // case.
            if (ApplicationContext.IsConnected)
            {
                SelectedEditionMode = EditionModeEnum.Symbol;
            }
            RaisePropertyChanged("IsCentricModeSwitchingAllowed");
        }

        /// <summary>
        /// Called when [current project loaded].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="ProjectLoadedEventArgs"/> instance containing the event data.</param>
        protected override void OnCurrentProjectLoaded(object sender, ProjectLoadedEventArgs args)
        {
            base.OnCurrentProjectLoaded(sender, args);
            // A new project makes the old selection and any text typed into the add-symbol inputs
            // meaningless.
            _selectedSymbolItemsViewModels.Clear();
            _customSymbolItemViewModel.Reset();
        }

        /// <summary>
        /// Reacts to edits on one row. An Address edit recomputes address unicity across the list;
        /// a Symbol edit recomputes symbol unicity and, when the symbol was cleared, first removes
        /// and detaches that row. Both guard flags must be false to proceed: bulk operations set
        /// _inProcess, and _inRefreshProcess swallows changes raised by the refresh itself.
        /// </summary>
        private void DataObjectViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Address" || e.PropertyName == "Symbol")
            {
                // avoid recursion
                if (!_inProcess && !_inRefreshProcess)
                {
                    _inRefreshProcess = true;

                    if (e.PropertyName == "Address")
                    {
                        SymbolValidationHelper.RefreshAddressUnicity(_symbolListItemViewModels);
                    }
                    else if (e.PropertyName == "Symbol")
                    {
                        var senderObj = sender as DataConfigurationViewModelBase;
                        if (string.IsNullOrEmpty(senderObj.Symbol))
                        {
                            // The row is found by BaseObject equality rather than by reference;
                            // First throws if no row shares the sender's base object.
                            var vm = _symbolListItemViewModels.First(x => x.BaseObject.Equals(senderObj.BaseObject));
                            // Removing the row before the unicity refresh lets its former
                            // duplicate drop the conflict flag, e.g. of two rows named PUMP,
                            // clearing one leaves the other without a unicity error.
                            _symbolListItemViewModels.Remove(vm);
                            var temp = senderObj as INotifyPropertyChanged;
                            if (temp != null)
                            {
                                temp.PropertyChanged -= DataObjectViewModelPropertyChanged;
                            }
                            senderObj.UnsubscribeEvent();
                        }
                        SymbolValidationHelper.RefreshSymbolUnicity(_symbolListItemViewModels);
                    }

                    _inRefreshProcess = false;
                }
            }
            else if (e.PropertyName.Equals("Dirty"))
            {
                // A row's Dirty change is re-raised as this controller's own Dirty notification.
                RaisePropertyChanged("Dirty");
            }
        }

        /// <summary>
        /// Executes the DissociateSymbolCommand.
        /// </summary>
        public void DissociateSymbolCommandExecute()
        {
            // Removes symbol and comment from the object of every selected row, then hands the
            // affected system bits and words to PlcHelper.GetSystemObjectPrenaming with the CPU
            // reference before rebuilding. Like the other guarded Execute methods, it throws
            // InvalidOperationException when its CanExecute is false.
            if (!DissociateSymbolCommandCanExecute())
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "DissociateSymbolCommandExecute", "DissociateSymbolCommandCanExecute"));

            var bits = new List<MemoryBit>();
            var swords = new List<SystemWord>();

            // Iterates a copy of the selection, so changes to the selection while objects are
            // modified do not disturb the enumeration.
            foreach (var item in _selectedSymbolItemsViewModels.ToList())
            {
                PlcObjects.DissociateSymbolAndComment(item.BaseObject.Address);
                // The base object's comment is cleared explicitly as well; the row keeps pointing
                // at the same object until the rebuild below.
                item.BaseObject.Comment = string.Empty;
                var type = OperandTypeHelpers.ItsOperandType(item.BaseObject.Address);
                // Both the operand type and the runtime class must agree before an object is
                // queued for prenaming.
                if (type == SimpleOperandType.SystemBit && item.BaseObject is MemoryBit)
                {
                    bits.Add(item.BaseObject as MemoryBit);
                }
                else if (type == SimpleOperandType.SystemWord && item.BaseObject is SystemWord)
                {
                    swords.Add(item.BaseObject as SystemWord);
                }
            }

            if (bits.Count > 0 || swords.Count > 0)
            {
                // Passes the project, the CPU reference and the collected bits and words so the
                // CPU's prenaming can be applied to them.
                ControllersHelpers.PlcHelper.GetSystemObjectPrenaming(SoMachineBasicContext.Instance.PlcObjects, CurrentProject, CurrentProject.HardwareConfiguration.Plc.Cpu.Reference, bits, swords);
            }

            UpdateSymbolsList();

            if (_connectionController != null)
            {
                _connectionController.AnalyseMetadataSynchronization();
            }
        }

        /// <summary>
        /// Determines whether the command DissociateSymbolCommand can be executed or not.
        /// </summary>
        public bool DissociateSymbolCommandCanExecute()
        {
            // Requires at least one selected row and metadata editing rights.
            return _selectedSymbolItemsViewModels.Any() && ApplicationContext.CanEditMetadataObject;
        }

        /// <summary>
        /// Executes the AddCustomSymbolCommand.
        /// </summary>
        public void AddCustomSymbolCommandExecute()
        {
            // Pending grid edits are applied first, so the new association is made against the
            // committed model.
            if (!AddCustomSymbolCommandCanExecute())
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "AddCustomSymbolCommandExecute", "AddCustomSymbolCommandCanExecute"));

            if (ApplyAllCommandCanExecute())
            {
                ApplyAllCommandExecute();
            }

            // Address and symbol are upper-cased with the current culture, e.g. %mw4 and speed
            // become %MW4 and SPEED, while the comment is kept as typed. When Associate fails, the
            // inputs are kept for correction and the list is not rebuilt.
            if (PlcObjects.Associate(_customSymbolItemViewModel.CustomAddress.ToUpper(CultureInfo.CurrentCulture),
                                     _customSymbolItemViewModel.CustomSymbol.ToUpper(CultureInfo.CurrentCulture),
                                     _customSymbolItemViewModel.CustomComment))
            {
                UpdateSymbolsList();
                _customSymbolItemViewModel.Reset();
            }

            if (_connectionController != null)
            {
                _connectionController.AnalyseMetadataSynchronization();
            }
        }

        /// <summary>
        /// Determines whether the command AddCustomSymbolCommand can be executed or not.
        /// </summary>
        public bool AddCustomSymbolCommandCanExecute()
        {
            // Blocks adding while the custom entry is incomplete or invalid, while pending grid
            // edits exist that cannot be applied (Cancel All possible but Apply All not, e.g. an
            // invalid row), or without metadata editing rights.
            return !(string.IsNullOrEmpty(_customSymbolItemViewModel.CustomAddress)
                     || string.IsNullOrEmpty(_customSymbolItemViewModel.CustomSymbol)
                     || !string.IsNullOrEmpty(_customSymbolItemViewModel.Error)
                     || (CancelAllCommandCanExecute() && !ApplyAllCommandCanExecute())
                     || !ApplicationContext.CanEditMetadataObject);
        }

        public bool SearchAddressCommandCanExecute()
        {
            return !string.IsNullOrEmpty(_customSymbolItemViewModel.CustomAddress);
        }

        /// <summary>
        /// Steps through rows whose address matches CustomAddress as a case-insensitive regular
        /// expression, selecting one per call in list order. The pattern is unanchored, so %MW1
        /// also finds %MW10 and %MW12.
        /// </summary>
        public void SearchAddressCommandExecute()
        {
            if (!SearchAddressCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "SearchAddressCommandExecute", "SearchAddressCommandCanExecute"));
            }

            // Matches are cached and consumed one per call; once all are used, the next call
            // searches again and starts over from the first match. An invalid pattern makes Regex
            // throw ArgumentException and the call then does nothing.
            if (!_addressSearchResults.Any())
            {
                // Get the results.
                try
                {
                    _addressSearchResults.AddRange(SymbolListItemViewModels.Where(e => Regex.IsMatch(e.BaseObject.Address,
                                                                                                     _customSymbolItemViewModel.CustomAddress,
                                                                                                     RegexOptions.IgnoreCase)));
                }
                catch (ArgumentException)
                {
                    return;
                }
            }

            var res = _addressSearchResults.FirstOrDefault();

            if (res != null)
            {
                SelectedSymbolItemViewModel = res;
                _addressSearchResults.Remove(res);
            }
        }

        public bool SearchSymbolCommandCanExecute()
        {
            return !string.IsNullOrEmpty(_customSymbolItemViewModel.CustomSymbol);
        }

        /// <summary>
        /// Same stepping scheme as the address search, matching CustomSymbol against each row's
        /// current Symbol, which may include unapplied edits.
        /// </summary>
        public void SearchSymbolCommandExecute()
        {
            if (!SearchSymbolCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "SearchSymbolCommandExecute", "SearchSymbolCommandCanExecute"));
            }

            if (!_symbolSearchResults.Any())
            {
                // Get the results.
                try
                {
                    _symbolSearchResults.AddRange(SymbolListItemViewModels.Where(e => Regex.IsMatch(e.Symbol, _customSymbolItemViewModel.CustomSymbol, RegexOptions.IgnoreCase)));
                }
                catch (ArgumentException)
                {
                    return;
                }
            }

            var res = _symbolSearchResults.FirstOrDefault();

            if (res != null)
            {
                SelectedSymbolItemViewModel = res;
                _symbolSearchResults.Remove(res);
            }
        }

        public void ShowImportSymbolsCommandExecute()
        {
            if (!ShowImportSymbolsCommandCanExecute())
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "ShowImportSymbolsCommandExecute", "ShowImportSymbolsCommandCanExecute"));

            // Separator, backup and mode are reset through the fields, bypassing the setters, so
            // no change notification is raised for them; the import path from the previous import
            // is kept.
            _separator = CsvSeparator.Semicolon;
            _backup = true;
            _mode = CsvImportMode.Delta;
            _resultsReport.Clear();
            AttachedView.ShowImportSymbols();
        }
        public bool ShowImportSymbolsCommandCanExecute()
        {
            return ApplicationContext.CanEditConfiguration;
        }

        public void ShowExportSymbolsCommandExecute()
        {
            if (!ShowExportSymbolsCommandCanExecute())
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "ShowExportSymbolsCommandExecute", "ShowExportSymbolsCommandCanExecute"));

            // Without a view nothing happens. Pending grid edits are offered for applying before
            // the dialog opens, because the export writes the rows' current values.
            if (AttachedView != null)
            {
                AttachedView.AskApplyMappingChanges();
                _separator = CsvSeparator.Semicolon;
                _headers = true;
                _comments = true;
                _codepage = CsvCodepage.Unicode;
                _resultsReport.Clear();
                AttachedView.ShowExportSymbols();
            }
        }
        public bool ShowExportSymbolsCommandCanExecute()
        {
            // Export is offered only when the model holds at least one symbol.
            return ApplicationContext.CanEditConfiguration && PlcObjects.GetObjectsWithSymbols().Any();
        }

        public void ChooseExportDirectoryCommandExecute()
        {
            if (!ChooseExportDirectoryCommandCanExecute())
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "ChooseExportDirectoryCommandExecute", "ChooseExportDirectoryCommandCanExecute"));

            // An empty result leaves the previously chosen folder in place.
            string path = AttachedView.GetDirectoryPath();
            if (!(string.IsNullOrEmpty(path)))
            {
                ExportDirectory = path;
            }
        }
        public bool ChooseExportDirectoryCommandCanExecute()
        { return true; }

        public void ChooseImportFilePathCommandExecute()
        {
            if (!ChooseImportFilePathCommandCanExecute())
            { throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "ChooseImportFilePathCommandExecute", "ChooseImportFilePathCommandCanExecute")); }

            string path = AttachedView.GetFilePath();
            if (!(string.IsNullOrEmpty(path)))
            {
                ImportFilePath = path;
            }
        }
        public bool ChooseImportFilePathCommandCanExecute()
        {
            return true;
        }

        public void ExportCommandExecute()
        {
            if (!ExportCommandCanExecute())
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "ExportCommandExecute", "ExportCommandCanExecute"));

            // The target is the folder plus the file name with its extension replaced by .csv,
            // e.g. file plant or plant.csv in folder D both give D\plant.csv. An existing file is
            // replaced only after a Yes answer and if it is writable; otherwise an error popup is
            // shown and nothing is written.
            string csvPath = Path.Combine(_exportdirectory, Path.GetFileNameWithoutExtension(_exportfile) + ".csv");
            if (FileHelper.IsFileExists(csvPath))
            {
                if (AttachedView.ExecuteAndReturn(m => m.Ask("FileAlreadyExistsReplaceQuestion", "WarningPopupTitle", InformationLevel.Warning, QuestionResponses.Yes | QuestionResponses.No), true) == QuestionResponses.Yes)
                {
                    if (FileHelper.IsWritable(csvPath))
                    {
                        ExportSymbolToCsv(csvPath);
                    }
                    else
                    {
                        AttachedView.Display(CommonResources.LocalizationResources.ImpossibleSaveFileMessage, CommonResources.LocalizationResources.ImpossibleSaveFileTitle, InformationLevel.Error);
                    }
                }
            }
            else
            {
                ExportSymbolToCsv(csvPath);
            }
        }
        public bool ExportCommandCanExecute()
        {
            // Not accessible for a password locked project
            if (CurrentProject.IsPasswordLocked)
            {
                // Password-locked projects cannot export.
                return false;
            }

            // A file name without extension is accepted and gets .csv added; any other extension,
            // compared case-insensitively, blocks the command. The combined path must also be
            // shorter than FileHelper.MaxFilepath and the folder must exist.
            bool validFile = FileHelper.IsValidFileName(_exportfile) &&
                             (!Path.HasExtension(_exportfile) || Path.GetExtension(_exportfile).Equals(".csv", StringComparison.CurrentCultureIgnoreCase));
            string csvPath = Path.Combine(_exportdirectory, Path.GetFileNameWithoutExtension(_exportfile) + ".csv");
            return FileHelper.IsDirectoryExists(_exportdirectory) &&
                   validFile != false &&
                   csvPath.Length < FileHelper.MaxFilepath;
        }

        public void ImportCommandExecute()
        {
            // Imports in four stages: read, validate, optional backup, apply. Any message from the
            // reader stops the import before validation. Validation keeps the records that pass
            // CheckCsvRecord and the import goes ahead with those even if others were rejected.
            // Each applied or skipped record adds a report line, and the report is shown at the
            // end in every case.
            if (!ImportCommandCanExecute())
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "ImportCommandExecute", "ImportCommandCanExecute"));

            _resultsReport.Clear();

            CsvFile file = null;
            // The reader is disposed when the block ends; Read runs only when it reports ready, so
            // file stays null otherwise.
            using (CsvFileReader reader = new CsvFileReader(_importfilepath))
            {
                if (reader.IsReady)
                {
                    reader.Separator = CsvSeparatorToChar(_separator);
                    file = (CsvFile)reader.Read();
                }
                // Reader messages are copied with their line and column and followed by a failure
                // note, which makes the report non-empty and skips the import below.
                if (reader.HasResults)
                {
                    foreach (FileResult result in reader.Results)
                    {
                        AddResult(FileResultTypeToSymbolListResultType(result.Type), result.Message, result.Line, result.Column);
                    }
                    AddResult(MsgResultType.Information, LocalizationResources.CsvImportFailed);
                }
            }
            // The report was cleared above, so a count of zero means the reader produced no
            // messages.
            if ((_resultsReport.Count == 0) && (file != null))
            {
                List<CsvRecord> recordsOK = new List<CsvRecord>();
                CheckCsvFile(file, recordsOK);
                if (recordsOK.Count != 0)
                {
                    // Symbol display in rung IL is switched off for the bulk change and switched
                    // back on only after validation at the end of this branch.
                    _programValidationService.DeactivateSymbolsInRungIl();
                    // The backup uses semicolon and Unicode with a header row and symbol, address,
                    // comment columns, the layout and defaults the import dialog starts with. It
                    // lands in the project folder under a name carrying the current date as
                    // yyyyMMdd, so two imports on the same day target the same file. Its outcome
                    // is only reported; a failed backup does not stop the import.
                    if (_backup)
                    {
                        string appPath = Path.GetDirectoryName(SoMachineBasicContext.Instance.CurrentProject.FullName);
                        string backupFile = string.Format("SymBackup_{0}.csv", string.Format("{0:yyyyMMdd}", DateTime.Now));
                        using (CsvFileWriter writer = new CsvFileWriter(appPath + "\\" + backupFile, CodepageToEncoding(CsvCodepage.Unicode), true))
                        {
                            if (writer.IsReady)
                            {
                                writer.Separator = CsvSeparatorToChar(CsvSeparator.Semicolon);
                                writer.WriteLine(new string[] { LocalizationResources.CsvSymbolLabel, LocalizationResources.CsvDescriptorLabel, LocalizationResources.CsvCommentLabel });
                                foreach (BasePlcObject plcObject in PlcObjects.GetObjectsWithSymbols())
                                {
                                    writer.WriteLine(new string[] { plcObject.Symbol, plcObject.Address, plcObject.Comment });
                                }
                            }
                            if (!writer.HasResults)
                            {
                                AddResult(MsgResultType.Information, string.Format(LocalizationResources.CsvBackupSucceeded, appPath + "\\" + backupFile));
                            }
                            else
                            {
                                AddResult(MsgResultType.Information, string.Format(LocalizationResources.CsvBackupFailed, appPath + "\\" + backupFile));
                            }
                        }
                    }
                    bool added;
                    foreach (CsvRecord record in recordsOK)
                    {
                        // Empty and header-like records pass validation but carry nothing to
                        // apply, so they are skipped here; this also skips header-like rows after
                        // the first line.
                        if (!IsAnEmptyRecord(record) && !IsAnHeader(record))
                        {
                            // Field 1 is the address; an address unknown to the model is reported
                            // and the record skipped. The out value is not used.
                            if (!PlcObjects.ContainsAddress(record.Fields[1].Value, out added))
                            {
                                AddResult(MsgResultType.Information, string.Format(LocalizationResources.CsvUnknownDescriptor, record.Fields[1].Value), record.Position, record.Fields[1].Position);
                                continue;
                            }
                            // Symbols longer than 32 characters are skipped with a warning;
                            // exactly 32 is accepted.
                            if (record.Fields[0].Value.Length > 32)
                            {
                                AddResult(MsgResultType.Warning, string.Format(LocalizationResources.CsvSymbolSizeTooBig, record.Fields[0].Value), record.Position, record.Fields[0].Position);
                                continue;
                            }
                            string symbol = record.Fields[0].Value;
                            string address = record.Fields[1].Value;
                            // Delta only fills gaps and never replaces an existing symbol or a
                            // non-empty comment. Full makes the model follow the file: a symbol
                            // moves to the file's address, the address's previous symbol is
                            // replaced, and a comment column overwrites the comment whenever it
                            // differs.
                            switch (_mode)
                            {
                                case CsvImportMode.Delta:
                                    // The symbol is not yet used anywhere in the model.
                                    if (!PlcObjects.ContainsSymbol(symbol))
                                    {
                                        string sym = PlcObjects.GetSymbol(address);
                                        // An address counts as free when it has no symbol or one
                                        // containing :X.
                                        if ((string.IsNullOrEmpty(sym)) || sym.Contains(":X"))
                                        {
                                            // The creation line is reported only when Associate
                                            // succeeds, but the comment step below runs either
                                            // way.
                                            if (PlcObjects.Associate(address, symbol, null))
                                            {
                                                AddResult(MsgResultType.Creation, string.Format(CultureInfo.CurrentCulture, LocalizationResources.CsvCreation, address, LocalizationResources.CsvSymbolLabel, symbol), record.Position);
                                            }
                                            if ((record.Fields.Count == 3) && (!string.IsNullOrEmpty(record.Fields[2].Value)))
                                            {
                                                // Comments are written directly on the object and
                                                // only into an empty comment.
                                                var item = PlcObjects.GetPlcObject(address, true, true);
                                                if (string.IsNullOrEmpty(item.Comment))
                                                {
                                                    item.Comment = record.Fields[2].Value;
                                                    AddResult(MsgResultType.Creation, string.Format(CultureInfo.CurrentCulture, LocalizationResources.CsvCreation, address, LocalizationResources.CsvCommentLabel, record.Fields[2].Value), record.Position, record.Fields[0].Position);
                                                }
                                            }
                                            continue;
                                        }
                                        else
                                        {
                                            // The address already has a symbol: the record's
                                            // symbol is not imported, though an empty comment can
                                            // still be filled.
                                            if ((record.Fields.Count == 3) && (!string.IsNullOrEmpty(record.Fields[2].Value)))
                                            {
                                                var item = PlcObjects.GetPlcObject(address, true, true);
                                                if (string.IsNullOrEmpty(item.Comment))
                                                {
                                                    item.Comment = record.Fields[2].Value;
                                                    AddResult(MsgResultType.Creation, string.Format(CultureInfo.CurrentCulture, LocalizationResources.CsvCreation, address, LocalizationResources.CsvCommentLabel, record.Fields[2].Value), record.Position, record.Fields[0].Position);
                                                }
                                            }
                                            AddResult(MsgResultType.Information, string.Format(CultureInfo.CurrentCulture, LocalizationResources.CsvAlreadyAssigned, address, LocalizationResources.CsvDescriptorLabel), record.Position, record.Fields[0].Position);
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        // The symbol is already used in the model: only the
                                        // comment of the record's address may be filled.
                                        if ((record.Fields.Count == 3) && (!string.IsNullOrEmpty(record.Fields[2].Value)))
                                        {
                                            var item = PlcObjects.GetPlcObject(address, true, true);
                                            if (string.IsNullOrEmpty(item.Comment))
                                            {
                                                item.Comment = record.Fields[2].Value;
                                                AddResult(MsgResultType.Creation, string.Format(CultureInfo.CurrentCulture, LocalizationResources.CsvCreation, address, LocalizationResources.CsvCommentLabel, record.Fields[2].Value), record.Position, record.Fields[0].Position);
                                            }
                                        }
                                        AddResult(MsgResultType.Information, string.Format(CultureInfo.CurrentCulture, LocalizationResources.CsvAlreadyAssigned, symbol, LocalizationResources.CsvSymbolLabel), record.Position, record.Fields[0].Position);
                                        continue;
                                    }

                                case CsvImportMode.Full:
                                    // Example: the file maps START to %M5 while the model has
                                    // START on %M2; START is removed from %M2 and associated with
                                    // %M5, giving one deletion and one creation line. If START
                                    // already sits on %M5, nothing changes.
                                    if (PlcObjects.ContainsSymbol(symbol))
                                    {
                                        string addr = PlcObjects.GetAddress(symbol);
                                        if (!addr.Equals(address))
                                        {
                                            PlcObjects.Dissociate(addr, symbol);
                                            AddResult(MsgResultType.Deletion, string.Format(CultureInfo.CurrentCulture, LocalizationResources.CsvDeletion, addr, LocalizationResources.CsvSymbolLabel, symbol), record.Position, record.Fields[0].Position);
                                            PlcObjects.Associate(address, symbol, null);
                                            AddResult(MsgResultType.Creation, string.Format(CultureInfo.CurrentCulture, LocalizationResources.CsvCreation, address, LocalizationResources.CsvSymbolLabel, symbol), record.Position, record.Fields[0].Position);
                                        }
                                    }
                                    else
                                    {
                                        // A symbol new to the model is associated with the address
                                        // either way; the report says Replacement when the address
                                        // had a symbol before and Creation otherwise.
                                        string sym = PlcObjects.GetSymbol(address);
                                        if (!string.IsNullOrEmpty(sym))
                                        {
                                            PlcObjects.Associate(address, symbol, null);
                                            AddResult(MsgResultType.Replacement, string.Format(CultureInfo.CurrentCulture, LocalizationResources.CsvReplacement, address, LocalizationResources.CsvSymbolLabel.ToLower(CultureInfo.CurrentUICulture), sym, symbol), record.Position, record.Fields[0].Position);
                                        }
                                        else
                                        {
                                            PlcObjects.Associate(address, symbol, null);
                                            AddResult(MsgResultType.Creation, string.Format(CultureInfo.CurrentCulture, LocalizationResources.CsvCreation, address, LocalizationResources.CsvSymbolLabel, symbol), record.Position, record.Fields[0].Position);
                                        }
                                    }
                                    // With a comment column the comment is overwritten whenever it
                                    // differs, including with an empty value; two-field records
                                    // leave comments alone.
                                    if (record.Fields.Count == 3)
                                    {
                                        var item = PlcObjects.GetPlcObject(address, true, true);
                                        if (item.Comment != record.Fields[2].Value)
                                        {
                                            bool replace = string.IsNullOrEmpty(item.Comment);
                                            item.Comment = record.Fields[2].Value;
                                            AddResult((replace ? MsgResultType.Creation : MsgResultType.Replacement), string.Format(CultureInfo.CurrentCulture, LocalizationResources.CsvCreation, address, LocalizationResources.CsvCommentLabel, record.Fields[2].Value), record.Position, record.Fields[0].Position);
                                        }

                                    }
                                    break;
                            }
                        }
                    }

                    // After the loop the list is rebuilt from the model and program validation
                    // rerun before symbols are shown in rung IL again.
                    AddResult(MsgResultType.Information, LocalizationResources.CsvImportSucceeded);

                    UpdateSymbolsList();

                    _programValidationService.UpdateProgramValidation();
                    _programValidationService.ActivateSymbolsInRungIl();
                }
                else
                {
                    // No record passed validation, so nothing was changed and no backup was
                    // written.
                    AddResult(MsgResultType.Information, LocalizationResources.CsvImportFailed);
                }
            }
            // Shown for every outcome, titled with the file name only.
            AttachedView.ShowReportSymbols(Path.GetFileName(_importfilepath));
        }
        public bool ImportCommandCanExecute()
        {
            // Not accessible for a password locked project
            if (CurrentProject.IsPasswordLocked)
            {
                return false;
            }
            // Requires an unlocked project and an existing file whose path ends in .csv.
            return (!string.IsNullOrEmpty(_importfilepath)
                    && FileHelper.IsFileExists(_importfilepath)
                    && Regex.IsMatch(_importfilepath, CsvExt, RegexOptions.IgnoreCase));
        }

        public void ReportCommandExecute()
        {
            // Saves the report as UTF-8 text, one line per result: bracketed line and column, the
            // localized type name, a colon and the message. The CSV view closes afterwards even
            // when no path was chosen or the path was invalid.
            if (!ReportCommandCanExecute())
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "ReportCommandExecute", "ReportCommandCanExecute"));

            var path = AttachedView.SaveToFilePath();
            if ((!string.IsNullOrEmpty(path)) && (FileHelper.IsValidFilePath(path)))
            {
                using (TxtFileWriter writer = new TxtFileWriter(path, Encoding.UTF8, true))
                {
                    if (writer.IsReady)
                    {
                        foreach (MsgResultViewModel result in _resultsReport)
                        {
                            writer.WriteLine(new string[] { "[" + string.Format(LocalizationResources.CsvReportAtLine, result.Line)
                                                                + "," + string.Format(LocalizationResources.CsvReportAtColumn, result.Column)
                                                                + "]", EnumToLocalizationString(result.Type), ":", result.Message });
                        }
                    }
                }
            }
            AttachedView.CloseCsvView();
        }
        public bool ReportCommandCanExecute()
        {
            // Only offered when there is at least one message to save.
            return _resultsReport.Count > 0;
        }

        public void CloseCommandExecute()
        {
            if (!CloseCommandCanExecute())
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "CloseCommandExecute", "CloseCommandCanExecute"));

            AttachedView.CloseCsvView();
        }

        public bool CloseCommandCanExecute()
        {
            return true;
        }

        /// <summary>
        /// The grid context commands delegate to the workspace controller, resolved from the
        /// service locator on each call; the CanExecute checks treat a missing controller as
        /// unavailable.
        /// </summary>
        protected void CopyTextFromGridCommandExecute(string txt2Copy)
        {
            this.ProgramWorkspaceController.CopyTextFromGridCommandExecute(txt2Copy);
        }

        protected bool CopyTextFromGridCommandCanExecute(string txt2Copy)
        {
            return this.ProgramWorkspaceController != null && this.ProgramWorkspaceController.CopyTextFromGridCommandCanExecute(txt2Copy);
        }

        protected void ShowCrossRefFromGridsCommandExecute()
        {
            // Cross-references are looked up for SearchText, not for the selected row.
            this.ProgramWorkspaceController.ShowCrossRefFromGridsCommandExecute(this.SearchText);
        }

        protected bool ShowCrossRefFromGridsCommandCanExecute()
        {
            return this.ProgramWorkspaceController != null && this.ProgramWorkspaceController.ShowCrossRefFromGridsCommandCanExecute(this.SearchText);
        }

        protected bool AssignDefaultSymbolsCommandCanExecute()
        {
            // Assigning and deleting default symbols both need program editing rights.
            return ApplicationContext.CanEditProgram;
        }
        protected void AssignDefaultSymbolsCommandExecute()
        {
            // The grid already holds the new defaults when any warnings about names taken by other
            // addresses are shown.
            List<string> warnings = AssignDefaultSymbols();

            UpdateSymbolsList();

            if (warnings.Any() && AttachedView != null)
            {
                AttachedView.ShowUsedDefaultSymbolsWarning(warnings);
            }
        }

        private List<string> AssignDefaultSymbols()
        {
            // Tries a default symbol for every used object and, for %MW and %SW words exposing bit
            // extraction, for each of their bit addresses. Objects search the program including
            // ranges, bits the program only. Each default already owned by another address yields
            // one warning naming the address, the symbol and its current owner.
            List<string> warnings = new List<string>();

            string alreadyUsedSymbol;
            foreach (var bit in GetObjectListForDefaultSymbol())
            {
                if (AssignDefaultSymbol(bit.Symbol, bit.Address, bit.Comment, SearchOptions.Program | SearchOptions.IncludeRanges, out alreadyUsedSymbol) &&
                    !string.IsNullOrEmpty(alreadyUsedSymbol))
                {
                    // A warning needs the taken symbol's current address; if none is found, no
                    // warning is added.
                    var alreadyUsedAddress = PlcObjects.GetAddress(alreadyUsedSymbol);
                    if (!string.IsNullOrEmpty(alreadyUsedAddress))
                    {
                        string warning = string.Format(CommonResources.LocalizationResources.UsedDefaultSymbolWarning, bit.Address, alreadyUsedSymbol, alreadyUsedAddress);
                        warnings.Add(warning);
                    }
                }

                // In case of aggregated symbol, assign default symbol to internal bits.
                if ((bit.Address.StartsWith("%MW") || bit.Address.StartsWith("%SW")) && (bit is IWordBitExtraction))
                {
                    // Word bits such as %MW7:X0 get their own default, MW_7_X0, alongside the
                    // word's MW_7.
                    IEnumerable<string> bitAddresses = (bit as IWordBitExtraction).GetWordBitExtractionAddress;

                    foreach (string bitAddress in bitAddresses)
                    {
                        string subSymbol = PlcObjects.GetSymbol(bitAddress);
                        // A bit symbol containing a colon is treated as no symbol, so such a bit
                        // can still receive its own default.
                        if (subSymbol.Contains(':'))
                        {
                            subSymbol = string.Empty;
                        }
                        // Each bit receives the parent word's comment.
                        if (AssignDefaultSymbol(subSymbol, bitAddress, bit.Comment, SearchOptions.Program, out alreadyUsedSymbol) &&
                            !string.IsNullOrEmpty(alreadyUsedSymbol))
                        {
                            var alreadyUsedAddress = PlcObjects.GetAddress(alreadyUsedSymbol);
                            if (!string.IsNullOrEmpty(alreadyUsedAddress))
                            {
                                string warning = string.Format(CommonResources.LocalizationResources.UsedDefaultSymbolWarning, bitAddress, alreadyUsedSymbol, alreadyUsedAddress);
                                warnings.Add(warning);
                            }
                        }
                    }
                }
            }

            UpdateSymbolsList();

            return warnings;
        }

        private bool AssignDefaultSymbol(string symbol, string address, string comment, SearchOptions searchIn, out string alreadyUsedSymbol)
        {
            // Returns true when the address qualifies: no symbol yet, starts with %, found in the
            // rungs searched by searchIn, and yields a default name. The default is associated
            // only when no object uses it; otherwise nothing changes and the name comes back in
            // alreadyUsedSymbol. E.g. %M3 used in a rung without a symbol gets M_3, unless M_3 is
            // already taken.
            alreadyUsedSymbol = string.Empty;

            if (string.IsNullOrEmpty(symbol) &&
                address.StartsWith("%") &&
                BusinessSearchAndReplaceTools.SearchInRungs(searchIn, address, false).Any())
            {
                string defaultSymbol = GetdefaultSymbolFromAddress(address);
                if (!string.IsNullOrEmpty(defaultSymbol))
                {
                    if (!PlcObjects.ContainsSymbol(defaultSymbol))
                    {
                        PlcObjects.Associate(address, defaultSymbol, comment);
                    }
                    else
                    {
                        alreadyUsedSymbol = defaultSymbol;
                    }
                    return true;
                }
            }
            return false;
        }

        protected bool DeleteDefaultSymbolsCommandCanExecute()
        {
            return ApplicationContext.CanEditProgram;
        }
        protected void DeleteDefaultSymbolsCommandExecute()
        {
            // Default symbols are removed only after the user confirms in the view; without a view
            // nothing happens.
            if (this.AttachedView != null)
            {
                var QuestionResponse = this.AttachedView.ConfirmDefaultSymbolsDeletion();
                if (QuestionResponse == QuestionResponses.Yes)
                {
                    DeleteDefaultSymbols();
                    UpdateSymbolsList();
                }
            }
        }
        private void DeleteDefaultSymbols()
        {
            // Visits the same used objects as the assignment plus the bit addresses of any object
            // supporting bit extraction, so MW_7_X0 goes together with MW_7. Bit addresses that
            // resolve to no object are passed as null and ignored.
            var objList = GetObjectListForDefaultSymbol();
            foreach (var plcObj in objList)
            {
                DeleteDefaultSymbol(plcObj);

                var wordBitExtraction = plcObj as IWordBitExtraction;
                if (wordBitExtraction != null)
                {
                    var addresses = wordBitExtraction.GetWordBitExtractionAddress;
                    foreach (var address in addresses)
                    {
                        var plcObjex = PlcObjects.GetPlcObject(address, true, true);
                        DeleteDefaultSymbol(plcObjex);
                    }
                }
            }
            this.UpdateSymbolsList();
        }
        private void DeleteDefaultSymbol(BasePlcObject plcObj)
        {
            // Removes a symbol only when it has the default shape and equals the default derived
            // from the object's own address: MW_7 on %MW7 is removed, while MW_7 on %MW8 or a user
            // name like PUMP is kept.
            if (plcObj != null &&
                !string.IsNullOrEmpty(plcObj.Symbol) &&
                this._defaultSymbolsRegex.IsMatch(plcObj.Symbol) &&
                plcObj.Symbol.Equals(GetdefaultSymbolFromAddress(plcObj.Address)))
            {
                PlcObjects.Dissociate(plcObj.Address, plcObj.Symbol);
            }
        }
        private string GetdefaultSymbolFromAddress(string address)
        {
            // Turns the leading %type into type_ and every dot and colon into an underscore: %MW10
            // gives MW_10, %I0.3 gives I_0_3 and %MW5:X2 gives MW_5_X2. Addresses outside the
            // pattern give an empty string, which callers treat as no default.
            var match = _addressesForDefaultSymbolsRegex.Match(address);

            if (match.Success)
            {
                string elementaryType = match.Groups[1].Value;
                return address.Replace("%" + elementaryType, elementaryType + "_").Replace(".", "_").Replace(":", "_");
            }
            return string.Empty;
        }
        private IEnumerable<BasePlcObject> GetObjectListForDefaultSymbol()
        {
            // Collects used objects only, in a fixed order: software memory, system and constant
            // objects, then CPU inputs and outputs, then each extension module's inputs and
            // outputs.
            List<BasePlcObject> list = new List<BasePlcObject>();
            list.AddRange(CurrentProject.SoftwareConfiguration.MemoryBits.Where(obj => obj.Used).Cast<BasePlcObject>().Concat(
                          CurrentProject.SoftwareConfiguration.MemoryWords.Where(obj => obj.Used).Cast<BasePlcObject>()).Concat(
                          CurrentProject.SoftwareConfiguration.MemoryDoubleWords.Where(obj => obj.Used).Cast<BasePlcObject>()).Concat(
                          CurrentProject.SoftwareConfiguration.MemoryFloats.Where(obj => obj.Used).Cast<BasePlcObject>()).Concat(
                          CurrentProject.SoftwareConfiguration.SystemBits.Where(obj => obj.Used).Cast<BasePlcObject>()).Concat(
                          CurrentProject.SoftwareConfiguration.SystemWords.Where(obj => obj.Used).Cast<BasePlcObject>()).Concat(
                          CurrentProject.SoftwareConfiguration.ConstantWords.Where(obj => obj.Used).Cast<BasePlcObject>()).Concat(
                          CurrentProject.HardwareConfiguration.Plc.Cpu.DigitalInputs.Where(obj => obj.Used).Cast<BasePlcObject>()).Concat(
                          CurrentProject.HardwareConfiguration.Plc.Cpu.AnalogInputs.Where(obj => obj.Used).Cast<BasePlcObject>()).Concat(
                          CurrentProject.HardwareConfiguration.Plc.Cpu.DigitalOutputs.Where(obj => obj.Used).Cast<BasePlcObject>()).Concat(
                          CurrentProject.HardwareConfiguration.Plc.Cpu.AnalogOutputs.Where(obj => obj.Used).Cast<BasePlcObject>()));
            foreach (ModuleExtensionObject modObj in CurrentProject.HardwareConfiguration.Plc.Extensions)
            {
                list.AddRange(modObj.DigitalInputs.Where(obj => obj.Used).Cast<BasePlcObject>().Concat(
                              modObj.AnalogInputs.Where(obj => obj.Used).Cast<BasePlcObject>()).Concat(
                              modObj.DigitalOutputs.Where(obj => obj.Used).Cast<BasePlcObject>()).Concat(
                              modObj.AnalogOutputs.Where(obj => obj.Used).Cast<BasePlcObject>()));
            }
            return list;
        }

        public void ApplyAllCommandExecute()
        {
            // Commits all pending row edits, returning silently when nothing can be applied. In
            // address mode, rows whose edited address differs from their object's address are
            // first resolved as a group so that address swaps work; every row then saves its
            // state, the list is rebuilt and the main validation runs.
            if (!ApplyAllCommandCanExecute())
            {
                return;
            }

            // Keeps DataObjectViewModelPropertyChanged from reacting while rows are rewritten
            // below; user-suspended validation is lifted for the duration.
            _inProcess = true;
            var isRestoringValidation = _programValidationService.UserSuspendValidation;
            if (isRestoringValidation)
            {
                _programValidationService.UserSuspendValidation = false;
            }
            try
            {
                if (_selectedEditionMode == EditionModeEnum.Address)
                {
                    // Aims is to move all symbols at the end of the list to avoid conflict on symbol and address change
                    ObservableCollection<SymbolListItemViewModel> switchList = new ObservableCollection<SymbolListItemViewModel>();
                    // Only rows whose edited Address differs from the base object's address take
                    // part; for each, the rungs referencing its symbol are collected, one entry
                    // per hit, so a rung can appear more than once.
                    ObservableCollection<SearchResultViewModel> switchRungList = new ObservableCollection<SearchResultViewModel>();
                    foreach (var item in _symbolListItemViewModels)
                    {
                        if (!item.Address.Equals(item.BaseObject.Address))
                        {
                            switchList.Add(item);
                            switchRungList.AddRange(BusinessSearchAndReplaceTools.SearchInRungs(
                                                        SearchOptions.Program,
                                                        item.Symbol,
                                                        true));
                        }
                    }
                    List<string> symbol = new List<string>();
                    List<string> comment = new List<string>();
                    List<string> address = new List<string>();
                    // Snapshots taken before any row changes; the loops below modify the rows and
                    // compare only against these lists.
                    List<string> oldAddress = new List<string>();
                    foreach (var item in switchList)
                    {
                        symbol.Add(item.Symbol);
                        comment.Add(item.Comment);
                        address.Add(item.Address);
                        oldAddress.Add(item.BaseObject.Address);
                    }
                    List<string> rungContent = new List<string>();
                    foreach (var item in switchRungList)
                    {
                        rungContent.Add(item.Code);
                    }
                    // For each collected rung whose code text contains a moved row's old address,
                    // DisplayedCode is set to that code with the old address replaced by the new
                    // one, starting from the original code each time.
                    for (int i = 0; i < switchRungList.Count; i++)
                    {
                        for (int j = 0; j < switchList.Count; j++)
                        {
                            string bitAddress = switchList[j].BaseObject.Address;
                            if (rungContent[i].Contains(bitAddress))
                            {
                                string newAddress = switchList[j].Address;
                                string nAddress = switchList[j].BaseObject.Address;
                                string displayedContent = switchRungList[i].DisplayedCodeWithSymbol;
                                switchRungList[i].DisplayedCode = SearchReplace.Replace(rungContent[i], nAddress, newAddress);
                            }
                        }
                    }
                    // Restore the symbols
                    for (int i = 0; i < switchList.Count; i++)
                    {
                        // Swap example: row A moves SYM_A from %M1 to %M2 and row B moves SYM_B
                        // from %M2 to %M1. For A, %M1 is B's new address, so A's row takes SYM_B
                        // and B's comment and its address field is reset; %M2 is B's old address,
                        // so no direct Associate is made. B is handled likewise, and
                        // SaveCurrentViewModel below commits the exchanged names.
                        bool found = false;
                        bool dissociate = false;
                        for (int j = 0; j < switchList.Count; j++)
                        {
                            if (oldAddress[i].Equals(address[j]))
                            {
                                switchList[i].Symbol = symbol[j];
                                switchList[i].Comment = comment[j];
                                switchList[i].Address = switchList[i].BaseObject.Address;
                                found = true;
                                break;
                            }
                        }
                        // No other moved row lands on this row's old address: the old address
                        // loses its symbol and comment and the symbol is associated with the new
                        // address.
                        if (!found)
                        {
                            PlcObjects.DissociateSymbolAndComment(switchList[i].BaseObject.Address);
                            switchList[i].BaseObject.Comment = string.Empty;
                            PlcObjects.Associate(switchList[i].Address, symbol[i], comment[i]);
                            switchList[i].Address = switchList[i].BaseObject.Address;
                        }
                        // Associate directly with the new address only when no other moved row is
                        // vacating it; otherwise the exchange above already carries the name.
                        for (int j = 0; j < switchList.Count; j++)
                        {
                            if (address[i].Equals(oldAddress[j]))
                            {
                                dissociate = true;
                                break;
                            }
                        }
                        if (!dissociate)
                        {
                            PlcObjects.Associate(address[i], symbol[i], comment[i]);
                        }
                    }
                }

                // Every row commits its current values, including rows edited in symbol mode.
                foreach (var vm in _symbolListItemViewModels)
                {
                    vm.SaveCurrentViewModel();
                }

                // Cleared before the rebuild so the new rows are handled normally; the finally
                // block clears it again if an exception is thrown.
                _inProcess = false;

                UpdateSymbolsList();

                if (_connectionController != null)
                {
                    _connectionController.AnalyseMetadataSynchronization();
                }

                _programValidationService.RunMainValidation();
            }
            finally
            {
                _inProcess = false;
            }
            // Reached only when nothing escapes the try block: the custom entry is re-validated
            // and the user's validation suspension is restored to its value from before the call.
            _customSymbolItemViewModel.UpdateValidation();
            _programValidationService.UserSuspendValidation = isRestoringValidation;
        }

        public bool ApplyAllCommandCanExecute()
        {
            // Apply needs at least one row with deep changes, no bulk operation running, and every
            // row valid; a single invalid row blocks it.
            return _symbolListItemViewModels.Any(objectVm => objectVm.DeepDirty)
                   && !_inProcess
                   && _symbolListItemViewModels.All(objectVm => objectVm.IsValid);
        }

        public void CancelAllCommandExecute()
        {
            // Reverts rows with deep changes or unicity errors and returns silently when nothing
            // can be cancelled.
            if (!CancelAllCommandCanExecute())
            {
                return;
            }

            _inProcess = true;

            try
            {
                foreach (var vm in _symbolListItemViewModels.Where(objectVm => objectVm.DeepDirty || objectVm.HasAddressUnicityError || objectVm.HasSymbolUnicityError))
                {
                    vm.CleanCurrentViewModel();
                }

                // Every row, not only the reverted ones, recomputes symbol unicity, so conflicts
                // that involved a reverted value clear.
                foreach (var vm in _symbolListItemViewModels)
                {
                    vm.RefreshSymbolUnicity();
                }
            }
            finally
            {
                _inProcess = false;
            }

            // Cleared after the revert, which allows mode switching again.
            IsSymbolListVmDirty = false;
        }

        public bool CancelAllCommandCanExecute()
        {
            // Enabled by the list-level dirty flag or any row with deep changes, and never during
            // a bulk operation.
            return (IsSymbolListVmDirty ||
                   _symbolListItemViewModels.Any(objectVm => objectVm.DeepDirty))
                   && !_inProcess;
        }

        protected override void OnCurrentProjectReloaded(object sender, ProjectLoadedEventArgs args)
        {
            // On reload the base load handling runs and the custom entry is re-validated against
            // the reloaded project; this override does not clear the selection or the custom text.
            base.OnCurrentProjectLoaded(sender, args);
            _customSymbolItemViewModel.UpdateValidation();
        }

        private void CurrentProjectOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Password lock changes which commands apply, so IsLockedOrConnected is re-announced.
            if (e.PropertyName == "IsPasswordLocked")
            {
                // Update list of Commands
                RaisePropertyChanged("IsLockedOrConnected");
            }
        }

        private void ApplicationContextOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Propagate PropertyChanged event generated by ApplicationContext into the ViewModel to update Ui
            if (e.PropertyName == "IsConnected")
            {
                // Connection changes re-announce the editing flags and force symbol mode while
                // online; the columns are also recomputed when OperationInProgress changes.
                RaisePropertyChanged("CanEditPouName");
                RaisePropertyChanged("IsLockedOrConnected");
                LockedAtAddressCentricMode();
            }

            if (e.PropertyName.Equals("IsConnected") || e.PropertyName.Equals("OperationInProgress"))
            {
                UpdateGridColumnsVisibility();
            }
        }

        private void OnCustomSymbolItemViewModelPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Changing a search input invalidates its cached matches, so the next search starts
            // afresh with the new pattern.
            switch (args.PropertyName)
            {
                case "CustomAddress":
                    _addressSearchResults.Clear();
                    break;
                case "CustomSymbol":
                    _symbolSearchResults.Clear();
                    break;
            }
        }

        private void OnProgramValidationServiceRefreshSymbol(object sender, EventArgs eventArgs)
        {
            // The validation service can request a full rebuild of the list through this event.
            this.UpdateSymbolsList();
        }

        public static Encoding CodepageToEncoding(CsvCodepage codepage)
        {
            // Unicode maps to Encoding.Unicode, UTF-16 little-endian; Ansi and any unknown value
            // map to Encoding.Default.
            switch (codepage)
            {
                case CsvCodepage.Unicode:
                    return Encoding.Unicode;
                case CsvCodepage.Ansi:
                default:
                    return Encoding.Default;
            }
        }
        public static char CsvSeparatorToChar(CsvSeparator separator)
        {
            // Unknown separators map to the null character.
            switch (separator)
            {
                case CsvSeparator.Semicolon: return ';';
                case CsvSeparator.Comma: return ',';
                default: return '\0';
            }
        }
        public static MsgResultType FileResultTypeToSymbolListResultType(FileResultType type)
        {
            // File access and path problems become warnings; None and unknown types give None.
            switch (type)
            {
                case FileResultType.Warning:
                case FileResultType.TooLongFilePath:
                case FileResultType.InvalidFilePath:
                case FileResultType.InvalidFileName:
                case FileResultType.ReadOnlyFile:
                case FileResultType.DoesNotExist:
                case FileResultType.AccessDenied:
                case FileResultType.HandleByAnotherResource:
                    return MsgResultType.Warning;
                case FileResultType.Information:
                    return MsgResultType.Information;
                case FileResultType.Error:
                    return MsgResultType.Error;
                case FileResultType.None:
                default:
                    return MsgResultType.None;
            }
        }

        private void ExportSymbolToCsv(string filePath)
        {
            // Writes the displayed rows, skipping null entries, with the chosen encoding and
            // separator, an optional header row and an optional comment column. The address comes
            // from the base object while symbol and comment come from the row. Writer messages
            // replace the report; with messages the report view opens under the export file name,
            // otherwise the CSV view closes.
            using (CsvFileWriter writer = new CsvFileWriter(filePath, CodepageToEncoding(_codepage), true))
            {
                if (writer.IsReady)
                {
                    writer.Separator = CsvSeparatorToChar(_separator);
                    if (_headers)
                    {
                        if (_comments)
                        {
                            writer.WriteLine(new string[] { LocalizationResources.CsvSymbolLabel, LocalizationResources.CsvDescriptorLabel, LocalizationResources.CsvCommentLabel });
                        }
                        else
                        {
                            writer.WriteLine(new string[] { LocalizationResources.CsvSymbolLabel, LocalizationResources.CsvDescriptorLabel });
                        }
                    }
                    foreach (var symbolVm in SymbolListItemViewModels.Where(vm => vm != null))
                    {
                        if (_comments)
                        {
                            writer.WriteLine(new string[] { symbolVm.Symbol, symbolVm.BaseObject.Address, symbolVm.Comment });
                        }
                        else
                        {
                            writer.WriteLine(new string[] { symbolVm.Symbol, symbolVm.BaseObject.Address });
                        }
                    }
                }
                if (writer.HasResults)
                {
                    _resultsReport.Clear();
                    foreach (var result in writer.Results)
                    {
                        AddResult(FileResultTypeToSymbolListResultType(result.Type), result.Message, result.Line, result.Column);
                    }
                }
            }
            if ((_resultsReport != null) && (_resultsReport.Count > 0))
            {
                AttachedView.ShowReportSymbols(_exportfile);
            }
            else
            {
                AttachedView.CloseCsvView();
            }
        }
        private void AddResult(MsgResultType type, string msg, int line = 0, int column = 0)
        {
            // Line and column default to 0 for messages not tied to a position.
            if (_resultsReport != null)
            {
                _resultsReport.Add(new MsgResultViewModel(type, msg, line, column));
            }
        }
        private void CheckCsvFile(CsvFile file, List<CsvRecord> recordsOK)
        {
            // Only the first record may be a header; if it looks like one it is dropped without a
            // message, otherwise it is validated like any other. E.g. a first line
            // Symbol;Address;Comment is skipped, while START;%M0 is checked.
            bool isHeader = true;
            foreach (CsvRecord record in file.Records)
            {
                if (isHeader)
                {
                    if (!IsAnHeader(record) && (CheckCsvRecord(record)))
                    {
                        recordsOK.Add(record);
                    }
                    isHeader = false;
                }
                else
                {
                    if (CheckCsvRecord(record))
                    {
                        recordsOK.Add(record);
                    }
                }
            }
        }
        private bool CheckCsvRecord(CsvRecord record)
        {
            // Adds an error for each problem found and returns false if any was found. A wrong
            // field count, not two or three, is the only check then. Empty records pass. The
            // symbol is checked for form, syntax and keyword in that order and only its first
            // failure is reported; the address check is independent, so one record can yield two
            // errors. A null record counts as valid.
            bool ok = true;
            if (record != null)
            {
                if ((record.Fields.Count < 2) ||
                    (record.Fields.Count > 3))
                {
                    AddResult(MsgResultType.Error, LocalizationResources.CsvInvalidNumberOfFields, record.Position, 1);
                    ok = false;
                }
                else if (!IsAnEmptyRecord(record))
                {
                    var symbol = record.Fields[0].Value;
                    if (!OperandTypeHelpers.IsSymbol(symbol))
                    {
                        AddResult(MsgResultType.Error, string.Format(LocalizationResources.CsvInvalidSymbol, record.Fields[0].Value), record.Position, record.Fields[0].Position);
                        ok = false;
                    }
                    else if (!SymbolValidationHelper.IsValidSyntaxForSymbol(symbol))
                    {
                        AddResult(MsgResultType.Error, string.Format(CultureInfo.CurrentCulture, LocalizationResources.SymbolInvalidSyntaxError, new object[] { symbol }), record.Position);
                        ok = false;
                    }
                    else if (ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().IsKeyWord(symbol))
                    {
                        AddResult(MsgResultType.Error, string.Format(CultureInfo.CurrentCulture, LocalizationResources.SymbolKeyWordError, new object[] { symbol }), record.Position);
                        ok = false;
                    }
                    if (!OperandTypeHelpers.IsVariable(record.Fields[1].Value) &&
                        !OperandTypeHelpers.IsFunctionBlock(record.Fields[1].Value) &&
                        !OperandTypeHelpers.IsPid(record.Fields[1].Value))
                    {
                        AddResult(MsgResultType.Error, string.Format(LocalizationResources.CsvInvalidDescriptor, record.Fields[1].Value), record.Position, record.Fields[1].Position);
                        ok = false;
                    }
                }
            }
            return ok;
        }

        public static bool IsAnHeader(CsvRecord record)
        {
            if (record != null)
            {
                // A record counts as a header when every field is empty or starts with a letter
                // followed by letters, digits, underscores or hyphens; a field such as %M0 or 12
                // disqualifies it. A record with no fields also counts, since All is true for an
                // empty set.
                return record.Fields.All(field => Regex.IsMatch(field.Value, @"^([\p{L}]{1}[\p{L}0-9_\-]*)?$", RegexOptions.IgnoreCase));
            }
            return false;
        }
        public static bool IsAnEmptyRecord(CsvRecord record)
        {
            // Null is neither header nor empty: both helpers return false for it.
            if (record != null)
            {
                return (record.Fields.Count == 0) || record.Fields.All(elt => string.IsNullOrEmpty(elt.Value));
            }
            return false;
        }

        private static string EnumToLocalizationString(Enum value)
        {
            // Looks up the enum member's field and returns its LocalizableDescription text when
            // present and non-empty, otherwise the member name; null, or a value with no matching
            // named field, gives an empty string.
            if (value != null)
            {
                FieldInfo fi = value.GetType().GetField(value.ToString());
                if (fi != null)
                {
                    var attributes = (LocalizableDescriptionAttribute[])fi.GetCustomAttributes(typeof(LocalizableDescriptionAttribute), false);
                    return ((attributes.Length > 0) && (!string.IsNullOrEmpty(attributes[0].Description))) ? attributes[0].Description : value.ToString();
                }
            }
            return string.Empty;
        }

        #region IDataErrorInfo Members

        public string this[string property]
        {
            get
            {
                // Validation text for the CSV dialog bindings: each property's rules are tested in
                // order and the first failure wins, with an empty string meaning valid. Other
                // property names always return empty.
                string error = string.Empty;

                switch (property)
                {
                    case "ImportFilePath":
                        if (string.IsNullOrEmpty(_importfilepath))
                        {
                            error = CommonResources.LocalizationResources.CsvMissingFilepath;
                        }
                        else if (!FileHelper.IsValidFilePath(_importfilepath))
                        {
                            error = CommonResources.LocalizationResources.CsvInvalidFilepath;
                        }
                        else if (Path.HasExtension(_importfilepath) && !Path.GetExtension(_importfilepath).Equals(".csv", StringComparison.CurrentCultureIgnoreCase))
                        {
                            // An import path without extension passes this rule, though
                            // ImportCommandCanExecute still requires .csv.
                            error = string.Format(CommonResources.LocalizationResources.CsvInvalidExtension, "csv");
                        }
                        else if (_importfilepath.Length >= FileHelper.MaxFilepath)
                        {
                            error = string.Format(CommonResources.LocalizationResources.CsvTooLongFilepath, FileHelper.MaxFilepath);
                        }
                        else if (!FileHelper.IsFileExists(_importfilepath))
                        {
                            error = CommonResources.LocalizationResources.CsvUnknownFilepath;
                        }
                        break;
                    case "ExportFile":
                        if (string.IsNullOrEmpty(_exportfile))
                        {
                            error = CommonResources.LocalizationResources.CsvMissingFilename;
                        }
                        else if (!FileHelper.IsValidFileName(_exportfile))
                        {
                            error = CommonResources.LocalizationResources.CsvInvalidFilename;
                        }
                        else if (Path.HasExtension(_exportfile) && !Path.GetExtension(_exportfile).Equals(".csv", StringComparison.CurrentCultureIgnoreCase))
                        {
                            error = string.Format(CommonResources.LocalizationResources.CsvInvalidExtension, "csv");
                        }
                        else if (Path.Combine(_exportdirectory, Path.GetFileNameWithoutExtension(_exportfile) + ".csv").Length >= FileHelper.MaxFilepath)
                        {
                            // The check uses the full target path, so a long folder can make a
                            // valid file name fail.
                            error = string.Format(CommonResources.LocalizationResources.CsvTooLongFilepath, FileHelper.MaxFilepath);
                        }
                        break;
                    case "ExportDirectory":
                        if (string.IsNullOrEmpty(_exportdirectory))
                        {
                            error = CommonResources.LocalizationResources.CsvMissingFilepath;
                        }
                        else if (!FileHelper.IsValidPath(_exportdirectory))
                        {
                            error = CommonResources.LocalizationResources.CsvInvalidFilepath;
                        }
                        else if (!FileHelper.IsDirectoryExists(_exportdirectory))
                        {
                            error = CommonResources.LocalizationResources.CsvUnknownPath;
                        }
                        else if (_exportdirectory.Length >= FileHelper.MaxPath)
                        {
                            error = string.Format(CommonResources.LocalizationResources.CsvTooLongPath, FileHelper.MaxPath);
                        }
                        else if (Path.Combine(_exportdirectory, Path.GetFileNameWithoutExtension(_exportfile) + ".csv").Length >= FileHelper.MaxFilepath)
                        {
                            error = string.Format(CommonResources.LocalizationResources.CsvTooLongFilepath, FileHelper.MaxFilepath);
                        }
                        break;
                }

                return error;
            }
        }

        public string Error
        {
            // The object-level error is always empty; only per-property errors are reported.
            get { return string.Empty; }
        }

        #endregion

        #region IDispose

        protected override void Dispose(bool disposing)
        {
            // Removes every handler attached in the constructor and by UpdateSymbolsList, so
            // neither the controller nor its rows react to project, context, validation or row
            // changes after disposal.
            base.Dispose(disposing);

            CurrentProject.PropertyChanged -= CurrentProjectOnPropertyChanged;
            ApplicationContext.PropertyChanged -= ApplicationContextOnPropertyChanged;

            _programValidationService.RefreshSymbol -= OnProgramValidationServiceRefreshSymbol;

            _customSymbolItemViewModel.PropertyChanged -= OnCustomSymbolItemViewModelPropertyChanged;

            foreach (var addressWithSymbolListViewModel in _symbolListItemViewModels)
            {
                var propertyChange = addressWithSymbolListViewModel as INotifyPropertyChanged;
                if (propertyChange != null)
                {
                    propertyChange.PropertyChanged -= DataObjectViewModelPropertyChanged;
                }
                addressWithSymbolListViewModel.UnsubscribeEvent();
            }
        }

        #endregion
    }
}
