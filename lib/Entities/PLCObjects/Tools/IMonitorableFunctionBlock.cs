namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Tools
{
    /// <summary>
    /// A monitored function block: each of its properties holds the value of one parameter.
    /// </summary>
    public interface IMonitorableFunctionBlock : IMonitorableObject
    {
        /// <summary>
        /// Gets the value of the parameter held by <paramref name="propertyName"/> as text (empty
        /// when unknown) and the parameter's name.
        /// </summary>
        string GetRuntimeValue(string propertyName, out string parameterName);
    }
}
