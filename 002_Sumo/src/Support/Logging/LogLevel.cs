namespace Sumo.Support.Logging
{
	/// <summary>
	/// Enum of all loglevels, same case as log4cs
	/// </summary>
	[System.Flags]
    internal enum LogLevel : int
	{
		/// <summary>
		/// TRACE to FATAL are single bits, so levels can be combined; AUTO is -1, all bits set, and
		/// matches every flag.
		/// </summary>
		AUTO  = -1,
		TRACE = 1,
		DEBUG = 2,
		INFO  = 4,
		ERROR = 8,
		FATAL = 16
	}
}
