namespace JaldeMex.Automation.SoMachineBasic.CodeGeneratorService
{
    /// <summary>
    /// Error codes of the calls made to the code generator and the controller.
    /// </summary>
    public enum Event
    {
        /// <summary>A call to the controller's runtime failed or was cancelled.</summary>
        RuntimeCallFailed = 1
    }
}
