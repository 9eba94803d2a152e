/*
 * Carries one text message in an event; SumoXML uses it for status updates.
 */
using System;

namespace SumoXMLDebugger
{
    class StringEventArgs : EventArgs
    {
        public string Message { get; set; }

        public StringEventArgs(string msg)
        {
            Message = msg;
        }
    }
}
