namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects
{
    /// <summary>
    /// An object (function block, counter …) that is usable only once configured.
    /// </summary>
    public interface IConfigurableObject
    {
        /// <summary>
        /// Gets whether the object is configured.
        /// </summary>
        bool IsConfigured { get; }
    }
}
