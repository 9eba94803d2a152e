/*
 * Holds one array element default found while reading parameter rows: its source symbol for
 * warnings, base array symbol, index and value.
 */
namespace Sumo.Translation
{
    class ArrayElementProxy
    {
        public string OriginalSymbol
        {
            get;
            set;
        }

        public string Symbol
        {
            get;
            set;
        }

        public int Index
        {
            get;
            set;
        }

        public string Value
        {
            get;
            set;
        }
    }
}
