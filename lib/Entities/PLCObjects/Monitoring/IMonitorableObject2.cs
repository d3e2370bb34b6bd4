namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Monitoring
{
    /// <summary>
    /// A PLC object that decides itself whether it can be monitored.
    /// </summary>
    public interface IMonitorableObject2
    {
        /// <summary>
        /// Gets a value indicating whether the object can be monitored.
        /// </summary>
        bool CanBeMonitored { get; }

        /// <summary>
        /// Gets a value indicating whether the object, when it cannot be monitored, is shown as a constant.
        /// </summary>
        bool IsConsideredAsConstant { get; }
    }
}
