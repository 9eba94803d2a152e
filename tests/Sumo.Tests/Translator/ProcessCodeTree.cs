/*
 * Gives each translator test its own disposable copy of the shipped build folder, found by walking
 * up from the test binaries to the solution file. A test writes replacement workbooks into the
 * copy with WriteTank or WriteWorkbook. It then runs Translate to turn the copy's plant workbook
 * into model XML, and reads results with Code and VariableType. Dispose deletes the copy, so the
 * XML returned by Translate is the only thing that stays usable after the using block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using ProcessCodeTranslator;
using Utl;

namespace Sumo.Tests.Translator
{
    /// <summary>
    /// A copy of the shipped build folder (process-code tree and demo plant) in a temp folder;
    /// a test may replace workbooks of the copy and translate its plant in-process.
    /// </summary>
    internal sealed class ProcessCodeTree : IDisposable
    {
        /// <summary>
        /// Header rows for Parameters and Code tables; tests put them right after a table's title
        /// row.
        /// </summary>
        public static readonly string[] ParameterHeader = { "Symbol", "Name", "Default", "Unit", "Low limit", "High limit", "Rule" };
        public static readonly string[] CodeHeader = { "Symbol", "Name", "Expression", "Unit", "Rule" };

        public ProcessCodeTree()
        {
            // A fresh GUID folder per instance means two trees never share files, even when both
            // exist at the same time.
            Root = Path.Combine(Path.GetTempPath(), "smt-" + Guid.NewGuid().ToString("N"));
            // All edits go to the copy, so the shipped folder is never written to.
            Copy(ShippedBuildFolder, Root);
        }

        public string Root { get; }
        public string ProcessCodePath => Path.Combine(Root, "Process code");
        /// <summary>
        /// Translate always reads this plant. Tests change what it produces by rewriting unit or
        /// plant-class workbooks under ProcessCodePath.
        /// </summary>
        public string PlantFile => Path.Combine(Root, "Plants", "plant.xlsx");

        public static string ShippedBuildFolder
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                // Requires Sumo.sln in the base directory or one of its parents; otherwise the
                // loop ends with dir null and reading FullName throws.
                while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Sumo.sln")))
                {
                    dir = dir.Parent;
                }
                return Path.Combine(dir.FullName, "002_Sumo", "Build");
            }
        }

        /// <summary>
        /// Replaces the tank unit: its ports and model stay, its Parameters and Code sheets are
        /// the given rows (a null row leaves its row number out, which ends a table).
        /// </summary>
        public void WriteTank(object[][] parameters, object[][] code)
        {
            // The Unit sheet has a null at row index 3, so the Models table fills rows 1 to 3 and
            // the Ports table starts at row 5.
            WriteWorkbook(Path.Combine(ProcessCodePath, "Process units", "Bioreactors", "Tank.xlsx"),
                ("Unit", new object[][]
                {
                    new object[] { "Model", "Models" }, new object[] { "Symbol", "Name", "Valid" }, new object[] { "M1", "Model 1" }, null,
                    new object[] { "Port", "Ports" }, new object[] { "Symbol", "Name", "Direction" },
                    new object[] { "in", "Inflow", "in" }, new object[] { "out", "Outflow", "out" }
                }),
                ("Parameters", parameters),
                ("Code", code));
        }

        /// <summary>
        /// Translates PlantFile with ProcessCodePath as the only search folder, writes Root/out.xml
        /// and returns it loaded. noSort is passed straight to the translator.
        /// </summary>
        public XDocument Translate(bool noSort = false)
        {
            var output = Path.Combine(Root, "out.xml");
            // A translation error leaves Translate as an exception, and the using block still
            // disposes the logger first.
            using (var logger = new SmtLogger())
            {
                var translator = ProcessCodeTranslator.Translator.CreateFromExe(PlantFile, new HashSet<string> { ProcessCodePath }, logger, noSort);
                translator.SerializeToXml(output);
            }
            return XDocument.Load(output);
        }

        /// <summary>
        /// The C++ code of one block section of a model XML.
        /// </summary>
        public static string Code(XDocument model, string block, string section)
        {
            // Single throws unless exactly one block has the given name. A missing section is
            // allowed and gives an empty string.
            var blockSection = model.Descendants("block").Single(b => (string)b.Attribute("name") == block)
                .Elements("blocksection").SingleOrDefault(s => (string)s.Attribute("id") == section);
            // All code elements under the section are joined in document order, with no separator
            // added between them.
            return blockSection == null ? "" : string.Concat(blockSection.Descendants("code").Select(c => c.Value));
        }

        /// <summary>
        /// The type attribute of the variable with the given C name, or null.
        /// </summary>
        public static string VariableType(XDocument model, string cname)
        {
            // If several variables share the C name, the first in document order wins.
            var variable = model.Descendants("variable").FirstOrDefault(v => (string)v.Attribute("cname") == cname);
            return variable == null ? null : (string)variable.Attribute("type");
        }

        /// <summary>
        /// Unlike TestWorkbook, text is stored in the cell itself with data type String, with no
        /// shared-string table. Any object is accepted: strings become text cells, everything else
        /// a plain value.
        /// </summary>
        public static void WriteWorkbook(string path, params (string Name, object[][] Rows)[] sheets)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var document = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                var workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new Workbook(new Sheets());
                uint sheetId = 1;
                foreach (var sheet in sheets)
                {
                    var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                    var data = new SheetData();
                    for (int r = 0; r < sheet.Rows.Length; r++)
                    {
                        // A skipped row does not shift later rows, because each row keeps the
                        // number r + 1 from its array index.
                        if (sheet.Rows[r] == null)
                        {
                            continue;
                        }
                        var row = new Row { RowIndex = (uint)(r + 1) };
                        for (int c = 0; c < sheet.Rows[r].Length; c++)
                        {
                            var value = sheet.Rows[r][c];
                            // Both null and "" leave the cell out, so "" marks a blank cell, as in
                            // the title row { "", "Tank" }.
                            if (value == null || value as string == "")
                            {
                                continue;
                            }
                            var cell = new Cell { CellReference = CellConversion.ExcelColumnFromNumber(c + 1) + (r + 1) };
                            if (value is string text)
                            {
                                cell.DataType = CellValues.String;
                                cell.CellValue = new CellValue(text);
                            }
                            else
                            {
                                // Non-strings are written in the invariant culture: 1e6 becomes
                                // "1000000" and 0.67 stays "0.67" on any locale.
                                cell.CellValue = new CellValue(Convert.ToString(value, CultureInfo.InvariantCulture));
                            }
                            row.Append(cell);
                        }
                        data.Append(row);
                    }
                    worksheetPart.Worksheet = new Worksheet(data);
                    workbookPart.Workbook.Sheets.Append(new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = sheetId++, Name = sheet.Name });
                }
                workbookPart.Workbook.Save();
            }
        }

        /// <summary>
        /// Only IOException is swallowed, so a locked file does not turn a passing test into a
        /// failure. The folder may then be left in the temp directory.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Copies files first, then recurses into subfolders. File.Copy without overwrite would
        /// throw on an existing target, which a fresh GUID folder does not have.
        /// </summary>
        private static void Copy(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
            }
            foreach (var dir in Directory.GetDirectories(source))
            {
                Copy(dir, Path.Combine(target, Path.GetFileName(dir)));
            }
        }
    }
}
