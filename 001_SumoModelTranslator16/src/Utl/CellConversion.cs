/*
 * Splits Excel-style cell references into letters and row, and converts between column letters and
 * 1-based column numbers in bijective base 26.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utl
{
    public static class CellConversion
    {
        public const int AsciiA = 65;
        public const int AlphabetCharCount = 26;
        public const int ExcelIndexBase = 1;

        public static int GetRowFromCellReference(string cellReference)
        {
            int row = -1;
            int index = cellReference.FirstNumberIndex();
            // Parses the text after the first digit's position, e.g. B12 gives 12; with no digit
            // the index is -1 and Substring throws, and a non-numeric tail yields 0.
            int.TryParse(cellReference.Substring(index, cellReference.Length - index), out row);
            
            return row;
        }

        public static string GetColumnFromCellReference(string cellReference)
        {
            return cellReference.Substring(0, cellReference.FirstNumberIndex());
        }

        public static string ExcelColumnFromNumber(int column)
        {
            Stack<char> colChars = new Stack<char>(10);
            
            while (column > 0)
            {
                // Subtracting one first makes 26 map to Z without a carry: 28 gives B, then
                // (28-2)/26 = 1 gives A, and the stack yields AB; zero or less gives an empty
                // string.
                int curr = (column - 1) % AlphabetCharCount;
                colChars.Push((char)(curr + AsciiA));
                column = (column - (curr + 1)) / AlphabetCharCount;
            }

            return new string(colChars.ToArray());
        }

        public static int NumberFromExcelColumn(string column)
        {
            int retVal = 0;
            for (int i = column.Length - 1; i >= 0; i--)
            {
                int curr = char.ToUpper(column[i]) - AsciiA + 1;
                // Weights each letter by a power of 26 counted from the right: AB is 1*26 + 2 =
                // 28; lowercase is accepted.
                retVal += curr * (int)Math.Pow(AlphabetCharCount, column.Length - (i + 1));
            }
            return retVal;
        }
    }
}
