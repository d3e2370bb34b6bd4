
/*
 * Binds IPasswordView to BaseController and adds nothing beyond an empty constructor.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProperties
{
    public class PasswordLockController : BaseController<IPasswordView>
    {
        public PasswordLockController()
        {
        }
    }
}
