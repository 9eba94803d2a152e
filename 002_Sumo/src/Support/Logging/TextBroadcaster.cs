/*
 * Program-wide static events for publishing text or SumoMessage notices, so callers need no
 * reference to the listeners.
 */
using System;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using Message = Sumo.Support.DataManipulation.SumoMessage;

namespace Sumo.Support.Logging
{
    static class TextBroadcaster
    {
        public static event EventHandler<TextBroadcasterArgs> Broadcasting;

        public static event EventHandler<MessageBroadcasterArgs> BroadcastingMsg;

        public static void Broadcast(object sender, object objectID, BroadCastType type, string message)
        {
            // With no subscriber, nothing happens and no argument object is created; subscribers
            // stay referenced by these static events until they unsubscribe.
            if (Broadcasting != null)
            {
                Broadcasting(sender, new TextBroadcasterArgs(objectID, type, message));
            }
        }

        public static void Broadcast(object sender, Message msg)
        {
            if (BroadcastingMsg != null)
            {
                BroadcastingMsg(sender, new MessageBroadcasterArgs(msg));
            }
        }
    }
}
