namespace ProcessCodeReader
{
    using System;
    using DocumentFormat.OpenXml;
    using Utl;

    /// <summary>
    /// Describes a cell in a spreadsheet
    /// </summary>
    public class SumoCell
    {
        /// <summary>
        /// Shared instance with row 0, column 0 and a null value.
        /// </summary>
        private static SumoCell defaultCell = new SumoCell();

        #region Constructors

        /// <summary>
        /// Instances come only from Create, so row, column and value are fixed once built.
        /// </summary>
        private SumoCell()
        {
        }

        #endregion

        /// <summary>
        /// Gets the Default.
        /// </summary>
        /// <value>The Default.</value>
        public static SumoCell Default
        {
            get { return defaultCell; }
        }

        /// <summary>
        /// Gets the row.
        /// </summary>
        /// <value>The row.</value>
        public int Row
        {
            get; 
            private set;
        }

        /// <summary>
        /// Gets the col.
        /// </summary>
        /// <value>The col.</value>
        public int Col
        {
            get; 
            private set;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public string Value
        {
            get; 
            private set;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="SumoCell"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="column">The column.</param>
        /// <param name="spreadsheetElement">The spreadsheet element.</param>
        public static SumoCell Create(int row, string column, OpenXmlElement spreadsheetElement)
        {
            // Text is trimmed, so a whitespace-only cell becomes "" before any whitespace check
            // runs.
            string value = spreadsheetElement == null ? null : spreadsheetElement.InnerText.Trim();
            return Create(row, column, value);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="SumoCell"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="column">The column.</param>
        /// <param name="cellValue">The cell value.</param>
        public static SumoCell Create(int row, string column, string cellValue)
        {
            return new SumoCell()
            {
                Row = row,
                Col = CellConversion.NumberFromExcelColumn(column),
                Value = cellValue == null ? "" : cellValue.ToSumoPrecision()
            };
        }

        /// <summary>
        /// Gets the string representation of the SumoCell [Row, Col]: Value
        /// </summary>
        public override string ToString()
        {
            return string.Format("[{0}, {1}]: {2}", Row.ToString(), Col.ToString(), Value);
        }
    }
}
