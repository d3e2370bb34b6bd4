namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification
{
    /// <summary>
    /// Level of a report message.
    /// </summary>
    public enum DeviceMessageLevel
    {
        /// <summary>No level.</summary>
        None = 0,

        /// <summary>Information.</summary>
        Information = 1,

        /// <summary>Information (other name).</summary>
        Info = Information,

        /// <summary>Note.</summary>
        Note = 2,

        /// <summary>A user label does not fit.</summary>
        USERLABEL_OUT_OF_BOUNDS = 3,

        /// <summary>Warning.</summary>
        Warning = 4,

        /// <summary>Error.</summary>
        Error = 5,

        /// <summary>Error (other name).</summary>
        Errors = Error,

        /// <summary>Error (other name).</summary>
        eError = Error,

        /// <summary>Error of the device.</summary>
        DeviceError = Error,

        /// <summary>The operation failed.</summary>
        Failed = 6,
    }
}
