using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Editors
{
    /// <summary>
    /// Opens a project and adds a POU through the workspace controller, as the main window's new-POU command does.
    /// </summary>
    internal static class EditorPou
    {
        /// <summary>
        /// The workspace controller of the start.
        /// </summary>
        public static IProgramWorkspaceController Workspace
        {
            get { return TestStart.Container.GetInstance<IProgramWorkspaceController>(); }
        }

        /// <summary>
        /// Opens a new project and adds a MAST POU of <paramref name="language"/>; returns its controller.
        /// </summary>
        public static IlLadderController NewIlLadderPou(LanguageType language = LanguageType.Ladder)
        {
            TestStart.Container.GetInstance<IProgramValidationService>().UserSuspendValidation = true;
            TestProject.Open();
            Workspace.AddNewIlLadderMastPou(language, -1);
            return (IlLadderController)Workspace.SelectedPouController;
        }
    }
}
