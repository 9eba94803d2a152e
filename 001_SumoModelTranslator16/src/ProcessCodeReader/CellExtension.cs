/*
 * Converts an OpenXML sheet cell into a SumoCell. The cell reference is split into column and row,
 * and the value is chosen by the cell's data type: booleans become text and shared strings are
 * looked up in the workbook's string table.
 */
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Utl;

namespace ProcessCodeReader
{
    static class CellExtension
    {
        public static SumoCell ToSumoCell(this Cell sheetCell, WorkbookPart workbookPart)
        {
            OpenXmlElement value = sheetCell.CellValue;
            string cellReference = sheetCell.CellReference.Value;
            string column = CellConversion.GetColumnFromCellReference(cellReference);
            int row = CellConversion.GetRowFromCellReference(cellReference);

            // Cells without a data type pass their raw CellValue element through unchanged.
            if(sheetCell.DataType == null)
            {
                return SumoCell.Create(row, column, value);
            }
            var type = sheetCell.DataType.Value;
            if (type == CellValues.Boolean)
            {
                // Only "0" maps to "false"; any other stored text, including "1", maps to "true".
                return SumoCell.Create(row, column, value.InnerText == "0" ? "false" : "true");
            }
            if (type == CellValues.SharedString)
            {
                var stringTable = workbookPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();
                if (stringTable == null)
                {
                    // With no shared string table in the workbook, the cell is replaced by
                    // SumoCell.Default and its position is lost.
                    return SumoCell.Default;
                }
                // The cell text is a zero-based index into the table, so "3" selects the fourth
                // entry; int.Parse throws on text that is not a number.
                value = stringTable.SharedStringTable.ElementAt(int.Parse(sheetCell.InnerText));
                return SumoCell.Create(row, column, value);
            }
            return SumoCell.Create(row, column, value);
        }
    }
}
