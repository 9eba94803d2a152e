namespace Sumo.Support.DataManipulation
{
    /// <summary>
    /// Interface that wraps up a string builder.
    /// </summary>
    internal interface IStringBuilder
    {
        /// <summary>
        /// Appends text to the wrapped builder; callers produce XML through it.
        /// </summary>
        void Append(string str);
    }
}
