namespace ProcessCodeReader
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using DocumentFormat.OpenXml.Packaging;
    using DocumentFormat.OpenXml.Spreadsheet;
    using Utl;

    /// <summary>
    /// Reads process code workbooks (.xlsx, .xlsm) into SourceCode and keeps each one by file name,
    /// so a workbook is parsed once until it is removed.
    /// </summary>
    public class ProcessCode
    {
        private readonly Dictionary<string, SourceCode> sources = new Dictionary<string, SourceCode>();

        /// <summary>
        /// Sheets that are not read.
        /// </summary>
        private List<string> sheetExempts = new List<string> { "Translation" };

        private IPreProcess preProcessor = new DefaultPreProcessor();

        public ProcessCode(ISumoLogger logger)
        {
            Logger = logger;
        }

        public ISumoLogger Logger { get; private set; }

        /// <summary>
        /// Returns the cached source code of the file, reading the workbook first if needed.
        /// </summary>
        public SourceCode GetSourceCode(string fileName)
        {
            lock (sources)
            {
                SourceCode source;
                if (!sources.TryGetValue(fileName, out source))
                {
                    source = Read(fileName);
                    sources[fileName] = source;
                }

                return source;
            }
        }

        /// <summary>
        /// Returns the cached source code of the file, or null when it has not been read.
        /// </summary>
        public SourceCode PeekSourceCode(string fileName)
        {
            lock (sources)
            {
                SourceCode source;
                return sources.TryGetValue(fileName, out source) ? source : null;
            }
        }

        public void RemoveSourceCode(string fileName)
        {
            lock (sources)
            {
                sources.Remove(fileName);
            }
        }

        /// <summary>
        /// Sets the pre-processor used for the workbooks read from now on.
        /// </summary>
        public void SetPreprocessor(IPreProcess preProcessor)
        {
            this.preProcessor = preProcessor;
        }

        public IEnumerable<string> GetSheetExempts()
        {
            return sheetExempts.ToList();
        }

        public void SetSheetExempts(IEnumerable<string> sheetNames)
        {
            sheetExempts = sheetNames.ToList();
        }

        private SourceCode Read(string fileName)
        {
            if (Logger != null)
            {
                Logger.LogInfo("PCR", "Reading " + fileName);
            }

            var source = new SourceCode(fileName) { PreProcessor = preProcessor };
            var parser = new SourceCodeParser(preProcessor);

            // Shared reading, so a workbook that is open in Excel can still be read.
            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var document = SpreadsheetDocument.Open(stream, false))
            {
                var workbookPart = document.WorkbookPart;
                foreach (var sheet in workbookPart.Workbook.Descendants<Sheet>())
                {
                    var sheetName = sheet.Name.Value;
                    var worksheetPart = workbookPart.GetPartById(sheet.Id.Value) as WorksheetPart;
                    // Chart sheets hold no cells.
                    if (sheetExempts.Contains(sheetName) || worksheetPart == null)
                    {
                        continue;
                    }

                    // Cells without a value (e.g. only formatted) are left out; a cell whose text
                    // is only white space is kept, and the parser rejects it.
                    var cells = worksheetPart.Worksheet.Descendants<Cell>()
                        .Where(c => c.CellValue != null)
                        .Select(c => c.ToSumoCell(workbookPart))
                        .ToList();

                    try
                    {
                        source.AddSheet(sheetName, parser.Execute(cells, sheetName));
                    }
                    catch (GUIFriendlyException ex)
                    {
                        ex.Data[ExDataKey.File] = fileName;
                        ex.Data[ExDataKey.Sheet] = sheetName;
                        throw;
                    }
                }
            }

            return source;
        }
    }
}
