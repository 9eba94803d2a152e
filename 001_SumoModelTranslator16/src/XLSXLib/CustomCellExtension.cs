using System.Collections.Generic;

namespace XLSXLib
{
    /// <summary>
    /// Lookups in a row of cells keyed by column header.
    /// </summary>
    public static class CustomCellExtension
    {
        /// <summary>
        /// The cell under the header, or null.
        /// </summary>
        public static CustomCell GetCell(this IDictionary<string, CustomCell> row, string header)
        {
            CustomCell cell;
            return row.TryGetValue(header, out cell) ? cell : null;
        }

        /// <summary>
        /// The text under the header, or "" when the row has no such cell.
        /// </summary>
        public static string GetContent(this IDictionary<string, CustomCell> row, string header)
        {
            var cell = row.GetCell(header);
            return cell == null || cell.Value == null ? string.Empty : cell.Value;
        }
    }
}
