namespace ProcessCodeReader.Constants
{
    public class ColumnName
    {
        public const string Symbol = "Symbol";
        public const string CppInputs = "Inputs";
        public const string CppOutputs = "Outputs";

        public const string IfBlockOperator = "Operator";
        public const string IfBlockCondition = "Condition";

        public const string UnitComponent = "Unit component";
        public const string UnitName = "Unit name";
        public const string Label = "Label";
        public const string Expression = "Expression";
        public const string Name = "Name";
        public const string Class = "Class";
        public const string Default = "Default";
        public const string Value = "Value";
        public const string Unit = "Unit";
        public const string Rule = "Rule";
        public const string Models = "Models";

        public const string From = "From";
        public const string To = "To";

        /// <summary>
        /// Human variable
        /// </summary>
        public const string Human = "Human";

        public const string ASCII = "ASCII";
        /// <summary>
        /// Readonly rather than const, but still used as a table key name.
        /// </summary>
        public static readonly string English = "English";

        public const string Phase = "Phase";

        public const string ParticleSize = "Particle size";

        public const string Handling = "Handling";

        /// <summary>
        /// For specifing the virtual row number of array tails.
        /// </summary>
        public const string RowIndexer = "j";

        /// <summary>
        /// For declare decimals(precision) of the variable.
        /// </summary>
        public const string Decimals = "Decimals";

        /// <summary>
        /// Principle/comment
        /// </summary>
        public const string Principle = "Principle/comment";
        /// <summary>
        ///     Comments
        /// </summary>
        public const string Comment = "Comments";

        /// <summary>
        ///     Direction
        /// </summary>
        public const string Direction = "Direction";

        /// <summary>
        ///     Low limit
        /// </summary>
        public const string LowLimit = "Low limit";

        /// <summary>
        ///     High limit
        /// </summary>
        public const string HighLimit = "High limit";

        /// <summary>
        ///     Value
        /// </summary>
        public const string InitialValue = "Value";

        /// <summary>
        ///     Target
        /// </summary>
        public const string Target = "Target";

        /// <summary>
        ///     Minimum
        /// </summary>
        public const string Minimum = "Minimum";

        /// <summary>
        ///     Maximum
        /// </summary>
        public const string Maximum = "Maximum";

        /// <summary>
        ///     Valid
        /// </summary>
        public const string Valid = "Valid";

        /// <summary>
        /// Also a table key, so a "Variable type" header opens a table.
        /// </summary>
        public static readonly string VariableType = "Variable type";
    }
}
