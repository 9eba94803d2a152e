/*
 * Checks how CellConversion splits a cell reference into row number and column letters. It also
 * checks the two-way mapping between column letters and one-based numbers: 28 is AB, 26 is Z,
 * lowercase letters are accepted and 0 gives an empty string.
 */
using Utl;
using Xunit;

namespace Sumo.Tests.Translator
{
    public class CellConversionTests
    {
        [Fact]
        public void CellReferenceSplitsIntoColumnAndRowAndColumnsRoundTrip()
        {
            Assert.Equal(12, CellConversion.GetRowFromCellReference("AB12"));
            Assert.Equal("AB", CellConversion.GetColumnFromCellReference("AB12"));
            Assert.Equal("AB", CellConversion.ExcelColumnFromNumber(28));
            Assert.Equal("Z", CellConversion.ExcelColumnFromNumber(26));
            Assert.Equal(28, CellConversion.NumberFromExcelColumn("ab"));
            Assert.Equal("", CellConversion.ExcelColumnFromNumber(0));
        }
    }
}
