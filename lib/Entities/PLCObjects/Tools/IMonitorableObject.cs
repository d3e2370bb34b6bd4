namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Tools
{
    /// <summary>
    /// An object whose values are read from the controller while monitoring.
    /// </summary>
    public interface IMonitorableObject
    {
        /// <summary>
        /// Forgets the values read for the expression (bit extraction or block parameter).
        /// </summary>
        void ResetRuntimeValues(string expression);
    }
}
