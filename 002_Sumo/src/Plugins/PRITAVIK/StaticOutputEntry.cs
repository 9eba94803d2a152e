namespace Sumo.Plugins.PRITAVIK
{
    /// <summary>
    /// A static output value that is written after '=' in the catalogue under its core name.
    /// </summary>
    class StaticOutputEntry
    {
        /// <summary>
        /// The core name as specified in the catalogues
        /// </summary>
        public string CoreName { get; set; }

        /// <summary>
        /// The value to output after the '=' in the catalogue
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// The array index, or -1 when there is no array
        /// </summary>
        public int ArrayIndex { get; set; }
    }
}
