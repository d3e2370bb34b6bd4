/*
 * Subclass of the main controller whose public methods forward to its new, open, save-as, close
 * and help-file handlers, passing null as the command parameter. The constructor attaches the
 * given test view, so the handlers ask and display through that view's preset answers.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Main;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Main
{
    /// <summary>
    /// The main controller with its commands callable, as the shell's command bindings call them.
    /// </summary>
    internal class TestMainController : MainController
    {
        public TestMainController(TestMainView view)
        {
            AttachedView = view;
        }

        public void New() => NewProjectExecute(null);

        public void OpenCommand(object file) => OpenExecute(file);

        public bool SaveAs() => SaveAsExecute(null);

        public bool Close(ConnectionController connectionController) => CloseExecute(null, connectionController);

        public bool HelpFilesTrusted(bool isXintu) => IsHelpFilesTrusted(null, isXintu);
    }
}
