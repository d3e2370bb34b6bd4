/*
 * Adds nothing to ImportBaseViewModel; all behaviour comes from the base.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.MemoryObjects
{
    public class ConstantImportViewModel:ImportBaseViewModel
    {

    }
}
