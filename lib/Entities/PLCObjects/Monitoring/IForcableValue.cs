namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Monitoring
{
    /// <summary>
    /// A monitored value that may be forced in the controller.
    /// </summary>
    public interface IForcableValue
    {
        /// <summary>
        /// Gets or sets the forcing state.
        /// </summary>
        ForceIoEnum Force { get; set; }

        /// <summary>
        /// Sets the forcing state reported by the controller; returns whether it changed.
        /// </summary>
        bool SetForce(ForceIoEnum force);
    }
}
