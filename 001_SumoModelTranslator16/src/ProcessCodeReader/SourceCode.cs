namespace ProcessCodeReader
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Constants;
    using Utl;

    /// <summary>
    /// The parsed content of one workbook: the tables of each sheet that was read. Queries return
    /// new lists of cloned lines, so callers may change or extend them; a sheet that is missing or
    /// holds no tables gives an empty list.
    /// </summary>
    public class SourceCode
    {
        private readonly Dictionary<string, IList<SumoTable>> sheets = new Dictionary<string, IList<SumoTable>>();

        public SourceCode(string fileName)
        {
            FileName = fileName;
            Name = Path.GetFileNameWithoutExtension(fileName);
            PreProcessor = new DefaultPreProcessor();
        }

        /// <summary>
        /// The file name without extension until a user of the source (e.g. the model repository)
        /// sets another.
        /// </summary>
        public string Name { get; set; }

        public string FileName { get; private set; }

        /// <summary>
        /// The pre-processor the sheets were parsed with.
        /// </summary>
        public IPreProcess PreProcessor { get; internal set; }

        internal void AddSheet(string sheetName, IEnumerable<SumoTable> tables)
        {
            sheets[sheetName] = tables.ToList();
        }

        public IList<SumoTable> GetTablesOf(string sheetName)
        {
            IList<SumoTable> tables;
            if (sheetName == null || !sheets.TryGetValue(sheetName, out tables))
            {
                return new List<SumoTable>();
            }

            return tables.ToList();
        }

        /// <summary>
        /// All code lines of the sheet, table after table, without the header tags.
        /// </summary>
        public IList<SumoCode> GetCode(string sheetName)
        {
            return GetTablesOf(sheetName).SelectMany(t => t.GetCodeLines()).ToList();
        }

        /// <summary>
        /// The lines of the tables whose header equals the filter in every property the filter
        /// holds (a null filter value matches a header without that tag), without the header tags.
        /// </summary>
        public IList<SumoCode> GetFilteredCode(string sheetName, CodeQueryFilter filter)
        {
            return Select(sheetName, filter, Equal).SelectMany(t => t.GetCodeLines()).ToList();
        }

        public IList<SumoCode> GetTaggedCode(string sheetName, CodeQueryFilter filter)
        {
            return GetTaggedCode(sheetName, filter, Equal);
        }

        /// <summary>
        /// The lines of the tables whose header passes comparer(header value, filter value) for
        /// every property the filter holds, each line carrying the header tags ($name, $type,
        /// $info, $adv). The result is a List.
        /// </summary>
        public IList<SumoCode> GetTaggedCode(string sheetName, CodeQueryFilter filter, Func<string, string, bool> comparer)
        {
            var result = new List<SumoCode>();
            foreach (var table in Select(sheetName, filter, comparer))
            {
                foreach (var codeLine in table.GetCodeLines())
                {
                    foreach (var tag in table.Header.PropertyNames)
                    {
                        codeLine.SetProperty(tag, table.Header.GetProperty(tag));
                    }

                    result.Add(codeLine);
                }
            }

            return result;
        }

        /// <summary>
        /// Same as GetTaggedCode; the lines of a source code are always SumoCode.
        /// </summary>
        public IList<SumoCode> GetTaggedCode<T>(string sheetName, CodeQueryFilter filter) where T : IProvideSumoProperty<string>, new()
        {
            return GetTaggedCode(sheetName, filter, Equal);
        }

        public IList<SumoCode> GetTaggedCode<T>(string sheetName, CodeQueryFilter filter, Func<string, string, bool> comparer) where T : IProvideSumoProperty<string>, new()
        {
            return GetTaggedCode(sheetName, filter, comparer);
        }

        /// <summary>
        /// The tagged lines grouped by the value of one tag, e.g. "$name"; lines without the tag
        /// go to the default group.
        /// </summary>
        public GroupedList<SumoCode> GetGroupedCode(string sheetName, string tagName, CodeQueryFilter filter)
        {
            var result = new GroupedList<SumoCode>();
            foreach (var codeLine in GetTaggedCode(sheetName, filter))
            {
                result.Add(codeLine.GetProperty(tagName) ?? Reader.DefaultTableGroup, codeLine);
            }

            return result;
        }

        private IEnumerable<SumoTable> Select(string sheetName, CodeQueryFilter filter, Func<string, string, bool> comparer)
        {
            return GetTablesOf(sheetName).Where(
                t => filter.PropertyNames.All(p => comparer(t.Header.GetProperty(p), filter.GetProperty(p))));
        }

        private static bool Equal(string headerValue, string filterValue)
        {
            return headerValue == filterValue;
        }
    }
}
