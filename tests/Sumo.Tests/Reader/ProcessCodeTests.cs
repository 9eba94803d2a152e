/*
 * Checks that ProcessCode reads workbook sheets into tables, whose title rows become $ tags on the
 * header and whose code lines carry the sheet row number. It also checks queries that pick tables
 * by those tags, caching of parsed workbooks per file, sheets that are exempt from reading, and
 * the GUIFriendlyException raised for badly formed tables. The shared ParameterRows sheet holds
 * two tables so that the queries have something to tell apart. ReadFails writes a one-sheet
 * workbook, expects the read to throw, checks that the file path is attached, and deletes the file
 * in every case.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProcessCodeReader;
using Utl;
using Xunit;
using static Sumo.Tests.Reader.TestWorkbook;

namespace Sumo.Tests.Reader
{
    public class ProcessCodeTests
    {
        /// <summary>
        /// Two parameter tables: a typed one with a description, and an untyped one below the
        /// "Advanced" marker; the rows after a gap do not belong to the first table.
        /// </summary>
        private static readonly string[][] ParameterRows =
        {
            new string[] { },
            new[] { "Kinetic", "Rates", "Codelocation(LoadBlock,setvalues)" },
            new[] { "Symbol", "Name", "Value", "Unit" },
            new[] { "mu", "Max growth", "6.000", "1/d" },
            new[] { "b", "Decay", "0.62", "1/d" },
            new string[] { },
            new[] { "Advanced" },
            new[] { null, "Stoichiometry" },
            new[] { "Symbol", "Name", "Value" },
            new[] { "Y", "Yield", "0.67" },
        };

        [Fact]
        public void WorkbookIsReadIntoTablesWithTitleTagsAndRowNumbers()
        {
            var path = Write(Sheet("Parameters", ParameterRows));
            try
            {
                var source = new ProcessCode(new SmtLogger()).GetSourceCode(path);

                var tables = source.GetTablesOf("Parameters");
                Assert.Equal(2, tables.Count);
                // The title row's first cell becomes $type, its second $name, and its third $info.
                Assert.Equal("Rates", tables[0].Header.GetProperty("$name"));
                Assert.Equal("Kinetic", tables[0].Header.GetProperty("$type"));
                Assert.Equal("Codelocation(LoadBlock,setvalues)", tables[0].Header.GetProperty("$info"));
                // $adv is absent on the first table and is "1" on the table after the "Advanced"
                // marker.
                Assert.Null(tables[0].Header.GetProperty("$adv"));
                Assert.Equal("Stoichiometry", tables[1].Header.GetProperty("$name"));
                Assert.Null(tables[1].Header.GetProperty("$type"));
                Assert.Equal("1", tables[1].Header.GetProperty("$adv"));

                var lines = source.GetCode("Parameters");
                Assert.Equal(new[] { "mu", "b", "Y" }, lines.Select(l => l.GetProperty("Symbol")));
                Assert.Equal(new[] { "4", "5", "10" }, lines.Select(l => l.GetProperty("$row")));
                // The cell text "6.000" comes back as "6".
                Assert.Equal("6", lines[0].GetProperty("Value"));
                Assert.Equal("1/d", lines[0].GetProperty("Unit"));
                // GetCode returns lines without the header's tags, unlike GetTaggedCode below,
                // which copies $name, $type and $info onto each line.
                Assert.Null(lines[0].GetProperty("$name"));
                Assert.Empty(source.GetCode("Code"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void TaggedFilteredAndGroupedQueriesSelectTablesByHeader()
        {
            var path = Write(Sheet("Parameters", ParameterRows));
            try
            {
                var source = new ProcessCode(new SmtLogger()).GetSourceCode(path);
                var filter = new CodeQueryFilter();
                filter.SetProperty("$type", "Kinetic");

                var tagged = source.GetTaggedCode("Parameters", filter);
                Assert.IsType<List<SumoCode>>(tagged);
                Assert.Equal(new[] { "mu", "b" }, tagged.Select(l => l.GetProperty("Symbol")));
                Assert.All(tagged, l => Assert.Equal("Rates", l.GetProperty("$name")));
                Assert.All(tagged, l => Assert.Equal("Kinetic", l.GetProperty("$type")));
                Assert.All(tagged, l => Assert.Equal("Codelocation(LoadBlock,setvalues)", l.GetProperty("$info")));

                // NotEqual turns the filter around, so only tables whose $type is not "Kinetic"
                // are returned, here the advanced table alone.
                var notKinetic = source.GetTaggedCode<SumoCode>("Parameters", filter, SourceCodeExtension.NotEqual);
                var advanced = Assert.Single(notKinetic);
                Assert.Equal("Y", advanced.GetProperty("Symbol"));
                Assert.Equal("1", advanced.GetProperty("$adv"));

                // A null filter value matches the tables without the tag.
                filter.SetProperty("$type", null);
                // GetFilteredCode returns the lines without the header's tags, so $name is null on
                // the matching line.
                var untyped = Assert.Single(source.GetFilteredCode("Parameters", filter));
                Assert.Equal("Y", untyped.GetProperty("Symbol"));
                Assert.Null(untyped.GetProperty("$name"));

                // An empty filter lets both tables through, and their lines are grouped by $name
                // in sheet order.
                var grouped = source.GetGroupedCode("Parameters", "$name", new CodeQueryFilter());
                Assert.Equal(new[] { "Rates", "Stoichiometry" }, grouped.GroupNames);
                Assert.Equal(new[] { "mu", "b" }, grouped.GetRange("Rates").Select(l => l.GetProperty("Symbol")));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void WorkbooksAreCachedPerFileAndExemptSheetsAreNotRead()
        {
            var translationRows = new[]
            {
                new[] { null, "Texts" },
                new[] { "Symbol", "Name", "English" },
                new[] { "mu", "Rate", "Growth rate" },
            };
            var path = Write(Sheet("Parameters", ParameterRows), Sheet("Translation", translationRows));
            try
            {
                var processCode = new ProcessCode(new SmtLogger());
                // Peek only looks in the cache, so it returns null before the first read and never
                // reads the file.
                Assert.Null(processCode.PeekSourceCode(path));
                var source = processCode.GetSourceCode(path);
                Assert.Same(source, processCode.PeekSourceCode(path));
                Assert.Same(source, processCode.GetSourceCode(path));
                // Translation is exempt by default, so its rows are not read even though the sheet
                // exists.
                Assert.Contains("Translation", processCode.GetSheetExempts());
                Assert.Empty(source.GetCode("Translation"));

                processCode.SetSheetExempts(new string[0]);
                // Both steps are needed to read the sheet: clearing the exemptions alone would
                // still return the cached workbook that skipped Translation.
                processCode.RemoveSourceCode(path);
                Assert.Null(processCode.PeekSourceCode(path));
                var reread = processCode.GetSourceCode(path);
                Assert.NotSame(source, reread);
                Assert.Equal("Growth rate", Assert.Single(reread.GetCode("Translation")).GetProperty("English"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void CellHoldingOnlyWhiteSpaceFails()
        {
            var ex = ReadFails(Sheet("Species",
                new[] { "Symbol", "ASCII" },
                new[] { "S_O", "   " }));
            // Row and column count from 1, so (2, 2) is the cell holding only spaces under the
            // "ASCII" header.
            Assert.Equal("Cell containing only white space", ex.Message);
            Assert.Equal("@ERROR_SMT_WHITESPACECELL", ex.LangEntry);
            Assert.Equal(2, ex.Data[ExDataKey.Row]);
            Assert.Equal(2, ex.Data[ExDataKey.Column]);
            Assert.Equal("Species", ex.Data[ExDataKey.Sheet]);
        }

        [Fact]
        public void DuplicateTableNameOnCodeSheetFails()
        {
            var ex = ReadFails(Sheet("Code",
                new[] { "C++ Code", "Block", "Codelocation(LoadBlock,setvalues)" },
                new[] { "Symbol", "Name", "Expression" },
                new[] { "x", "X", "1" },
                new string[] { },
                new[] { "C++ Code", "Block" },
                new[] { "Symbol", "Name", "Expression" },
                new[] { "y", "Y", "2" }));
            Assert.Equal("Duplicate table names on the sheet.", ex.Message);
            Assert.Equal("@ERROR_SMT_DUPLICATETABLEHEADERS", ex.LangEntry);
            // Items holds the repeated table name "Block".
            Assert.Equal("Block", ex.Data[ExDataKey.Items]);
        }

        [Fact]
        public void TableWithoutTitleOnParameterSheetFails()
        {
            var ex = ReadFails(Sheet("Parameters",
                new[] { "Symbol", "Name", "Value" },
                new[] { "mu", "Rate", "6" }));
            Assert.Equal("Table header is not defined: a table has no name.", ex.Message);
            // On a parameter sheet a table needs a title row above its header row.
            Assert.Equal("@ERROR_SMT_EMPTYTABLENAME", ex.LangEntry);
        }

        [Fact]
        public void TitleRowWithoutNameAboveNameColumnFails()
        {
            var ex = ReadFails(Sheet("Parameters",
                new[] { "Kinetic", null, "Codelocation(LoadBlock,setvalues)" },
                new[] { "Symbol", "Name", "Value" },
                new[] { "mu", "Rate", "6" }));
            Assert.Equal("Table name is missing: the title row has no cell above the name column.", ex.Message);
            Assert.Equal("@ERROR_SMT_NAMEERROR", ex.LangEntry);
            // The Column entry here is the string "2", while the whitespace test gets the number
            // 2.
            Assert.Equal("2", ex.Data[ExDataKey.Column]);
        }

        /// <summary>
        /// Deletes the workbook even when the expected exception is not thrown, so a failing test
        /// leaves no file behind.
        /// </summary>
        private static GUIFriendlyException ReadFails(System.Tuple<string, string[][]> sheet)
        {
            var path = Write(sheet);
            try
            {
                var ex = Assert.Throws<GUIFriendlyException>(() => new ProcessCode(new SmtLogger()).GetSourceCode(path));
                Assert.Equal(path, ex.Data[ExDataKey.File]);
                return ex;
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
