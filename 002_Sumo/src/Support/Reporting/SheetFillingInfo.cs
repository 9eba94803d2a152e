/*
 * Holds the data that callers fill before a template sheet is concretized: a SheetFillingInfo
 * keeps named tables, text labels, groups of table names and images for one sheet. Each
 * FillingTable stores its columns twice, by key in Columns and in order in OrderedColumns. Nothing
 * here keeps the two in step, so the caller must fill both. Rows, child tables and extra info hang
 * off each table.
 */
using System;
using System.Collections.Generic;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Sumo.Support.Reporting
{
    class SheetFillingInfo
    {
        public Dictionary<string, FillingTable> Tables { get; private set; }
        public Dictionary<string, string> Labels { get; private set; }
        public Dictionary<string, List<string>> TableGroups { get; private set; }
        public Dictionary<string, FillingImage> Images { get; private set; }

        public SheetFillingInfo()
        {
            Tables = new Dictionary<string, FillingTable>();
            Labels = new Dictionary<string, string>();
            TableGroups = new Dictionary<string, List<string>>();
            Images = new Dictionary<string, FillingImage>();
        }
    }

    class FillingTable
    {
        public string Title { get; set; }
        public Dictionary<string, FillingColumn> Columns { get; private set; }
        public Dictionary<string, FillingTable> ChildTables { get; private set; }
        public List<FillingRow> Rows { get; private set; }
        public List<FillingColumn> OrderedColumns { get; private set; }
        public Dictionary<string, string> Info { get; private set; }

        public FillingTable(string title)
        {
            Columns = new Dictionary<string, FillingColumn>();
            OrderedColumns = new List<FillingColumn>();
            Rows = new List<FillingRow>();
            Title = title;
            ChildTables = new Dictionary<string, FillingTable>();
            Info = new Dictionary<string, string>();
        }
    }

    class FillingColumn
    {
        public string Header { get; set; }
        public CellValues Type { get; set; }
        public string Key { get; set; }

        public FillingColumn(string header, string key)
        {
            Key = key;
            Header = header;
            // New columns default to numeric cells until Type is set.
            Type = CellValues.Number;
        }
    }

    class FillingRow
    {
        /// <summary>
        /// Cells are keyed by FillingColumn instances, and the class does not override Equals or
        /// GetHashCode, so a lookup needs the same object that the table stores, not a copy with
        /// equal values.
        /// </summary>
        public Dictionary<FillingColumn, string> Cells { get; private set; }
        
        public FillingRow()
        {
            Cells = new Dictionary<FillingColumn, string>();
        }
    }

    class FillingImage
    {
        /// <summary>
        /// Path of the image file that ReportMaker reads as PNG data and measures for its size.
        /// </summary>
        public string FileName { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public FillingImage(string filename, string name, string description)
        {
            FileName = filename;
            Name = name;
            Description = description;
        }
    }
}
