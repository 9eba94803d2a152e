using System;

namespace Sumo.Support.EventArguments
{
    /// <summary>
    /// Carries two texts, such as a group and the entry chosen in it.
    /// </summary>
    class DoubleStringEventArgs : EventArgs
    {
        public string Msg1 { get; private set; }

        public string Msg2 { get; private set; }

        public DoubleStringEventArgs(string msg1, string msg2)
        {
            Msg1 = msg1;
            Msg2 = msg2;
        }
    }
}
