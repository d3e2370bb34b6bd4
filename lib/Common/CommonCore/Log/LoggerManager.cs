using System.Collections.Concurrent;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log
{
    /// <summary>
    /// Hands out the logger of each source.
    /// </summary>
    public static class LoggerManager
    {
        private static readonly ConcurrentDictionary<string, ILogger> Loggers = new ConcurrentDictionary<string, ILogger>();

        /// <summary>
        /// Gets or sets the file the loggers append to; null or empty writes to the trace listeners.
        /// </summary>
        public static string LogFilePath { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether debug messages are written.
        /// </summary>
        public static bool IsDebugEnabled { get; set; }

        /// <summary>
        /// Gets the logger of a named source.
        /// </summary>
        /// <param name="name">The name of the source.</param>
        public static ILogger Get(string name)
        {
            return Loggers.GetOrAdd(name ?? string.Empty, n => new Logger(n));
        }

        /// <summary>
        /// Gets the logger of a type.
        /// </summary>
        /// <typeparam name="T">The type.</typeparam>
        public static ILogger Get<T>()
        {
            return Get(typeof(T).Name);
        }
    }
}
