namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet
{
    public partial class GrafcetController : PouController
    {
    }
}
