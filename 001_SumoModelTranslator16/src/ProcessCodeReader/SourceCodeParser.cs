namespace ProcessCodeReader
{
    using System.Collections.Generic;

    /// <summary>
    /// Parsing SUMO sources to tables
    /// </summary>
    public class SourceCodeParser : IParseSourceCode
    {
        /// <summary>
        /// Pre-processor passed on to the parsing of each table's code lines.
        /// </summary>
        private readonly IPreProcess preProcessor;

        public SourceCodeParser()
        {
            // Uses the default pre-processor when none is given.
            preProcessor = new DefaultPreProcessor();
        }

        public SourceCodeParser(IPreProcess preProcessor)
        {
            this.preProcessor = preProcessor;
        }
        /// <summary>
        /// Parses SUMO sources to tables
        /// </summary>
        /// <returns>A list of tables. Each table contains a header and code lines separated by rows.</returns>
        public IEnumerable<SumoTable> Execute(IEnumerable<SumoCell> cells, string sheetName)
        {
            // The sheet name picks the validation: "Code" or "Parameters".
            return cells.Parse(preProcessor, sheetName);
        }
    }
}
