using System;

namespace Sumo.Support.EventArguments
{
    /// <summary>
    /// Carries one text, such as a message or a file name.
    /// </summary>
    class StringEventArgs : EventArgs
    {
        public string Message { get; set; }

        public StringEventArgs(string msg)
        {
            Message = msg;
        }
    }
}
