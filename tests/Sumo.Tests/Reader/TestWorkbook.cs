/*
 * Builds a throwaway .xlsx in the temp folder from sheet names and jagged arrays of cell text, for
 * tests that read workbooks. Write walks every sheet row by row and asks CreateCell for each
 * non-null cell. The shared-string texts of all sheets go into one list. The shared-string table
 * is written only after every sheet is built, so the indices CreateCell hands out match the final
 * table. Sheet is a shorthand for building the tuple Write expects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Utl;

namespace Sumo.Tests.Reader
{
    /// <summary>
    /// Writes a small .xlsx for a test: each sheet is a list of rows, each row the cell texts from
    /// column A on (null = no cell). Numbers become number cells, other text shared strings.
    /// </summary>
    internal static class TestWorkbook
    {
        /// <summary>
        /// Returns the path of the new file; nothing here deletes it, so the caller owns its
        /// cleanup.
        /// </summary>
        public static string Write(params System.Tuple<string, string[][]>[] sheets)
        {
            // A GUID in the name keeps tests that run at the same time from writing the same file.
            var path = Path.Combine(Path.GetTempPath(), "reader-" + Guid.NewGuid().ToString("N") + ".xlsx");
            using (var document = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                var workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new Workbook(new Sheets());
                var strings = new List<string>();
                // Sheet ids start at 1 and rise by one per sheet, in argument order.
                uint sheetId = 1;
                foreach (var sheet in sheets)
                {
                    var sheetData = new SheetData();
                    for (int r = 0; r < sheet.Item2.Length; r++)
                    {
                        // Row numbers are one-based, so array index r becomes spreadsheet row r +
                        // 1. Rows with no cells are still appended, so later row numbers stay
                        // aligned with their array index.
                        var row = new Row { RowIndex = (uint)(r + 1) };
                        for (int c = 0; c < sheet.Item2[r].Length; c++)
                        {
                            var text = sheet.Item2[r][c];
                            if (text != null)
                            {
                                // Column index c maps to letters through ExcelColumnFromNumber(c +
                                // 1); for example, c = 1 and r = 2 give reference B3.
                                row.Append(CreateCell(CellConversion.ExcelColumnFromNumber(c + 1) + (r + 1), text, strings));
                            }
                        }
                        sheetData.Append(row);
                    }

                    var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                    worksheetPart.Worksheet = new Worksheet(sheetData);
                    workbookPart.Workbook.Sheets.Append(new Sheet
                    {
                        Id = workbookPart.GetIdOfPart(worksheetPart),
                        SheetId = sheetId++,
                        Name = sheet.Item1
                    });
                }

                // The shared-string part is added last because strings keeps growing while cells
                // are created. Items appear in list order, which matches the indices the cells
                // store.
                var stringPart = workbookPart.AddNewPart<SharedStringTablePart>();
                // Space preservation keeps leading and trailing blanks of a text in the XML.
                stringPart.SharedStringTable = new SharedStringTable(strings.Select(s => new SharedStringItem(new Text(s) { Space = SpaceProcessingModeValues.Preserve })));
            }

            return path;
        }

        public static System.Tuple<string, string[][]> Sheet(string name, params string[][] rows)
        {
            return System.Tuple.Create(name, rows);
        }

        /// <summary>
        /// Returns one cell for the text and appends the text to strings when it does not parse as
        /// a number.
        /// </summary>
        private static Cell CreateCell(string reference, string text, List<string> strings)
        {
            double number;
            // Parsing uses the invariant culture, so "1.5" and "1e3" count as numbers on any
            // machine locale. The cell keeps the text exactly as written, not a reformatted value.
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return new Cell { CellReference = reference, CellValue = new CellValue(text) };
            }

            // A text is appended even if it is already in the list, so duplicates get separate
            // indices. The cell stores the new item's zero-based index; for example, the third
            // text gets "2".
            strings.Add(text);
            return new Cell
            {
                CellReference = reference,
                DataType = CellValues.SharedString,
                CellValue = new CellValue((strings.Count - 1).ToString(CultureInfo.InvariantCulture))
            };
        }
    }
}
