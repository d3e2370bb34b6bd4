namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log
{
    /// <summary>
    /// Writes log messages of one source. Messages are composite format strings.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Gets the name of the source.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Logs a debug message.
        /// </summary>
        void LogDebug(string message, params object[] args);

        /// <summary>
        /// Logs an information message.
        /// </summary>
        void LogInfo(string message, params object[] args);

        /// <summary>
        /// Logs a warning.
        /// </summary>
        void LogWarn(string message, params object[] args);

        /// <summary>
        /// Logs an error.
        /// </summary>
        void LogError(string message, params object[] args);
    }
}
