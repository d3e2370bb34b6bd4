using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleOnlineDebugging
{
    /// <summary>
    /// Reports a refused online change of a rung through the debug messages.
    /// </summary>
    public class UpdateRungErrorReporter : IUpdateRungErrorReporter
    {
        /// <summary>
        /// Adds the online-change error message to the debug messages.
        /// </summary>
        public void DisplayOnlineModificationErrors()
        {
            ServiceLocator.Current.GetInstance<IDebugMessageService>().AddOnlineModifErrorsMessage();
        }
    }
}
