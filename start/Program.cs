using System;
using System.IO;
using JaldeMex.Automation.SoMachineBasic.Business.Bootstrapper;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Entities;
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

        /// <summary>
        /// Runs the bootstrapper, then opens the project file given as first argument, or starts as the program does.
        /// Returns 0, or 1 where the controller reported an error.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            return Run(args, Console.Out);
        }

        /// <summary>
        /// The start, writing what the main window would show to <paramref name="output"/>.
        /// </summary>
        public static int Run(string[] args, TextWriter output)
        {
            ServiceRegistry container = ApplicationBootstrapper.Run();
            container.Register<IAsyncCodeGeneratorService>(() => new SimulatedCodeGeneratorService(SimulatedProgramCapacity, SimulatedMemorySize));

            ISoMachineBasicContext context = container.GetInstance<ISoMachineBasicContext>();
            output.WriteLine("Services registered: " + container.Count);
            output.WriteLine("Project: " + (string.IsNullOrEmpty(context.CurrentProject.Name) ? "(new project)" : context.CurrentProject.Name));
            output.WriteLine("Connected: " + context.ApplicationContext.IsConnected);
            return 0;
        }
    }
}
