using System;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;

namespace JaldeMex.Automation.SoMachineBasic.Common.Foundations
{
    /// <summary>
    /// Runs operations that have no caller left to report their failure to (completion handlers of
    /// background work): an exception is logged instead of being lost on the worker's thread.
    /// </summary>
    public static class UnhandledExceptionHeadlessManager
    {
        /// <summary>
        /// Runs <paramref name="operation"/>; an exception it throws is logged with
        /// <paramref name="operationName"/> and goes no further.
        /// </summary>
        public static void PerformedCatchOperation(string operationName, Action operation)
        {
            try
            {
                operation();
            }
            catch (Exception exception)
            {
                typeof(UnhandledExceptionHeadlessManager).LogError(string.Format("{0} failed: {1}", operationName, exception));
            }
        }
    }
}
