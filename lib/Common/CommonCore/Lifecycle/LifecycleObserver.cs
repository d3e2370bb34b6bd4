using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Lifecycle
{
    /// <summary>
    /// Tells the subscribed objects when the application stops.
    /// </summary>
    public static class LifecycleObserver
    {
        private static readonly List<ILifecycleSubscriber> Subscribers = new List<ILifecycleSubscriber>();
        private static readonly object SyncRoot = new object();

        /// <summary>
        /// Subscribes an object; subscribing it twice has no effect.
        /// </summary>
        /// <param name="subscriber">The object.</param>
        public static void AddSubscriver(ILifecycleSubscriber subscriber)
        {
            lock (SyncRoot)
            {
                if (subscriber != null && !Subscribers.Contains(subscriber))
                {
                    Subscribers.Add(subscriber);
                }
            }
        }

        /// <summary>
        /// Tells every subscribed object that the application stops, then forgets them.
        /// </summary>
        public static void InformStopping()
        {
            List<ILifecycleSubscriber> subscribers;
            lock (SyncRoot)
            {
                subscribers = new List<ILifecycleSubscriber>(Subscribers);
                Subscribers.Clear();
            }
            foreach (var subscriber in subscribers)
            {
                subscriber.InformStopping();
            }
        }
    }
}
