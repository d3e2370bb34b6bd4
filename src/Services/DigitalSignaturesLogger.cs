using System;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log;
using JaldeMex.Platform.DigitalSignatures.Common;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services
{
    /// <summary>
    /// Hands the signatures library's messages to the application's log (logger "DigitalSignatures"); the start
    /// gives it to the library through <c>JaldeMex.Platform.DigitalSignatures.Logging.SetLogger</c>.
    /// </summary>
    public class DigitalSignaturesLogger : IDigitalSignaturesLogger
    {
        private readonly ILogger _logger = LoggerManager.Get("DigitalSignatures");

        /// <summary>
        /// Logs a warning.
        /// </summary>
        public void Warn(string message)
        {
            _logger.LogWarn("{0}", message);
        }

        /// <summary>
        /// Logs an error with its exception.
        /// </summary>
        public void Error(string message, Exception exception)
        {
            _logger.LogError("{0} {1}", message, exception);
        }
    }
}
