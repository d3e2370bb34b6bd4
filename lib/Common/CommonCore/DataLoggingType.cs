namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore
{
    /// <summary>
    /// How a data-logging block writes its file.
    /// </summary>
    public enum DataLoggingType
    {
        /// <summary>Appends to one file.</summary>
        Append = 0,
        /// <summary>Appends to one file.</summary>
        SingleFile = Append,
        /// <summary>Overwrites the oldest records.</summary>
        Rolling = 1,
        /// <summary>Logs events.</summary>
        EventLog = 2
    }
}
