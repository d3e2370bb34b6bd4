namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    /// <summary>
    /// Result of a change of the application sent to the controller.
    /// </summary>
    public class DeviceEditResult
    {
        /// <summary>
        /// Creates the result of the given status.
        /// </summary>
        public DeviceEditResult(DeviceEditStatus status)
        {
            Status = status;
        }

        /// <summary>
        /// Gets the status the controller returned.
        /// </summary>
        public DeviceEditStatus Status { get; private set; }

        /// <summary>
        /// Gets whether the controller applied the change.
        /// </summary>
        public bool Success
        {
            get { return Status == DeviceEditStatus.Success; }
        }
    }
}
