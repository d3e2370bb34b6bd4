// Stand-in for Prism 4 (Microsoft.Practices.Prism.Events): the event aggregator, which no registry here serves.
// Called members only: one event instance per event type, handed out by GetEvent<T>().
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Prism.Events
{
    /// <summary>Hands out the single instance of each event type.</summary>
    public interface IEventAggregator
    {
        /// <summary>Gets the instance of the event type <typeparamref name="TEventType"/>.</summary>
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>Event aggregator holding one instance per event type.</summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        /// <summary>Gets (creating it on first call) the instance of the event type.</summary>
        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                EventBase existing;
                if (!_events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType();
                    _events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }
}
