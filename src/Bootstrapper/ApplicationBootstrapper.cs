using System.IO;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramTree;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.UserFunctionObjectsRelations;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Business.Services.FunctionnalLevel;
using JaldeMex.Automation.SoMachineBasic.Business.Services.IndexedFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Usages;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer;
using JaldeMex.Automation.SoMachineBasic.Services.ProductVersionProviderService;
using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;
using JaldeMex.Platform.DigitalSignatures.Common;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Bootstrapper
{
    /// <summary>
    /// The program's start: sets the service locator over the container, registers every service the code
    /// resolves with its real class, and creates what the shell would create.
    /// </summary>
    public static class ApplicationBootstrapper
    {
        /// <summary>
        /// The container the service locator hands out.
        /// </summary>
        public static ServiceRegistry Container { get; private set; }

        /// <summary>
        /// Builds the container, sets the service locator and registers the services.
        /// </summary>
        public static ServiceRegistry Run()
        {
            var container = new ServiceRegistry();
            Container = container;
            ServiceLocator.SetLocatorProvider(() => container);
            RegisterServices(container);
            return container;
        }

        /// <summary>
        /// Registers the services; each is created on its first request, so the order of the constructors that
        /// resolve other services is kept by the calls themselves.
        /// </summary>
        private static void RegisterServices(ServiceRegistry container)
        {
            // The application context with its project, as the shell creates it.
            container.RegisterInstance<ISoMachineBasicContext>(SoMachineBasicContext.Instance);
            container.Register<IProjectDirtyService>(ProjectDirtyService.CreateInstance);
            container.Register<IEventAggregator>(() => new EventAggregator());
            container.Register<IProductVersionProvider>(() => new ProductVersionProvider());

            // Undo and redo.
            container.Register<IUndoManager>(() => new UndoManager());
            container.Register<ITransactionManager>(() => new TransactionManager(container.GetInstance<IUndoManager>()));

            // Catalogue and management level.
            container.Register<ICatalogueService>(() => new CatalogueService());
            container.Register<ICatalogCustomService>(() => new CatalogCustomService(container.GetInstance<ICatalogueService>()));
            container.Register<ICliCatalogService>(() => new CliCatalogService(container.GetInstance<ICatalogueService>()));
            container.Register<ISettingsService>(() => new SettingsService());
            container.Register<IManagementLevelService>(() => new ManagementLevelService(container.GetInstance<ICatalogueService>()));

            // Project files.
            container.Register<ITypeSerializerProvider>(() => new TypeSerializerProvider());
            container.Register<IProjectPersistence>(() => new ProjectPersistence(container.GetInstance<ITypeSerializerProvider>()));
            container.Register<IMetadataPersistence>(() => new MetadataPersistence(container.GetInstance<ITypeSerializerProvider>()));
            container.Register<IUserSettingsPersistence>(() => new UserSettingsPersistence());

            // Licence activation: the registration service refuses every key.
            container.Register<IApplicationActivationService>(ApplicationActivationService.CreateInstance);

            // Digital signatures: the allowed-keys files beside the program list the additional files (help files) with
            // their allowed hashes. A file counts only when signed with the maker's key, which isn't part of this code,
            // and none ships: no additional file is allowed.
            container.Register<IDigitalSignaturesService>(() => new DigitalSignaturesService(new string[0],
                Directory.GetFiles(ApplicationPathHelper.GetApplicationPath(), "*.AllowedPublicKeys.xml")));

            // Notification and error lists.
            container.Register<INotifyUser>(() => UserNotificationService.CreateInstance(container.GetInstance<ISoMachineBasicContext>()));
            container.Register<IHardwareErrorManagementService>(() => new HardwareErrorManagementService());
            container.Register<IScanListService>(() => new ScanListService());

            // Program validation, bound to the current project, which is loaded in place.
            ISoMachineBasicContext context = SoMachineBasicContext.Instance;
            container.Register<IProgramValidationService>(() => ProgramValidationService.Instance);
            container.Register<IDebugMessageService>(() => DebugMessageService.Instance);
            container.Register<IModelUpdaterService>(() => new LadderRungModelUpdater());
            container.Register<Controllers.ModuleOnlineDebugging.IUpdateRungErrorReporter>(() => new Controllers.ModuleOnlineDebugging.UpdateRungErrorReporter());
            container.Register<ValidationService>(() => new ValidationService());
            container.Register<IValidationService>(() => container.GetInstance<ValidationService>());
            container.Register<IInstructionValidatorManager>(() => new InstructionValidatorManager(context.CurrentProject));
            container.Register<IInstructionParserEngine>(() => new InstructionParserEngine(context.CurrentProject, context.ApplicationContext));
            container.Register<IRisingFallingHandler>(() => new RisingFallingHandler(context.CurrentProject));
            container.Register<IUserFunctionObjectsRelation>(() => new UserFunctionObjectsRelation(context.CurrentProject, context.PlcObjects));
            container.Register<IIndexedFunctionBlockService>(() => new IndexedFunctionBlockService(context.CurrentProject, context.PlcObjects));
            container.Register<IProgramUsagesService>(() => new ProgramUsagesService(context));
            container.Register<ILoopsAndConditionsIndexService>(() => new LoopsAndConditionsIndexService());

            // The program workspace, which creates the editors' controllers.
            container.Register<IProgramWorkspaceController>(() => new ProgramWorkspaceController());
            // The debug panel (error list): it keeps IDebugMessageService.IsValidForCompilation.
            container.Register<ProgramDebugController>(() => new ProgramDebugController());

            // Workspace part: the program tree beside the workspace.
            container.Register<ProgramTreeController>(() => new ProgramTreeController());
            container.Register<IFbConfigurationViewModelFactoryManager>(() => FbConfigurationViewModelManager.Instance);
        }
    }
}
