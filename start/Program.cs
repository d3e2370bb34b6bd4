using System;
using System.Globalization;
using System.IO;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Bootstrapper;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Main;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using Stubs.CodeGenerator;

namespace JaldeMex.Automation.SoMachineBasic.Start
{
    /// <summary>
    /// The program's start.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The size of the simulated controller: IL lines of program and bytes of memory.
        /// </summary>
        private const int SimulatedProgramCapacity = 10000;
        private const int SimulatedMemorySize = 262144;

        private static bool _userSettingsLoaded;

        /// <summary>
        /// Runs the bootstrapper, then opens the project file given as first argument, or starts as the program does.
        /// Returns 0, or 1 where the project could not be opened.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            return Run(args, Console.Out);
        }

        /// <summary>
        /// Registers the services with the simulated controller and loads the user settings, as the shell does first.
        /// </summary>
        public static ServiceRegistry StartServices()
        {
            ServiceRegistry container = ApplicationBootstrapper.Run();
            container.Register<IAsyncCodeGeneratorService>(() => new SimulatedCodeGeneratorService(SimulatedProgramCapacity, SimulatedMemorySize));

            // The shell creates the program workspace with the empty project it starts with (POU controllers ask for it),
            // and the debug panel with it, which tells the compilation whether the program is valid.
            container.GetInstance<IProgramWorkspaceController>();
            container.GetInstance<ProgramDebugController>();

            JaldeMex.Platform.DigitalSignatures.Logging.SetLogger(new DigitalSignaturesLogger());
            if (!_userSettingsLoaded)
            {
                // Loaded once a process: the settings file is watched from then on.
                UserDataHelper.InitializeUserSettings();
                _userSettingsLoaded = true;
            }

            // The window runs in the preferred language when the program has it, else in its neutral language.
            CultureInfo preferred = LanguageHelper.RetrievePreferedLanguage();
            string language = LanguageHelper.AllLanguages.Any(l => l.Code == preferred.Name) ? preferred.Name : LanguageHelper.AllLanguages.First().Code;
            container.GetInstance<ISoMachineBasicContext>().ApplicationContext.ApplicationCulture = CultureInfo.GetCultureInfo(language);
            return container;
        }

        /// <summary>
        /// The start, writing what the main window would show to <paramref name="output"/>.
        /// </summary>
        public static int Run(string[] args, TextWriter output)
        {
            ServiceRegistry container = StartServices();

            // The shell watches the project's dirty state, creates the main controller and attaches the main window to it.
            ISoMachineBasicContext context = container.GetInstance<ISoMachineBasicContext>();
            IProjectDirtyService dirtyService = container.GetInstance<IProjectDirtyService>();
            dirtyService.StartMonitoring(context.CurrentProject);
            var view = new ConsoleMainView(output);
            var mainController = new MainController { AttachedView = view };

            // The shell saves a project that has its file while the user settings' AutoSave is on.
            AutoSaveProjectService.Instance.Start(() =>
            {
                if (!string.IsNullOrEmpty(context.CurrentProject.FullName) && dirtyService.IsDirty)
                {
                    mainController.SaveExecute(null, false);
                }
            });
            OpenFileResult opened = OpenFileResult.Ok;
            try
            {
                if (args.Length > 0)
                {
                    opened = mainController.Open(new FileInfo(args[0]));
                }
                else
                {
                    mainController.InitSwCompiler();
                }
            }
            catch (FileNotFoundException e) when (e.FileName != null && e.FileName.StartsWith("Presentation"))
            {
                // The window's own parts (wait cursor, clipboard, drawing) need WPF, which this machine lacks.
                output.WriteLine("Stopped where the window needs WPF: " + e.FileName.Split(',')[0]);
            }

            AutoSaveProjectService.Instance.Stop();
            dirtyService.StopMonitoring();
            output.WriteLine("Services registered: " + container.Count);
            output.WriteLine("Project: " + (string.IsNullOrEmpty(context.CurrentProject.Name) ? "(new project)" : context.CurrentProject.Name));
            output.WriteLine("Controller: " + context.CurrentProject.HardwareConfiguration.Plc.Cpu.Reference);
            output.WriteLine("POUs: " + context.CurrentProject.SoftwareConfiguration.GetAllIlLadderPous().Count());
            output.WriteLine("Connected: " + context.ApplicationContext.IsConnected);
            return opened == OpenFileResult.Ok ? 0 : 1;
        }
    }
}
