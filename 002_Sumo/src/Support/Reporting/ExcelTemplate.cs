/*
 * Loads a spreadsheet workbook read-only and indexes its worksheets by name. Each worksheet is
 * wrapped in an ExcelTemplateSheet that receives this object as its owner. The open document is
 * held until Dispose, so GetCellValue can resolve shared-string indexes against the workbook only
 * in between.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using Sumo.Support.Logging;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Sumo.Support.Reporting
{
    class ExcelTemplate : IDisposable
    {
        private SpreadsheetDocument _spdoc = null;
        public Dictionary<string, ExcelTemplateSheet> TemplateSheets { get; private set; }
        public DocumentFormat.OpenXml.Packaging.SpreadsheetDocument TemplateDocument { get { return _spdoc; } }

        public ExcelTemplate(string filename)
        {
            TemplateSheets = new Dictionary<string, ExcelTemplateSheet>();
            // The file is opened read-only but shared for reading and writing, so another process
            // may keep it open for editing while the template is read.
            FileStream fs = SumoFileHandler.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            _spdoc = SpreadsheetDocument.Open(fs, false);

            foreach (Sheet sheet in _spdoc.WorkbookPart.Workbook.GetFirstChild<DocumentFormat.OpenXml.Spreadsheet.Sheets>().Elements<Sheet>())
            {
                WorksheetPart wsp = (WorksheetPart)_spdoc.WorkbookPart.GetPartById(sheet.Id);
                // Indexer assignment is used rather than Add, so a repeated sheet name replaces
                // the earlier entry instead of throwing.
                TemplateSheets[sheet.Name] = new ExcelTemplateSheet(this, wsp);
            }
        }

        public string GetCellValue(Cell cell)
        {
            string value = cell.InnerText;
            if (cell.DataType != null)
            {
                var dataType = cell.DataType.Value;
                // For a shared-string cell the stored text is an index, not the value: an
                // InnerText of "3" yields the fourth entry of the shared string table. Without a
                // table part the raw index is returned, and other data types pass through
                // unchanged.
                if (dataType == CellValues.SharedString)
                {
                    SharedStringTablePart stringTablePart = _spdoc.WorkbookPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();

                    if (stringTablePart != null)
                    {
                        value = stringTablePart.SharedStringTable.ElementAt(int.Parse(value)).InnerText;
                    }
                }
            }
            return value;
        }

        public void Dispose()
        {
            // Nulling the field makes a second Dispose a no-op, and TemplateDocument returns null
            // afterward.
            if(_spdoc != null) _spdoc.Dispose();
            _spdoc = null;
        }
    }
}
