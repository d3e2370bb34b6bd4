namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Monitoring
{
    /// <summary>
    /// An object whose values may be forced.
    /// </summary>
    public interface IForcableObject
    {
        /// <summary>
        /// Gets whether the object may be forced now.
        /// </summary>
        bool CanForce { get; }
    }
}
