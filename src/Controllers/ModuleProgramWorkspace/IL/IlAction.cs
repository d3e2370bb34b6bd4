/*
 * Lists the three IL edit actions: copy, cut and paste.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL
{
    public enum IlAction
    {
        Copy,
        Cut,
        Paste
    }
}
