namespace JaldeMex.Automation.SoMachineBasic.Common.CommonHelper.TracerExtension
{
    /// <summary>
    /// Hands out tracers and writes trace messages for objects.
    /// </summary>
    public static class TracerManager
    {
        /// <summary>
        /// Gets the tracer of an object, named after its type.
        /// </summary>
        /// <param name="source">The traced object.</param>
        public static Tracer GetTracer(object source)
        {
            return new Tracer(source != null ? source.GetType().Name : "Trace");
        }

        /// <summary>
        /// Writes a trace message for an object.
        /// </summary>
        /// <param name="source">The traced object.</param>
        /// <param name="message">The message, a composite format string.</param>
        /// <param name="isWarning">True to write the message as a warning rather than as a trace.</param>
        /// <param name="args">The values of the format.</param>
        public static void Trace(object source, string message, bool isWarning, params object[] args)
        {
            var name = source != null ? source.GetType().Name : "Trace";
            if (isWarning)
            {
                CommonCore.Log.LoggerManager.Get(name).LogWarn(message, args);
            }
            else
            {
                GetTracer(source).Trace(message, args);
            }
        }
    }
}
