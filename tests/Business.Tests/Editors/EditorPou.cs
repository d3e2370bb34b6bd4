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
        private static bool _opened;

        /// <summary>
        /// The workspace controller of the start.
        /// </summary>
        public static IProgramWorkspaceController Workspace
        {
            get { return TestStart.Container.GetInstance<IProgramWorkspaceController>(); }
        }

        /// <summary>
        /// Opens a project (once: reopening it after the workspace controller exists rebuilds its data views, which
        /// look for their factories through a reflection over the assembly that loads WPF types) and adds a MAST POU of <paramref name="language"/> (converted to IL for an IL POU: its first rung is made in ladder); returns its controller.
        /// </summary>
        public static IlLadderController NewIlLadderPou(LanguageType language = LanguageType.Ladder)
        {
            TestStart.Container.GetInstance<IProgramValidationService>().UserSuspendValidation = true;
            if (!_opened)
            {
                TestProject.Open();
                _opened = true;
            }
            Workspace.AddNewIlLadderMastPou(language, -1);
            var pou = (IlLadderController)Workspace.SelectedPouController;
            if (language == LanguageType.InstructionList)
            {
                pou.ConvertSelectedPouExecute(RungController.Languages[RungController.IlIndex]);
            }
            return pou;
        }
    }
}
