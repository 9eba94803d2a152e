using System;

namespace Sumo.Support.EventArguments
{
    /// <summary>
    /// A text broadcast by TextBroadcaster, with the object it concerns and its kind.
    /// </summary>
    class TextBroadcasterArgs : EventArgs
    {
        public object ObjectID { get; private set; }

        public BroadCastType BroadCastType { get; private set; }

        public string Message { get; private set; }

        public TextBroadcasterArgs(object objectID, BroadCastType type, string message)
        {
            ObjectID = objectID;
            BroadCastType = type;
            Message = message;
        }
    }
}
