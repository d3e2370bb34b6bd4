using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Workspace
{
    /// <summary>
    /// Opens a project for the workspace tests.
    /// </summary>
    internal static class Workspace
    {
        /// <summary>
        /// Makes a new project current and returns the workspace controller the bootstrapper creates.
        /// </summary>
        public static IProgramWorkspaceController Open(out ProjectDescriptor project, string cpu = TestProject.DefaultCpu)
        {
            project = TestProject.Open(cpu);
            return TestStart.Container.GetInstance<IProgramWorkspaceController>();
        }

        /// <summary>
        /// Makes a new project current with four memory and four constant words, as the controller's capacities
        /// make them, and shows the grid of <paramref name="type"/> in the workspace.
        /// </summary>
        public static ProgramWorkspaceController ShowGrid(ProgramTreeItemType type, out ProjectDescriptor project)
        {
            var workspace = (ProgramWorkspaceController)Open(out project);
            var cpu = project.HardwareConfiguration.Plc.Cpu;
            cpu.TechnicalConfiguration.MemoryWordsMax = 4;
            cpu.TechnicalConfiguration.MemoryConstantWordsMax = 4;
            PlcHelper.UpdateSimpleObjectsNumber(project, cpu);
            workspace.SelectedMappingType = type;
            workspace.UpdateDataObjectsViewModel();
            return workspace;
        }
    }
}
