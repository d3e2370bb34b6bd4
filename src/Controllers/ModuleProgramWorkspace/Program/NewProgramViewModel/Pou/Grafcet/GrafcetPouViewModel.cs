/*
 * Wraps a program organization unit for display as Grafcet by passing it to the PouViewModel base
 * with the Grafcet pou type, adding no members of its own.
 */
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.Grafcet
{
    public class GrafcetPouViewModel : PouViewModel
    {
        public GrafcetPouViewModel(ProgramOrganizationUnits pou)
            : base(pou, Entities.Program.Pou.PouType.Grafcet)
        {
        }
    }
}
