namespace XLSXLib
{
    /// <summary>
    /// A cell of a structure row: its text, its raw (unformatted) value and its column.
    /// </summary>
    public class CustomCell
    {
        public string Value { get; set; }

        public string UnformattedValue { get; set; }

        /// <summary>
        /// One-based column number.
        /// </summary>
        public int ColumnNumber { get; set; }

        public int GetColumnNumber()
        {
            return ColumnNumber;
        }
    }
}
