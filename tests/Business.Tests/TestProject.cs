using System;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests
{
    /// <summary>
    /// Makes the current project of a controller. The program's own new and open paths set the controller
    /// through PlcHelper.SetCpu, which shows a WPF wait cursor that can't run here; this takes the check the
    /// open path runs after it (PlcHelper.CheckCpu), which configures the controller from the catalogue, and
    /// loads the project as the new-project path does.
    /// </summary>
    internal static class TestProject
    {
        /// <summary>
        /// The default controller of the start's settings.
        /// </summary>
        public const string DefaultCpu = "TM221CE24T";

        /// <summary>
        /// Makes a new project of <paramref name="cpuReference"/> the current project and returns it;
        /// <paramref name="prepare"/> fills the project before it is loaded, as a file's content would.
        /// </summary>
        public static ProjectDescriptor Open(string cpuReference = DefaultCpu, Action<ProjectDescriptor> prepare = null)
        {
            var context = (SoMachineBasicContext)TestStart.Container.GetInstance<ISoMachineBasicContext>();
            var project = new ProjectDescriptor("Test", false);
            // The level a new project gets (MainController.NewProject).
            project.ManagementLevel = TestStart.Container.GetInstance<IManagementLevelService>().GetManagementLevelMax();
            project.HardwareConfiguration.Plc.Cpu.Reference = cpuReference;
            PlcHelper.CheckCpu(cpuReference, project);
            PlcHelper.SetDefaultMasterTaskConfiguration(cpuReference, project);
            prepare?.Invoke(project);
            // Once the program workspace exists, a load validates the whole program, which shows the wait cursor.
            var validation = TestStart.Container.GetInstance<IProgramValidationService>();
            bool suspended = validation.UserSuspendValidation;
            validation.UserSuspendValidation = true;
            try
            {
                ProjectHelper.LoadWithCheckConsistency(project, context);
            }
            finally
            {
                validation.UserSuspendValidation = suspended;
            }
            return context.CurrentProject;
        }
    }
}
