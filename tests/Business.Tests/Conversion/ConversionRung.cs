using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Conversion
{
    /// <summary>
    /// Opens a project with a ladder MAST POU through the workspace controller, as the new-POU command does, and
    /// hands its first rung's controller to the converter.
    /// </summary>
    internal static class ConversionRung
    {
        /// <summary>
        /// Opens a new project with one ladder POU and returns the controller of its rung.
        /// </summary>
        public static RungController New()
        {
            TestStart.Container.GetInstance<IProgramValidationService>().UserSuspendValidation = true;
            TestProject.Open();
            var workspace = TestStart.Container.GetInstance<IProgramWorkspaceController>();
            workspace.AddNewIlLadderMastPou(LanguageType.Ladder, -1);
            return ((IlLadderController)workspace.SelectedPouController).Rungs.First();
        }
    }
}
