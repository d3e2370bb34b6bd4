/*
 * Declares a view contract with one call that asks to apply settings changes.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings
{
    public interface ISystemSettingsView
    {
        void AskApplySettingsChanges();
    }
}
