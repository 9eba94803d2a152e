/*
 * Holds constant names that the reader shares. These include the sheet names the parser checks to
 * choose validation, the "$" prefix used by internal properties such as $row, $name and $type, and
 * the table type strings compared with a table's $type title cell.
 */
namespace ProcessCodeReader.Constants
{
    public class Reader
    {
        public const string CodeSheet = "Code";
        public const string Parameters = "Parameters";

        public const string DefaultTableGroup = "1";
        public const string XmlNameReplacement = "_";
        public const char IndexSeparator = ',';
        public const char IndexSeparatorReplacement = '_';

        public const string Tag = "$";

        public const char TagChar = '$';
        public const string RowNumber = "$row";
        /// <summary>
        /// Captures the text between the first "(" and the last ")". For example, "f(a,(b))" yields
        /// "a,(b)".
        /// </summary>
        public const string Arg = @"(?<=\().*(?=\))";
        /// <summary>
        /// Matches each single character that is not a letter, digit or underscore.
        /// </summary>
        public const string XmlName = @"[^\w]";
    }

    /// <summary>
    /// These values are compared with a table's $type property. Array and C++ Code select their own
    /// row trimming in the parser.
    /// </summary>
    public class TableType
    {
        public const string Empty = "Empty";
        public const string Instance = "Instance";
        public const string Attribute = "Attribute";
        public const string AttributeGroup = "AttributeGroup";
        public const string Model = "Model";
        public const string Handling = "Handling";
        public const string Port = "Port";
        public const string Array = "Array";
        public const string IfBlock = "if block";

        public const string CppCode = "C++ Code";
        public const string EquMatrix = "Equilibrium matrix";
        public const string LabeledArray = "Labeled array";
        public const string InternalConnection = "Internal connection";
        public const string ExternalConnection = "External connection";
        public const string NRBlock = "Newton-Raphson";
        public const string Unsorted = "Unsorted";
        public const string AlgebraicLoop = "SolverConfiguration";
    }
}
