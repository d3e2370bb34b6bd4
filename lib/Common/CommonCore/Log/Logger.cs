using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log
{
    /// <summary>
    /// Logger of one source: writes each message as one line, to the file named by
    /// <see cref="LoggerManager.LogFilePath"/> when set, else to <see cref="Trace"/>.
    /// </summary>
    public class Logger : ILogger
    {
        private static readonly object FileLock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="Logger"/> class.
        /// </summary>
        /// <param name="name">The name of the source.</param>
        public Logger(string name)
        {
            Name = name;
        }

        /// <inheritdoc />
        public string Name { get; }

        /// <inheritdoc />
        public void LogDebug(string message, params object[] args)
        {
            Write("DEBUG", message, args);
        }

        /// <inheritdoc />
        public void LogInfo(string message, params object[] args)
        {
            Write("INFO", message, args);
        }

        /// <inheritdoc />
        public void LogWarn(string message, params object[] args)
        {
            Write("WARN", message, args);
        }

        /// <inheritdoc />
        public void LogError(string message, params object[] args)
        {
            Write("ERROR", message, args);
        }

        private void Write(string level, string message, object[] args)
        {
            if (level == "DEBUG" && !LoggerManager.IsDebugEnabled)
            {
                return;
            }
            string text = message ?? string.Empty;
            if (args != null && args.Length > 0)
            {
                try
                {
                    text = string.Format(CultureInfo.InvariantCulture, text, args);
                }
                catch (FormatException)
                {
                    text = text + " " + string.Join(", ", args);
                }
            }
            string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} {1,-5} [{2}] {3}",
                DateTime.Now, level, Name, text);
            string path = LoggerManager.LogFilePath;
            if (string.IsNullOrEmpty(path))
            {
                Trace.WriteLine(line);
                return;
            }
            lock (FileLock)
            {
                File.AppendAllText(path, line + Environment.NewLine);
            }
        }
    }
}
