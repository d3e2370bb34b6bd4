using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Validation
{
    /// <summary>
    /// Opens a project and adds an IL POU through the workspace controller, as the new-POU command does.
    /// </summary>
    internal static class ValidationRung
    {
        private static readonly List<ProgramOrganizationUnits> AddedPous = new List<ProgramOrganizationUnits>();
        private static bool _opened;

        /// <summary>
        /// The workspace controller of the start.
        /// </summary>
        public static IProgramWorkspaceController Workspace
        {
            get { return TestStart.Container.GetInstance<IProgramWorkspaceController>(); }
        }

        /// <summary>
        /// Opens a project of the highest level, as a new project is (once: the workspace follows it from then on), adds an IL MAST POU and returns its
        /// first rung, shown in IL, holding <paramref name="instructions"/>.
        /// </summary>
        public static RungController NewIlRung(params string[] instructions)
        {
            TestStart.Container.GetInstance<IProgramValidationService>().UserSuspendValidation = true;
            if (!_opened)
            {
                TestProject.Open().ManagementLevel = TestStart.Container.GetInstance<IManagementLevelService>().GetManagementLevelMax();
                _opened = true;
            }

            Workspace.AddNewIlLadderMastPou(LanguageType.Il, -1);
            var pou = (IlLadderController)Workspace.SelectedPouController;
            AddedPous.Add(pou.Pou);
            RungController rung = pou.Rungs.First();
            rung.Entity.IsLadderSelected = false;
            rung.UpdateInstructions(instructions);
            return rung;
        }

        /// <summary>
        /// Deletes the POUs the tests added, as the delete command does, so the project is left as it was opened.
        /// </summary>
        public static void RemoveAddedPous()
        {
            foreach (ProgramOrganizationUnits pou in AddedPous)
            {
                Workspace.DeleteMastPou(pou);
            }

            AddedPous.Clear();
        }
    }
}
