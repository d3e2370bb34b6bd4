namespace JaldeMex.Automation.SoMachineBasic.Entities
{
    /// <summary>
    /// Status of a request naming a device reference (new project, device type change).
    /// </summary>
    public enum FoundDeviceStatus
    {
        /// <summary>
        /// The device was found and the request done.
        /// </summary>
        Found = 0,

        /// <summary>
        /// The device reference is not in the catalogue.
        /// </summary>
        Invalid = 1,

        /// <summary>
        /// The device reference is not in the catalogue (same as <see cref="Invalid"/>).
        /// </summary>
        UnknownDevice = Invalid,

        /// <summary>
        /// An operation is in progress: the request is refused.
        /// </summary>
        OperationInProgress = 2
    }
}
