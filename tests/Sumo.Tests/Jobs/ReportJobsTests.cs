/*
 * Checks the plant exports on the program's own window against the plant drawn in the constructor,
 * which holds Influent1, Tank1 and Effluent1. The TSV export is read as lines split on tabs. The
 * three report buttons each write an .xlsx workbook, which is opened with the OpenXml SDK and read
 * through Texts. Texts flattens a sheet to its non-empty cell texts, so the assertions find a
 * label and read the values that follow it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Control = System.Windows.Forms.Control;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Xunit;

namespace Sumo.Tests.Jobs
{
    /// <summary>File > Export TSV and the Simulate panel's report buttons, on the program's own window.</summary>
    [Collection("Program")]
    public class ReportJobsTests
    {
        private readonly ProgramHarness _p;

        public ReportJobsTests(ProgramHarness p)
        {
            _p = p;
            // Every test starts from a new project with the standard plant drawn, so the unit
            // names below are fixed.
            _p.NewProject();
            _p.DrawPlant();
        }

        [Fact]
        public void ExportTsvWritesTheDrawnUnitsWithTheirComponentsNamesAndModel()
        {
            string path = Path.Combine(_p.Folder, "plant.tsv");

            _p.Answering(() => _p.Call("mi_exportTSV_Click", _p.Form, EventArgs.Empty), ProgramHarness.Choose(path));

            string[] lines = File.ReadAllLines(path);
            Assert.Equal("External connections", lines[0]);
            // The header row is found by its prefix, and only its first three columns are checked.
            string[] header = lines.First(l => l.StartsWith("Unit components")).Split('\t');
            Assert.Equal(new[] { "Unit components", "Unit name", "Label" }, header.Take(3));
            // Unit rows are keyed by their first column, the component; ToDictionary would throw
            // on a duplicate, so each component must appear once.
            var units = lines.Where(l => l.StartsWith("Influent\t") || l.StartsWith("Tank\t") || l.StartsWith("Effluent\t"))
                .Select(l => l.Split('\t')).ToDictionary(c => c[0], c => c);
            Assert.Equal(new[] { "Effluent", "Influent", "Tank" }, units.Keys.OrderBy(k => k));
            // Column 2 is the Label column of the header, which for the tank holds its name Tank1.
            Assert.Equal("Tank1", units["Tank"][2]);
            Assert.Contains("MODEL_1", units["Tank"]);
        }

        [Fact]
        public void EachReportButtonWritesTheProjectWorkbookWithTheModelAndOneSheetPerUnit()
        {
            var sim = _p.Get<Control>("sim");
            foreach (string button in new[] { "bt_dreport", "bt_sreport", "bt_areport" })
            {
                string path = Path.Combine(_p.Folder, button + ".xlsx");
                // The buttons are private fields of the Simulate panel, read by reflection.
                var b = (Control)sim.GetType().GetField(button, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(sim);
                // Control.OnClick is protected, so it is called by reflection to raise the
                // button's Click as a press would.
                MethodInfo click = typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic);

                _p.Answering(() => click.Invoke(b, new object[] { EventArgs.Empty }), ProgramHarness.Choose(path));

                using (var doc = SpreadsheetDocument.Open(path, false))
                {
                    var sheets = doc.WorkbookPart.Workbook.Descendants<Sheet>().Select(s => s.Name.Value).ToArray();
                    Assert.Equal(new[] { "Project Overview", "Modified Parameters", "Model", "Influent1", "Tank1", "Effluent1" }, sheets);
                    string[] overview = Texts(doc, "Project Overview");
                    // The overview's model name is the text right after the "Model" label; Texts
                    // drops empty cells, so the next entry is the next non-empty cell.
                    Assert.Equal("Sumo1", overview[Array.IndexOf(overview, "Model") + 1]);
                    // SkipWhile moves to the "muH" row and Take(4) reads its symbol, name, value
                    // and unit.
                    Assert.Equal(new[] { "muH", "Max. growth rate", "6", "1/d" }, Texts(doc, "Model").SkipWhile(t => t != "muH").Take(4));
                    string[] tank = Texts(doc, "Tank1");
                    Assert.Equal(new[] { "Unit", "Tank1", "Core name", "Tank1", "Type", "Tank" }, tank.Take(6));
                    Assert.Equal(new[] { "V", "Volume", "1000", "m3" }, tank.SkipWhile(t => t != "V").Take(4));
                }
            }
        }

        /// <summary>The texts of a sheet's cells, in order.</summary>
        private static string[] Texts(SpreadsheetDocument doc, string sheet)
        {
            // The sheet's part is found through the relationship id on its Sheet entry in the
            // workbook.
            var part = (WorksheetPart)doc.WorkbookPart.GetPartById(doc.WorkbookPart.Workbook.Descendants<Sheet>().First(s => s.Name == sheet).Id);
            var shared = doc.WorkbookPart.SharedStringTablePart?.SharedStringTable.Elements<SharedStringItem>().Select(i => i.InnerText).ToArray();
            // A shared-string cell holds an index into the shared string table, an inline-string
            // cell carries its own text, and any other cell gives its raw value. Empty texts are
            // dropped, so positions count only filled cells.
            return part.Worksheet.Descendants<Cell>().Select(c =>
                c.DataType != null && c.DataType.Value == CellValues.SharedString ? shared[int.Parse(c.CellValue.Text)]
                : c.DataType != null && c.DataType.Value == CellValues.InlineString ? c.InlineString.InnerText
                : c.CellValue?.Text).Where(t => !string.IsNullOrEmpty(t)).ToArray();
        }
    }
}
