namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    /// <summary>
    /// Outcome of a change of the application sent to the controller.
    /// </summary>
    public enum DeviceEditStatus
    {
        /// <summary>The controller applied the change.</summary>
        Success,
        /// <summary>The change makes the application invalid; it was not sent.</summary>
        ApplicationInvalid,
        /// <summary>The controller refused the change or could not be reached.</summary>
        Refused
    }
}
