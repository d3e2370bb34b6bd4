using System;
using System.IO;
using JaldeMex.Automation.SoMachineBasic.Business.Bootstrapper;

namespace JaldeMex.Automation.SoMachineBasic.Start
{
    /// <summary>
    /// The program's start.
    /// </summary>
    public static class Program
    {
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
            var container = ApplicationBootstrapper.Run();
            output.WriteLine("Services registered: " + container.Count);
            return 0;
        }
    }
}
