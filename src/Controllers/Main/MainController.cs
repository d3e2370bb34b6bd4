/*
 * Runs the main window's project lifecycle: creating, opening, saving (including saves requested
 * by a host application), exporting a compiled cloud file, undo/redo, closing the application, and
 * opening help files and web links. Most commands pair an Execute with a CanExecute guard that
 * reads shared flags on ApplicationContext (external launch, operation in progress, password
 * lock), and a dirty project is always routed through AskCloseProjectConfirmation and then
 * SaveExecute or SaveAsExecute before it is replaced. Creating a project follows a fixed order:
 * lock the operation, build a descriptor, release the current project, load the new one, add a
 * default Ladder POU with transactions and dirty tracking switched off, mark the project clean,
 * unlock. State is shared through CurrentProject, ApplicationContext, the services resolved in the
 * constructor, and the AsyncHelper operation lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Microsoft.Practices.ServiceLocation;

using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper.TracerExtension;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Validation;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.ViewModels.TemplateViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using NotificationInformationLevel = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.InformationLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Lifecycle;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper.Exceptions;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer;
using System.IO;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.Controls.Input;
using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;
using JaldeMex.Automation.SoMachineBasic.CommonUtility.Services;
using LibUsbDotNet.Main;
using JaldeMex.Platform.DigitalSignatures.Tools;
using System.ServiceProcess;
using System.Globalization;
using System.IO.Ports;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.Main
{
    /// <summary>
    /// Main Controller
    /// </summary>
    public class MainController : BaseController<IMainView>
    {
        #region Attributes
        /// <summary>
        /// Dirty Service, to put the project in dirty state
        /// </summary>
        private IProjectDirtyService _dirtyService;

        /// <summary>
        /// the Compiler Service
        /// </summary>
        private readonly IAsyncCodeGeneratorService _codeGeneratorService;

        /// <summary>
        /// the undo Service
        /// </summary>
        private readonly IUndoManager _undoManager;

        /// <summary>
        /// transactionHandler service
        /// </summary>
        private readonly ITransactionManager _transactionHandler;

        /// <summary>
        /// Management Level Service
        /// </summary>
        private readonly IManagementLevelService _managementLevelService;

        /// <summary>
        /// the project database service
        /// </summary>
        private readonly IProjectPersistence _projectPresistenceService;

        /// <summary>
        /// the Catalog Service
        /// </summary>
        private readonly ICatalogueService _catalogService;

        /// <summary>
        /// the StatusBarViewModel, if used
        /// </summary>
        private readonly StatusBarViewModel _statusBarViewModel;

        /// <summary>
        /// the Main Window ViewModel
        /// </summary>
        private readonly ApplicationStartViewModel _applicationStartViewModel;

        /// <summary>
        /// Are Undo/redo actions suspended
        /// </summary>
        private bool _suspendUndoRedo;

        /// <summary>
        /// Reason for suspension of undo/redo actions
        /// </summary>
        private SuspendReason _suspendReason;

        /// <summary>
        /// Defaults to false and is changed only by the constructor, when the AllowSoCloudExport
        /// app setting parses as a boolean; a missing or malformed setting leaves cloud file export
        /// disallowed.
        /// </summary>
        private bool _isSoCloudExportAllowed = false;

        /// <summary>
        /// The help start process instance
        /// </summary>
        private Process _helpProcess;

        /// <summary>
        /// raised event when save operation is done
        /// </summary>
        public event EventHandler<ProjectSavedEventArgs> ProjectSaved;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the dirty service.
        /// </summary>
        /// <value>The dirty service.</value>
        public IProjectDirtyService DirtyService
        {
            get
            {
                // Resolved on first read and then cached; the constructor does not resolve this
                // service, so the first use of DirtyService does.
                return _dirtyService ?? (_dirtyService = ServiceLocator.Current.GetInstance<IProjectDirtyService>());
            }
        }

        /// <summary>
        /// the Project Name
        /// </summary>
        public string ProjectName
        {
            get
            {
                return CurrentProject.Name;
            }
        }

        /// <summary>
        /// the Project Name
        /// </summary>
        public string ProjectFullName
        {
            get
            {
                // A project that has never been given a file path has a null FullName, so the bare
                // project name is shown instead; an empty string is returned as it is, not
                // replaced.
                return CurrentProject.FullName ?? CurrentProject.Name;
            }
        }

        public string ProjectNameWithDirty
        {
            get
            {
                // The localized title template receives the project name and either an asterisk,
                // when the project has unsaved changes, or an empty string;
                // OnCurrentProjectPropertyChanged raises a change for this property whenever
                // IsDirty or Name changes.
                return String.Format(CultureInfo.CurrentCulture, JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.ApplicationTitleTemplate, CurrentProject.Name, CurrentProject.IsDirty ? "*" : String.Empty);
            }
        }

        /// <summary>
        /// the StatusBarViewModel, if used
        /// </summary>
        public StatusBarViewModel StatusBarViewModel
        {
            get
            {
                return _statusBarViewModel;
            }
        }

        /// <summary>
        /// the Main Window ViewModel
        /// </summary>
        public ApplicationStartViewModel ApplicationStartViewModel
        {
            get
            {
                return _applicationStartViewModel;
            }
        }

        /// <summary>
        /// Gets the forum Website.
        /// </summary>
        /// <value>The forum Website.</value>
        public string ForumWebsite
        {
            // Returns null when the key is absent from the configuration file;
            // OpenForumWebsiteExecute then returns without starting anything.
            get { return ConfigurationManager.AppSettings["ForumWebSite"]; }
        }

        /// <summary>
        /// Gets the tutorials Website
        /// </summary>
        /// <value>The Tutorials Website.</value>
        public string TutorialsWebsite
        {
            get { return ConfigurationManager.AppSettings["TutorialsWebSite"]; }
        }

        /// <summary>
        /// Gets the Twido conversion tips website
        /// </summary>
        public string TwidoConvTipsWebSite
        {
            get { return ConfigurationManager.AppSettings["TwidoConvTipsWebSite"]; }
        }

        /// <summary>
        /// Gets the Selected template
        /// </summary>
        public TemplateInformation SelectedTemplate
        {
            get
            {
                // Storage lives in the templates view model, so the start page and this controller
                // always see the same selection.
                return _applicationStartViewModel.TemplatesViewModel.SelectedTemplate;
            }
            set
            {
                // Change notification is raised only when the value actually differs, so setting
                // the same template again does not refresh bindings.
                if (_applicationStartViewModel.TemplatesViewModel.SelectedTemplate != value)
                {
                    _applicationStartViewModel.TemplatesViewModel.SelectedTemplate = value;
                    RaisePropertyChanged("SelectedTemplate");
                }
            }
        }

        /// <summary>
        /// Gets the support Website.
        /// </summary>
        /// <value>The support Website.</value>
        public string SupportWebSite
        {
            get
            {
                // With no view attached there is no contact link, and an empty string is returned
                // instead of null.
                if (AttachedView != null)
                {
                    return AttachedView.ContactLink;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets whether undo/redo actions are suspended
        /// </summary>
        public bool SuspendUndoRedo
        {
            get
            {
                return _suspendUndoRedo;
            }
            set
            {
                // As with SuspendReason below, PropertyChanged is raised only on a real change, so
                // repeated assignments of the same value stay silent.
                if (_suspendUndoRedo != value)
                {
                    _suspendUndoRedo = value;
                    RaisePropertyChanged("SuspendUndoRedo");
                }
            }
        }

        /// <summary>
        /// Gets or sets the reason for suspension of undo/redo actions
        /// </summary>
        public SuspendReason SuspendReason
        {
            get
            {
                return _suspendReason;
            }
            set
            {
                if (_suspendReason != value)
                {
                    _suspendReason = value;
                    RaisePropertyChanged("SuspendReason");
                }
            }
        }

        /// <summary>
        /// Gets if we can export project to SoCloud file
        /// </summary>
        public bool IsSoCloudExportAllowed
        {
            get
            {
                return _isSoCloudExportAllowed;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MainController"/> class.
        /// </summary>
        public MainController()
        {
            // The view models are created before anything else so the public properties that
            // expose them are usable even if service resolution below fails.
            _statusBarViewModel = new StatusBarViewModel();
            _applicationStartViewModel = new ApplicationStartViewModel();

            bool resultAuthorized;
            // TryParse leaves the field at false when the setting is missing or is not
            // "true"/"false".
            if (Boolean.TryParse(ConfigurationManager.AppSettings["AllowSoCloudExport"], out resultAuthorized))
            {
                _isSoCloudExportAllowed = resultAuthorized;
            }

            // These subscriptions are made on the project objects that exist at construction time;
            // a load fills those objects in place.
            CurrentProject.PropertyChanged += OnCurrentProjectPropertyChanged;
            // This handler is attached to the CPU object itself, so it follows changes to the CPU
            // reference and not to the project as a whole.
            CurrentProject.HardwareConfiguration.Plc.Cpu.PropertyChanged += OnCpuPropertyChanged;
            CurrentProject.GlobalProperties.ProjectProtection.PropertyChanged +=
                OnProjectProtectionPropertyChanged;

            // When any resolution throws ActivationException, the remaining read-only services
            // stay null; RedoCanExecute, UndoCanExecute and SaveExecute test their service for
            // null, so those paths degrade to "cannot execute" or "not saved".
            try
            {
                _codeGeneratorService = ServiceLocator.Current.GetInstance<IAsyncCodeGeneratorService>();
                _undoManager = ServiceLocator.Current.GetInstance<IUndoManager>();
                _transactionHandler = ServiceLocator.Current.GetInstance<ITransactionManager>();
                _managementLevelService = ServiceLocator.Current.GetInstance<IManagementLevelService>();
                _projectPresistenceService = ServiceLocator.Current.GetInstance<IProjectPersistence>();
                _catalogService = ServiceLocator.Current.GetInstance<ICatalogueService>();
                var programWorkspaceController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();
                // The program workspace reports fullscreen changes through this event, and
                // OnFullscreenModeChange mirrors the new value onto the view.
                programWorkspaceController.FullscreenModeChange += OnFullscreenModeChange;
            }
            catch (ActivationException)
            {
                //do nothing catalog  not found
                //Catalog not found too by Unit test
            }
        }

        /// <summary>
        /// Dispatches on the changed property name and turns project changes into controller
        /// notifications, a reload, or a task selector refresh; names not listed are ignored.
        /// </summary>
        private void OnCurrentProjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsLocalDirty"))
            {
                // Each time the project becomes locally dirty, both buffer sizes are zeroed and
                // the local dirty flag is cleared right away by SetLocalDeepClean, so IsLocalDirty
                // works as a one-shot signal rather than a lasting state.
                if (CurrentProject.IsLocalDirty)
                {
                    CurrentProject.SoftwareConfiguration.InstListBufferSize = 0;
                    CurrentProject.SoftwareConfiguration.ProgramBufferSize = 0;
                    CurrentProject.SetLocalDeepClean();
                }
            }
            else if (e.PropertyName.Equals("IsDirty"))
            {
                RaisePropertyChanged("ProjectNameWithDirty");
            }
            else if (e.PropertyName.Equals("Name"))
            {
                RaisePropertyChanged("ProjectName");
                RaisePropertyChanged("ProjectFullName");
                RaisePropertyChanged("ProjectNameWithDirty");
            }
            else if (e.PropertyName.Equals("FullName"))
            {
                // FullName does not feed ProjectNameWithDirty, which is built from Name only, so
                // only the two name properties are refreshed.
                RaisePropertyChanged("ProjectName");
                RaisePropertyChanged("ProjectFullName");
            }
            else if (e.PropertyName.Equals("ManagementLevel"))
            {
                // A change of management level reloads the project only while
                // ApplicationContext.AllowProjectReload is set; otherwise the new level is kept
                // without rebuilding the project.
                if (ApplicationContext.AllowProjectReload)
                {
                    ReloadProject();
                }
            }
            else if (e.PropertyName.Equals("IsPasswordLocked"))
            {
                // The task selector is refreshed with the current view permission and whether the
                // CPU reference belongs to the CPU family that CatalogHelper tests for.
                AttachedView.UpdateTaskSelectorItem(CanViewProject, CatalogHelper.IsXintuCpu(CurrentProject.HardwareConfiguration.Plc.Cpu.Reference));
            }
        }

        private void OnCpuPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The new reference is read from the sender rather than through CurrentProject, and
            // changes to any other CPU property are ignored.
            CpuDeviceObject cpuObject = sender as CpuDeviceObject;

            if (cpuObject != null && e.PropertyName.Equals("Reference"))
            {
                AttachedView.UpdateTaskSelectorItem(CanViewProject, CatalogHelper.IsXintuCpu(cpuObject.Reference));
            }
        }

        private void OnProjectProtectionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ProjectProtection projectProtection = sender as ProjectProtection;

            if (projectProtection != null)
            {
                // Only the two protection properties that affect whether the project may be viewed
                // trigger a task selector refresh.
                if (e.PropertyName.Equals("CanView") || e.PropertyName.Equals("Active"))
                {
                    AttachedView.UpdateTaskSelectorItem(CanViewProject, CatalogHelper.IsXintuCpu(CurrentProject.HardwareConfiguration.Plc.Cpu.Reference));
                }
            }
        }

        /// <summary>
        /// Method on fullscreen mode change to update program editor in view
        /// </summary>
        /// <param name="sender">object that raised event</param>
        /// <param name="args">event arguments</param>
        private void OnFullscreenModeChange(object sender, OldValueNewValueChangingEventArgs<bool> args)
        {
            // The event can fire before a view is attached; in that case the value is dropped and
            // not replayed later.
            if (AttachedView != null)
            {
                AttachedView.IsFullScreen = args.NewValue;
            }
        }
        #endregion

        /// <summary>
        /// Init SwCompiler
        /// </summary>
        public void InitSwCompiler()
        {
            // Starts the session with a fresh project on the default CPU reference through
            // NewProject().
            NewProject();
        }

        #region Command Actions

        #region NewProject

        /// <summary>
        /// new project command
        /// </summary>
        protected void NewProjectExecute(object arg)
        {
            // ProjectHelper is given the current view so that the dialogs it raises during load
            // appear on this window.
            ProjectHelper.AttachedView = AttachedView;

            IProgramValidationService validationProgramService = ServiceLocator.Current.GetInstance<IProgramValidationService>();
            // The flag read here is the user's suspension setting; when it is set, suspension is
            // lifted and a main validation runs before the project is replaced, and the original
            // value is restored on both exits, the cancel return and the end of the method.
            bool isValidationEnabled = validationProgramService.UserSuspendValidation;

            if (isValidationEnabled)
            {
                validationProgramService.UserSuspendValidation = false;
                validationProgramService.RunMainValidation();
            }

            var currentProjectDefaultReference = PlcHelper.LoadDefaultCpuReference();
            // The rebuild is skipped when the current project is already an unchanged default
            // project on the default CPU and no host application is involved; for example,
            // pressing New right after start-up only refocuses the view and navigates.
            bool doNothing = !CurrentProject.IsDirty && CurrentProject.IsDefaultProject && !ApplicationContext.IsLaunchedByExternalApplication && 
                currentProjectDefaultReference == CurrentProject.HardwareConfiguration.Plc.Cpu.Reference;

            // The save prompt is shown only when the project is dirty or the current view holds
            // unapplied edits, and only when saving is allowed; if SaveAsCanExecute is false, no
            // question is asked and creation continues.
            if (CurrentProject.IsDirty || AttachedView.CanApplyChangesInTheCurrentView())
            {
                bool cancelNewProject = false;

                if (SaveAsCanExecute(null))
                {
                    // A No answer cancels creation; No is also what AskCloseProjectConfirmation
                    // returns when the project is still clean after the view's edits have been
                    // offered for apply.
                    QuestionResponses questionResponse = AskCloseProjectConfirmation(JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.CreateDirtyProjectMsg, false);
                    if (questionResponse == QuestionResponses.No)
                    {
                        cancelNewProject = true;
                    }
                    else if (questionResponse == QuestionResponses.Yes)
                    {
                        //Project save
                        if (SaveCanExecute(null))
                        {
                            // A project that already has a path is saved in place, otherwise the
                            // Save As dialog is shown; a failed save or a cancelled dialog keeps
                            // the old project open.
                            bool savedProject = SaveExecute(null, false);
                            if (!savedProject)
                            {
                                cancelNewProject = true;
                            }
                        }
                        else
                        {
                            bool saveAsSuccess = SaveAsExecute(null);
                            if (!saveAsSuccess)
                            {
                                cancelNewProject = true;
                            }
                        }
                    }
                }

                if (cancelNewProject)
                {
                    validationProgramService.UserSuspendValidation = isValidationEnabled;
                    return;
                }
            }

            if (!doNothing)
            {
                // The operation lock is taken before the new descriptor is built and is released
                // only after the default POU is added and the project is marked clean.
                AsyncHelper.LockOperation();
                Entities.ProjectDescriptor newProject = new Entities.ProjectDescriptor(JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.DefaultProjectName, true);
                // The management level is set to the maximum on the descriptor and loaded into the
                // service before SetCpu runs on that descriptor.
                newProject.ManagementLevel = _managementLevelService.GetManagementLevelMax();
                _managementLevelService.Load(newProject.ManagementLevel);

                // A non-empty error from SetCpu is shown as a warning, but creation still
                // continues with the new project.
                string error = ModuleEditor.PlcHelper.SetCpu(currentProjectDefaultReference, newProject);
                ModuleEditor.PlcHelper.SetDefaultMasterTaskConfiguration(currentProjectDefaultReference, newProject);

                // Set default values for software configuration
                SetDefaultValuesToSoftwareConfiguration(newProject);

                if (!String.IsNullOrEmpty(error) && AttachedView != null)
                {
                    AttachedView.Display(error, Resources.LocalizationResources.dlgInvalidOperationTitle,
                                         NotificationInformationLevel.Warning);
                }

                // The current project is released before the new descriptor is loaded into the
                // shared context, and the debug message list is cleared afterwards so no messages
                // from the old project remain.
                CurrentProject.ReleaseProject();
                ProjectHelper.LoadWithCheckConsistency(newProject, SoMachineBasicContext.Instance);
                ServiceLocator.Current.GetInstance<IDebugMessageService>().ClearAllMessages();
                if (CurrentProject != null && CurrentProject.SoftwareConfiguration != null)
                {
                    // The default Ladder POU is added with the transaction manager disabled and
                    // dirty tracking stacked off, so it is not recorded as a user transaction and
                    // does not mark the new project dirty; both switches are restored in the
                    // reverse order.
                    _transactionHandler.IsEnable = false;
                    DirtyService.StackDeactivation(false);
                    ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().AddNewIlLadderMastPou(LanguageType.Ladder, -1);
                    DirtyService.UnStackDeactivation(false);
                    _transactionHandler.IsEnable = true;
                }

                // Clears every dirty flag so the freshly created project opens as clean.
                CurrentProject.SetDeepClean();
                AsyncHelper.UnlockOperation();
            }

            RaisePropertyChanged("ProjectNameWithDirty");

            if (AttachedView != null)
            {
                AttachedView.Focus();
                // GlobalPropertiesStatusValid may itself navigate to a protection view; the
                // hardware configuration tab is shown only when both protections are valid.
                if (GlobalPropertiesStatusValid())
                {
                    AttachedView.NavigateToHardwareConfigurationTab();
                }
            }

            validationProgramService.UserSuspendValidation = isValidationEnabled;
        }

        /// <summary>
        /// new project execute can command
        /// </summary>
        /// <param name="arg"></param>
        protected bool NewProjectCanExecute(object arg)
        {
            // New is blocked while a host application owns the session or another operation holds
            // the lock.
            return !ApplicationContext.IsLaunchedByExternalApplication && !ApplicationContext.OperationInProgress;
        }

        /// <summary>
        /// Start a Project with the specified device reference
        /// </summary>
        /// <param name="deviceReference">device reference to create the project</param>
        public Entities.FoundDeviceStatus NewProject(string deviceReference, FileInfo file = null, bool isLaunchedByExternalApplication = false, bool keepHardwareConfiguration = false)
        {
            // Creates a project on a given CPU reference without asking about unsaved changes; the
            // lock taken here is released on both exits, including the early Invalid return for a
            // reference the catalogue does not know.
            AsyncHelper.LockOperation();

            if (_catalogService.GetCatalogueItem(deviceReference) == null)
            {
                AsyncHelper.UnlockOperation();
                return Entities.FoundDeviceStatus.Invalid;
            }

            // The external-launch flag is stored globally before anything else, and it disables
            // most save, open and new commands through their CanExecute guards.
            ApplicationContext.IsLaunchedByExternalApplication = isLaunchedByExternalApplication;
            Entities.ProjectDescriptor newProject = new Entities.ProjectDescriptor(JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.DefaultProjectName, !isLaunchedByExternalApplication);
            newProject.ManagementLevel = _managementLevelService.GetManagementLevelMax();
            _managementLevelService.Load(newProject.ManagementLevel);
            string error = ModuleEditor.PlcHelper.SetCpu(deviceReference, newProject, false, true);
            ModuleEditor.PlcHelper.SetDefaultMasterTaskConfiguration(deviceReference, newProject);

            // Set default values for software configuration
            SetDefaultValuesToSoftwareConfiguration(newProject);

            // As in NewProjectExecute, a CPU error only produces a warning and creation continues;
            // Found is still returned in that case.
            if (!String.IsNullOrEmpty(error) && AttachedView != null)
            {
                AttachedView.Display(error, Resources.LocalizationResources.dlgInvalidOperationTitle,
                                     NotificationInformationLevel.Warning);
            }

            // When the hardware configuration is kept, each existing extension module in the
            // current project has all six I/O lists cleared and rebuilt through AddIoIfNecessary
            // before the whole PLC configuration is copied into the new descriptor; this changes
            // the current project's devices before it is released.
            if (keepHardwareConfiguration)
            {
                foreach (DeviceObject device in CurrentProject.HardwareConfiguration.Plc.Extensions)
                {
                    // We need to clear IOs and only keep publics IOs defined in CatalogDevice (restored by CurrentProject.HardwareConfiguration.Plc.Extensions.Load)
                    device.DigitalInputs.Clear();
                    device.DigitalOutputs.Clear();
                    device.AnalogInputs.Clear();
                    device.AnalogInputsStatus.Clear();
                    device.AnalogOutputs.Clear();
                    device.AnalogOutputsStatus.Clear();

                    // set I/Os as not editable
                    ModuleEditor.PlcHelper.AddIoIfNecessary(device, 0, device.Index + 1, 0, true, true);
                }

                newProject.HardwareConfiguration.Plc.Load(CurrentProject.HardwareConfiguration.Plc);
            }

            // The file only supplies the new project's FullName; nothing is read from it.
            if (file != null)
            {
                newProject.FullName = file.FullName;
            }

            CurrentProject.ReleaseProject();
            ProjectHelper.LoadWithCheckConsistency(newProject, SoMachineBasicContext.Instance);

            // Same POU creation sequence as in NewProjectExecute, with transactions and dirty
            // tracking suspended around the call.
            if (CurrentProject != null && CurrentProject.SoftwareConfiguration != null)
            {
                _transactionHandler.IsEnable = false;
                DirtyService.StackDeactivation(false);
                ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().AddNewIlLadderMastPou(LanguageType.Ladder, -1);
                DirtyService.UnStackDeactivation(false);
                _transactionHandler.IsEnable = true;
            }

            if (CurrentProject != null)
            {
                CurrentProject.SetDeepClean();
            }

            AsyncHelper.UnlockOperation();
            RaisePropertyChanged("ProjectNameWithDirty");
            return Entities.FoundDeviceStatus.Found;
        }

        /// <summary>
        /// Switches memory bits and memory words to forced allocation, sized from the selected
        /// CPU's technical defaults; for instance, a CPU whose default bit allocation is 512 yields
        /// ForcedCount 512 in Forced mode for bits, and words follow the same rule.
        /// </summary>
        private static void SetDefaultValuesToSoftwareConfiguration(Entities.ProjectDescriptor newProject)
        {
            newProject.SoftwareConfiguration.MemoryBitsMemoryAllocation.ForcedCount =
                newProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.DefaultAllocatedMemoryBit;
            newProject.SoftwareConfiguration.MemoryBitsMemoryAllocation.Allocation = AllocationModeEnum.Forced;
            newProject.SoftwareConfiguration.MemoryWordsMemoryAllocation.ForcedCount =
                newProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.DefaultAllocatedMemoryWord;
            newProject.SoftwareConfiguration.MemoryWordsMemoryAllocation.Allocation = AllocationModeEnum.Forced;
        }

        public void NewProject()
        {
            // Convenience overload that uses the default CPU reference and all default options.
            NewProject(PlcHelper.LoadDefaultCpuReference());
        }

        #endregion

        #region OpenProject

        /// <summary>
        /// Open project can command
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        protected bool OpenProjectCanExecute(object arg)
        {
            // Open is refused while a host application owns the session or an operation is
            // running.
            if (ApplicationContext.IsLaunchedByExternalApplication || ApplicationContext.OperationInProgress)
            {
                return false;
            }

            // if no info, accepted state
            if (arg == null)
            {
                // A null argument means the open dialog will be shown, so it is accepted; a
                // FileInfo must point to an existing file, and any other argument type is refused.
                return true;
            }

            FileInfo fileInfo = arg as FileInfo;

            if (fileInfo != null && fileInfo.Exists)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Ask to close confirmation, with the message defined in parameter
        /// Call SaveAsCanExecute beforeret call Me :
        /// For accept close the old project with user answer
        /// For cancel close the old project with user answer
        /// </summary>
        /// <param name="messageString">Message to display to the user.</param>
        /// <returns>Question Responses</returns>
        public QuestionResponses AskCloseProjectConfirmation(string messageString, bool closeApplication = true)
        {
            // Unapplied edits in the current view are offered for apply first, because applying
            // them may make the project dirty before the check below.
            bool currentViewDirty = AttachedView.CanApplyChangesInTheCurrentView();
            if (currentViewDirty)
            {
                AttachedView.AskApplyChangesInTheCurrentView();
            }

            QuestionResponses questionResponse = QuestionResponses.No;

            // Outcomes: a dirty project gives the user's Yes or No; a clean project while closing
            // outside a host application asks Yes/No/Cancel with Cancel mapped to No; a clean
            // project under a host application gives Yes without asking; every other case returns
            // No.
            if (CurrentProject.IsDirty)
            {
                questionResponse = AttachedView.ExecuteAndReturn(m => m.Ask(messageString, JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.WarningDialogTitle, NotificationInformationLevel.Information, QuestionResponses.YesNo));
                AttachedView.Focus();
            }
            else if (closeApplication && !ApplicationContext.IsLaunchedByExternalApplication)
            {
                questionResponse = AttachedView.ExecuteAndReturn(m => m.Ask(JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.CloseCleanApplicationMsg, JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.WarningDialogTitle, NotificationInformationLevel.Information, QuestionResponses.YesNoCancel));
                AttachedView.Focus();

                if (questionResponse == QuestionResponses.Cancel)
                {
                    return QuestionResponses.No;
                }
            }
            else if (ApplicationContext.IsLaunchedByExternalApplication)
            {
                return QuestionResponses.Yes;
            }

            return questionResponse;
        }

        /// <summary>
        /// Open project to selected template command
        /// </summary>
        protected void OpenSelectedTemplate()
        {
            // The template's file information is still checked by OpenProjectCanExecute, so a
            // template whose file has disappeared is not opened.
            if (SelectedTemplate != null && SelectedTemplate.Infos != null)
            {
                if (OpenProjectCanExecute(SelectedTemplate.Infos))
                {
                    OpenExecute(SelectedTemplate.Infos);
                }
            }
        }

        /// <summary>
        /// Open project to selected associated files to selected template
        /// </summary>
        protected void OpenSelectedAssociatedFiles()
        {
            if (SelectedTemplate != null && SelectedTemplate.Infos != null && SelectedTemplate.AssociatedFiles.Any())
            {
                // Opens the template's folder in the Windows shell, and only when the template
                // lists associated files.
                Process.Start(SelectedTemplate.Infos.Directory.FullName);
            }
        }


        /// <summary>
        /// open project command
        /// </summary>
        /// <param name="arg">FileInfo for opening else display open dialog(Project)</param>
        protected void OpenExecute(object arg)
        {
            this.LogInfo("> OpenExecute");
            Stopwatch timerOpen = Stopwatch.StartNew();

            // Same save-before-replace sequence as NewProjectExecute, except that a No answer or a
            // failed save returns immediately.
            if (CurrentProject.IsDirty || AttachedView.CanApplyChangesInTheCurrentView())
            {
                if (SaveAsCanExecute(null))
                {
                    QuestionResponses questionResponse = AskCloseProjectConfirmation(JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.OpenDirtyProjectMsg, false);
                    if (questionResponse == QuestionResponses.No)
                    {
                        this.LogInfo("< OpenExecute: Cancel");
                        return;
                    }
                    if (questionResponse == QuestionResponses.Yes)
                    {
                        if (SaveCanExecute(null))
                        {
                            bool saveSuccess = SaveExecute(null, false);
                            if (!saveSuccess)
                            {
                                return;
                            }
                        }
                        else
                        {
                            bool saveAsSuccess = SaveAsExecute(null);
                            if (!saveAsSuccess)
                            {
                                return;
                            }
                        }
                    }
                }
            }

            FileInfo file = null;
            if (arg != null)
            {
                file = arg as FileInfo;
            }
            else
            {
                // Without a file argument, the current project is released before the open dialog
                // is shown.
                CurrentProject.ReleaseProject();

                string filename = AttachedView.ExecuteAndReturn(m => m.GetOpenProjectFileFullName(), false);

                // If the dialog is cancelled while the project has a path, the project is reserved
                // again when its file still exists, or forced dirty when it does not, so that a
                // later close still prompts to save; these early returns skip the timing log.
                if (string.IsNullOrWhiteSpace(filename) && !string.IsNullOrWhiteSpace(CurrentProject.FullName))
                {
                    this.LogInfo("< OpenExecute: no filename");

                    if (File.Exists(CurrentProject.FullName))
                    {
                        CurrentProject.ReserveProject(CurrentProject.FullName);
                    }
                    else
                    {
                        CurrentProject.ForceDirty();
                    }

                    return;
                }

                // A chosen path that does not exist leaves file null, so nothing is opened and
                // nothing is reported.
                if (File.Exists(filename))
                {
                    file = new FileInfo(filename);
                }
            }

            if (file != null)
            {
                Open(file);
            }

            timerOpen.Stop();
            this.LogInfo("< OpenExecute: Done in " + timerOpen.Elapsed);
        }

        /// <summary>
        /// Open a project from a specified file
        /// </summary>
        /// <param name="file"></param>
        public OpenFileResult Open(FileInfo file)
        {
            ProjectHelper.AttachedView = AttachedView;

            // Uses the same validation suspension pattern as NewProjectExecute, with the user's
            // setting restored whatever the result.
            var validationProgramService = ServiceLocator.Current.GetInstance<IProgramValidationService>();
            bool isValidationEnabled = validationProgramService.UserSuspendValidation;

            if (isValidationEnabled)
            {
                validationProgramService.UserSuspendValidation = false;
                validationProgramService.RunMainValidation();
            }

            var result = ProjectHelper.Open(file);
            if (result == OpenFileResult.Success)
            {
                // After a successful open, dirty tracking is stacked back on, which pairs with the
                // deactivation done during loading.
                DirtyService.StackActivation(false);
                RaisePropertyChanged("ProjectNameWithDirty");
                if (!ApplicationContext.IsLaunchedByExternalApplication)
                {
                    // An existing recent-file entry with the same path is removed before the file
                    // is added again, so one path never appears twice; paths are compared with an
                    // exact ordinal match.
                    foreach (var fileInformation in RecentFilesMgr.Instance.Files)
                    {
                        if (fileInformation.FullName.Equals(file.FullName))
                        {
                            RecentFilesMgr.Instance.Remove(fileInformation);
                            break;
                        }
                    }
                    RecentFilesMgr.Instance.Add(file);
                }

                if (AttachedView != null)
                {
                    AttachedView.Focus();
                    if (GlobalPropertiesStatusValid())
                    {
                        AttachedView.NavigateToHardwareConfigurationTab();
                    }
                }
            }
            else
            {
                if (AttachedView != null)
                {
                    // Any result other than Success is passed to the view, which decides how the
                    // failure is reported.
                    AttachedView.WarnThatProjectOpenFail(result);
                }
            }

            validationProgramService.UserSuspendValidation = isValidationEnabled;
            return result;
        }

        /// <summary>
        /// Event raised when saving operation is done
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected virtual void OnProjectSaved(ProjectSavedEventArgs e)
        {
            // Each subscriber is started separately with BeginInvoke, so the save path does not
            // wait for handlers and a slow handler does not delay the others; the completion
            // callback is empty and no result is collected.
            if (ProjectSaved != null)
            {
                var invocationList = ProjectSaved.GetInvocationList();
                foreach (var d in invocationList)
                {
                    var evSave = (EventHandler<ProjectSavedEventArgs>)d;
                    evSave.BeginInvoke(this, e, iar => { }, null);
                }
            }
        }

        /// <summary>
        /// save project command from external application
        /// </summary>
        /// <param name="smbId">SMB identifier of the project to save</param>
        /// <returns>SaveProjectResult: Success=0, Error=1, Cancel=2 (our export is cancelled by user), CannotSave=3 (cannot save due to file read-only)</returns>
        public SaveProjectResult SaveProjectFromExternalApplication(Guid smbId)
        {
            this.LogInfo("MainController.SaveProjectFromExternalApplication for SMB {0}", smbId);
            // The dirty tracking is stacked off for the whole external save and unstacked at the
            // end, and before the early Cancel and CannotSave returns.
            DirtyService.StackDeactivation(false);

            if (ApplicationContext.OperationInProgress)
            {
                this.LogWarn("MainController.SaveProjectFromExternalApplication for SMB {0}: Operation in progress, cannot save project", smbId);
                DirtyService.UnStackDeactivation(false);
                return SaveProjectResult.Cancel;
            }

            // The save target is the project's current path; a missing directory is created before
            // the read-only check.
            FileInfo file = new FileInfo(CurrentProject.FullName);

            if (!Directory.Exists(file.DirectoryName))
            {
                Directory.CreateDirectory(file.DirectoryName);
            }

            if (file.Exists && file.IsReadOnly)
            {
                this.LogWarn("MainController.SaveProjectFromExternalApplication for SMB {0}: Cannot save, file is readonly={1}", smbId, file.FullName);
                DirtyService.UnStackDeactivation(false);
                return SaveProjectResult.CannotSave;
            }

            CurrentProject.FullName = file.FullName;
            // The name is the file name without its extension; for example "C:\Lines\Line1.smbp"
            // gives Name "Line1".
            CurrentProject.Name = file.Name.Replace(file.Extension, string.Empty);

            // Passing true for the external flag skips SaveCanExecute, which would return false
            // here because the session is owned by a host application.
            bool saved = SaveExecute(file, false, true);
            RaisePropertyChanged("ProjectNameWithDirty");
            AttachedView.Focus();

            DirtyService.UnStackDeactivation(false);

            // A save that failed or was refused is reported to the host as Error.
            return saved ? SaveProjectResult.Success : SaveProjectResult.Error;
        }

        /// <summary>
        /// saveAs project command from external application
        /// </summary>
        /// <param name="smbId">SMB identifier of the project to save</param>
        /// <returns>SaveProjectResult: Success=0, Error=1, Cancel=2 (our export is cancelled by user), CannotSave=3 (cannot save due to file read-only)</returns>
        public SaveProjectResult SaveProjectAsFromExternalApplication(FileInfo file, Guid smbId)
        {
            // Same sequence as SaveProjectFromExternalApplication, except that the target file
            // comes from the caller and the window title is updated after the save.
            this.LogInfo("MainController.SaveProjectAsFromExternalApplication for SMB {0}, project name={1}", smbId, file.FullName);
            DirtyService.StackDeactivation(false);

            if (ApplicationContext.OperationInProgress)
            {
                this.LogWarn("MainController.SaveProjectAsFromExternalApplication for SMB {0}: Cannot save, operation in progress", smbId);
                DirtyService.UnStackDeactivation(false);
                return SaveProjectResult.Cancel;
            }

            if (!Directory.Exists(file.DirectoryName))
            {
                Directory.CreateDirectory(file.DirectoryName);
            }

            if (file.Exists && file.IsReadOnly)
            {
                this.LogWarn("MainController.SaveProjectAsFromExternalApplication for SMB {0}: Cannot save, file is readonly={1}", smbId, file.DirectoryName);
                DirtyService.UnStackDeactivation(false);
                return SaveProjectResult.CannotSave;
            }

            CurrentProject.FullName = file.FullName;
            CurrentProject.Name = file.Name.Replace(file.Extension, string.Empty);

            bool saved = SaveExecute(file, false, true);

            AttachedView.SetWindowTitle(CurrentProject.Name);
            RaisePropertyChanged("ProjectNameWithDirty");
            AttachedView.Focus();

            DirtyService.UnStackDeactivation(false);

            return saved ? SaveProjectResult.Success : SaveProjectResult.Error;
        }

        private bool GlobalPropertiesStatusValid()
        {
            // Project protection is checked before application protection; a failure also moves
            // the view to the matching protection page, so callers only need to stop their
            // operation.
            if (MessageLevelConvert.IsProjectProtectionInvalid(ApplicationContext.GlobalPropertiesStatus))
            {
                if (AttachedView != null)
                {
                    AttachedView.NavigateToProjectProtectionView();
                }
                return false;
            }

            if (MessageLevelConvert.IsApplicationProtectionInvalid(ApplicationContext.GlobalPropertiesStatus))
            {
                if (AttachedView != null)
                {
                    AttachedView.NavigateToApplicationProtectionView();
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// save project command
        /// </summary>
        /// <param name="info">FileInfo specifie path et name of the saved project</param>
        /// <param name="addInRecentFile">boolean for add/not in recent file</param>
        /// <param name="isSaveFromExternalApplication">boolean true if save is from external appli</param>
        public bool SaveExecute(object info, bool addInRecentFile, bool isSaveFromExternalApplication = false)
        {
            // Template and read-only projects are never written in place and always go through the
            // Save As dialog.
            if ((CurrentProject.IsTemplateProject) || (CurrentProject.IsReadOnly))
            {
                return SaveAsExecute(info);
            }

            // A save requested by a host application bypasses the CanExecute guard; the protection
            // check below still applies.
            if (!isSaveFromExternalApplication && !SaveCanExecute(info))
            {
                return false;
            }

            if (!GlobalPropertiesStatusValid())
            {
                return false;
            }

            Tracer tracer = TracerManager.GetTracer(this);

            tracer.Trace(">SaveExecute");
            bool Saved = false;

            // Projects with no path, or with a path not ending in ".smbp" or ".smbe", fall back to
            // Save As; the comparison is case-sensitive, so "Line1.SMBP" also goes through the
            // dialog.
            if (String.IsNullOrEmpty(CurrentProject.FullName) || (!CurrentProject.FullName.EndsWith(".smbp")
                                                                && !CurrentProject.FullName.EndsWith(".smbe")) || CurrentProject.IsReadOnly)
            {
                Saved = SaveAsExecute(info);
            }
            else if (_projectPresistenceService != null)
            {
                // The operation lock is held during the write, and in both branches below the
                // unlock is posted to the main thread.
                AsyncHelper.LockOperation();

                var file = new FileInfo(CurrentProject.FullName);
                // An existing read-only file produces an access-denied warning and leaves Saved
                // false.
                if (file.Exists && file.IsReadOnly)
                {
                    AsyncHelper.ExecuteActionInMainThread(() =>
                        AttachedView.Display(String.Format(CultureInfo.CurrentCulture, LocalizationResources.AccessDenied, CurrentProject.FullName), LocalizationResources.ErrorMessageTitle, NotificationInformationLevel.Warning));
                }
                else
                {
                    try
                    {
                        if (CurrentProject.GlobalProperties.ProjectProtection.Active)
                        {
                            // For a protected project, the decoded protection password becomes the
                            // encryption key for this save; the finally block resets the key once
                            // this save ends.
                            JaldeMex.Automation.SoMachineBasic.Common.CommonUtility.Cryptography.EncryptionHelper.SetKey(JaldeMex.Automation.SoMachineBasic.Common.CommonHelper.SStringHelper.Decode(CurrentProject.GlobalProperties.ProjectProtection.EncryptionPassword));
                        }

                        // Once saved, the project is no longer the default one, so
                        // NewProjectExecute will not skip rebuilding it.
                        CurrentProject.IsDefaultProject = false;

                        // Buffer sizes are recomputed before the descriptor is built and the
                        // project is written, so the saved sizes match the current program.
                        BuffersSizesHelper.UpdateBufferSize(true);
                        var projectDescriptor = ProjectHelper.CreateProjectDescriptorFromCpu((CurrentProject.HardwareConfiguration.Plc.Cpu.Reference));

                        _projectPresistenceService.OptimizedSave(CurrentProject, projectDescriptor);
                        CurrentProject.SetDeepClean();
                        if (addInRecentFile)
                        {
                            // The recent-file list is updated on the main thread because this
                            // method may run while the operation lock is held.
                            AsyncHelper.ExecuteActionInMainThread(() => RecentFilesMgr.Instance.Add(new FileInfo(CurrentProject.FullName)));
                        }

                        OnProjectSaved(new ProjectSavedEventArgs()
                        {
                            SaveProjectResult = SaveProjectResult.Success,
                            ProjectFilePath = CurrentProject.FullName
                        });

                        Saved = true;
                    }
                    catch (Exception exception)
                    {
                        // Every exception is logged and shown to the user as an access-denied
                        // warning; only UnauthorizedAccessException under a host application also
                        // sends the Error event.
                        this.LogError(exception.ToString());

                        if (exception is UnauthorizedAccessException && ApplicationContext.IsLaunchedByExternalApplication)
                        {
                            // External app receives this event.
                            // This event is also used to notify the app that the data in the project is NO LONGER ACCURATE because
                            // an exception was raised, so the copy/paste may have been incomplete or wrong.
                            OnProjectSaved(new ProjectSavedEventArgs()
                            {
                                SaveProjectResult = SaveProjectResult.Error
                            });
                        }

                        AsyncHelper.ExecuteActionInMainThread(() =>
                            AttachedView.Display(String.Format(CultureInfo.CurrentCulture, LocalizationResources.AccessDenied, CurrentProject.FullName), LocalizationResources.ErrorMessageTitle, NotificationInformationLevel.Warning));
                    }
                    finally
                    {
                        JaldeMex.Automation.SoMachineBasic.Common.CommonUtility.Cryptography.EncryptionHelper.ResetKey();
                    }
                }

                // Finish the operation async is each case
                AsyncHelper.ExecuteActionInMainThread(() => AsyncHelper.UnlockOperation());
            }

            tracer.Trace("<SaveExecute");
            // The title is refreshed only after a successful save, which removes the
            // unsaved-changes marker.
            if (Saved)
            {
                RaisePropertyChanged("ProjectNameWithDirty");
            }

            return Saved;
        }

        /// <summary>
        /// save project can command
        /// </summary>
        /// <param name="info">FileInfo specifie path et name of the saved project</param>
        /// <returns>bool</returns>
        public bool SaveCanExecute(object info)
        {
            // Save uses exactly the same rule as Save As and only adds a trace entry.
            var canSave = SaveAsCanExecute(info);
            TracerManager.Trace(this, "SaveCanExecute {0}", false, canSave);
            return canSave;
        }

        /// <summary>
        /// saveAs project command
        /// </summary>
        /// <param name="info"></param>
        protected bool SaveAsExecute(object info)
        {
            if (!GlobalPropertiesStatusValid())
            {
                return false;
            }

            // An empty name means the user cancelled the dialog, and the method returns false.
            string fullName = AttachedView.GetNewProjectFullName();
            bool saved = false;

            if (!string.IsNullOrEmpty(fullName))
            {
                FileInfo file = new FileInfo(fullName);

                // Writing over an existing ".smbe" file is refused by leaving saved false; a new
                // ".smbe" path, or any ".smbp" path, goes ahead. The extension test is
                // case-insensitive.
                if (!file.Exists || !fullName.ToLower(CultureInfo.InvariantCulture).EndsWith(".smbe"))
                {
                    // Path, name and template flag are kept so they can be restored if the save
                    // fails, leaving the project unchanged.
                    string oldFullName = CurrentProject.FullName;
                    string oldName = CurrentProject.Name;
                    var isTemplateProject = CurrentProject.IsTemplateProject;

                    //force new project path
                    CurrentProject.FullName = fullName;
                    CurrentProject.Name = file.Name.Replace(file.Extension, string.Empty);
                    // The template flag is cleared before SaveExecute runs so that SaveExecute
                    // writes the file instead of sending a template back to Save As.
                    CurrentProject.IsTemplateProject = false;
                    
                    saved = SaveExecute(info, true);

                    if (saved)
                    {
                        DirtyService.UnStackDeactivation(false);
                        RaisePropertyChanged("ProjectNameWithDirty");
                    }
                    else
                    {
                        CurrentProject.FullName = oldFullName;
                        CurrentProject.Name = oldName;
                        CurrentProject.IsTemplateProject = isTemplateProject;
                    }
                }

            }

            AttachedView.Focus();

            return saved;
        }

        /// <summary>
        /// saveAs project CanCommand
        /// </summary>
        /// <param name="info"></param>
        protected bool SaveAsCanExecute(object info)
        {
            // Save As is blocked for password-locked projects, under a host application, and while
            // an operation is running.
            bool canSave = !CurrentProject.IsPasswordLocked && !ApplicationContext.IsLaunchedByExternalApplication && !ApplicationContext.OperationInProgress;
            TracerManager.Trace(this, "SaveAsCanExecute {0}", false, canSave);
            return canSave;
        }

        /// <summary>
        /// saveAs project CanCommand
        /// </summary>
        /// <param name="info"></param>
        protected void SaveAsExampleExecute(object info)
        {
            if (!GlobalPropertiesStatusValid())
            {
                return;
            }

            // Saves the project as an example file under a new path; an existing target file is
            // refused with a warning instead of being overwritten.
            string fullName = AttachedView.GetNewExampleFullName();

            if (!string.IsNullOrEmpty(fullName))
            {
                FileInfo file = new FileInfo(fullName);

                if (file.Exists)
                {
                    AsyncHelper.ExecuteActionInMainThread(() =>
                                                              AttachedView.Display(
                                                                  String.Format(CultureInfo.CurrentCulture, LocalizationResources.ErrorSampleAlreadyExist, file.Name),
                                                                  LocalizationResources.ErrorMessageTitle,
                                                                  NotificationInformationLevel.Warning));
                }
                else if (!file.Exists || CurrentProject.FullName == null || !CurrentProject.FullName.ToLower(CultureInfo.InvariantCulture).EndsWith(".smbe"))
                {
                    //force new project path
                    CurrentProject.FullName = fullName;
                    CurrentProject.Name = file.Name.Replace(file.Extension, string.Empty);
                    CurrentProject.IsTemplateProject = false;
                    // If the project information still carries the default project name, it is
                    // cleared so the example does not keep that placeholder.
                    if (CurrentProject.GlobalProperties.ProjectInformations.Name == JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.DefaultProjectNameASCII)
                    {
                        CurrentProject.GlobalProperties.ProjectInformations.Name = string.Empty;
                    }

                    // The result of SaveExecute is ignored; dirty tracking is unstacked and the
                    // title refreshed in any case.
                    SaveExecute(info, true);

                    DirtyService.UnStackDeactivation(false);
                    RaisePropertyChanged("ProjectNameWithDirty");
                }
            }

            AttachedView.Focus();
        }

        /// <summary>
        /// saveAs project CanCommand
        /// </summary>
        /// <param name="info"></param>
        protected bool SaveAsExampleCanExecute(object info)
        {
            // Same conditions as SaveAsCanExecute.
            bool canSave = !CurrentProject.IsPasswordLocked && !ApplicationContext.IsLaunchedByExternalApplication && !ApplicationContext.OperationInProgress;
            TracerManager.Trace(this, "SaveAsExampleCanExecute {0}", false, canSave);
            return canSave;
        }

        /// <summary>
        /// Check if command to export project as SoCloud file can be executed
        /// </summary>
        /// <param name="info"></param>
        protected bool ExportCurrentProjectAsSoCloudFileCanExecute(object info)
        {
            // Same conditions as SaveAsCanExecute; the trace entry reuses the Save As label.
            bool canExport = !CurrentProject.IsPasswordLocked && !ApplicationContext.IsLaunchedByExternalApplication && !ApplicationContext.OperationInProgress;
            TracerManager.Trace(this, "SaveAsCanExecute {0}", false, canExport);
            return canExport;
        }

        /// <summary>
        /// Export current project as SoCloud
        /// </summary>
        /// <param name="connectionController"></param>
        protected void ExportCurrentProjectAsSoCloudFileExecute(ConnectionController connectionController)
        {
            // The closures below read this flag later, so it must be set to false before
            // setConnectionAction runs for compilation to be skipped.
            bool compile = true;

            string soCloudFileName = AttachedView.GetSoCloudFileFullName();

            if (!String.IsNullOrEmpty(soCloudFileName))
            {
                // The generation step runs last in the chain: validate, open the project in the
                // code generator, configure the connection, compile, generate the binary, then
                // write the cloud file next to it.
                Action generateBinaryFileAction = delegate
                {
                    _codeGeneratorService.BeginGenerateBinaryFile(
                        Path.GetDirectoryName(soCloudFileName),
                        asyncResult =>
                        {
                            var result = _codeGeneratorService.EndGenerateBinaryFile(asyncResult);

                            string message = string.Empty;

                            if (result != null)
                            {
                                // Treat errors optional and compilation log
                                if (result.ExecutionMessages.Any())
                                {
                                    // Messages are gathered first and errors appended after them,
                                    // each followed by a newline.
                                    message = result.ExecutionMessages.Aggregate(message, (current, message1) => current + message1.Message + "\n");
                                }

                                // Treat errors
                                if (result.ExecutionErrors.Count > 0)
                                {
                                    message = result.ExecutionErrors.Aggregate(message, (current, message1) => current + message1.Message + "\n");
                                }
                            }

                            if (!String.IsNullOrEmpty(message))
                            {
                                // One dialog shows the collected text, at information level after
                                // a successful generation and at warning level after a failed one.
                                if (result.Success)
                                {
                                    AttachedView.Display(message, LocalizationResources.InformationMessageTitle, NotificationInformationLevel.Information);
                                }
                                else
                                {
                                    AttachedView.Display(message, LocalizationResources.InformationMessageTitle, NotificationInformationLevel.Warning);
                                }
                            }

                            if (result.Success && !string.IsNullOrEmpty(soCloudFileName))
                            {
                                // The cloud file is created from the binary in the chosen folder,
                                // using the CPU reference and the chosen file name.
                                SoCloudBinaryFileGeneratorHelper.CreateSoCloudFile(CurrentProject.HardwareConfiguration.Plc.Cpu.Reference, Path.GetDirectoryName(soCloudFileName), Path.GetFileName(soCloudFileName));
                            }
                        },
                        null);
                };

                SerialCpuViewModel connectionInformations = new SerialCpuViewModel()
                {
                    ComPort = "0"
                };

                // ConfigureConnection returns an action; when it runs, the callback compiles and
                // then generates the binary, but only while compile is still true.
                Action setConnectionAction = connectionController.ConfigureConnection(
                    connectionInformations, () =>
                    {
                        if (compile)
                        {
                            connectionController.CompileProgram(false, false, generateBinaryFileAction, null);
                        }
                    }, null
                );

                // At most the first three validation errors are shown; with five errors the dialog
                // lists three lines.
                var listError = ProjectValidationHelper.ValidateProject(CurrentProject, false);

                if (listError.Any())
                {
                    var errorMsg = string.Empty;
                    var nbError = 0;
                    foreach (string msg in listError)
                    {
                        if (nbError >= 3)
                        {
                            break;
                        }

                        errorMsg += msg + "\n";
                        nbError++;
                    }

                    // The build flag is reset and compilation is turned off, but the connection
                    // action still runs so the connection controller finishes its configure
                    // sequence.
                    CurrentProject.UnSetIsBuild();
                    AttachedView.Display(errorMsg, LocalizationResources.ErrorMessageTitle, NotificationInformationLevel.Warning);
                    compile = false;
                    setConnectionAction();
                }
                else
                {
                    // The code generator opens the project with the catalogue version that matches
                    // the project's management level; a failed open also turns compilation off
                    // before the connection action runs.
                    _codeGeneratorService.BeginOpenProject(CurrentProject, _managementLevelService.GetCatalogVersionFromMntLevel(CurrentProject.ManagementLevel), 
                        result =>
                        {
                            var openResult = _codeGeneratorService.EndOpenProject(result);
                            AsyncHelper.TestActionResult(openResult);

                            if (!openResult.Success)
                            {
                                compile = false;
                                CurrentProject.UnSetIsBuild();
                            }

                            setConnectionAction();
                        },
                        null
                    );
                }
            }
        }
        #endregion

        #region Undo/Redo

        /// <summary>
        /// Execute of redo.
        /// </summary>
        protected void RedoExecute()
        {
            // Rising/falling tracking is bracketed around the replay, and the transaction manager
            // is disabled so replaying a redo does not record new transactions; its previous
            // enable state is restored afterwards.
            var riseFallManager = ServiceLocator.Current.GetInstance<IRisingFallingHandler>();
            riseFallManager.BeginUndoRedo();
            SECursor.OverrideCursor = Cursors.Wait;

            bool oldValue = _transactionHandler.IsEnable;
            _transactionHandler.IsEnable = false;
            _undoManager.CurrentRedo.Redo();
            _transactionHandler.IsEnable = oldValue;

            SECursor.OverrideCursor = null;
            riseFallManager.EndUndoRedo();
        }

        /// <summary>
        /// Can execute of redo.
        /// </summary>
        protected bool RedoCanExecute()
        {
            // A null undo manager, left by failed service resolution, disables the command.
            return _undoManager != null && _undoManager.CurrentRedo != null;
        }

        /// <summary>
        /// Execute of undo.
        /// </summary>
        protected void UndoExecute()
        {
            // Mirrors RedoExecute, applying the current undo step instead.
            var riseFallManager = ServiceLocator.Current.GetInstance<IRisingFallingHandler>();
            riseFallManager.BeginUndoRedo();
            SECursor.OverrideCursor = Cursors.Wait;

            bool oldValue = _transactionHandler.IsEnable;

            _transactionHandler.IsEnable = false;
            _undoManager.CurrentUndo.Undo();
            _transactionHandler.IsEnable = oldValue;
            SECursor.OverrideCursor = null;
            riseFallManager.EndUndoRedo();
        }


        /// <summary>
        /// Can execute of undo.
        /// </summary>
        protected bool UndoCanExecute()
        {
            // Undo also requires the current step to report CanUndo, a check that redo does not
            // make.
            return _undoManager != null && _undoManager.CurrentUndo != null && _undoManager.CurrentUndo.CanUndo;
        }

        #endregion

        #region Close

        /// <summary>
        /// close CanCommand
        /// always true beacause of the ask for the modification save
        /// </summary>
        /// <param name="info"></param>
        public bool CloseCanExecute(object info)
        {
            //can't close if retrieve operation is ongoing
            return !ApplicationContext.OperationInProgress;
        }

        /// <summary>
        /// close command
        /// </summary>
        /// <param name="info"></param>
        protected bool CloseExecute(object info, ConnectionController connectionController)
        {
            var closeConfirmed = QuestionResponses.No;

            // Normal close applies only when the project is not password locked, no operation is
            // running, and the global properties are not in error; otherwise an explanatory dialog
            // is shown.
            bool policyValidated = !CurrentProject.IsPasswordLocked &&
                                   !ApplicationContext.OperationInProgress &&
                                   !MessageLevelConvert.IsInError(ApplicationContext.GlobalPropertiesStatus);

            if (policyValidated)
            {
                closeConfirmed = AskCloseProjectConfirmation(JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.CloseApplicationMsg);
                if (closeConfirmed == QuestionResponses.Yes && CurrentProject.IsDirty)
                {
                    // Template and read-only projects go through Save As; for a host application
                    // the external flag lets SaveExecute skip its guard.
                    bool saved = (CurrentProject.IsTemplateProject || CurrentProject.IsReadOnly) ? SaveAsExecute(null) : SaveExecute(null, false, ApplicationContext.IsLaunchedByExternalApplication);
                    if (!saved)
                    {
                        // do not close because problem in saving
                        // remember that some cancel of save, return saved as true ...
                        closeConfirmed = QuestionResponses.No;
                    }
                }
            }
            else
            {
                if (CurrentProject.IsDirty)
                {
                    // The first matching reason picks the message, which is then formatted with
                    // the OK and Cancel labels; the non-localized fallback is used only when none
                    // of the reasons apply.
                    string dialogMessage = NonLocalized.ShouldNotHappen;

                    if (CurrentProject.IsPasswordLocked || MessageLevelConvert.IsProjectProtectionInvalid(ApplicationContext.GlobalPropertiesStatus))
                    {
                        dialogMessage = LocalizationResources.ClosePasswordProtected;
                    }
                    else if (MessageLevelConvert.IsApplicationProtectionInvalid(ApplicationContext.GlobalPropertiesStatus))
                    {
                        dialogMessage = LocalizationResources.CloseAppProtectionNotSet;
                    }
                    else if (ApplicationContext.OperationInProgress)
                    {
                        dialogMessage = LocalizationResources.CloseOperationInProgress;
                    }

                    closeConfirmed = AttachedView.Ask(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            dialogMessage,
                            JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.lblOk,
                            JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.lblCancel),
                        LocalizationResources.SavingForbiddenInSpecificCase,
                        NotificationInformationLevel.Question,
                        QuestionResponses.OkCancel);
                }
                else
                {
                    closeConfirmed = AttachedView.Ask(
                        JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.CloseCleanApplicationMsg,
                        LocalizationResources.AdviceTitle,
                        NotificationInformationLevel.Question, QuestionResponses.OkCancel);
                }
            }

            // Any response other than No continues to the close sequence.
            if (closeConfirmed != QuestionResponses.No)
            {
                // If project is connected we should stop the simulator and disconnect from the controller
                if (ApplicationContext.IsConnected)
                {
                    // A connected project first stops the simulator if possible, otherwise
                    // disconnects; if the asynchronous disconnect is still running, or neither
                    // action is possible, the close is refused.
                    if (connectionController.StopSimulatorCommandCanExecute())
                    {
                        connectionController.StopSimulatorImmediately();
                    }
                    else if (connectionController.DisconnectCommandCanExecute())
                    {
                        connectionController.DisconnectCommandExecute(true);
                        //Wait asynchronous operation end before leave the application
                        if (ApplicationContext.IsConnected)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                // The application is closed before the auto-save service is stopped.
                CloseWithoutConfirmation();

                AutoSaveProjectService.Instance.Stop();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Close Application without further confirmation
        /// </summary>
        public void CloseWithoutConfirmation()
        {
            this.LogInfo("Close application.");

            // A help viewer started by ShowHelpFile is killed so that it does not outlive the
            // application.
            if (_helpProcess != null && !_helpProcess.HasExited)
            {
                _helpProcess.Kill();
                _helpProcess = null;
            }

            // Lifecycle observers are told before the view is asked to exit.
            LifecycleObserver.InformStopping();
            AttachedView.Execute(m => m.ExitApplication());
        }

        #endregion

        #region Help&WebSite

        /// <summary>
        /// Determines whether [can open help file].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <returns></returns>
        public bool OpenHelpFileCanExecute(object sender)
        {
            var helpFile = sender as HelpInformation;

            // Enabled only for a HelpInformation whose file exists on disk.
            return helpFile != null && File.Exists(helpFile.FileFullName);
        }

        /// <summary>
        /// Open help file with sendeR who is the HelpInformations
        /// </summary>
        /// <param name="sender"></param>
        public void OpenHelpFileExecute(object sender)
        {
            // Errors while starting the viewer are logged and not rethrown, so a missing file
            // association does not break the menu.
            try
            {
                var helpFile = sender as HelpInformation;

                if (helpFile == null)
                {
                    return;
                }

                var p = new Process
                            {
                                StartInfo =
                                    {
                                        FileName = helpFile.FileFullName
                                    }
                            };

                p.Start();
            }
            catch (Exception ex)
            {
                this.LogError("open Help file error: " + ex);
            }
        }

        /// <summary>
        /// Determines whether [can open website] [the specified sender].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <returns></returns>
        public bool OpenForumWebsiteCanExecute(object sender)
        {
            // Always enabled, even when the link is null; the execute method ignores a null link.
            return true;
        }

        /// <summary>
        /// Open forum website execute
        /// </summary>
        /// <param name="sender"></param>
        public void OpenForumWebsiteExecute(object sender)
        {
            var urlWebsite = sender as string;

            if (urlWebsite == null)
            {
                return;
            }

            // The URL is passed to the Windows shell, which opens it with the default handler.
            Process.Start(urlWebsite);
        }

        /// <summary>
        /// Determines whether help files are trusted.
        /// </summary>
        /// <param name="filename">The file name.</param>
        /// <param name="isXintu">if set to <c>true</c> [is xintu].</param>
        protected bool IsHelpFilesTrusted(string filename, bool isXintu)
        {
            // For every known language, the help file is hashed with SHA-256 and checked by the
            // integrity service; the first failing file stops the loop and makes the result false,
            // while languages with no help file on disk are skipped and count as trusted.
            bool isHelpFileUntrusted = false;

            foreach (var language in LanguageHelper.AllLanguages)
            {
                var fileToVerify = Path.Combine(ApplicationPathHelper.GetHelpFilePath(language.Code, isXintu), "SoMBasic.chm");

                var filehashToVerify = String.Empty;
                if (File.Exists(fileToVerify))
                {
                    filehashToVerify = VerifySignedFile.ComputeSha256FileHash(fileToVerify);

                    if (!CustomIntegrityVerifierService.IsCustomFileIntegrityValid(fileToVerify, filehashToVerify))
                    {
                        isHelpFileUntrusted = true;
                        break;
                    }
                }
            }

            return !isHelpFileUntrusted;
        }

        /// <summary>
        /// Shows the help file.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="section">The section.</param>
        protected void ShowHelpFile(string path, string section)
        {
            // Only one help viewer is kept: a running one is killed before the next is started,
            // and the new process is stored for CloseWithoutConfirmation.
            if (_helpProcess != null && !_helpProcess.HasExited)
            {
                _helpProcess.Kill();
                _helpProcess = null;
            }

            // The Windows HTML Help viewer is started with an ms-its argument built from the short
            // path name and working in the file's folder.
            ProcessStartInfo info = new ProcessStartInfo("hh.exe");
            var directoryName = Path.GetDirectoryName(path);
            info.WorkingDirectory = directoryName;
           
            if (!String.IsNullOrEmpty(section))
            {
                // Workaround for file names containing a "/" inside.
                section = section.Replace("/", String.Empty);
                info.Arguments = "ms-its:" + Path.Combine(PathHelper.GetShortPathName(directoryName), section);
            }
            else
            {
                info.Arguments = "ms-its:" + PathHelper.GetShortPathName(path);
            }

            _helpProcess = Process.Start(info);
        }


        public static string ReleaseNotesFileName(string lang = null)
        {
            // Without a language, the two-letter code of the application culture is used; a French
            // culture passes "fr" to the {0} placeholder of the configured file name format.
            if (string.IsNullOrEmpty(lang))
            {
                lang = SoMachineBasicContext.Instance.ApplicationContext.ApplicationCulture.TwoLetterISOLanguageName;
            }
            return string.Format(ConfigurationManager.AppSettings["ReleaseNotesFileNameFormat"], lang);
        }
        #endregion

        /// <summary>
        /// Find custom device in catalogue
        /// and reload project with new custom informations
        /// </summary>
        private void ReloadProject()
        {
            // The wait cursor and OperationInProgress are set for the whole reload, which blocks
            // most commands; the user's current task is saved so the view can return to it
            // afterwards.
            SECursor.OverrideCursor = Cursors.Wait;
            ApplicationContext.OperationInProgress = true;
            string currentUserTask = String.Empty;

            if (AttachedView != null)
            {
                currentUserTask = AttachedView.GetCurrentUserTask();
            }

            try
            {
                //cache the current symbols/comments association for persistence
                Device modelDc = ServiceLocator.Current.GetInstance<ICatalogCustomService>().LoadCustomDevice(_catalogService.CurrentVersion,
                        CurrentProject.HardwareConfiguration.Plc.Cpu.Reference
                        );
                Dictionary<string, SymbolObject> symbolsComments = PlcHelper.GetUserSymbolsAndComment(
                                                                    CurrentProject,
                                                                    modelDc
                                                                   );
                // The new management level is loaded into the service before the project is
                // rebuilt against it.
                _managementLevelService.Load(CurrentProject.ManagementLevel);

                // GetTempFileName creates an empty file on disk; it serves as the reload target
                // and is deleted after a successful reload.
                FileInfo fileTemp = new FileInfo(Path.GetTempFileName())
                {
                    //Put in Normal for Bug ID 0008032: [SCU - SMB 2.1] Connecting to an approved M580 program triggers a "Project file cannot be written" error
                    Attributes = FileAttributes.Normal
                };

                string commercialReference = CurrentProject.HardwareConfiguration.Plc.Cpu.Reference;
                JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.ManagementLevel currentManagementLevel = CurrentProject.ManagementLevel;

                // The new and old descriptors are built from the same CPU reference and management
                // level and passed separately to the reload.
                ProjectDescriptor newDescriptor = ProjectHelper.CreateProjectDescriptorFromCpu(commercialReference);
                newDescriptor.ManagementLevel = currentManagementLevel;
                ProjectDescriptor oldDescriptor = ProjectHelper.CreateProjectDescriptorFromCpu(commercialReference);
                oldDescriptor.ManagementLevel = currentManagementLevel;

                // Listeners are told that a reload is starting; the loaded notification below is
                // raised only after consistency errors are shown, system objects are renamed,
                // symbols are restored and the CPU is checked.
                CurrentProject.RaiseNewProjectReLoading();

                // Load new custom item in temp file
                _projectPresistenceService.OptimizedReload(CurrentProject, newDescriptor, oldDescriptor, fileTemp.FullName);

                // Consistency errors are sorted by information level before they are displayed.
                ProjectHelper.DisplayErrors(ProjectConsistency.CheckProjectConsistency(CurrentProject, false, true)
                    .OrderBy(error => error.InformationLevel));

                PlcHelper.GetSystemObjectPrenaming(SoMachineBasicContext.Instance.PlcObjects, CurrentProject, CurrentProject.HardwareConfiguration.Plc.Cpu);

                //restore cached %Symbols/comments association
                //This symbol must be restore to the the global symbol structure
                foreach (var symbolComment in symbolsComments)
                {
                    // The cached symbols and comments are associated again in the shared PLC
                    // object table, keyed by object address.
                    SoMachineBasicContext.Instance.PlcObjects.Associate(symbolComment.Key,
                        symbolComment.Value.Symbol,
                        symbolComment.Value.Comment);
                }
                PlcHelper.CheckCpu(commercialReference, CurrentProject);

                CurrentProject.RaiseNewProjectReLoaded(true);

                PlcHelper.CheckVolatileObjects(CurrentProject.HardwareConfiguration.Plc.Cpu);

                // Update instruction tree
                ServiceLocator.Current.GetInstance<IInstructionParserEngine>().ClearAllDecomposition();

                ServiceLocator.Current.GetInstance<IProgramValidationService>().PostReloadTreatment();
                CurrentProject.SetDeepClean();

                //Remove temporary file
                if (File.Exists(fileTemp.FullName))
                {
                    File.Delete(fileTemp.FullName);
                }
            }
            catch (ManagementLevelException managementLevelException)
            {
                // Only a missing catalogue is reported to the user; other management-level errors
                // end the reload without a message.
                if (managementLevelException.ManagementLevelErrorType == ManagementLevelErrorType.CatalogNotExisting)
                {
                    if (AttachedView != null)
                    {
                        AttachedView.Display(
                            String.Format(CultureInfo.CurrentCulture, LocalizationResources.CatalogNotExisting, managementLevelException.ManagementLevel),
                            LocalizationResources.ErrorMessageTitle,
                            NotificationInformationLevel.Warning);
                    }
                }
            }

            // The view regains focus and returns to the task that was active before the reload,
            // and both global flags are then reset.
            if (AttachedView != null)
            {
                AttachedView.Focus();
                AttachedView.SetUserTask(currentUserTask);
            }

            ApplicationContext.OperationInProgress = false;
            SECursor.OverrideCursor = null;
        }

        /// <summary>
        /// Opens the release notes from the Help menu
        /// </summary>
        public void OpenReleaseNotesCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens the localized release notes from the main help folder through the shell; the
            // CanExecute below enables this only when that file exists.
            var p = new Process
                {
                    StartInfo =
                        {
                            FileName = Path.Combine(ApplicationPathHelper.GetMainHelpFilePath(false),ReleaseNotesFileName())
                        }
                };

            p.Start();
        }

        public void OpenReleaseNotesCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            string filePath = Path.Combine(ApplicationPathHelper.GetMainHelpFilePath(false), ReleaseNotesFileName());

            e.CanExecute = File.Exists(filePath);
        }

       
        /// <summary>
        /// Opens the forum website
        /// </summary>
        public void OpenElearningCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens the URL from the ForumWebSite setting.
            OpenForumWebsiteExecute(ForumWebsite);
        }

        public void OpenElearningCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = OpenForumWebsiteCanExecute(ForumWebsite);
        }

        /// <summary>
        /// Opens the tutorials website
        /// </summary>
        public void OpenTutorialsCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            OpenForumWebsiteExecute(TutorialsWebsite);
        }

        public void OpenTutorialsCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = OpenForumWebsiteCanExecute(TutorialsWebsite);
        }

        /// <summary>
        /// Opens the contact website
        /// </summary>
        public void OpenContactCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
           // Opens the contact link supplied by the attached view, which is empty when no view is
           // attached.
           OpenForumWebsiteExecute(SupportWebSite);
        }

        public void OpenContactCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = OpenForumWebsiteCanExecute(SupportWebSite);
        }
        #endregion
    }
}
