/*
 * Holds the rows and positioned images generated for one sheet region that begins at FirstRow.
 */
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Drawing;

namespace Sumo.Support.Reporting
{
    class ExcelConcretizedSheet
    {
        public List<Row> Rows { get; private set; }
        public uint FirstRow { get; private set; }
        public List<KeyValuePair<Point, FillingImage>> Images { get; private set; }
        public ExcelConcretizedSheet(uint firstrow)
        {
            Rows = new List<Row>();
            FirstRow = firstrow;
            Images = new List<KeyValuePair<Point,FillingImage>>();
        }

        public uint GetLastRow()
        {
            // Uses the last row in list order, not the highest index. With no rows it returns
            // FirstRow - 1, for example 4 when FirstRow is 5; a FirstRow of 0 wraps to
            // uint.MaxValue.
            if (Rows.Count > 0)
                return Rows.Last().RowIndex;
            return FirstRow - 1;
        }
    }
}
