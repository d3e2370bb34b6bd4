namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    /// <summary>
    /// Errors of an online change that the user is told of.
    /// </summary>
    public enum OnlineModificationEditErrors
    {
        /// <summary>The change could not be sent to the controller or applied.</summary>
        UnableToSend
    }
}
