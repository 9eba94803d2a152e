using System;
using Sumo.Support.DataManipulation;

namespace Sumo.Support.EventArguments
{
    /// <summary>
    /// A structured message broadcast by TextBroadcaster.
    /// </summary>
    class MessageBroadcasterArgs : EventArgs
    {
        public SumoMessage Message { get; private set; }

        public MessageBroadcasterArgs(SumoMessage message)
        {
            Message = message;
        }
    }
}
