/*
 * Turns a sheet's cells into SumoTable objects, given the sheet's name.
 */
namespace ProcessCodeReader
{
    using System.Collections.Generic;

    public interface IParseSourceCode
    {
        IEnumerable<SumoTable> Execute(IEnumerable<SumoCell> cells, string sheetName);
    }
}
