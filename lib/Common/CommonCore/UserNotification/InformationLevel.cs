namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification
{
    /// <summary>
    /// Kind of a message shown to the user, or status of an item.
    /// </summary>
    public enum InformationLevel
    {
        /// <summary>No message.</summary>
        None = 0,

        /// <summary>Information.</summary>
        Information = 1,

        /// <summary>Information (other name).</summary>
        Info = Information,

        /// <summary>Important information.</summary>
        Important = 2,

        /// <summary>Question.</summary>
        Question = 3,

        /// <summary>Warning.</summary>
        Warning = 4,

        /// <summary>Warning (other name).</summary>
        Exclamation = Warning,

        /// <summary>Information about an error.</summary>
        ErrorInformation = 5,

        /// <summary>Error.</summary>
        Error = 6,

        /// <summary>An action that is not allowed.</summary>
        Prohibited = 7,

        /// <summary>A fault.</summary>
        Fault = 8,

        /// <summary>Fatal error.</summary>
        FatalError = 9,

        /// <summary>Fatal error (other name).</summary>
        Critical = FatalError,
    }
}
