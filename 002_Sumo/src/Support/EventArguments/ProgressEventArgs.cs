using System;

namespace Sumo.Support.EventArguments
{
    /// <summary>
    /// Reports a step of a longer task with its percentage.
    /// </summary>
    class ProgressEventArgs : EventArgs
    {
        public string Message { get; private set; }

        public int Progress { get; private set; }

        public ProgressEventArgs(string msg, int progress)
        {
            Message = msg;
            Progress = progress;
        }
    }
}
