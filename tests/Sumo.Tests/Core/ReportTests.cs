/*
 * Checks that ReportMaker copies a template worksheet into a report, replacing label placeholders,
 * expanding table blocks into rows and placing images. The first test writes its own small
 * template with WriteTemplate and fills a SheetFillingInfo with one label, one image and a two-row
 * table. The second test uses the shipped report template, with table groups and child tables.
 * Both tests work in a fresh temporary folder, read the written workbook back into a map from cell
 * reference to text, and compare cells one by one.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Sumo.Support.Reporting;
using Xunit;

namespace Sumo.Tests.Core
{
    public class ReportTests
    {
        /// <summary>
        /// Stores the text inside the cell itself as an inline string rather than in a shared
        /// string table; Text reads such cells back through InlineString.
        /// </summary>
        private static Cell TextCell(string reference, string text)
        {
            return new Cell { CellReference = reference, DataType = CellValues.InlineString, InlineString = new InlineString(new Text(text)) };
        }

        /// <summary>
        /// Writes a one-sheet workbook whose cells hold the markers the report maker reads: a label
        /// placeholder in B1, a block from "#table Dynamic" to "#end" with title, header and row
        /// markers, and an image marker in row 8. Row 7 is left out, so the template has one empty
        /// row between the end of the block and the image.
        /// </summary>
        private static void WriteTemplate(string path)
        {
            using (var doc = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart wb = doc.AddWorkbookPart();
                wb.Workbook = new Workbook();
                // One default font, fill, border and cell format are added, so style index 0
                // exists in the template.
                wb.AddNewPart<WorkbookStylesPart>().Stylesheet = new Stylesheet(
                    new Fonts(new DocumentFormat.OpenXml.Spreadsheet.Font()), new Fills(new Fill()), new Borders(new Border()),
                    new CellFormats(new CellFormat()));
                WorksheetPart ws = wb.AddNewPart<WorksheetPart>();
                ws.Worksheet = new Worksheet(new SheetData(
                    new Row(TextCell("A1", "Project"), TextCell("B1", "{Path}")) { RowIndex = 1 },
                    new Row(TextCell("A2", "#table Dynamic")) { RowIndex = 2 },
                    new Row(TextCell("A3", "{Title}")) { RowIndex = 3 },
                    new Row(TextCell("A4", "{*}")) { RowIndex = 4 },
                    new Row(TextCell("A5", "[*]")) { RowIndex = 5 },
                    new Row(TextCell("A6", "#end")) { RowIndex = 6 },
                    new Row(TextCell("A8", "[Image:Plant]")) { RowIndex = 8 }));
                // The sheet name "project" is the name AddDataToSheet is later given to pick this
                // worksheet.
                wb.Workbook.AppendChild(new Sheets(new Sheet { Id = wb.GetIdOfPart(ws), SheetId = 1, Name = "project" }));
                wb.Workbook.Save();
            }
        }

        /// <summary>
        /// An inline-string cell is read through InlineString and any other cell through CellValue;
        /// a cell with neither would throw, which is why the callers filter the cells before
        /// calling this.
        /// </summary>
        private static string Text(Cell c)
        {
            return c.DataType != null && c.DataType.Value == CellValues.InlineString ? c.InlineString.InnerText : c.CellValue.Text;
        }

        [Fact]
        public void ReportSheetIsWrittenFromTheTemplateWithLabelsTableRowsAndImage()
        {
            // Each run uses its own randomly named folder under the temp path, so the template,
            // image and report of one run never meet another run's files.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string template = Path.Combine(dir, "template.xlsx");
            string image = Path.Combine(dir, "plant.png");
            WriteTemplate(template);
            // A blank 4 by 4 bitmap is enough here, because only the presence of one drawing
            // anchor is checked.
            using (var bmp = new Bitmap(4, 4))
                bmp.Save(image, System.Drawing.Imaging.ImageFormat.Png);

            var info = new SheetFillingInfo();
            info.Labels["Path"] = "C:\\plant.sumo";
            info.Images["Plant"] = new FillingImage(image, "Plant", "Plant");
            // The table title replaces the {Title} marker. Columns come out in the order they were
            // added to OrderedColumns, so "Time [d]" lands in column A and "Q [m3/d]" in column B.
            var table = new FillingTable("Effluent");
            var time = new FillingColumn("Time [d]", "time");
            var flow = new FillingColumn("Q [m3/d]", "col0");
            table.OrderedColumns.Add(time);
            table.OrderedColumns.Add(flow);
            // Two rows of values, which end up in report rows 4 and 5 under the header row 3.
            foreach (var values in new[] { new[] { "0", "100" }, new[] { "1", "250.5" } })
            {
                var row = new FillingRow();
                row.Cells[time] = values[0];
                row.Cells[flow] = values[1];
                table.Rows.Add(row);
            }
            info.Tables["Dynamic"] = table;

            string written;
            using (var t = new ExcelTemplate(template))
            {
                var maker = new ReportMaker(Path.Combine(dir, "report"), t);
                Sheet sheet = maker.CreateSheet("Overview");
                // The result is the last row written. The value 7 follows from the template: the
                // "#table" and "#end" rows are dropped, so {Title} goes to row 2, {*} to row 3,
                // the two [*] rows to 4 and 5, the empty template row 7 to row 6, and the image
                // row 8 to row 7.
                uint last = maker.AddDataToSheet(sheet, 1, "project", info);
                Assert.Equal(7u, last);
                // FileName is read only after Finish and is the path the report is then opened
                // from.
                maker.Finish();
                written = maker.FileName;
            }

            using (var doc = SpreadsheetDocument.Open(written, false))
            {
                WorksheetPart ws = doc.WorkbookPart.WorksheetParts.Single();
                // Only cells that have a value or an inline string are kept, so empty formatted
                // cells stay out of the map; ToDictionary throws if a reference appears twice.
                var cells = ws.Worksheet.Descendants<Cell>().Where(c => c.CellValue != null || c.InlineString != null)
                    .ToDictionary(c => c.CellReference.Value, Text);
                Assert.Equal("Project", cells["A1"]);
                Assert.Equal("C:\\plant.sumo", cells["B1"]);
                // "Effluent" in A2 shows that the "#table" row itself was dropped and the {Title}
                // row moved up into its place.
                Assert.Equal("Effluent", cells["A2"]);
                Assert.Equal("Time [d]", cells["A3"]);
                Assert.Equal("Q [m3/d]", cells["B3"]);
                Assert.Equal("0", cells["A4"]);
                Assert.Equal("250.5", cells["B5"]);
                // With no DataType, "250.5" is stored as a number rather than as text.
                Assert.Null(ws.Worksheet.Descendants<Cell>().First(c => c.CellReference == "B5").DataType);
                // Exactly one one-cell anchor in the sheet's drawing, so the plant image was
                // placed once.
                Assert.Single(ws.DrawingsPart.WorksheetDrawing.Elements<DocumentFormat.OpenXml.Drawing.Spreadsheet.OneCellAnchor>());
            }
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Builds a table with a child table under the key "Alternate". Both tables share the same
        /// five column objects, so a FillingRow keyed through table.Columns is valid in either. A
        /// row whose first value is "changed" goes to the child table and every other row to the
        /// main table. Only Symbol and Value are filled, so Name, Unit and Comment stay empty. For
        /// example, {"changed","b","0.5"} lands in Alternate with Symbol b and Value 0.5.
        /// </summary>
        private static FillingTable ParameterTable(string title, params string[][] rows)
        {
            var table = new FillingTable(title);
            var alternate = new FillingTable(title);
            table.ChildTables["Alternate"] = alternate;
            foreach (string key in new[] { "Symbol", "Name", "Value", "Unit", "Comment" })
            {
                var column = new FillingColumn(key, key);
                table.Columns.Add(key, column);
                alternate.Columns.Add(key, column);
            }
            foreach (string[] values in rows)
            {
                var row = new FillingRow();
                row.Cells[table.Columns["Symbol"]] = values[1];
                row.Cells[table.Columns["Value"]] = values[2];
                (values[0] == "changed" ? alternate : table).Rows.Add(row);
            }
            return table;
        }

        [Fact]
        public void ShippedTemplateRepeatsGroupBlocksPerTableWithChildRowsHeadersAndInfo()
        {
            // The template comes from the shipped build folder, so this test depends on that
            // folder being present.
            string template = Path.Combine(Sumo.Tests.Translator.ProcessCodeTree.ShippedBuildFolder, "Process code", "Templates", "reporttemplate.xlsx");
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);

            var info = new SheetFillingInfo();
            info.Labels["Name"] = "ASM1";
            // The "Parameters" group names the tables whose blocks are repeated and sets their
            // order: Kinetic first, then Settling.
            info.TableGroups["Parameters"] = new System.Collections.Generic.List<string> { "Kinetic", "Settling" };
            info.Tables["Kinetic"] = ParameterTable("Kinetic", new[] { "default", "mu", "6" }, new[] { "changed", "b", "0.5" });
            info.Tables["Settling"] = ParameterTable("Settling", new[] { "default", "v0", "250" });

            string written;
            using (var t = new ExcelTemplate(template))
            {
                var maker = new ReportMaker(Path.Combine(dir, "report"), t);
                maker.AddDataToSheet(maker.CreateSheet("Model"), 1, "model", info);
                maker.Finish();
                written = maker.FileName;
            }

            using (var doc = SpreadsheetDocument.Open(written, false))
            {
                var cells = doc.WorkbookPart.WorksheetParts.Single().Worksheet.Descendants<Cell>()
                    .Where(c => c.CellValue != null || c.InlineString != null)
                    .ToDictionary(c => c.CellReference.Value, Text);
                // name label, a blank row, then per table: title, headers, default rows, changed
                // rows and a blank row
                Assert.Equal("ASM1", cells["B1"]);
                // Kinetic's title is in row 3 because row 2 is the blank row after the name label.
                Assert.Equal("Kinetic", cells["A3"]);
                Assert.Equal("Symbol", cells["A4"]);
                Assert.Equal("Comment", cells["E4"]);
                // The default row mu comes directly after the headers, and the changed row b from
                // the child table follows it in row 6.
                Assert.Equal("mu", cells["A5"]);
                Assert.Equal("6", cells["C5"]);
                Assert.Equal("b", cells["A6"]);
                Assert.Equal("0.5", cells["C6"]);
                // An empty A7 is the blank row that closes the Kinetic block; the Settling block
                // then starts in row 8.
                Assert.False(cells.ContainsKey("A7"));
                Assert.Equal("Settling", cells["A8"]);
                Assert.Equal("v0", cells["A10"]);
                // There are 20 cells: 18 from the two blocks (two titles, ten headers, and Symbol
                // and Value for each of the three rows) plus two in row 1.
                Assert.Equal(20, cells.Count);
                // No cell may keep template marker text, meaning anything that starts with "#" or
                // contains "{" or "[".
                Assert.DoesNotContain(cells.Values, v => v.StartsWith("#") || v.Contains("{") || v.Contains("["));
            }
            Directory.Delete(dir, true);
        }
    }
}
