/*
 * An immutable record of one project issue, holding its type, message, suggested remedy and
 * priority, all fixed by the constructor.
 */
namespace Sumo.Logic.Projects
{
    /// <summary>
    /// One project issue as AddError received it.
    /// </summary>
    class BasicError
    {
        public BasicErrorTypes ErrorType { get; private set; }
        public string Error { get; private set; }
        public string Suggestion { get; private set; }
        /// <summary>
        /// Stored exactly as passed; ErrorManager uses 0 when the caller gives no priority.
        /// </summary>
        public int Priority { get; private set; }

        public BasicError(BasicErrorTypes type, string error, string suggestion, int priority)
        {
            ErrorType = type;
            Error = error;
            Suggestion = suggestion;
            Priority = priority;
        }
    }
}
