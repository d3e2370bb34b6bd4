using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonHelper
{
    /// <summary>
    /// Log methods on any object: the message goes to the logger named after the object's type.
    /// </summary>
    public static class LoggerExtension
    {
        /// <summary>
        /// Logs a debug message for the object.
        /// </summary>
        public static void LogDebug<T>(this T source, string message, params object[] args)
        {
            LoggerOf(source).LogDebug(message, args);
        }

        /// <summary>
        /// Logs an information message for the object.
        /// </summary>
        public static void LogInfo<T>(this T source, string message, params object[] args)
        {
            LoggerOf(source).LogInfo(message, args);
        }

        /// <summary>
        /// Logs a warning for the object.
        /// </summary>
        public static void LogWarn<T>(this T source, string message, params object[] args)
        {
            LoggerOf(source).LogWarn(message, args);
        }

        /// <summary>
        /// Logs an error for the object.
        /// </summary>
        public static void LogError<T>(this T source, string message, params object[] args)
        {
            LoggerOf(source).LogError(message, args);
        }

        /// <summary>
        /// Logs a warning for the object in the duration (timing) log.
        /// </summary>
        public static void LogDurationWarn<T>(this T source, string message, params object[] args)
        {
            LoggerManager.Get("Duration." + NameOf(source)).LogWarn(message, args);
        }

        private static ILogger LoggerOf<T>(T source)
        {
            return LoggerManager.Get(NameOf(source));
        }

        private static string NameOf<T>(T source)
        {
            return source != null ? source.GetType().Name : typeof(T).Name;
        }
    }
}
