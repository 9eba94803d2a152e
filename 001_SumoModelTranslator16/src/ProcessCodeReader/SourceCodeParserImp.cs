/*
 * Turns a flat list of spreadsheet cells into tables of code lines. Cells are first bucketed by
 * header rows, which are rows holding a table-key column name. The row just above each header and
 * every row before the first header go into a shared invalid group that supplies table titles.
 * Each table has its columns cut at the first gap, gets $name, $type, $info and $adv header
 * properties, and has its body rows turned into SumoCode property bags, then trimmed by table
 * type. Finally, tables on the Code and Parameters sheets are checked for blank and duplicate
 * names.
 */
namespace ProcessCodeReader
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Constants;
    using Utl;

    internal static class SourceCodeParserImp
    {
        /// <summary>
        /// Dictionary key for cells that belong to no table body: rows before the first header row
        /// and each row directly above a header row.
        /// </summary>
        internal const int InvalidKey = -1;
        public const string AdvancedMarker = "Advanced";

        /// <summary>
        /// Matches a bracketed word such as "[i]". Array tables keep rows up to the last Rule cell
        /// containing one.
        /// </summary>
        private static Regex RegexArrayRule = new Regex(@"\[\w+\]", RegexOptions.Compiled);

        /// <summary>
        /// A cell whose value, after TrimIfOperator, is in this set makes its row a header row. The
        /// same set decides which columns IsEmptyKey inspects.
        /// </summary>
        private static HashSet<string> TableKeys = 
            new HashSet<string>() { 
                "j", "Operator", "Condition", "Inputs", "Human", "Unit component", "Symbol", ColumnName.English, ColumnName.VariableType
            };

        /// <summary>
        /// Header-row column names whose column carries the table name in the title row above.
        /// </summary>
        private static HashSet<string> NameColumns = new HashSet<string>() { "Name", "Outputs", "Unit name", "Label" };

        private static HashSet<string> PreProcessedColumns = new HashSet<string>() { "Symbol", "Expression", "Default", "Rule" };

        /// <summary>
        /// Parses the SUMO source code to table structure.
        /// </summary>
        /// <param name="cells">The cells.</param>
        /// <exception cref="GUIFriendlyException">Table header is not defined.</exception>
        internal static IEnumerable<SumoTable> Parse(this IEnumerable<SumoCell> cells, 
                                                    IPreProcess preProcessor, 
                                                    string sheetName)
        {
            // Only the first cell reading exactly "Advanced" counts. Tables whose header row is on
            // or below its row are flagged by SetAdvanced.
            var advancedCell = cells.FirstOrDefault(c => c.Value == SourceCodeParserImp.AdvancedMarker);

            var tables = new List<SumoTable>();
            var allTableCells = cells.GetCellsGroupByTables();

            // Taken out before the loop so title rows are not built into a table of their own. The
            // same list serves every table and is filtered by each table's column span.
            var invalidCells = allTableCells[InvalidKey];
            allTableCells.Remove(InvalidKey);

            foreach (var o in allTableCells.Keys)
            {
                var table = new SumoTable();

                // Item1 holds the table's cells and Item2 the invalid cells, both limited to the
                // table's column span.
                var header = TrimTableColumns(allTableCells[o], invalidCells);

                TableHeaderFrom(table, o, header.Item1, header.Item2);

                table.SetAdvanced(o, advancedCell);
                
                // Must follow TableHeaderFrom, because TrimTableRows picks its trimming rule from
                // the $type property set there.
                table.SetCodeLines(table.TrimTableRows(o, header.Item1.ToTableCodeLines(preProcessor)));

                tables.Add(table);
            }

            // Any other sheet name skips validation entirely.
            if (sheetName == Constants.Reader.CodeSheet)
            {
                ValidateCode(tables);
            }
            else if (sheetName == Constants.Reader.Parameters)
            {
                ValidateParameters(tables);
            }

            return tables;
        }

        private static void ValidateEmptyTableHeaders(List<SumoTable> tables)
        {
            // TableHeaderFrom can return without setting $name, when there is no title row or the
            // header row has no name column.
            if (tables.Any(t => string.IsNullOrWhiteSpace(t.Header.GetProperty("$name"))))
            {
                throw new GUIFriendlyException(Messages.InvalidTableHeader,
                    "@ERROR_SMT_EMPTYTABLENAME", ExceptionSource.ProcessCode);
            }
        }
        
        private static void ValidateCode(List<SumoTable> tables)
        {
            ValidateEmptyTableHeaders(tables);

            // Only tables with a non-empty $type take part, so untyped tables may share a name.
            // Example: two "Array" tables named "Pumps" plus an untyped "Pumps" report one
            // duplicate, "Pumps".
            var duplicatedTables =
                tables.Select(t => new
                                       {
                                           Type = t.Header.GetProperty("$type"),
                                           Name = t.Header.GetProperty("$name")
                                       })
                    .Where(a => !string.IsNullOrEmpty(a.Type))
                    .Select(th => th.Name)
                    .GroupBy(x => x)
                    .Where(group => group.Count() > 1)
                    .Select(group => group.Key)
                    .ToList();

            if (duplicatedTables.Count > 0)
            {
                throw new GUIFriendlyException(Messages.DuplicateTableHeaderError,
                                               "@ERROR_SMT_DUPLICATETABLEHEADERS", ExceptionSource.ProcessCode)
                          {
                              Data =
                                  {
                                      { ExDataKey.Count, duplicatedTables.Count() },
                                      { ExDataKey.Items, string.Join(", ", duplicatedTables) }
                                  }
                          };
            }
        }

        private static void ValidateParameters(List<SumoTable> tables)
        {
            ValidateEmptyTableHeaders(tables);

            // Unlike the Code sheet, every table counts here, whatever its $type.
            var grouped = tables.Select(t => t.Header.GetProperty("$name")).ToList()
                .GroupBy(tn => tn)
                .Select(g => new { Name = g.Key, Count = g.Count() });

            if (grouped.Any(d => d.Count > 1))
            {
                throw new GUIFriendlyException(Messages.DuplicateTableHeaderError,
                    "@ERROR_SMT_DUPLICATETABLEHEADERS", ExceptionSource.ProcessCode)
                {
                    Data =
                        {
                            { ExDataKey.Count, grouped.Count(d => d.Count > 1) },
                            { ExDataKey.Items, string.Join(", ", grouped.Where(d => d.Count > 1).Select(d => d.Name)) }
                        }
                };
            }
        }

        /// <summary>
        /// Converts every cell group, including the invalid-key group, with no column trimming, row
        /// trimming or header properties. Each group's first row serves as its column headers.
        /// </summary>
        internal static IEnumerable<SumoCode> ToCodeLines(this IEnumerable<SumoCell> cells, IPreProcess preProcessor)
        {
            var codeLines = new List<SumoCode>();
            var allTableCells = cells.GetCellsGroupByTables();
            foreach (var o in allTableCells.Keys)
            {
                codeLines.AddRange(allTableCells[o].ToTableCodeLines(preProcessor));
            }

            return codeLines;
        }

        private static void SetAdvanced(this SumoTable table, int headerRow, SumoCell advancedCell)
        {
            // Example: with the marker on row 40, a header on row 45 gets $adv=1 and one on row 30
            // does not. Without a marker, nothing is flagged.
            if ((advancedCell == null) || (headerRow < advancedCell.Row))
            {
                return;
            }

            table.Header.SetProperty("$adv", "1");
        }

        private static Tuple<List<SumoCell>, List<SumoCell>> TrimTableColumns(IList<SumoCell> tableCells, 
                                                                          IList<SumoCell> invalidCells)
        {
            var headerCells = GetColumnHeaderCells(tableCells).ToList();
            // Columns left of this cell are dropped, so the table starts at its first table-key
            // column.
            var firstColumnCell = headerCells.First(c => TableKeys.Contains(c.Value.TrimIfOperator()));

            var columnHeaderNumbers = headerCells.Where(c => c.Col >= firstColumnCell.Col).Select(c => c.Col).ToList();
            var maxSourceColumn = headerCells.Max(c => c.Col);
            var allNumbers = Enumerable.Range(1, maxSourceColumn).ToList();
            // The first column number after the start column that has no header cell ends the
            // table. Example: header cells in columns 2, 3, 4 and 6, starting at 2, give gap 5, so
            // column 6 is dropped.
            var gapColumn = allNumbers.Except(columnHeaderNumbers).Where(col => col > firstColumnCell.Col).FirstOrDefault();

            // 0 cannot be a real column because the range starts at 1, so it means no gap was
            // found and the span runs through the last header column.
            if (gapColumn == default(int))
            {
                gapColumn = columnHeaderNumbers.Last() + 1;
            }

            // The invalid cells get the same span, so title cells outside the table's columns are
            // ignored by TableHeaderFrom.
            return Tuple.Create(
                tableCells.Where(c => ((c.Col >= firstColumnCell.Col) && (c.Col < gapColumn))).ToList(),
                invalidCells.Where(c => ((c.Col >= firstColumnCell.Col) && (c.Col < gapColumn))).ToList());
        }

        private static string TrimIfOperator(this string source)
        {
            // Lets numbered headers such as "Operator 2" match the "Operator" key.
            return source.StartsWith(ColumnName.IfBlockOperator) ? 
                    ColumnName.IfBlockOperator : source;
        }

        private static IEnumerable<SumoCode> TrimTableRows(this SumoTable table, int columnHeaderRow, 
                                                           IEnumerable<SumoCode> codeLines)
        {
            // Empty tables yield no lines and skip the type-specific trimming below.
            if (CheckEmptyTable(columnHeaderRow, codeLines))
            {
                return Empty<SumoCode>.Elements;
            }
            
            switch(table.Header.GetProperty("$type"))
            {
                case TableType.Array:
                    return codeLines.TrimArrayRows();
               
                case TableType.CppCode:
                    return codeLines.TrimCppRows();

                default:
                    // Stops at the first line whose key columns are all empty, then at the first
                    // skipped row number.
                    return codeLines.
                        TakeWhile(cl => !cl.IsEmptyKey()).
                        TakeContinuousRows();
            }
        }

        private static bool CheckEmptyTable(int columnHeaderRow, IEnumerable<SumoCode> codeLines)
        {
            var emptyTableCheck = codeLines.FirstOrDefault();
            if (emptyTableCheck == null)
            {
                return true;
            }

            // Example: a header on row 10 whose first body line is on row 12 means row 11 is
            // blank, so the table counts as empty.
            return ((int.Parse(emptyTableCheck.GetProperty(Constants.Reader.RowNumber)) != (columnHeaderRow + 1)));
        }

        private static bool IsEmptyKey(this SumoCode codeLine)
        {
            // A line with no key-column properties at all also counts as empty, because All over
            // nothing is true.
            return codeLine.PropertyNames.Where(pn => TableKeys.Contains(pn.TrimIfOperator())).
                   All(key => string.IsNullOrEmpty(codeLine.GetProperty(key)));
        }

        /// <summary>
        /// Keeps lines while their $row values rise by exactly one. Rows with no cells never become
        /// lines, so a blank row shows up as a jump. Example: rows 5, 6, 8 keep 5 and 6.
        /// </summary>
        private static IEnumerable<SumoCode> TakeContinuousRows(this IEnumerable<SumoCode> codeLines)
        {
            if (!codeLines.Any())
            {
                return codeLines;
            }

            var result = new List<SumoCode>();
            // Starting one below the first row lets the first line pass the check.
            var currentRow = int.Parse(codeLines.First().GetProperty(Constants.Reader.RowNumber)) - 1;
            foreach (var codeLine in codeLines)
            {
                var codeLineRow = int.Parse(codeLine.GetProperty(Constants.Reader.RowNumber));
                if (codeLineRow != (currentRow + 1))
                {
                    break;
                }

                currentRow = codeLineRow;
                result.Add(codeLine);
            }

            return result;
        }

        /// <summary>
        /// Drops trailing lines up to the last one whose Rule cell holds a bracketed word.
        /// Everything before it stays, gaps and blank-key rows included. A missing Rule property
        /// counts as no match.
        /// </summary>
        private static IEnumerable<SumoCode> TrimArrayRows(this IEnumerable<SumoCode> codeLines)
        {
            if (!codeLines.Any())
            {
                return codeLines;
            }

            return
                codeLines.Reverse().
                    SkipWhile(
                        cl => !RegexArrayRule.IsMatch(cl.GetProperty(Constants.ColumnName.Rule) ?? "")).
                    Reverse();
        }

        private static IEnumerable<SumoCode> TrimCppRows(this IEnumerable<SumoCode> codeLines)
        {
            var headCheck = codeLines.FirstOrDefault();
            if (headCheck == null)
            {
                return Empty<SumoCode>.Elements;
            }

            // Only the first line is checked. ToSumoCode gives each line a property for every
            // header column, so this tests whether the table has an Expression column.
            if (!headCheck.PropertyNames.Contains(Constants.ColumnName.Expression))
            {
                throw new GUIFriendlyException(@"C++ table should have Expression column",
                                               "@ERROR_SMT_CPPEXPRESSIONMISSING",
                                               ExceptionSource.ProcessCode)
                          {
                              Data =
                                  {
                                      {ExDataKey.Row, headCheck.GetProperty(Constants.Reader.RowNumber)}
                                  }
                          };
            }

            // The body ends at the first empty Expression cell or at the first row gap.
            return codeLines.
                TakeWhile(cl => !string.IsNullOrEmpty(cl.GetProperty(Constants.ColumnName.Expression))).
                TakeContinuousRows();
        }

        private static void TableHeaderFrom(this SumoTable table, int columnHeaderRow, 
                                            IList<SumoCell> tableCells, IList<SumoCell> invalidCells)
        {
            // The title row is the row directly above the header row, already limited to the
            // table's columns.
            var headRowInvalidCells = invalidCells.Where(cell => cell.Row == (columnHeaderRow - 1)).ToList();
            if (!headRowInvalidCells.Any())
            {
                return;
            }

            var headRowCells = tableCells.Where(cell => cell.Row == columnHeaderRow).ToList();
            // This column locates the table name in the title row.
            var nameColumnCell = headRowCells.FirstOrDefault(cell => NameColumns.Contains(cell.Value));
            if (nameColumnCell == null)
            {
                return;
            }

            var nameHeaderCell = headRowInvalidCells.FirstOrDefault(cell => cell.Col == nameColumnCell.Col);
            // A title row with no cell in the name column is an error rather than an unnamed
            // table.
            if (nameHeaderCell == null)
            {
                throw new GUIFriendlyException(Messages.NameError, "@ERROR_SMT_NAMEERROR",
                                               ExceptionSource.ProcessCode)
                          {
                              Data =
                                  {
                                      { ExDataKey.Row, nameColumnCell.Row.ToString() },
                                      { ExDataKey.Column, nameColumnCell.Col.ToString() }
                                  }
                          };
            }

            table.Header.SetProperty("$name", nameHeaderCell.Value);

            // The first title cell, in list order, to the right of the name cell becomes $info,
            // and the first to its left becomes $type. Example: "Array", "Pumps", "feed" in
            // columns 2, 3, 4 with Name in column 3 give $type Array, $name Pumps and $info feed.
            var infoHeadCell = headRowInvalidCells.FirstOrDefault(cell => cell.Col > nameHeaderCell.Col);
            if (infoHeadCell != null)
            {
                table.Header.SetProperty("$info", infoHeadCell.Value);
            }

            var typeHeadCell = headRowInvalidCells.FirstOrDefault(cell => cell.Col < nameHeaderCell.Col);
            if (typeHeadCell != null)
            {
                table.Header.SetProperty("$type", typeHeadCell.Value);
            }
        }

        /// <summary>
        /// Produces one SumoCode per non-header row, in first-seen row order. A row without any
        /// cell produces no line.
        /// </summary>
        private static IEnumerable<SumoCode> ToTableCodeLines(this IList<SumoCell> tableCells, IPreProcess preProcessor)
        {
            if (!tableCells.Any())
            {
                return Empty<SumoCode>.Elements;
            }

            var columnHeaderCells = GetColumnHeaderCells(tableCells);
            // Except uses reference equality here, because SumoCell does not override Equals, so
            // exactly the header cell instances are removed.
            return tableCells.Except(columnHeaderCells).GroupBy(cell => cell.Row).Select(
                (lineGroups) => lineGroups.ToSumoCode(lineGroups.Key, columnHeaderCells, preProcessor));
        }

        private static IEnumerable<SumoCell> GetColumnHeaderCells(IEnumerable<SumoCell> tableCells)
        {
            // The header row is taken from the first cell, so the list must begin with header-row
            // cells.
            var columnHeaderRow = tableCells.First().Row;
            return tableCells.Where(cell => cell.Row == columnHeaderRow);
        }

        /// <summary>
        /// Each header cell becomes one property named by its text, so every line carries every
        /// column. A missing body cell gives "", and a repeated header name keeps the later
        /// column's value.
        /// </summary>
        private static SumoCode ToSumoCode(this IEnumerable<SumoCell> lineCells, int row, 
                                           IEnumerable<SumoCell> columnHeaderCells, 
                                           IPreProcess preProcessor)
        {
            var code = new SumoCode();
            code.SetProperty(Constants.Reader.RowNumber, row.ToString());

            foreach (var hc in columnHeaderCells)
            {
                var lineCell = lineCells.FirstOrDefault(lc => lc.Col == hc.Col);

                CheckWhiteSpace(lineCell);
                CheckWhiteSpace(hc);

                code.SetProperty(hc.Value, lineCell == null ? "" : lineCell.Value);
            }

            return code;
        }

        private static bool NeedColumnPreProcess(string columnName)
        {
            return false;
        }

        /// <summary>
        /// Throws for a cell with no non-whitespace character. An empty value counts too, since it
        /// has no characters at all, while a missing (null) cell passes.
        /// </summary>
        private static void CheckWhiteSpace(SumoCell source)
        {
            if (source == null)
            {
                return;
            }

            if (source.Value.ToCharArray().Any(c => !char.IsWhiteSpace(c)))
            {
                return;
            }

            throw new GUIFriendlyException("Cell containing only white space", "@ERROR_SMT_WHITESPACECELL",
                                           ExceptionSource.Sumo)
                      {Data = {{ExDataKey.Column, source.Col}, {ExDataKey.Row, source.Row}}};
        }

        internal static Dictionary<int, IList<SumoCell>> GetCellsGroupByTables(this IEnumerable<SumoCell> cells)
        {
            // Header rows come out in first-seen order. ToKey relies on them being ascending,
            // which holds when cells are sorted by row.
            var valuableRow = cells.GetKeyCells().Select(cell => cell.Row).Distinct().ToList();
            var result = 
                valuableRow.ToDictionary(k => k, v => (IList<SumoCell>)new List<SumoCell>());

            // Added even when no header exists, so callers can always index InvalidKey.
            result[InvalidKey] = new List<SumoCell>();
            foreach (var sourceCell in cells)
            {
                result[ToKey(sourceCell.Row, valuableRow)].Add(sourceCell);
            }

            return result;
        }

        internal static IEnumerable<SumoCell> GetKeyCells(this IEnumerable<SumoCell> cells)
        {
            return cells.Where(cell => TableKeys.Contains(cell.Value.TrimIfOperator()));
        }

        /// <summary>
        /// Maps a row to the header row of the table containing it. Example with header rows 3, 10
        /// and 20: row 2 gives -1, row 5 gives 3, row 9 gives -1 as the title row of the table at
        /// 10, and row 25 gives 20.
        /// </summary>
        internal static int ToKey(int sourceValue, IList<int> keyValues)
        {
            if (!keyValues.Any() || sourceValue < keyValues.First())
            {
                return InvalidKey;
            }

            for (int index = 0; index < (keyValues.Count - 1); index++)
            {
                // This is checked before the range test, so the row right above a header is never
                // absorbed into the previous table. When two header rows are adjacent, the upper
                // one itself maps to -1.
                if (sourceValue == (keyValues[index + 1] - 1))
                {
                    return InvalidKey;
                }

                if (sourceValue >= keyValues[index] && sourceValue < keyValues[index + 1])
                {
                    return keyValues[index];
                }
            }

            // Rows past the last header row all fall into the last table with no end limit.
            // TrimTableRows cuts them later.
            return keyValues.Last();
        }
    }
}
