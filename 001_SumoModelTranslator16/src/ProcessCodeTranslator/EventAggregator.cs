/*
 * Keeps a process-wide publish/subscribe registry of handlers keyed by event type, reached through
 * the static Instance. Subscribe and Unsubscribe change a per-type handler list under that list's
 * lock, and Publish calls a snapshot of the list on the caller's thread.
 */
namespace ProcessCodeTranslator
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Collections.Concurrent;

    public abstract class SumoEvent
    {
    }

    public class EventAggregator : IAggregateEvents
    {
        public static IAggregateEvents Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Looks up typeof(T), the compile-time type argument, so a message published as a base
        /// type reaches only that type's subscribers. A handler that throws stops the rest.
        /// </summary>
        public void Publish<T>(T message) where T : SumoEvent
        {
            List<object> subscribers;
            if (subscriptions.TryGetValue(typeof(T), out subscribers))
            {
                // Iterates a copy so handlers may subscribe or unsubscribe while being called; the
                // copy itself is taken under the list lock.
                object[] copy;
                lock (subscribers)
                {
                    copy = subscribers.ToArray();
                }
                foreach (Action<T> sub in copy)
                {
                    sub(message);
                }
            }
        }

        public void Subscribe<T>(Action<T> action) where T : SumoEvent
        {
            // An action subscribed twice is stored twice and called twice per message.
            var eventHandlers = subscriptions.GetOrAdd(typeof(T), t => new List<object>());
            lock (eventHandlers)
            {
                eventHandlers.Add(action);
            }

        }

        /// <summary>
        /// Removes one matching delegate; emptied lists stay in the dictionary.
        /// </summary>
        public void Unsubscribe<T>(Action<T> action) where T : SumoEvent
        {
            List<object> sub;
            if (subscriptions.TryGetValue(typeof(T), out sub))
            {
                lock (sub)
                {
                    sub.Remove(action);
                }
            }

        }

        readonly ConcurrentDictionary<Type, List<object>> subscriptions = new ConcurrentDictionary<Type, List<object>>();

        private static readonly IAggregateEvents instance = new EventAggregator();

    }



}
