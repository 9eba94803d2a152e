/*
 * Typed publish/subscribe over SumoEvent messages, with handlers added and removed per message
 * type.
 */
namespace ProcessCodeTranslator
{
    using System;

    public interface IAggregateEvents
    {   
        void Publish<T>(T message) where T : SumoEvent;
        void Subscribe<T>(Action<T> action) where T : SumoEvent;
        void Unsubscribe<T>(Action<T> action) where T : SumoEvent;
    }
}
