using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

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
        /// look for their factories through a reflection over the assembly that loads WPF types) and adds a new
        /// MAST POU of <paramref name="language"/> (its first rung is a ladder rung); returns its controller.
        /// </summary>
        public static IlLadderController NewIlLadderPou(LanguageType language = LanguageType.Ladder)
        {
            OpenOnce();
            Workspace.AddNewIlLadderMastPou(language, -1);
            return (IlLadderController)Workspace.SelectedPouController;
        }

        /// <summary>
        /// Adds a MAST POU holding one IL rung of <paramref name="lines"/>, as a pasted or restored POU is added
        /// (a new rung is made in ladder, and switching it to IL shows a wait cursor); returns its controller.
        /// </summary>
        public static IlLadderController NewIlPou(params string[] lines)
        {
            OpenOnce();
            var rung = new RungEntity { Name = string.Empty, IsLadderSelected = false };
            foreach (string line in lines)
            {
                rung.InstructionLines.Add(new InstructionLineEntity { InstructionLine = line });
            }
            var pou = new IlLadderPou("IL") { LanguageType = LanguageType.InstructionList, ColumnCount = 11 };
            pou.RungEntities.Add(rung);
            Workspace.AddIlLadderMastPou(pou, LanguageType.InstructionList, -1);
            IlLadderController controller = Workspace.GetPouController(pou);
            controller.SelectRung(controller.Rungs.Single());
            return controller;
        }

        /// <summary>
        /// Opens the project the editor tests share, once, before the workspace controller is created.
        /// </summary>
        public static void OpenOnce()
        {
            TestStart.Container.GetInstance<IProgramValidationService>().UserSuspendValidation = true;
            if (!_opened)
            {
                TestProject.Open();
                _opened = true;
            }
        }
    }
}
