// Stand-in for Prism 4 (Microsoft.Practices.Prism.Events): events published through the event aggregator.
// Subscribers are delivered on the publisher's thread, in subscription order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Practices.Prism.Events
{
    /// <summary>Identifies one subscription to an event.</summary>
    public class SubscriptionToken
    {
    }

    /// <summary>Base of the events the aggregator hands out.</summary>
    public abstract class EventBase
    {
    }

    /// <summary>An event carrying a payload of type <typeparamref name="TPayload"/>.</summary>
    public class CompositePresentationEvent<TPayload> : EventBase
    {
        private readonly List<KeyValuePair<SubscriptionToken, Action<TPayload>>> _subscriptions =
            new List<KeyValuePair<SubscriptionToken, Action<TPayload>>>();

        /// <summary>Subscribes <paramref name="action"/>; it is called on each Publish.</summary>
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            var token = new SubscriptionToken();
            lock (_subscriptions)
            {
                _subscriptions.Add(new KeyValuePair<SubscriptionToken, Action<TPayload>>(token, action));
            }
            return token;
        }

        /// <summary>Removes the subscription of <paramref name="subscriber"/>.</summary>
        public void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (_subscriptions)
            {
                int index = _subscriptions.FindIndex(s => s.Value == subscriber);
                if (index >= 0)
                {
                    _subscriptions.RemoveAt(index);
                }
            }
        }

        /// <summary>Removes the subscription that <paramref name="token"/> identifies.</summary>
        public void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Key == token);
            }
        }

        /// <summary>Calls every subscriber with <paramref name="payload"/>.</summary>
        public void Publish(TPayload payload)
        {
            Action<TPayload>[] actions;
            lock (_subscriptions)
            {
                actions = _subscriptions.Select(s => s.Value).ToArray();
            }
            foreach (var action in actions)
            {
                action(payload);
            }
        }
    }
}
