using System;

namespace Sumo.Support.EventArguments
{
    /// <summary>
    /// Tells whether a save worked; a handler sets Retry to have a failed save tried again.
    /// </summary>
    class SaveEventArgs : EventArgs
    {
        public bool Succeed { get; private set; }

        public bool Retry { get; set; }

        public SaveEventArgs(bool succeed)
        {
            Succeed = succeed;
        }
    }
}
