/*
 * Holds one message: its category, text, suggested remedy and severity type. All four are set in
 * the constructor and cannot be changed from outside the class.
 */
using Sumo.Logic.Projects;

namespace Sumo.Support.DataManipulation
{
    internal class SumoMessage
    {
        public SumoMessageCategory Category { get; private set; }

        public string Message { get; private set; }

        public string Suggestion { get; private set; }

        public BasicErrorTypes MessageType { get; private set; }

        public SumoMessage(SumoMessageCategory category, string message, string suggestion, BasicErrorTypes msgtype)
        {
            Category = category;
            Message = message;
            Suggestion = suggestion;
            MessageType = msgtype;
        }
    }
}
