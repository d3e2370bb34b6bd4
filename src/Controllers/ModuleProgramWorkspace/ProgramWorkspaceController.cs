/*
 * Declares the fields that hold the state of the partial ProgramWorkspaceController. Because the
 * class is partial, every declaration of it shares these fields, so renaming a field or changing
 * its type here affects all of them. Readonly fields fix references to services, collections and
 * view models for the object's lifetime. Writable fields hold the selections, search text,
 * allocation view models and view flags, which can be reassigned later.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.ElementProperties;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.FastTask;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.MemoryObjects;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController, INotifyPropertyChanged
    {
        private readonly IDebugMessageService _debugMessageService;
        /// <summary>
        /// Protected rather than private, so derived classes can add or remove entries directly.
        /// Readonly fixes only the collection reference, not its contents.
        /// </summary>
        protected readonly ObservableCollection<PouController> _pouControllers;
        /// <summary>
        /// A ReadOnlyObservableCollection passes on the change notifications of the collection it
        /// wraps, so callers can observe changes but cannot add or remove items through it.
        /// </summary>
        private readonly ReadOnlyObservableCollection<PouController> _pouControllersReadOnly;
        /// <summary>
        /// Not readonly, unlike the other service fields, so this reference can be replaced after
        /// construction.
        /// </summary>
        private IProgramValidationService _programValidationService;
        private readonly ObservableCollection<PouController> _selectedPous;
        private GrafcetController _selectedGrafcetController;
        /// <summary>
        /// The ObservableCollection raises CollectionChanged on each add, remove or clear.
        /// Listeners therefore see selection changes without the field being reassigned.
        /// </summary>
        private readonly ObservableCollection<IDataConfigurationViewModel> _selectedDataObjects;
        private ProgramTreeItemType _selectedProgramTreeItemType;
        private string _selectedProgramTreeItemName;
        private readonly WatchListController _watchListController;
        private ElementPropertiesController _elementPropertiesController;
        private readonly IUndoManager _undoManager;
        private readonly IManagementLevelService _managementLevelService;
        private readonly IAsyncCodeGeneratorService _codeGeneratorService;
        private ProgramTreeItemType _selectedMappingType;
        /// <summary>
        /// These three readonly arrays keep their reference and length fixed, but their elements
        /// can still be overwritten. Each _displayedView entry pairs a WorkspaceViewType with a
        /// string.
        /// </summary>
        private readonly Tuple<WorkspaceViewType, string>[] _displayedView;
        private readonly bool[] _displayedViewInPopup;
        private readonly string[] _viewsRatio;
        private string _search;
        private string _symbol;
        private bool _showRungsInformations;
        private MemoryAllocationViewModel _memoryAllocationViewModel;
        private PtoObjectsAllocationViewModel _ptoObjectsAllocationViewModel;
        private readonly ConstantImportExportController _constantImportExportController;
        /// <summary>
        /// Readonly reference to an observable collection, so the numbers are changed by editing
        /// its contents rather than by assigning a new collection.
        /// </summary>
        private readonly ObservableCollection<int> _availableSrNumbers;
        private readonly ConstantStringAssistantViewModel _constantStringAssistantViewModel;
        private readonly WatchlistExportViewModel _watchlistExportViewModel;
        private readonly WatchlistImportViewModel _watchlistImportViewModel;
        private bool _isToolbarFocused;
        private readonly FastTaskViewModel _fastTaskViewModel;
        private readonly MastTaskViewModel _mastTaskViewModel;
        private readonly CpuBehaviorViewModel _cpuBehaviorViewModel;
        /// <summary>
        /// Writable, unlike _selectedDataObjects, so the whole list can be swapped for a new one
        /// rather than edited in place.
        /// </summary>
        private IList<IDataConfigurationViewModel> _allDataObjectsVm;
        private IDataConfigurationViewModel _selectedDataObjectVm;
        private DrumViewModel _selectedDrumVm;
        private PidViewModel _selectedPidVm;
        /// <summary>
        /// Also a writable IList, so the mapping view models can be replaced as a whole when the
        /// list is rebuilt.
        /// </summary>
        private IList<MappingViewModel> _mappingViewModels;
        private bool _isMappingView;
        private readonly MemoryObjectRepresentation _memoryObjectRepresentation;
        private readonly IoObjectRepresentation _objectRepresentation;
        private MemoryTypeEnum _selectedMemoryObjectType;
        private PtoTypeEnum _selectedPulseGeneratorType;
        private bool _inProcess;
        private bool _inRefreshProcess;
        private IProgramDataPropertiesView _dataPropertiesView;
        private string _quickSearch;
        private bool _isFullscreenMode;
    }
}
