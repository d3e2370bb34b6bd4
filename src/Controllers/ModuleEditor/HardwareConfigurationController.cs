/*
 * Backs the hardware configuration editor. It tracks the current selection, which can be the CPU,
 * a module position, a cartridge slot or a bus coupler's module list, and runs the drag-and-drop
 * commands that add, move, replace or remove expansion modules, place cartridges and swap the CPU.
 * Most changes are first tried on a simulated list or PLC and checked by CheckPlc or
 * CheckDeviceCount, which show their own error dialogs; only then is the live Extensions
 * collection or PlcEntity changed. Changes to the module list run with program validation switched
 * off, restore the caller's flag and then, when asked, run the main validation. Error changes from
 * the hardware error service surface through MaxErrorLevel, which also pushes the worst level into
 * the application's hardware status.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Validation;
using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Business.Services.IoProvider;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using CommonLocalizationResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.EnvironmentServices.Changes;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    /// <summary>
    /// Commands are exposed as CanExecute/Execute pairs bound by the view. The AttachedView
    /// supplies every dialog and confirmation, and most checks return early after showing an error
    /// through it, so a refused command leaves the configuration as it was.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class HardwareConfigurationController : BaseController<IModuleEditorView>
    {
        #region Constants

        /// <summary>
        /// Slot numbers formatted into the serial line conversion report message, one per cartridge
        /// slot whose additional serial line is carried over to a new CPU.
        /// </summary>
        public const int Slot1Name = 1;
        public const int Slot2Name = 2;

        /// <summary>
        /// Each zoom step multiplies or divides the factor by ZoomIncr. From the initial 0.4, one
        /// step in gives 0.52 and one step out gives about 0.308.
        /// </summary>
        private const double ZoomIncr = 1.3;
        private const double ZoomMax = 2.0;

        private const double ZoomMin = 0.1;

        #endregion Constants

        /// <summary>
        /// PropertyChanged is raised only when the value differs, so assigning the current view
        /// type again is silent.
        /// </summary>
        public ConfigurationViewType CurrentConfigurationType
        {
            get
            {
                return _currentConfigurationType;
            }
            set
            {
                if (_currentConfigurationType != value)
                {
                    _currentConfigurationType = value;
                    RaisePropertyChanged("CurrentConfigurationType");
                }
            }
        }

        private ConfigurationViewType _currentConfigurationType;

        /// <summary>
        /// Starts at 0.4 in the constructor and changes only through ZoomFactor, which notifies the
        /// view.
        /// </summary>
        private double _zoomFactor;

        /// <summary>
        /// The five services are resolved once through the ServiceLocator in the constructor and
        /// kept for the controller's lifetime.
        /// </summary>
        private readonly ICatalogueService _catalogueService;
        private readonly IProjectDirtyService _dirtyService;
        private readonly IManagementLevelService _managementLevelService;
        private readonly IHardwareErrorManagementService _hardwareErrorManagementService;
        private readonly ICliCatalogService _cliCatalogService;

        /// <summary>
        /// Read through the error service on every access, so it follows whatever PlcViewModel that
        /// service holds at the time; the service must be resolved before anything reads this
        /// property.
        /// </summary>
        public PlcViewModel PlcViewModel
        {
            get
            {
                return _hardwareErrorManagementService.PlcViewModel;
            }
        }

        /// <summary>
        /// Backing value of SelectedIndex: -1 selects the CPU, -2 the bus coupler, 100 and 200 the
        /// two cartridge slots, and 0 upward a position in Extensions.
        /// </summary>
        private int _selectedIndex;

        public IoScannerDeviceViewModel _selectedDeviceEntityViewModel;

        /// <summary>
        /// Setting this property switches the editor between the PLC's own module list and a bus
        /// coupler's module list. Every command afterwards works on ModuleDeviceViewModels,
        /// Extensions, MainReference and MainIndex as this setter leaves them.
        /// </summary>
        public IoScannerDeviceViewModel SelectedDeviceEntityViewModel
        {
            get
            {
                return _selectedDeviceEntityViewModel;
            }
            set
            {
                // Stored first because ShowBusCoupler, tested just below, reads this property.
                _selectedDeviceEntityViewModel = value;
                int busindex;
                // The helper fills busindex, which feeds MainIndex; the returned entity only
                // decides whether the coupler branch may be taken.
                IoScannerEntityBase ioscanner = IoScannerHelper.GetIoScannerEntity(CurrentProject, out busindex);

                if (ShowBusCoupler && ioscanner != null)
                {
                    ModuleDeviceViewModels = SelectedDeviceEntityViewModel.ModuleDeviceViewModels;
                    Extensions = SelectedDeviceEntityViewModel.SerialLineIoScannerDeviceEntity.ModulesExtensionObject;
                    MainReference = SelectedDeviceEntityViewModel.SerialLineIoScannerDeviceEntity.DeviceTypeName;
                    // Packs the coupler into one address base, for example busindex 1 and DeviceId
                    // 3 give 103. ReplaceExtensionCommandExecute takes its coupler path for
                    // MainIndex of 100 or more, which holds here whenever busindex is at least 1.
                    MainIndex = busindex * 100 + SelectedDeviceEntityViewModel.SerialLineIoScannerDeviceEntity.DeviceId;
                }
                else
                {
                    // With no selected coupler, or no IO scanner in the project, the PLC's own
                    // modules are used and MainIndex is 0. ModuleDeviceViewModels becomes null
                    // when the error service has no PlcViewModel.
                    ModuleDeviceViewModels = PlcViewModel != null? PlcViewModel.ModuleDeviceViewModels : null;
                    Extensions = PlcEntity.Extensions;
                    MainReference = PlcEntity.Cpu.Reference;
                    MainIndex = 0;
                }

                // The notifications are raised unconditionally, even when the same value is
                // assigned again, so the view rereads the module list after SelectController.
                RaisePropertyChanged("ShowBusCoupler");
                RaisePropertyChanged("ModuleDeviceViewModels");
                RaisePropertyChanged("SelectedDeviceEntityViewModel");
            }
        }

        /// <summary>
        /// True whenever a device view model is selected; the setter additionally needs an IO
        /// scanner entity before it switches to the coupler's lists.
        /// </summary>
        public bool ShowBusCoupler
        {
            get
            {
                return ! (SelectedDeviceEntityViewModel == null);
            }
            
        }


        public ObservableCollection<ModuleDeviceViewModel> ModuleDeviceViewModels { get; private set; }


        /// <summary>
        /// Reads the current project's PLC on each access, so it follows a project reload without
        /// caching.
        /// </summary>
        protected PlcEntity PlcEntity
        {
            get
            {
                return CurrentProject.HardwareConfiguration.Plc;
            }
        }

        /// <summary>
        /// The collection that the add, move, replace and remove commands modify. The setter
        /// assigns either PlcEntity.Extensions or the selected coupler's ModulesExtensionObject, so
        /// edits go straight into that collection.
        /// </summary>
        protected ObservableCollection<ModuleExtensionObject> Extensions { get; private set; }

        /// <summary>
        /// Catalogue reference used for extension limits and in error messages: the CPU reference
        /// for the PLC, or the coupler's DeviceTypeName.
        /// </summary>
        protected string MainReference { get; private set; }
        /// <summary>
        /// Address base handed to PlcHelper when modules are added, removed or readdressed: 0 for
        /// the PLC, busindex * 100 + DeviceId for a coupler.
        /// </summary>
        private int MainIndex { get; set; }

        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                if (_selectedIndex != value)
                {
                    _selectedIndex = value;
                    RaisePropertyChanged("SelectedIndex");
                }
            }
        }

        /// <summary>
        /// Set by the view during drag and drop. DraggedDevice is the item being dropped and
        /// DragOverPosition is the drop target, where -1 is the CPU, 100 and 200 the cartridge
        /// slots and 0 upward a position in Extensions. MoveLeft and MoveRight also set
        /// DragOverPosition before moving.
        /// </summary>
        public DeviceObject DraggedDevice { get; set; }
        public int DragOverPosition { get; set; }

        public double ZoomFactor
        {
            get
            {
                return _zoomFactor;
            }
            set
            {
                if (_zoomFactor != value)
                {
                    _zoomFactor = value;
                    RaisePropertyChanged("ZoomFactor");
                }
            }
        }
        public IHardwareErrorManagementService HardwareErrorManagementService
        {
            get
            {
                return _hardwareErrorManagementService;
            }
        }

        #region Constructor

        /// <summary>
        /// The services are resolved before SelectController and RefreshIcon run, because both
        /// reach PlcViewModel through the error service. The subscription lets later error changes
        /// raise a MaxErrorLevel notification.
        /// </summary>
        public HardwareConfigurationController()  
        {
            _zoomFactor = 0.4;
            _catalogueService = ServiceLocator.Current.GetInstance<ICatalogueService>();
            _dirtyService = ServiceLocator.Current.GetInstance<IProjectDirtyService>();
            _managementLevelService = ServiceLocator.Current.GetInstance<IManagementLevelService>();
            _cliCatalogService = ServiceLocator.Current.GetInstance<ICliCatalogService>();
            _hardwareErrorManagementService = ServiceLocator.Current.GetInstance<IHardwareErrorManagementService>();

            _hardwareErrorManagementService.PropertyChanged += OnHardwarePropertyChanged;

            //controller type check
            SelectController();
            RefreshIcon();

            
            // Initialize fake hardware light with real status
            MessageLevel messageLevel;
            // The level is carried over by enum name, so a DeviceMessageLevel becomes the
            // MessageLevel member of the same name. A name with no matching MessageLevel member
            // leaves HardwareStatus as it was.
            if (Enum.TryParse(MaxErrorLevel.ToString(), out messageLevel))
                ApplicationContext.HardwareStatus = messageLevel;
        }

        #endregion Constructor

        /// <summary>
        /// After the base class has handled the new project, the error service runs its offline
        /// hardware check so the errors match the loaded configuration; the reload handler below
        /// does the same.
        /// </summary>
        protected override void OnCurrentProjectLoaded(object sender, ProjectLoadedEventArgs args)
        {
            base.OnCurrentProjectLoaded(sender, args);
            CheckHardwareConfiguration();
        }

        protected override void OnCurrentProjectReloaded(object sender, ProjectLoadedEventArgs args)
        {
            base.OnCurrentProjectReloaded(sender, args);
            CheckHardwareConfiguration();
        }

        /// <summary>
        /// Changes to Errors or GlobalErrors become a MaxErrorLevel notification, and that
        /// property's getter recomputes the worst level and updates the hardware status.
        /// PopupErrors are shown as one dialog per message, with title and icon chosen by level,
        /// and only while the polling service reports no connection.
        /// </summary>
        private void OnHardwarePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Errors") || e.PropertyName.Equals("GlobalErrors"))
            {
                RaisePropertyChanged("MaxErrorLevel");
            }
            else if (e.PropertyName.Equals("PopupErrors"))
            {
                if (!ConnectionPollingService.Instance.IsConnected)
                {
                    foreach (ErrorMessage message in _hardwareErrorManagementService.PlcViewModel.PopupErrors)
                    {
                        switch (message.Level)
                        {
                            case DeviceMessageLevel.Error:
                                AttachedView.Display(message.MessageContent, LocalizationResources.Error, InformationLevel.Error);
                                break;
                            case DeviceMessageLevel.Warning:
                                AttachedView.Display(message.MessageContent, LocalizationResources.Warning, InformationLevel.Warning);
                                break;
                            case DeviceMessageLevel.Information:
                                AttachedView.Display(message.MessageContent, LocalizationResources.Information, InformationLevel.Information);
                                break;
                            default:
                                AttachedView.Display(message.MessageContent, string.Empty, InformationLevel.None);
                                break;
                        }
                    }
                }

                // The popup list is emptied whether or not it was displayed, so popups that arrive
                // while connected are discarded without a dialog.
                if (_hardwareErrorManagementService.PlcViewModel.PopupErrors.Count != 0)
                    _hardwareErrorManagementService.PlcViewModel.PopupErrors.Clear();
            }
        }

        #region Remove extension

        /// <summary>
        /// SelectedIndex must be a valid position in Extensions, so -1, -2, 100 and 200 all fail,
        /// and the application must allow configuration edits.
        /// </summary>
        protected bool RemoveExtensionCommandCanExecute()
        {
            return Extensions.Count > SelectedIndex && SelectedIndex >= 0 && ApplicationContext.CanEditConfiguration;
        }

        /// <summary>
        /// Removes the module at removedIndex. With runValidation set and a non-expander drag, the
        /// removal is first simulated and the remaining count checked; force lets the removal go
        /// ahead after that check's error dialog. ReplaceExtensionCommandExecute passes
        /// runValidation false because it has already checked the final list.
        /// </summary>
        private void RemoveExtension(int removedIndex, bool force, bool runValidation)
        {
            var toRemove = Extensions[removedIndex];

            if (runValidation && DraggedDevice != null && !DraggedDevice.IsExpander )
            {
                // The coupler limit comes from its reference and the PLC limit from the CPU's
                // catalogue item. Either way, CheckDeviceCount shows the error before it returns
                // false.
                if (ShowBusCoupler)
                {
                    var modulesList = PlcHelper.SimulateRemoveExpansion(Extensions, toRemove);
                    if (!CheckDeviceCount(MainReference, modulesList, CatalogHelper.GetNumberOfBCSupportedExtensions(MainReference)) && !force)
                        return;
                }
                else
                {
                    var modulesList = PlcHelper.SimulateRemoveExpansion(PlcEntity.Extensions, toRemove);
                    if (!CheckDeviceCount(PlcEntity.Cpu.Reference, modulesList, CatalogHelper.GetNumberOfSupportedExtensions(_catalogueService.GetCatalogueItem(PlcEntity.Cpu.Reference))) &&
                        !force)
                        return;
                }
            }

            // The earlier flag is saved so that nested use, such as the replace path that calls
            // this method and then AddExtension, restores what the caller had rather than forcing
            // validation back on.
            var wasValidationDisabled = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;

            Extensions.Remove(toRemove);
            PlcHelper.RemoveModuleIoAddress(MainIndex, toRemove);
            // The module is taken out of the list and its I/O addresses released before it is
            // disposed.
            toRemove.Dispose();

            // The index stays put when a module followed the removed one, so the selection now
            // lands on that module. When the last module was removed, the selection steps back
            // one, and an emptied list keeps the old index.
            if (SelectedIndex < Extensions.Count)
            {
                SelectedIndex = SelectedIndex; 
            }
            else if (Extensions.Count > 0)
            {
                SelectedIndex -= 1;
            }

            // Indexes are then rebuilt without counting expanders. For [A, B, expander, C] the
            // loop gives A=0, B=1, expander=2 and C=2, so the expander shares the index of the
            // module after it.
            PlcHelper.UpdateIoAddress(MainIndex, Extensions);
            var i = 0;

            foreach (var extension in Extensions)
            {
                extension.Index = i;
                if (!extension.IsExpander)
                {
                    i++;
                }
            }
            
            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = wasValidationDisabled;

            if (runValidation)
            {
                ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
            }
        }

        /// <summary>
        /// Removes the current selection, always with validation. force is true when
        /// ReplaceExpansion removes the module it has just displaced.
        /// </summary>
        protected void RemoveExtensionCommandExecute(bool force)
        {
            RemoveExtension(SelectedIndex, force, true);
        }

        #endregion Remove extension

        #region Replace extension

        /// <summary>
        /// A drop target of -1 is the CPU slot, so it is rejected along with CPU references.
        /// </summary>
        protected bool ReplaceExtensionCommandCanExecute()
        {
            // We need to check if we're not replacing the CPU
            // If so, direct users to the CPU replacement panel
            return DraggedDevice != null && DragOverPosition != -1 && !IsCpu(DraggedDevice.Reference);
        }

        /// <summary>
        /// Replaces the module at DragOverPosition with the dragged extension. A coupler target
        /// checks the simulated final list once and then delegates to RemoveExtension and
        /// AddExtension. A PLC target prepares the new module, checks the simulated list, asks
        /// according to what the swap would lose and then swaps in place.
        /// </summary>
        protected void ReplaceExtensionCommandExecute()
        {
            // Is a extension
            var extension = DraggedDevice as ModuleExtensionObject;

            // A reference missing from the catalogue stops the replacement before anything
            // changes.
            var draggedCatalogueDevice = _catalogueService.GetCatalogueItem(DraggedDevice.Reference);
            if (draggedCatalogueDevice == null)
            {
                AttachedView.Display(LocalizationResources.dlgDeviceNotFoundMessage, LocalizationResources.dlgInvalidOperationTitle, InformationLevel.Error);
                return;
            }
          
            // A MainIndex of 100 or more comes from a coupler selection. When the dragged device
            // is not a ModuleExtensionObject, extension is null and both paths are skipped.
            if( MainIndex >= 100 && DragOverPosition != -1 && extension != null )
            {
                if (AttachedView != null)
                {
                    // On the coupler path only the symbol-or-comment confirmation is asked,
                    // whatever the swap would lose.
                    if (AttachedView.AskReplaceModuleLoosingSymbolOrCommentConfirmation(Extensions[DragOverPosition].Reference, extension.Reference) == false)
                    {
                        return;
                    }

                    // The replacement is checked on a simulated list first, so the old module
                    // stays when the check fails. The removal then skips validation and the add
                    // checks the list as it will end up.
                    var replacedList = PlcHelper.SimulateReplaceExpansion(DragOverPosition, Extensions, extension);
                    if (!CheckPlc(MainReference, replacedList))
                    {
                        return;
                    }

                    // The removal skips validation, then AddExtension places the new module at
                    // DragOverPosition with validation, so the main validation runs once at the
                    // end. With no attached view nothing changes.
                    RemoveExtension(DragOverPosition, false, false);
                    AddExtension(extension, true);
                }

                return;
            }

            if (DragOverPosition != -1 && extension != null )
            {
                // The incoming module is filled from the catalogue before the check, so the
                // simulated list carries its consumption, technical configuration, image, slots
                // and I/O.
                PlcHelper.SetConsumption(extension);
                PlcHelper.SetTechnicalConfiguration(extension);
                extension.ImagePath = PlcHelper.GetImagePath(_catalogueService.GetCatalogueItem(extension.Reference));
                PlcHelper.LoadCommonSlots(extension);
                // If we replace an extension with a sink/source I/O, then deactivate defaults properties which are incompatible
                var expander = Extensions.FirstOrDefault(e => e.Reference == _catalogueService.GetExpanderReference());
                // When an expander sits before the target, AddIoIfNecessary gets the target
                // position as is; otherwise it gets the position plus one. With the expander at
                // index 2, a drop at 3 passes 3 and a drop at 1 passes 2.
                if (expander != null && DragOverPosition > expander.Index)
                {
                    PlcHelper.AddIoIfNecessary(extension, MainIndex, DragOverPosition, 0, true, true);
                }
                else
                {
                    PlcHelper.AddIoIfNecessary(extension, MainIndex, DragOverPosition + 1, 0, true, true);
                }

                // hardwareId starts at 0 and is passed by reference to be filled from the
                // catalogue's ModuleType property.
                ushort hardwareId = 0;
                _cliCatalogService.GetUshortProperty(extension.Reference, "ModuleType", ref hardwareId);
                extension.HardwareId = hardwareId;
                // The check runs on a simulated list, so a rejected module leaves Extensions
                // untouched; any dialog comes from CheckPlc.
                var modulesList = PlcHelper.SimulateReplaceExpansion(DragOverPosition, Extensions, extension);
                if (!CheckPlc(MainReference, modulesList))
                {
                    return;
                }

                draggedCatalogueDevice=_catalogueService.GetCatalogueItem(extension.Reference);
                var configMapping = (draggedCatalogueDevice).ConfigurationMapping;

                // Default input and output modules are filled in only when the extension has none
                // and the mapping names a default that exists in its Modules dictionary.
                if (configMapping != null &&
                    configMapping.DefaultInputModuleName != null && configMapping.Modules.ContainsKey(configMapping.DefaultInputModuleName) &&
                    extension.InputModule == null)
                {
                    extension.InputModule = configMapping.Modules[configMapping.DefaultInputModuleName].ValueModule;
                }

                if (configMapping != null &&
                    configMapping.DefaultOutputModuleName != null && configMapping.Modules.ContainsKey(configMapping.DefaultOutputModuleName) &&
                    extension.OutputModule == null)
                {
                    extension.OutputModule = configMapping.Modules[configMapping.DefaultOutputModuleName].ValueModule;
                }

                // The analysis compares the old and new modules, and its flags pick at most one
                // dialog: a conversion choice first, otherwise a configuration-loss confirmation,
                // otherwise a symbol-or-comment confirmation. Declining returns before anything
                // changes.
                var previousExtension = Extensions[DragOverPosition];
                var changing = new ModuleExtensionChanging(previousExtension, extension);
                changing.Analyze();

                //open the popup
                try
                {
                    if (AttachedView == null)
                    {
                        return;
                    }

                    // Stays null unless the user is offered a conversion; only then is
                    // ApplyConversion called after the swap.
                    ConversionType? conversionType = null;

                    if (changing.AtLeastOneConversion)
                    {
                        conversionType = AttachedView.AskKeepConfigurationSymbolAndComment(changing.ConversionAvailable);
                    }
                    else if (changing.ConfigurationLost)
                    {
                        if (AttachedView.AskReplaceModuleLoosingConfigurationConfirmation(Extensions[DragOverPosition].Reference, extension.Reference) == false)
                        {
                            return;
                        }
                    }
                    else if (changing.SymbolOrCommentLost)
                    {
                        if (AttachedView.AskReplaceModuleLoosingSymbolOrCommentConfirmation(Extensions[DragOverPosition].Reference, extension.Reference) == false)
                        {
                            return;
                        }
                    }

                    // we disable the validation management
                    var wasValidationDisabled = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
                    ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;

                    // The new module takes the old one's place in the list. The old module is
                    // disposed with the new one as its argument before any conversion is applied,
                    // and then indexes and I/O addresses are rebuilt and validation runs once.
                    Extensions[DragOverPosition] = extension;
                    if (previousExtension != null)
                    {
                        previousExtension.DisposeExpansion(extension);
                    }

                    if (conversionType != null)
                    {
                        changing.ApplyConversion(conversionType.Value);
                    }

                    SelectedIndex = DragOverPosition;
                    PlcHelper.UpdateDevicesIndexes(Extensions);
                    PlcHelper.UpdateIoAddress(MainIndex, Extensions);

                    // we restore the validation management
                    ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = wasValidationDisabled;
                    ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();

                }
                catch (OperationCanceledException)
                {
                }
            }
        }

        #endregion Replace extension

        #region Replace CPU

        /// <summary>
        /// Only a drop on the CPU target (-1) with a CPU reference qualifies, and not when the
        /// application was launched by an external application.
        /// </summary>
        protected bool ReplaceCpuCommandCanExecute()
        {
            // We need to check if we're not replacing an extension
            // If so, direct users to the extension replacement panel
            return DragOverPosition == -1 && IsCpu(DraggedDevice.Reference) &&
                   !SoMachineBasicContext.Instance.ApplicationContext.IsLaunchedByExternalApplication;
        }

        /// <summary>
        /// Replaces the CPU with the dragged reference. The checks come first and use the current
        /// extensions, then a PLC entity built for the new CPU, and every refusal or No answer
        /// returns before the project is touched. Afterwards Ethernet IO scanning may be cleared,
        /// user symbols are captured, the level is updated, the serial line is converted, SetCpu
        /// runs inside a project reload, and symbols and cartridge addresses are restored before
        /// validation.
        /// </summary>
        protected void ReplaceCpuCommandExecute()
        {
            if (DragOverPosition == -1 && DraggedDevice != null)
            {
                var catalogueDevice = _catalogueService.GetCatalogueItem(DraggedDevice.Reference);
                // Missing catalogue data is thrown as NotImplementedException rather than shown in
                // a dialog, so the exception reaches the caller.
                if (catalogueDevice == null)
                {
                    throw new NotImplementedException("This reference does not exist");
                }

                if (catalogueDevice.CatalogVersion == null)
                {
                    throw new NotImplementedException("This reference does not have a minimal version");
                }

                //check extensions count
                var maxExtension = CatalogHelper.GetNumberOfSupportedExtensions(catalogueDevice);
                // Without an expander every entry counts against the CPU limit. With an expander,
                // its Index and the number of entries after it are each compared with the limit:
                // five entries, the expander at Index 2 and a limit of 3 give 2 and 5 - 2 - 1 = 2,
                // so the check passes.
                var expander = Extensions.FirstOrDefault(extension => extension.IsExpander);
                if (expander == null)//no expander
                {
                    if (Extensions.Count > maxExtension)
                    {
                        AttachedView.Display(string.Format(LocalizationResources.dlgDeviceCountMessage, DraggedDevice.Reference, maxExtension), LocalizationResources.dlgInvalidOperationTitle, InformationLevel.Error);
                        return;
                    }
                }
                else if (expander.Index > maxExtension || Extensions.Count - expander.Index - 1 > maxExtension)
                {
                    AttachedView.Display(string.Format(LocalizationResources.dlgDeviceCountMessage, DraggedDevice.Reference, maxExtension), LocalizationResources.dlgInvalidOperationTitle, InformationLevel.Error);
                    return;
                }

                //check if all extensions are compatible
                var supportedModules = CatalogHelper.GetSupportedExpansion(catalogueDevice);
                // A null or empty supported list puts no restriction on references. Otherwise
                // every extension not in the list is collected and shown in one dialog.
                if (supportedModules != null && supportedModules.Count > 0)
                {
                    var extensionsRef = new List<string>();
                    foreach (var extension in Extensions)
                    {
                        if (!supportedModules.Contains(extension.Reference))
                        {
                            extensionsRef.Add(extension.Reference);
                        }
                    }

                    if (extensionsRef.Count > 0)
                    {
                        AttachedView.DisplayUncompatibleExpansion(DraggedDevice.Reference, extensionsRef);
                        return;
                    }
                }

                // functionnal Level Management
                var newManagementLevel = CurrentProject.ManagementLevel;

                var minFunctionnalLevel = catalogueDevice.CatalogVersion.MinLevel;
                var maxFunctionnalLevel = catalogueDevice.CatalogVersion.MaxLevel;

                if (minFunctionnalLevel > CurrentProject.ManagementLevel && AttachedView != null)
                {
                    var questionResult =AttachedView.Ask(
                        string.Format(
                            LocalizationResources.UpgradeApplicationFunctionnalLevel,
                            DraggedDevice.Reference,
                            _managementLevelService.GetManagementLevelNumberVersion(minFunctionnalLevel)),
                        LocalizationResources.InformationMessageTitle,
                        InformationLevel.Warning,
                        QuestionResponses.Yes | QuestionResponses.No);
                    if (questionResult == QuestionResponses.No)
                    {
                        return;
                    }
                    newManagementLevel = minFunctionnalLevel;
                }

                if (maxFunctionnalLevel < CurrentProject.ManagementLevel && AttachedView != null)
                {
                    var result = AttachedView.Ask(
                        string.Format(
                            LocalizationResources.DowngradeApplicationFunctionnalLevel,
                            DraggedDevice.Reference,
                            _managementLevelService.GetManagementLevelNumberVersion(maxFunctionnalLevel)),
                        LocalizationResources.InformationMessageTitle,
                        InformationLevel.Warning,
                        QuestionResponses.Yes | QuestionResponses.No);
                    if (result == QuestionResponses.No)
                    {
                        return;
                    }
                    newManagementLevel = maxFunctionnalLevel;
                }

                // The checks below read the entity returned for the new CPU and compare it with
                // the current PlcEntity.
                var modifiedPlcEntity = PlcHelper.SimulateReplaceCpu(DraggedDevice.Reference, CurrentProject, newManagementLevel);

                // Check that it is possible to replace a cpu with a BC in a plc with IoScanner...
                int deviceFamilyIndex;
                var ioScannerEntity = IoScannerHelper.GetIoScannerEntity(CurrentProject, out deviceFamilyIndex);

                // The new CPU's ModbusIoScanTM3BCMax is compared with the number of IO scanner
                // devices of type TWIDOBUSCOUPLER. For example, a maximum of 2 with 3 such devices
                // present refuses the replacement.
                if (ioScannerEntity != null && modifiedPlcEntity.Cpu.TechnicalConfiguration.ModbusIoScanTM3BCMax < ioScannerEntity.Devices.Count(r => r.DeviceGeneralType == IoScannerDeviceType.TWIDOBUSCOUPLER))
                {
                    AttachedView.Display(string.Format(LocalizationResources.BusCouplerMaxBusCouplerReached, modifiedPlcEntity.Cpu.TechnicalConfiguration.ModbusIoScanTM3BCMax), LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
                    return;
                }

                // Extensions count validation (taking care of expander)
                if (!CheckDeviceCount(modifiedPlcEntity.Cpu.Reference, modifiedPlcEntity.Extensions, CatalogHelper.GetNumberOfSupportedExtensions(_catalogueService.GetCatalogueItem(modifiedPlcEntity.Cpu.Reference))))
                {
                    return;
                }

                // Display replacement report message
                var reportMessages = BuildReportMessages(PlcEntity, modifiedPlcEntity);
                if (reportMessages.Any() && AttachedView != null &&
                    !AttachedView.ShowReportMessagesWithConfirmation(reportMessages, LocalizationResources.ConversionReportTitle))
                {
                        return;
                }

                // checking possible conflict between symbols
                var conflicts = PlcHelper.GetConflictsList(PlcEntity, modifiedPlcEntity);
                if (conflicts.Count > 0 &&
                       !AttachedView.DisplayConflictList(conflicts))
                {
                    return;
                }

                // HasEthernet is recomputed from the catalogue. When the dragged device is not a
                // CpuDeviceObject, the Ethernet clearing below is skipped.
                var cpu = DraggedDevice as CpuDeviceObject;
                if (cpu != null)
                {
                    cpu.HasEthernet = CatalogHelper.HasEthernet(ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueItem(cpu.Reference));
                }
                bool hasEthernet = cpu != null ? cpu.HasEthernet : false;

                // When the new CPU has no Ethernet and the current one is an IO scanner over
                // Modbus TCP, each scanned object's address is released while the lists still hold
                // the objects. Only then are the lists emptied and IsIoScanner turned off.
                if (cpu != null && hasEthernet == false && PlcEntity.Cpu.EthernetConfiguration.ModbusTcpSlave.IsIoScanner)
                {
                    var globalService = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
                    var ethernetConfiguration = PlcEntity.Cpu.EthernetConfiguration.ModbusTcpSlave;

                    foreach (BasePlcObject item in ethernetConfiguration.DigitalInputsIoScanner
                                                                        .Concat<BasePlcObject>(ethernetConfiguration.DigitalOutputsIoScanner)
                                                                        .Concat(ethernetConfiguration.RegisterInputsIoScanner)
                                                                        .Concat(ethernetConfiguration.RegisterOutputsIoScanner)
                                                                        .Concat(ethernetConfiguration.RegisterDeviceStatusIoScanner)
                                                                        .Concat(ethernetConfiguration.RegisterInputsStatusIoScanner)
                                                                        .Concat(ethernetConfiguration.Drives))
                    {
                        globalService.PlcObjects.RemoveIoScannerAddress(item);
                    }
                    
                    ethernetConfiguration.Drives.Clear();

                    ethernetConfiguration.DigitalInputsIoScanner.Clear();
                    ethernetConfiguration.DigitalOutputsIoScanner.Clear();
                    ethernetConfiguration.RegisterDeviceStatusIoScanner.Clear();
                    ethernetConfiguration.RegisterInputsStatusIoScanner.Clear();
                    ethernetConfiguration.RegisterInputsIoScanner.Clear();
                    ethernetConfiguration.RegisterOutputsIoScanner.Clear();
                    ethernetConfiguration.IsIoScanner = false;
                }

                // User symbols and comments are read, with the custom device loaded for the old
                // CPU reference, before SetCpu changes the CPU; they are reassociated after the
                // serial line fix below.
                var customDevice = ServiceLocator.Current.GetInstance<ICatalogCustomService>().LoadCustomDevice(_catalogueService.CurrentVersion, PlcEntity.Cpu.Reference);
                var userSymbols = PlcHelper.GetUserSymbolsAndComment(CurrentProject, customDevice);

                // update the current level
                if (CurrentProject.ManagementLevel != newManagementLevel)
                {
                    // AllowProjectReload is opened only around the level assignment and closed
                    // straight after it.
                    ApplicationContext.AllowProjectReload = true;
                    CurrentProject.ManagementLevel = newManagementLevel;
                    ApplicationContext.AllowProjectReload = false;
                }

                // Pairs with RaiseNewProjectReLoaded(true) further down to bracket the CPU swap.
                // The serial line conversion that follows runs before SetCpu, so it still sees the
                // old cartridges' configurations.
                CurrentProject.RaiseNewProjectReLoading();

                //From legacy code on SetCpuWithoutSerialLine
                ConvertSerialLineConfiguration(DraggedDevice.Reference, PlcEntity);

                var isExpander = DraggedDevice.Reference == "TWDXCPODC";
                const bool isTwidoBCoupler = false;//don't want to migrate with TM3BC spec. when it's a twido

                // SetCpu returns an error text instead of throwing. The text is shown only after
                // validation, and only when it is non-empty and a view is attached.
                var errors = PlcHelper.SetCpu(DraggedDevice.Reference,
                                              CurrentProject,
                                              isReplaceCpu: true,
                                              getPrenaming: true);


                // A main serial line on the Meter protocol with a modem reference other than
                // TMH2GDB is reset to ASCII character mode with a fresh display entity. Only when
                // that case does not apply is the second serial line checked and reset in the same
                // way.
                var pcSerialLine = SerialLineHelper.GetSL2Entity(PlcEntity);

                // Remove previous settings for selected "Serial line 2" parameter (DeviceObject is null when PC)
                if (PlcEntity.SerialLineConfiguration.Protocol == Protocol.Meter &&
                    PlcEntity.SerialLineConfiguration.ModemReference != "TMH2GDB")
                {
                    PlcEntity.SerialLineConfiguration.Protocol = Protocol.AsciiCharacterMode;
                    PlcEntity.SerialLineConfiguration.DisplayEntity = new SerialLineDisplayEntity();
                }
                else if (pcSerialLine != null && pcSerialLine.Protocol == Protocol.Meter &&
                         pcSerialLine.ModemReference != "TMH2GDB")
                {
                    pcSerialLine.Protocol = Protocol.AsciiCharacterMode;
                    pcSerialLine.DisplayEntity = new SerialLineDisplayEntity();
                }

                // Symbols captured before SetCpu are reassociated by their keys.
                foreach (var symbol in userSymbols)
                {
                    SoMachineBasicContext.Instance.PlcObjects.Associate(symbol.Key, symbol.Value.Symbol, symbol.Value.Comment);
                }

                // Cartridge I/O is readdressed with base 100 for slot 1 and 200 for slot 2, the
                // same codes SelectedIndex uses for the cartridge positions.
                PlcHelper.UpdateIoAddressForCartridge(PlcEntity.Cartridge1, 100);
                PlcHelper.UpdateIoAddressForCartridge(PlcEntity.Cartridge2, 200);
                CurrentProject.RaiseNewProjectReLoaded(true);

                ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();

                // if necessary, the message will displayed
                if (!string.IsNullOrEmpty(errors) && AttachedView !=null)
                {
                    AttachedView.Display(errors, LocalizationResources.dlgInvalidOperationTitle, InformationLevel.Error);
                }

                // The selection goes back to the CPU and the PLC's own module list.
                SelectController();
            }
        }

        /// <summary>
        /// Convert serial line configuration (if we change from a twido to a magelis, from no cartridge to cartridge, from twd to implicit cartridge & vice-versa)
        /// </summary>
        /// <param name="reference"></param>
        /// <param name="plcEntity"></param>
        private void ConvertSerialLineConfiguration(string reference, PlcEntity plcEntity)
        {
            //if newCpu has a serial line 2
            if (CatalogHelper.GetSerialLineNumber(_catalogueService.GetCatalogueItem(reference)) == 2)
            {
                //If old cpu has a cartridge in slot1
                if (plcEntity.Cartridge1 != null && plcEntity.Cartridge1.AdditionalSerialLineConfiguration != null)
                {
                    // A new SerialLineEntity is loaded from the cartridge's configuration, and
                    // when both cartridges carry one, slot 1 is used. A new CPU with any other
                    // serial line count leaves the configuration unchanged.
                    plcEntity.Cpu.AdditionalSerialLineConfiguration = new SerialLineEntity();
                    plcEntity.Cpu.AdditionalSerialLineConfiguration.Load(plcEntity.Cartridge1.AdditionalSerialLineConfiguration);
                } //If old cpu has a cartridge in slot2
                else if (plcEntity.Cartridge2 != null && plcEntity.Cartridge2.AdditionalSerialLineConfiguration != null)
                {
                    plcEntity.Cpu.AdditionalSerialLineConfiguration = new SerialLineEntity();
                    plcEntity.Cpu.AdditionalSerialLineConfiguration.Load(plcEntity.Cartridge2.AdditionalSerialLineConfiguration);
                }
            }
        }

        #endregion Replace CPU

        #region Remove device

        /// <summary>
        /// Allows removal of a selected module position, or of an occupied cartridge slot (100 or
        /// 200), and only while editing is allowed. The -1 and -2 selections, the CPU and the
        /// coupler, are never removable here.
        /// </summary>
        protected bool RemoveDeviceCommandCanExecute()
        {
            return ((SelectedIndex >= 0 && SelectedIndex < ModuleDeviceViewModels.Count) ||
                    (SelectedIndex == 100 && PlcEntity.Cartridge1 != null) ||
                    (SelectedIndex == 200 && PlcEntity.Cartridge2 != null))
                     && ApplicationContext.CanEditConfiguration;
        }

        /// <summary>
        /// Removes the selected cartridge or module. The cartridge path releases the cartridge's IO
        /// scanner addresses, disposes its scanner configuration and the cartridge itself, and
        /// resets the selection; the module path mirrors RemoveExtension with validation off. Both
        /// paths end with message block and I/O address updates and the main validation.
        /// </summary>
        protected void RemoveDeviceCommandExecute()
        {
            bool? wasValidationDisabled = null;
            
            if (SelectedIndex == 100 || SelectedIndex == 200)
            {
                SerialLineIoScannerEntity ioScannerConfig = null;
                if (SelectedIndex == 100)
                {
                    if (PlcEntity.Cartridge1.AdditionalSerialLineConfiguration != null)
                    {
                        ioScannerConfig = PlcEntity.Cartridge1.AdditionalSerialLineConfiguration.IoScannerEntity;
                    }
                }
                else
                {
                    if (PlcEntity.Cartridge2.AdditionalSerialLineConfiguration != null)
                    {
                        ioScannerConfig = PlcEntity.Cartridge2.AdditionalSerialLineConfiguration.IoScannerEntity;
                    }
                }
                // Addresses are released while the scanner lists still hold their objects, and
                // only then is the whole configuration disposed.
                if (ioScannerConfig != null)
                {
                    var globalService = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();

                    foreach (BasePlcObject item in ioScannerConfig.DigitalInputsIoScanner
                                                                  .Concat<BasePlcObject>(ioScannerConfig.DigitalOutputsIoScanner)
                                                                  .Concat(ioScannerConfig.RegisterInputsIoScanner)
                                                                  .Concat(ioScannerConfig.RegisterOutputsIoScanner)
                                                                  .Concat(ioScannerConfig.RegisterDeviceStatusIoScanner)
                                                                  .Concat(ioScannerConfig.RegisterInputsStatusIoScanner)
                                                                  .Concat(ioScannerConfig.Drives))
                    {
                        globalService.PlcObjects.RemoveIoScannerAddress(item);
                    }

                    ioScannerConfig.Dispose();
                }
                
                if (SelectedIndex == 100)
                {
                    PlcEntity.Cartridge1.Dispose();
                    PlcEntity.Cartridge1 = null;
                }
                else
                {
                    PlcEntity.Cartridge2.Dispose();
                    PlcEntity.Cartridge2 = null;
                }

                SelectController();
            }
            else
            {
                // Unlike RemoveExtension there is no force flag here, so a failed count check
                // always cancels the removal.
                var selectedDevice = SelectedIndex;
                var toRemove = Extensions[selectedDevice];

                //expansion
                if (ShowBusCoupler)
                {
                    var modulesList = PlcHelper.SimulateRemoveExpansion(Extensions, toRemove);
                    if (!CheckDeviceCount(MainReference, modulesList, CatalogHelper.GetNumberOfBCSupportedExtensions(MainReference)))
                        return;
                }
                else
                {
                    var modulesList = PlcHelper.SimulateRemoveExpansion(PlcEntity.Extensions, toRemove);
                    if (!CheckDeviceCount(PlcEntity.Cpu.Reference, modulesList, CatalogHelper.GetNumberOfSupportedExtensions(_catalogueService.GetCatalogueItem(PlcEntity.Cpu.Reference))))
                        return;
                }

                // wasValidationDisabled stays null on the cartridge path, so the validation
                // flag is restored only when it was actually changed.
                wasValidationDisabled = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
                ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;

                Extensions.Remove(toRemove);
                PlcHelper.RemoveModuleIoAddress(MainIndex, toRemove);
                toRemove.Dispose();

                // After a removal the selection keeps the same index when a module follows and
                // takes the previous one when the last module was removed. Once the list is empty
                // it falls back to the coupler (-2) or the CPU (-1).
                if (SelectedIndex < Extensions.Count)
                {
                    SelectedIndex = SelectedIndex;
                }
                else if (Extensions.Count > 0)
                {
                    SelectedIndex -= 1;
                }
                else if (ShowBusCoupler)
                {
                    SelectedIndex = -2; // we select the bus coupler instead of the cpu
                }
                else
                {
                    SelectedIndex = -1;
                }

                PlcHelper.UpdateDevicesIndexes(Extensions);
            }

            PlcHelper.UpdateMessageBlocks(CurrentProject);
            PlcHelper.UpdateIoAddress(MainIndex, Extensions);

            if (wasValidationDisabled != null)
            {
                ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = (bool)wasValidationDisabled;
            }

            ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
        }

        #endregion Remove device

        #region Move extension

        /// <summary>
        /// MoveLeft targets SelectedIndex - 1 and MoveRight SelectedIndex + 1, and both run
        /// MoveExtensionCommandExecute, which checks the simulated list. With three modules,
        /// MoveLeft is allowed from positions 1 and 2 and MoveRight from 0 and 1.
        /// </summary>
        public bool MoveLeftCommandCanExecute()
        {
            return SelectedIndex > 0 && SelectedIndex < ModuleDeviceViewModels.Count;
        }

        public void MoveLeftCommandExecute()
        {
            DragOverPosition = SelectedIndex - 1;
            MoveExtensionCommandExecute();
        }

        public bool MoveRightCommandCanExecute()
        {
            return SelectedIndex >= 0 && SelectedIndex < ModuleDeviceViewModels.Count - 1;
        }

        public void MoveRightCommandExecute()
        {
            DragOverPosition = SelectedIndex + 1;
            MoveExtensionCommandExecute();
        }

        /// <summary>
        /// Moves the selected module to DragOverPosition + 1, next to the module it will replace,
        /// and returns whether it moved. ReplaceExpansion then removes the module at
        /// DragOverPosition: for [A, B, C, D] with D selected and B as the target, D moves to index
        /// 2 to give [A, B, D, C], and removing B leaves [A, D, C].
        /// </summary>
        protected bool MoveExtensionForReplacementCommandExecute()
        {
            // The replaced instance will be delete after the replacement reference validation.
            // We check input only if we are not simply replacing the one on its original position
            if (SelectedIndex != DragOverPosition)
            {
                //The expansion after SelectedIndex is xecluded in the count. So at the moment, it seems to be at the end of the list..
                //We have to see if a new position and the dragged slot seems to be higher than the number of hardware slots
                if (Extensions.Count <= DragOverPosition + 1)
                {
                    // With four modules and DragOverPosition 3, the target would be index 4, past
                    // the end, so nothing moves and false is returned.
                    return false;
                }

                var modulesList = PlcHelper.SimulateMoveForReplacementExpansion(SelectedIndex, DragOverPosition+1, Extensions);
                if (!CheckPlc(MainReference, modulesList))
                {
                    return false;
                }
            }

            // We must disable validation for this method because it perturbs user labels management.
            
            var wasValidationDisabled = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;

            // Once past the check the move always happens and true is returned, with validation
            // off during the move and the renumbering.
            Extensions.Move(SelectedIndex, DragOverPosition+1);
            PlcHelper.UpdateDevicesIndexes(Extensions);
            PlcHelper.UpdateIoAddress(MainIndex, Extensions);
            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = wasValidationDisabled;

            ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
            return true;
        }

        /// <summary>
        /// The drop must be a module, not a CpuDeviceObject, over an existing position in
        /// Extensions; the -1, 100 and 200 targets fail the range test.
        /// </summary>
        public bool MoveExtensionCommandCanExecute()
        {
            return DraggedDevice != null && !(DraggedDevice is CpuDeviceObject) && DragOverPosition >= 0 && DragOverPosition < Extensions.Count;
        }

        /// <summary>
        /// Simulates the move and checks it, then moves the module in the live list and makes the
        /// selection follow it. A drop on the module's own position does nothing.
        /// </summary>
        public void MoveExtensionCommandExecute()
        {
            if (SelectedIndex != DragOverPosition)
            {
                var modulesList = PlcHelper.SimulateMoveExpansion(SelectedIndex, DragOverPosition, Extensions);
                if (!CheckPlc(MainReference, modulesList))
                {
                    return;
                }

                var wasValidationDisabled = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
                ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;

                Extensions.Move(SelectedIndex, DragOverPosition);
                SelectedIndex = DragOverPosition;
                PlcHelper.UpdateDevicesIndexes(Extensions);
                PlcHelper.UpdateIoAddress(MainIndex, Extensions);
                ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = wasValidationDisabled;

                ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
            }
        }

        #endregion Move extension

        #region Add extension

        /// <summary>
        /// Only a non-null, non-CPU DraggedDevice can be added; the execute method passes it to
        /// AddExtension as a ModuleExtensionObject.
        /// </summary>
        public bool AddExtensionCommandCanExecute()
        {
            // We need to check if we're not replacing the CPU
            // If so, direct users to the CPU replacement panel
            return !(DraggedDevice is CpuDeviceObject) && DraggedDevice != null;
        }

        /// <summary>
        /// Adds moduleExtension at DragOverPosition in the current list. The catalogue lookup uses
        /// DraggedDevice, not the argument, so the caller must have set DraggedDevice. With
        /// runValidation the add is simulated and checked first, and validation runs afterwards.
        /// </summary>
        private void AddExtension(ModuleExtensionObject moduleExtension, bool runValidation)
        {
            var catalogueDevice = _catalogueService.GetCatalogueItem(DraggedDevice.Reference);
            if (catalogueDevice == null)
            {
                AttachedView.Display(LocalizationResources.dlgDeviceNotFoundMessage, LocalizationResources.dlgInvalidOperationTitle, InformationLevel.Error);
                return;
            }

            // For an external launch, dirty tracking is stacked off around the simulated add. A
            // failed check unstacks it before returning.
            if (SoMachineBasicContext.Instance.ApplicationContext.IsLaunchedByExternalApplication)
            {
                // Each StackDeactivation here is matched by exactly one UnStackDeactivation: the
                // one on a failed check or the one after a passed or skipped check.
                _dirtyService.StackDeactivation(false);
            }

            if (runValidation)
            {
                var modulesList = PlcHelper.SimulateAddExpansion(moduleExtension, DragOverPosition, MainIndex, Extensions);
                if (!CheckPlc(MainReference, modulesList))
                {
                    if (SoMachineBasicContext.Instance.ApplicationContext.IsLaunchedByExternalApplication)
                    {
                        _dirtyService.UnStackDeactivation(false);
                    }
                    return;
                }
            }

            if (SoMachineBasicContext.Instance.ApplicationContext.IsLaunchedByExternalApplication)
            {
                _dirtyService.UnStackDeactivation(false);
            }

            // Validation is off while PlcHelper.AddExpansion inserts the module and the selection
            // moves to it, and the caller's flag is restored afterwards.
            var wasValidationDisabled = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;

            PlcHelper.AddExpansion(moduleExtension, DragOverPosition, MainIndex, Extensions);

            // We select the newly created device
            SelectedIndex = DragOverPosition;

            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = wasValidationDisabled;

            if (runValidation)
            {
                ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
            }
        }

        /// <summary>
        /// DraggedDevice is cast to ModuleExtensionObject, so a device of another type arrives at
        /// AddExtension as null.
        /// </summary>
        public void AddExtensionCommandExecute()
        {
            // Is a extension
            var moduleExtension = DraggedDevice as ModuleExtensionObject;

            AddExtension(moduleExtension, true);
        }

        #endregion Add extension

        #region place cartridge

        /// <summary>
        /// Cartridge drops are allowed only on the slot targets 100 and 200, and only for
        /// references the catalogue marks as cartridges.
        /// </summary>
        protected bool PlaceCartridgeCommandCanExecute()
        {
            return (DragOverPosition == 100 || DragOverPosition == 200) &&
                   IsCartridge(DraggedDevice.Reference);
        }

        /// <summary>
        /// Places the dragged cartridge in slot 100 or 200. A validation message stops the
        /// placement but still runs validation and selects the slot. An empty slot is filled
        /// directly on the project. An occupied slot first gets the new cartridge built in a
        /// separate ProjectDescriptor so the old and new cartridges can be compared.
        /// </summary>
        protected void PlaceCartridgeCommandExecute()
        {
            if (DraggedDevice != null)
            {
                var errorMessage = PlcHelper.CartridgeValidation(DraggedDevice.Reference, CurrentProject, DragOverPosition);
                if (!string.IsNullOrEmpty(errorMessage) && AttachedView != null)
                {
                    AttachedView.Display(errorMessage, LocalizationResources.dlgInvalidOperationTitle, InformationLevel.Error);
                    ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
                    SelectedIndex = DragOverPosition;
                    return;
                }

                CartridgeObject previousCartridge;
                switch (DragOverPosition)
                {
                    case 100:
                        previousCartridge = PlcEntity.Cartridge1;
                        break;
                    case 200:
                        previousCartridge = PlcEntity.Cartridge2;
                        break;
                    default:
                        // Only 100 and 200 are slots. CanExecute keeps other targets out, and any
                        // other value throws.
                        throw new InvalidOperationException();
                }

                if (previousCartridge != null)
                {
                    // The new cartridge is built in a separate project, so the current one stays
                    // unchanged until a branch below installs it.
                    var modifiedProject = new ProjectDescriptor(false);
                    PlcHelper.AddCartridge(DraggedDevice.Reference, modifiedProject, DragOverPosition, false);

                    CartridgeObject modifiedCartridge;
                    switch (DragOverPosition)
                    {
                        case 100:
                            modifiedCartridge = modifiedProject.HardwareConfiguration.Plc.Cartridge1;
                            break;
                        case 200:
                            modifiedCartridge = modifiedProject.HardwareConfiguration.Plc.Cartridge2;
                            break;
                        default:
                            throw new InvalidOperationException();
                    }

                    // Every accepted branch installs the same way: the new cartridge goes into the
                    // slot and the old one is disposed with the new one as its argument. The
                    // conversion branch then applies the chosen conversion, and a declined
                    // confirmation returns with no change and no validation.
                    var changing = new CartridgeChanging(previousCartridge, modifiedCartridge);
                    changing.Analyze();
                    //open the popup
                    try
                    {
                        // With no attached view the old cartridge stays in place, though the
                        // validation and selection after the if/else below still run.
                        if (AttachedView != null)
                        {
                            if (changing.AtLeastOneConversion)
                            {
                                var conversionType = AttachedView.AskKeepConfigurationSymbolAndComment(changing.ConversionAvailable);

                                switch (DragOverPosition)
                                {
                                    case 100:
                                        PlcEntity.Cartridge1 = modifiedCartridge;
                                        break;
                                    case 200:
                                        PlcEntity.Cartridge2 = modifiedCartridge;
                                        break;
                                }

                                if (previousCartridge != null)
                                {
                                    previousCartridge.DisposeCartridge(modifiedCartridge);
                                }
                                changing.ApplyConversion(conversionType);
                            }
                            else if (changing.ConfigurationLost)
                            {
                                if (AttachedView.AskReplaceModuleLoosingConfigurationConfirmation(previousCartridge.Reference, modifiedCartridge.Reference) == false)
                                {
                                    return;
                                }

                                switch (DragOverPosition)
                                {
                                    case 100:
                                        PlcEntity.Cartridge1 = modifiedCartridge;
                                        break;
                                    case 200:
                                        PlcEntity.Cartridge2 = modifiedCartridge;
                                        break;
                                }

                                if (previousCartridge != null)
                                {
                                    previousCartridge.DisposeCartridge(modifiedCartridge);
                                }
                            }
                            else if (changing.SymbolOrCommentLost)
                            {
                                if (AttachedView.AskReplaceModuleLoosingSymbolOrCommentConfirmation(previousCartridge.Reference, modifiedCartridge.Reference) == false)
                                {
                                    return;
                                }

                                switch (DragOverPosition)
                                {
                                    case 100:
                                        PlcEntity.Cartridge1 = modifiedCartridge;
                                        break;
                                    case 200:
                                        PlcEntity.Cartridge2 = modifiedCartridge;
                                        break;
                                }

                                if (previousCartridge != null)
                                {
                                    previousCartridge.DisposeCartridge(modifiedCartridge);
                                }
                            }
                            else
                            {
                                switch (DragOverPosition)
                                {
                                    case 100:
                                        PlcEntity.Cartridge1 = modifiedCartridge;
                                        break;
                                    case 200:
                                        PlcEntity.Cartridge2 = modifiedCartridge;
                                        break;
                                }

                                if (previousCartridge != null)
                                {
                                    previousCartridge.DisposeCartridge(modifiedCartridge);
                                }
                            }

                            // We select the newly created device
                            SelectedIndex = DragOverPosition;

                            ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
                        }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                }
                else
                {
                    // No cartridge was previously connected
                    var message = PlcHelper.AddCartridge(DraggedDevice.Reference, CurrentProject, DragOverPosition, true);

                    // AddCartridge changes the current project and returns a message, which is
                    // shown under the consumption title when it is non-empty.
                    if (!string.IsNullOrEmpty(message) && AttachedView != null)
                    {
                        AttachedView.Display(message, LocalizationResources.dlgCartridgeConsumptionMessage, InformationLevel.Error);
                    }
                }
                // Reached after a first placement, an accepted swap, a caught
                // OperationCanceledException or a missing view; a declined confirmation has
                // already returned.
                ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
                SelectedIndex = DragOverPosition;
            }
        }

        #endregion

        #region Zoom

        protected bool ZoomInCommandCanExcecute()
        {
            return ZoomFactor < ZoomMax;
        }

        protected bool ZoomOutCommandCanExcecute()
        {
            return ZoomFactor > ZoomMin;
        }

        /// <summary>
        /// The limit is tested before multiplying, so it bounds where a step may start. From 0.4
        /// the steps run 0.52, 0.676, 0.879, 1.142, 1.485, 1.931, and since 1.931 is below 2.0 one
        /// more step gives about 2.51.
        /// </summary>
        protected void ZoomInCommandExcecute()
        {
            ZoomFactor = ZoomFactor * ZoomIncr;
        }

        /// <summary>
        /// Zooming out from 0.4 gives about 0.308, 0.237, 0.182, 0.140 and 0.108. Since 0.108 is
        /// still above 0.1, one more step reaches about 0.083, after which
        /// ZoomOutCommandCanExcecute is false.
        /// </summary>
        protected void ZoomOutCommandExcecute()
        {
            ZoomFactor = ZoomFactor / ZoomIncr;
        }

        #endregion Zoom

        #region plug modules helpers

        /// <summary>
        /// A reference counts as a CPU if the catalogue item says so, or if
        /// CatalogHelper.IsXintuCpu accepts the reference string itself.
        /// </summary>
        public bool IsCpu(string deviceRef)
        {
            return CatalogHelper.IsCpu(_catalogueService.GetCatalogueItem(deviceRef)) ||
                   CatalogHelper.IsXintuCpu(deviceRef);
        }

        public bool IsCartridge(string deviceRef)
        {
            return CatalogHelper.IsCartridge(_catalogueService.GetCatalogueItem(deviceRef));
        }

        public bool IsBrick(string deviceRef)
        {
            return CatalogHelper.IsBrick(_catalogueService.GetCatalogueItem(deviceRef));
        }

        public bool IsExpander(string deviceRef)
        {
            return CatalogHelper.IsExpander(_catalogueService.GetCatalogueItem(deviceRef));
        }

        /// <summary>
        /// TM2, TM3 and expander items all count as modules, and each test looks the reference up
        /// in the catalogue again.
        /// </summary>
        public bool IsModule(string deviceRef)
        {
            return CatalogHelper.IsTM2(_catalogueService.GetCatalogueItem(deviceRef)) ||
                   CatalogHelper.IsTM3(_catalogueService.GetCatalogueItem(deviceRef)) ||
                   CatalogHelper.IsExpander(_catalogueService.GetCatalogueItem(deviceRef));
        }

        /// <summary>
        /// Runs the extension count check, then the ordering check, then the expander check.
        /// &amp;&amp; stops at the first failure, so the user sees at most one error dialog. The
        /// count limit comes from the coupler reference when a coupler is selected, otherwise from
        /// the CPU's catalogue item. CheckTm2AfterTm3 is not passed the simulated list.
        /// </summary>
        public bool CheckPlc(string reference, ObservableCollection<ModuleExtensionObject> extensions)
        {
            return CheckDeviceCount(reference, extensions, ShowBusCoupler? CatalogHelper.GetNumberOfBCSupportedExtensions(reference): CatalogHelper.GetNumberOfSupportedExtensions(_catalogueService.GetCatalogueItem(reference))) && CheckTm2AfterTm3() && CheckTm2AndExpander(extensions);
        }

        public bool CheckTm2AfterTm3()
        {
            // A non-empty text from the validation helper is shown as an error and turns into
            // false.
            var result = ProjectValidationHelper.ValidateTm3AfterTm2(false);

            if (!string.IsNullOrEmpty(result))
            {
                AttachedView.Display(result, LocalizationResources.dlgInvalidOperationTitle, InformationLevel.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks if count of devices doesn't add up to maxDevice
        /// </summary>
        /// <param name="reference">reference of device added</param>
        /// <param name="extensions">modified extensions list</param>
        /// <param name="nbMaxExtensions">max number of devices for device</param>
        /// <returns>true if no incompatibility, else false</returns>
        public bool CheckDeviceCount(string reference, ObservableCollection<ModuleExtensionObject> extensions, int nbMaxExtensions)
        {
            // Walks the list once. Entries before the expander go into count and entries after it
            // into countRightSide, and the expander itself is not counted: [A, B, expander, C, D]
            // gives 2 and 2. Without an expander, maxExpand is 0 and countRightSide stays 0.
            var count = 0;
            var countRightSide = 0;
            var ok = true;
            var side = false;

            var expansionIndex = PlcHelper.GetExpanderIndex(extensions);
            var hasExpansion = expansionIndex >= 0;
            var expansion = hasExpansion ? extensions[expansionIndex] : null;

            var maxExpand = expansion != null? CatalogHelper.GetNumberOfSupportedExtensions(_catalogueService.GetCatalogueItem(expansion.Reference)) : 0;

            foreach (var extension in extensions)
            {
                if (extension.IsExpander)
                {
                    side = true;
                }
                else if (side)
                {
                    countRightSide++;
                }
                else
                {
                    count++;
                }
            }

            // Only the first exceeded limit is reported. The left-side limit comes from the caller
            // and the right-side limit from the expander's catalogue item. With a limit of 3 and
            // four modules before the expander, the CPU message is shown and the right side is not
            // checked.
            if (count > nbMaxExtensions)
            {
                AttachedView.Display(string.Format(LocalizationResources.dlgDeviceCountMessage, reference, nbMaxExtensions), LocalizationResources.dlgInvalidOperationTitle, InformationLevel.Error);
                ok = false;
            }
            else if (countRightSide > maxExpand )
            {
                AttachedView.Display(string.Format(LocalizationResources.dlgDeviceCountMessage, extensions[expansionIndex].Reference, maxExpand), LocalizationResources.dlgInvalidOperationTitle, InformationLevel.Error);
                ok = false;
            }

            return ok;
        }

        public bool CheckTm2AndExpander(ObservableCollection<ModuleExtensionObject> Extensions)
        {
            // Same pattern as CheckTm2AfterTm3, but on the given list; the parameter hides the
            // Extensions property, so the check covers the caller's list, which is often a
            // simulated one.
            var result = ProjectValidationHelper.ValidateTm2WithoutExpander(Extensions);

            if (!string.IsNullOrEmpty(result))
            {
                AttachedView.Display(result, LocalizationResources.dlgInvalidOperationTitle, InformationLevel.Error);
                return false;
            }

            return true;
        }

        protected void SelectController()
        {
            // Resets the selection to the CPU (-1) and clears the coupler view model. That makes
            // the setter repoint the lists to the PLC's own modules and notify the view.
            SelectedIndex = -1;
            SelectedDeviceEntityViewModel = null;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Other implementation not keep simple.")]
        private List<ReportMessage> BuildReportMessages(PlcEntity oldPlcEntity, PlcEntity newPlcEntity)
        {
            // Collects replacement warnings for the new PLC in a fixed order: pulse train outputs,
            // high speed counters, I/O usages, then serial line conversion. An empty result lets
            // ReplaceCpuCommandExecute continue without a dialog.
            var reportMessages = new List<ReportMessage>();

            reportMessages.AddRange(BuildPtoReportMessages(newPlcEntity));
            reportMessages.AddRange(BuildHscReportMessages(newPlcEntity));
            reportMessages.AddRange(BuildIoReportMessages(newPlcEntity));
            reportMessages.AddRange(BuildSerialLineReportMessages(oldPlcEntity, newPlcEntity));

            return reportMessages;
        }

        private static IEnumerable<ReportMessage> BuildPtoReportMessages(PlcEntity plcEntity)
        {
            // The provider is built for the PLC passed in, which ReplaceCpuCommandExecute supplies
            // as the entity for the new CPU, and it is disposed when the report is returned.
            using (var provider = new PulseTrainOutputIoProvider(plcEntity))
            {
                return provider.BuildReport();
            }
        }

        /// <summary>
        /// Reads three capability fields from the dragged CPU's catalogue details. For each flag
        /// that parses false, counters on the CPU and on any present cartridge whose type is in
        /// that flag's forbidden list are collected. The Contains guard keeps each counter once,
        /// and each counter gives one warning with its address; for example, a QuadPulse counter
        /// with encoderOnlyQuad false is reported.
        /// </summary>
        private IEnumerable<ReportMessage> BuildHscReportMessages(PlcEntity plcEntity)
        {
            var reportMessages = new List<ReportMessage>();

            var hscModified = new List<HighSpeedCounter>();
            var draggedCatalogueDevice = _catalogueService.GetCatalogueItem(DraggedDevice.Reference);

            var fastUpDown = TryParseHelper.TryParseBool(CatalogHelper.GetDetailFieldValue(draggedCatalogueDevice, DetailFields.fastUpDown));
            if (!fastUpDown)
            {
                var forbiddenTypes = new List<HscTypeEnum>{HscTypeEnum.QuadAX4Mul};
                hscModified.AddRange(plcEntity.Cpu.HighSpeedCounters.Where(hsc => !hscModified.Contains(hsc) &&
                                                                                  forbiddenTypes.Contains(hsc.Type)));
                if (plcEntity.Cartridge1 != null)
                {
                    hscModified.AddRange(plcEntity.Cartridge1.HighSpeedCounters.Where(hsc => !hscModified.Contains(hsc) &&
                                                                                             forbiddenTypes.Contains(hsc.Type)));
                }
                if (plcEntity.Cartridge2 != null)
                {
                    hscModified.AddRange(plcEntity.Cartridge2.HighSpeedCounters.Where(hsc => !hscModified.Contains(hsc) &&
                                                                                             forbiddenTypes.Contains(hsc.Type)));
                }
            }

            var saturationQuad = TryParseHelper.TryParseBool(CatalogHelper.GetDetailFieldValue(draggedCatalogueDevice, DetailFields.saturationQuad));
            if (!saturationQuad)
            {
                var forbiddenTypes = new List<HscTypeEnum> { HscTypeEnum.QuadCW24ABC, HscTypeEnum.QuadCW24AX4, HscTypeEnum.QuadCW24BC1X4, HscTypeEnum.QuadCW24BC2X4, HscTypeEnum.QuadCW24X4, HscTypeEnum.QuadCW24FastX4 };
                hscModified.AddRange(plcEntity.Cpu.HighSpeedCounters.Where(hsc => !hscModified.Contains(hsc) &&
                                                                                          forbiddenTypes.Contains(hsc.Type)));
                if (plcEntity.Cartridge1 != null)
                {
                    hscModified.AddRange(plcEntity.Cartridge1.HighSpeedCounters.Where(hsc => !hscModified.Contains(hsc) &&
                                                                                                     forbiddenTypes.Contains(hsc.Type)));
                }
                if (plcEntity.Cartridge2 != null)
                {
                    hscModified.AddRange(plcEntity.Cartridge2.HighSpeedCounters.Where(hsc => !hscModified.Contains(hsc) &&
                                                                                                     forbiddenTypes.Contains(hsc.Type)));
                }
            }

            var encoderOnly = TryParseHelper.TryParseBool(CatalogHelper.GetDetailFieldValue(draggedCatalogueDevice, DetailFields.encoderOnlyQuad));
            if (!encoderOnly)
            {
                var forbiddenTypes = new List<HscTypeEnum> { HscTypeEnum.QuadPulse, HscTypeEnum.X10Pulse };
                hscModified.AddRange(plcEntity.Cpu.HighSpeedCounters.Where(hsc => !hscModified.Contains(hsc) &&
                                                                                       forbiddenTypes.Contains(hsc.Type)));
                if (plcEntity.Cartridge1 != null)
                {
                    hscModified.AddRange(plcEntity.Cartridge1.HighSpeedCounters.Where(hsc => !hscModified.Contains(hsc) &&
                                                                                                  forbiddenTypes.Contains(hsc.Type)));
                }
                if (plcEntity.Cartridge2 != null)
                {
                    hscModified.AddRange(plcEntity.Cartridge2.HighSpeedCounters.Where(hsc => !hscModified.Contains(hsc) &&
                                                                                                  forbiddenTypes.Contains(hsc.Type)));
                }
            }

            foreach (var hsc in hscModified)
            {
                reportMessages.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.lblHscForbiddenType, hsc.Address), true));
            }
            return reportMessages;
        }

        /// <summary>
        /// Compares the current CPU's I/O with the counts of the new CPU. Inputs at or beyond its
        /// digital input count that carry the run/stop usage, and outputs at or beyond its output
        /// count that carry the alarm usage, each give one warning. With 14 inputs on the new CPU,
        /// an input of Index 15 used for run/stop is reported.
        /// </summary>
        private IEnumerable<ReportMessage> BuildIoReportMessages(PlcEntity plcEntity)
        {
            var reportMessages = new List<ReportMessage>();
            var draggedCatalogueDevice = _catalogueService.GetCatalogueItem(plcEntity.Cpu.Reference);

            var cn = CatalogHelper.GetDigitalInputsNumber(draggedCatalogueDevice);
            foreach (var input in PlcEntity.Cpu.DigitalInputs.Where(input => input.Index >= cn && input.Usages.Contains(CommonLocalizationResources.RunStopUsage)))
            {
                reportMessages.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(CommonLocalizationResources.UsageLossReportMessage, input.Address, CommonLocalizationResources.RunStopUsage), true));
            }

            var outputNumber = CatalogHelper.GetDigitalOutputsNumber(draggedCatalogueDevice);
            foreach (var output in PlcEntity.Cpu.DigitalOutputs.Where(output => output.Index >= outputNumber && output.Usages.Contains(CommonLocalizationResources.AlarmUsage)))
            {
                reportMessages.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(CommonLocalizationResources.UsageLossReportMessage, output.Address, CommonLocalizationResources.AlarmUsage), true));
            }
            return reportMessages;
        }

        private IEnumerable<ReportMessage> BuildSerialLineReportMessages(PlcEntity oldPlcEntity, PlcEntity newPlcEntity)
        {
            var reportMessages = new List<ReportMessage>();

            // Adds an information message when the new CPU has two serial lines and a cartridge of
            // the old PLC carries an additional serial line. It names slot 1 or, failing that,
            // slot 2, the same choice ConvertSerialLineConfiguration makes.
            if (CatalogHelper.GetSerialLineNumber(_catalogueService.GetCatalogueItem(newPlcEntity.Cpu.Reference)) == 2)
            {
                if (oldPlcEntity.Cartridge1 != null && oldPlcEntity.Cartridge1.AdditionalSerialLineConfiguration != null)
                {
                    reportMessages.Add(new ReportMessage(DeviceMessageLevel.Information, string.Format(LocalizationResources.SerialLineConversionMessage, Slot1Name), true));
                }
                else

                    if (oldPlcEntity.Cartridge2 != null && oldPlcEntity.Cartridge2.AdditionalSerialLineConfiguration != null)
                {
                    reportMessages.Add(new ReportMessage(DeviceMessageLevel.Information, string.Format(LocalizationResources.SerialLineConversionMessage, Slot2Name), true));
                }
            }

            return reportMessages;
        }

        /// <summary>
        /// Handles a drop onto an occupied position. isMoving selects the path that moves the
        /// selected module beside the target and removes the target; otherwise the replace command
        /// runs. The expander checks first compare positions and counts with the limit of the CPU
        /// or the coupler.
        /// </summary>
        public void ReplaceExpansion(bool isMoving, DeviceObject device)
        { 
            var cpuCatalogueDevice = _catalogueService.GetCatalogueItem(MainReference);
            int maxExtension;
            if (ShowBusCoupler)
            {
                maxExtension = CatalogHelper.GetNumberOfBCSupportedExtensions(MainReference);
            }
            else
            {
                maxExtension = CatalogHelper.GetNumberOfSupportedExtensions(cpuCatalogueDevice);
            }

            var draggedCatalogueDevice = _catalogueService.GetCatalogueItem(DraggedDevice.Reference);
            // DraggedDevice.IsExpander is overwritten from the catalogue before the checks, so
            // later code, including RemoveExtension's validation test, sees the catalogue value.
            DraggedDevice.IsExpander = CatalogHelper.IsExpander(draggedCatalogueDevice);
            var hasExpanderAlready = Extensions.Any(deviceObject => deviceObject.IsExpander);

            // For a dragged device that is not being moved, a second expander is refused. When
            // device is an expander, the drop is refused if Extensions.Count exceeds the limit,
            // for example 8 entries against a limit of 7.
            if (!isMoving)
            {
                if (DraggedDevice.IsExpander)
                {
                    if (hasExpanderAlready)
                    {
                        AttachedView.Display(LocalizationResources.dlgExpanderAlreadyUsed, LocalizationResources.dlgInvalidOperationTitle, InformationLevel.Error);
                        return;
                    }
                }
                else if (device.IsExpander)
                {
                    if (Extensions.Count > maxExtension)
                    {
                        AttachedView.Display(string.Format(LocalizationResources.dlgDeviceCountMessage, MainReference, maxExtension), LocalizationResources.dlgInvalidOperationTitle, InformationLevel.Error);
                        return;
                    }
                }
            }
            else
            {
                // For a moved expander, a move to the right is refused when DragOverPosition
                // exceeds maxExtension. A move to the left is refused when Extensions.Count - 1 -
                // (DragOverPosition + 1) exceeds it: 10 entries dropped at 2 give 10 - 1 - 3 = 6.
                if (DraggedDevice.IsExpander)
                {
                    if (DragOverPosition > DraggedDevice.Index)
                    {
                        if (DragOverPosition > maxExtension)
                        {
                            AttachedView.Display(string.Format(LocalizationResources.dlgDeviceCountMessage, MainReference, maxExtension), LocalizationResources.dlgInvalidOperationTitle, InformationLevel.Error);
                            return;
                        }
                    }
                    else if (DragOverPosition < DraggedDevice.Index)
                    {
                        var maxRight = maxExtension;
                        var countRight = Extensions.Count - 1 - (DragOverPosition + 1);
                        if (countRight > maxRight)
                        {
                            AttachedView.Display(string.Format(LocalizationResources.dlgDeviceCountMessage, device.Reference, maxRight), LocalizationResources.dlgInvalidOperationTitle, InformationLevel.Error);
                            return;
                        }
                    }
                }
                else if (device.IsExpander)
                {
                    if (Extensions.Count - 1 > maxExtension)
                    {
                        AttachedView.Display(string.Format(LocalizationResources.dlgDeviceCountMessage, MainReference, maxExtension), LocalizationResources.dlgInvalidOperationTitle, InformationLevel.Error);
                        return;
                    }
                }
            }

            // A move first relocates the selected module and then removes the target with force,
            // because the move's own check has already passed. A module that is not being moved
            // goes through the replace command and its checks.
            if (isMoving)
            {
                var moveDone = false;
                if (MoveExtensionCommandCanExecute())
                {
                    moveDone = MoveExtensionForReplacementCommandExecute();
                }
                if (moveDone && RemoveExtensionCommandCanExecute())
                {
                    SelectedIndex = DragOverPosition;
                    RemoveExtensionCommandExecute(true);
                }
            }
            else
            {
                if (ReplaceExtensionCommandCanExecute())
                {
                    ReplaceExtensionCommandExecute();
                }
            }
        }

        #endregion plug modules helpers

        #region ErrorManagement
        private void CheckHardwareConfiguration()
        {
            // Called after each project load and reload, so the error lists that feed
            // MaxErrorLevel match the loaded configuration.
            _hardwareErrorManagementService.CheckHardwareConfigurationOffline();
        }

        #endregion

        #region HardwareStatus

        /// <summary>
        /// Reading this property has a side effect: it recomputes the worst level through
        /// RefreshIcon and copies it into ApplicationContext.HardwareStatus by enum name.
        /// OnHardwarePropertyChanged raises its notification so the view reads it again when errors
        /// change.
        /// </summary>
        public DeviceMessageLevel MaxErrorLevel
        {
            get
            {
                DeviceMessageLevel maxMessageLevel = RefreshIcon();

                MessageLevel messageLevel;
                if (Enum.TryParse(maxMessageLevel.ToString(), out messageLevel))
                    ApplicationContext.HardwareStatus = messageLevel;

                return maxMessageLevel;
            }
        }

        private DeviceMessageLevel RefreshIcon()
        {
            // Gathers every error level from the global list, the CPU, each module view model and
            // any present cartridge. It returns Error if any level is Error, otherwise Warning if
            // any is Warning, otherwise the enum's default value.
            var errors = PlcViewModel.GlobalErrors.Select(error => error.Level).ToList();
            errors.AddRange(PlcViewModel.CpuDeviceViewModel.Errors.Select(error => error.Level));

            foreach (var viewModel in PlcViewModel.ModuleDeviceViewModels)
            {
                errors.AddRange(viewModel.Errors.Select(error => error.Level));
            }

            if (PlcViewModel.Cartridge1DeviceViewModel != null)
            {
                errors.AddRange(PlcViewModel.Cartridge1DeviceViewModel.Errors.Select(error => error.Level));
            }

            if (PlcViewModel.Cartridge2DeviceViewModel != null)
            {
                errors.AddRange(PlcViewModel.Cartridge2DeviceViewModel.Errors.Select(error => error.Level));
            }

            if (errors.Any(e => e == DeviceMessageLevel.Error))
            {
                return DeviceMessageLevel.Error;
            }

            if (errors.Any(e => e == DeviceMessageLevel.Warning))
            {
                return DeviceMessageLevel.Warning;
            }

            return default(DeviceMessageLevel);
        }
        #endregion

    }
}
