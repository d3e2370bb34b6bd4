/*
 * Lets the report module's view ask the user to apply changes.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
    public interface IModuleReportView
    {
        void AskApplyChanges();
    }
}
