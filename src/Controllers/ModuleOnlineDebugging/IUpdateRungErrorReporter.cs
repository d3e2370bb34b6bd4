namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleOnlineDebugging
{
    /// <summary>
    /// Reports that the controller refused the online change of a rung.
    /// </summary>
    public interface IUpdateRungErrorReporter
    {
        /// <summary>
        /// Shows the online-change error in the debug messages.
        /// </summary>
        void DisplayOnlineModificationErrors();
    }
}
