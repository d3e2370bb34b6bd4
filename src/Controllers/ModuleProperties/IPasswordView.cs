/*
 * Defines a password view that can unlock or cancel, and return the entered password and the
 * device protection settings.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProperties
{
    public interface IPasswordView
    {
        void Unlock();
        void Cancel();

        string GetUserPassword();
        ProjectProtection GetDeviceProtection();
    }
}
