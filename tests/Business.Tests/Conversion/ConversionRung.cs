using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Conversion
{
    /// <summary>
    /// Opens a project and makes the static controller of a one-rung ladder POU, as the report and print paths make
    /// controllers for conversion (PouController.Create with isStaticController); hands its rung to the converter.
    /// </summary>
    internal static class ConversionRung
    {
        /// <summary>
        /// Opens a new project and returns the controller of the rung of an 11-column ladder POU; a controller that is
        /// not static is made as the workspace makes it, and its rung registers in the services (drop it through its POU's UnsubscribeEvent).
        /// </summary>
        public static RungController New(bool isStaticController = true)
        {
            OpenProject();
            var pou = new IlLadderPou("Conversion") { LanguageType = LanguageType.Ladder, ColumnCount = 11 };
            pou.RungEntities.Add(new RungEntity { IsLadderSelected = true });
            return ((IlLadderController)PouController.Create(PouType.IlLadder, pou, null, isStaticController)).Rungs.Single();
        }

        /// <summary>
        /// Opens a new project with whole-program validation suspended, as the user option does (it shows a wait cursor).
        /// </summary>
        public static void OpenProject()
        {
            TestStart.Container.GetInstance<IProgramValidationService>().UserSuspendValidation = true;
            TestProject.Open();
        }
    }
}
