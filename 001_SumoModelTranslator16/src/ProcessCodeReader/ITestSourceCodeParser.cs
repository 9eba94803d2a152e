/*
 * Exposes separate parsing steps: code lines from cells, cells grouped under an integer key, key
 * cells, and the mapping of a row to a key.
 */
namespace ProcessCodeReader
{
    using System.Collections.Generic;

    public interface ITestSourceCodeParser
    {
        IEnumerable<SumoCode> GetCodeLines(IEnumerable<SumoCell> cells);

        Dictionary<int, IList<SumoCell>> GetTableCells(IEnumerable<SumoCell> cells);

        IEnumerable<SumoCell> GetKeyCells(IEnumerable<SumoCell> cells);

        int ToKey(int row, IList<int> keyRows);
    }
}
