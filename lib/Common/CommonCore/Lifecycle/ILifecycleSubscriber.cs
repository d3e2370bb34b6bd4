namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Lifecycle
{
    /// <summary>
    /// An object told when the application stops.
    /// </summary>
    public interface ILifecycleSubscriber
    {
        /// <summary>
        /// Called when the application stops.
        /// </summary>
        void InformStopping();
    }
}
