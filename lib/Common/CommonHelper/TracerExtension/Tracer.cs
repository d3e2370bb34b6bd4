using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonHelper.TracerExtension
{
    /// <summary>
    /// Writes trace messages of one object to the debug log.
    /// </summary>
    public class Tracer
    {
        private readonly ILogger _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="Tracer"/> class.
        /// </summary>
        /// <param name="sourceName">The name of the traced source.</param>
        public Tracer(string sourceName)
        {
            _logger = LoggerManager.Get(sourceName);
        }

        /// <summary>
        /// Writes a trace message.
        /// </summary>
        /// <param name="message">The message, a composite format string.</param>
        /// <param name="args">The values of the format.</param>
        public void Trace(string message, params object[] args)
        {
            _logger.LogDebug(message, args);
        }
    }
}
