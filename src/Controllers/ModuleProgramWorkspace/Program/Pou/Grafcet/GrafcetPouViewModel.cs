/*
 * View model for a grafcet pou: it only passes the pou to PouViewModel tagged as PouType.Grafcet,
 * adding no state or behavior of its own.
 */
using System.Diagnostics.CodeAnalysis;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class GrafcetPouViewModel : PouViewModel
    {
        public GrafcetPouViewModel(ProgramOrganizationUnits pou)
            : base(pou, PouType.Grafcet)
        {
        }
    }
}
