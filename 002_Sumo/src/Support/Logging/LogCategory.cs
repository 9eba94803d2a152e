namespace Sumo.Support.Logging
{
	/// <summary>
	/// Enum of all log categories, grouped by theme.
	/// </summary>
    internal enum LogCategory : int
	{
		/// <summary>
		/// Values come from the int order, so adding one in the middle shifts those after it.
		/// </summary>
		GUI_OPERATION,
		PLANT_OPERATION,
		CORE_COMMUNICATION,
		SETUP,
		PROJECT,
		ENGINE,
		EXCEPTION,
		PLUGIN,
		TEST
	}
}
