namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Tools
{
    /// <summary>
    /// A monitored object with one value, held by one property.
    /// </summary>
    public interface IMonitorableSingleObject : IMonitorableObject
    {
        /// <summary>
        /// Gets the name of the property that holds the value.
        /// </summary>
        string MonitorableObjectPropertyName { get; }

        /// <summary>
        /// Gets the value read from the controller as text (empty when unknown).
        /// </summary>
        string GetRuntimeValue();
    }
}
