/*
 * Exposes the parser's internal grouping, key and code-line helpers through ITestSourceCodeParser.
 * Each call forwards its arguments unchanged, except GetCodeLines, which always supplies a new
 * DefaultPreProcessor.
 */
namespace ProcessCodeReader
{
    using System.Collections.Generic;

    public class TestSourceCodeParser : ITestSourceCodeParser
    {
        public IEnumerable<SumoCode> GetCodeLines(IEnumerable<SumoCell> cells)
        {
            return cells.ToCodeLines(new DefaultPreProcessor());
        }

        public Dictionary<int, IList<SumoCell>> GetTableCells(IEnumerable<SumoCell> cells)
        {
            return cells.GetCellsGroupByTables();
        }

        public IEnumerable<SumoCell> GetKeyCells(IEnumerable<SumoCell> cells)
        {
            return SourceCodeParserImp.GetKeyCells(cells);
        }

        public int ToKey(int row, IList<int> keyRows)
        {
            return SourceCodeParserImp.ToKey(row, keyRows);
        }
    }
}
