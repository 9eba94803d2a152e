using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Utl;

namespace Sumo.Support.Reporting
{
    /// <summary>
    /// One sheet of a report template, filled into new rows by Concretize. The template's cells
    /// say what goes where:
    /// - a row whose first cell is "#table Name" starts a block filled from the table Name, one
    ///   whose first cell is "#group Name" a block repeated for every table of the group Name;
    ///   "#end" closes the block;
    /// - "{Label}" in a cell's text is replaced by the label; inside a block "{Title}",
    ///   "{Info.key}" and "{Header.Key}" give the table's title, info value and column header;
    /// - a cell "[Key]" makes its row a data row, written once for each row of the block's table
    ///   with that column's value; "[Child.Key]" takes the rows of the child table Child instead;
    /// - a cell "[*]" in a data row (or "{*}" in another row) is spread to the right over the
    ///   table's ordered columns, giving their values (or headers);
    /// - a cell "[Image:Name]" anchors the image Name at that cell.
    /// Styles are kept; texts are written as inline strings, so no shared string table is needed.
    /// </summary>
    class ExcelTemplateSheet
    {
        private static readonly Regex TextField = new Regex(@"\{([^{}]+)\}");
        private static readonly Regex DataField = new Regex(@"^\[([^\[\]:]+)\]$");
        private static readonly Regex ImageField = new Regex(@"^\[Image:([^\[\]]+)\]$");

        public ExcelTemplate Template { get; private set; }

        public WorksheetPart OriginalSheet { get; private set; }

        public ExcelTemplateSheet(ExcelTemplate template, WorksheetPart sheet)
        {
            Template = template;
            OriginalSheet = sheet;
        }

        public ExcelConcretizedSheet Concretize(SheetFillingInfo info, uint firstRow)
        {
            var result = new ExcelConcretizedSheet(firstRow);
            SheetData data = OriginalSheet.Worksheet.GetFirstChild<SheetData>();
            List<Row> rows = data == null ? new List<Row>() : data.Elements<Row>().ToList();
            uint next = firstRow;
            uint? previous = null;
            for (int i = 0; i < rows.Count; i++)
            {
                // blank template rows between two rows stay blank
                if (previous != null)
                    next += rows[i].RowIndex.Value - previous.Value - 1;
                previous = rows[i].RowIndex.Value;
                string command = Text(rows[i].Elements<Cell>().FirstOrDefault()).Trim();
                if (command.StartsWith("#table ") || command.StartsWith("#group "))
                {
                    int end = i + 1;
                    while (end < rows.Count && Text(rows[end].Elements<Cell>().FirstOrDefault()).Trim() != "#end")
                        end++;
                    List<Row> block = rows.GetRange(i + 1, end - i - 1);
                    string name = command.Substring(7).Trim();
                    IEnumerable<string> tables = command.StartsWith("#table ")
                        ? new List<string> { name }
                        : (info.TableGroups.ContainsKey(name) ? info.TableGroups[name] : new List<string>());
                    foreach (string tableName in tables)
                    {
                        if (!info.Tables.ContainsKey(tableName))
                            continue;
                        uint? blockPrevious = null;
                        foreach (Row row in block)
                        {
                            if (blockPrevious != null)
                                next += row.RowIndex.Value - blockPrevious.Value - 1;
                            blockPrevious = row.RowIndex.Value;
                            next = WriteRow(result, row, info, info.Tables[tableName], next);
                        }
                    }
                    // the "#end" row is the last one the block takes
                    if (end < rows.Count)
                        previous = rows[end].RowIndex.Value;
                    i = end;
                }
                else
                {
                    next = WriteRow(result, rows[i], info, null, next);
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the rows one template row gives, from rowIndex on, and returns the next free row
        /// index.
        /// </summary>
        private uint WriteRow(ExcelConcretizedSheet result, Row template, SheetFillingInfo info, FillingTable table, uint rowIndex)
        {
            List<Cell> cells = template.Elements<Cell>().ToList();
            FillingTable source = DataSource(cells, table);
            if (source == null)
            {
                result.Rows.Add(FillRow(result, cells, info, table, null, null, rowIndex));
                return rowIndex + 1;
            }
            foreach (FillingRow fillingRow in source.Rows)
            {
                result.Rows.Add(FillRow(result, cells, info, table, source, fillingRow, rowIndex));
                rowIndex++;
            }
            return rowIndex;
        }

        /// <summary>
        /// The table whose rows a data row repeats over, or null when the row is no data row.
        /// </summary>
        private FillingTable DataSource(List<Cell> cells, FillingTable table)
        {
            if (table == null)
                return null;
            foreach (Cell cell in cells)
            {
                Match m = DataField.Match(Text(cell).Trim());
                if (!m.Success)
                    continue;
                string key = m.Groups[1].Value;
                int dot = key.IndexOf('.');
                if (dot < 0)
                    return table;
                string child = key.Substring(0, dot);
                return table.ChildTables.ContainsKey(child) ? table.ChildTables[child] : new FillingTable(child);
            }
            return null;
        }

        private Row FillRow(ExcelConcretizedSheet result, List<Cell> cells, SheetFillingInfo info, FillingTable table, FillingTable source, FillingRow fillingRow, uint rowIndex)
        {
            var row = new Row { RowIndex = rowIndex };
            foreach (Cell cell in cells)
            {
                int column = CellConversion.NumberFromExcelColumn(CellConversion.GetColumnFromCellReference(cell.CellReference.Value));
                string text = Text(cell).Trim();
                Match data = DataField.Match(text);
                Match image = ImageField.Match(text);
                if (image.Success)
                {
                    if (info.Images.ContainsKey(image.Groups[1].Value))
                        result.Images.Add(new KeyValuePair<Point, FillingImage>(new Point(column - 1, (int)rowIndex - 1), info.Images[image.Groups[1].Value]));
                    row.Append(NewCell(cell, column, rowIndex, null, CellValues.String));
                }
                else if (text == "{*}" && table != null)
                {
                    for (int i = 0; i < table.OrderedColumns.Count; i++)
                        row.Append(NewCell(cell, column + i, rowIndex, table.OrderedColumns[i].Header, CellValues.String));
                }
                else if (data.Success && fillingRow != null)
                {
                    string key = data.Groups[1].Value;
                    if (key == "*")
                    {
                        for (int i = 0; i < source.OrderedColumns.Count; i++)
                            row.Append(NewCell(cell, column + i, rowIndex, Value(fillingRow, source.OrderedColumns[i]), source.OrderedColumns[i].Type));
                    }
                    else
                    {
                        key = key.Substring(key.IndexOf('.') + 1);
                        FillingColumn fillingColumn = source.Columns.ContainsKey(key) ? source.Columns[key] : null;
                        var field = new Field(CellConversion.ExcelColumnFromNumber(column), source, fillingColumn);
                        row.Append(NewCell(cell, column, rowIndex, field.TCol == null ? null : Value(fillingRow, field.TCol), field.TCol == null ? CellValues.String : field.TCol.Type));
                    }
                }
                else if (cell.CellFormula != null || (cell.DataType == null && cell.CellValue != null))
                {
                    // numbers and formulas are copied as they are
                    var copy = (Cell)cell.CloneNode(true);
                    copy.CellReference = CellConversion.ExcelColumnFromNumber(column) + rowIndex;
                    row.Append(copy);
                }
                else
                {
                    string filled = TextField.Replace(Text(cell), m => Replacement(m.Groups[1].Value, info, table));
                    row.Append(NewCell(cell, column, rowIndex, filled, CellValues.String));
                }
            }
            return row;
        }

        private static string Value(FillingRow row, FillingColumn column)
        {
            return row.Cells.ContainsKey(column) ? row.Cells[column] : null;
        }

        private static string Replacement(string name, SheetFillingInfo info, FillingTable table)
        {
            if (table != null)
            {
                if (name == "Title")
                    return table.Title;
                if (name.StartsWith("Info."))
                    return table.Info.ContainsKey(name.Substring(5)) ? table.Info[name.Substring(5)] : "";
                if (name.StartsWith("Header."))
                    return table.Columns.ContainsKey(name.Substring(7)) ? table.Columns[name.Substring(7)].Header : "";
            }
            return info.Labels.ContainsKey(name) ? info.Labels[name] : "";
        }

        /// <summary>
        /// A cell in the style of template; a value of the Number type that parses is written as
        /// a number, any other as an inline string, and null leaves the cell empty.
        /// </summary>
        private static Cell NewCell(Cell template, int column, uint rowIndex, string value, CellValues type)
        {
            var cell = new Cell { CellReference = CellConversion.ExcelColumnFromNumber(column) + rowIndex };
            if (template.StyleIndex != null)
                cell.StyleIndex = template.StyleIndex.Value;
            if (string.IsNullOrEmpty(value))
                return cell;
            double number;
            if (type == CellValues.Number && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                cell.CellValue = new CellValue(number.ToString("R", CultureInfo.InvariantCulture));
            }
            else
            {
                cell.DataType = CellValues.InlineString;
                cell.InlineString = new InlineString(new Text(value) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve });
            }
            return cell;
        }

        private string Text(Cell cell)
        {
            if (cell == null)
                return "";
            if (cell.DataType != null && cell.DataType.Value == CellValues.InlineString)
                return cell.InlineString == null ? "" : cell.InlineString.InnerText;
            return Template.GetCellValue(cell) ?? "";
        }
    }
}
