/*
 * Pairs a column name with the FillingTable it belongs to and the FillingColumn stored as TCol.
 */
namespace Sumo.Support.Reporting
{
    class Field
    {
        public string Column { get; private set; }
        public FillingTable Template { get; private set; }
        public FillingColumn TCol { get; private set; }

        public Field(string column, FillingTable table, FillingColumn tcol)
        {
            Column = column;
            Template = table;
            TCol = tcol;
        }
    }
}
