namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore
{
    /// <summary>
    /// An object that subscribed to events and can unsubscribe from them.
    /// </summary>
    public interface IReleaseEvent
    {
        /// <summary>
        /// Unsubscribes from every event the object subscribed to.
        /// </summary>
        void UnsubscribeEvent();
    }
}
