using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests
{
    /// <summary>
    /// Makes the current project of a controller. The program's own new and open paths set the controller
    /// through PlcHelper.SetCpu, which shows a WPF wait cursor that can't run here; this takes the check the
    /// open path runs after it (PlcHelper.CheckCpu), which configures the controller from the catalogue, and
    /// loads the project at the highest management level as the new-project path does.
    /// </summary>
    internal static class TestProject
    {
        /// <summary>
        /// The default controller of the start's settings.
        /// </summary>
        public const string DefaultCpu = "TM221CE24T";

        /// <summary>
        /// Makes a new project of <paramref name="cpuReference"/> the current project and returns it.
        /// </summary>
        public static ProjectDescriptor Open(string cpuReference = DefaultCpu)
        {
            var context = (SoMachineBasicContext)TestStart.Container.GetInstance<ISoMachineBasicContext>();
            var project = new ProjectDescriptor("Test", false);
            project.ManagementLevel = TestStart.Container.GetInstance<IManagementLevelService>().GetManagementLevelMax();
            project.HardwareConfiguration.Plc.Cpu.Reference = cpuReference;
            PlcHelper.CheckCpu(cpuReference, project);
            PlcHelper.SetDefaultMasterTaskConfiguration(cpuReference, project);
            ProjectHelper.LoadWithCheckConsistency(project, context);
            return context.CurrentProject;
        }
    }
}
