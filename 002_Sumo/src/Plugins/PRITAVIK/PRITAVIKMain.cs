/*
 * Imports measured data from tab-separated files in a chosen folder into the open project, shows
 * it next to the simulated results, and can undo the whole import. Input files either overwrite
 * parameter values at once (rows whose time cell is not a number) or become a new dynamic input
 * table (rows with a numeric time). Output files are stored by core variable name and array index,
 * then shown as "Measured" columns in tables and bar charts and as "Measured" lines in time
 * charts. The fields record every change, so the Clear menu can restore it and Save/Load can
 * persist it in Plugin_Database.xml. SetDefaultINI must run before GUILoaded, and Init must set
 * the project before any import, load or clear.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Sumo.Logic.Projects.V1;
using Sumo.GUI.Main;
using System.IO;
using Sumo.Support.Logging;
using Sumo.Engine;
using Sumo.Support.Conversion;
using Sumo.GUI.Charts.Tables;
using Sumo.GUI.Basic.TableViews.OutputDescriptors;
using Sumo.GUI.Charts.Barcharts;
using Sumo.Support.DataManipulation;
using Sumo.Support;
using Sumo.Logic.Plants;
using System.Text.RegularExpressions;
using Sumo.Support.Undomanager;
using Sumo.Support.Initialization;
using Sumo.GUI.Charts.Timecharts;
using Sumo.GUI.Charts;
using Sumo.GUI.Charts.Timecharts.CustomCharts;
using Sumo.GUI.Charts.Barcharts.CustomCharts;
using System.Xml;
using Sumo.Logic.Projects;

namespace Sumo.Plugins.PRITAVIK
{
    /// <summary>
    /// Plugin class: its menu handlers are wired in GUILoaded, and all of its state lives in the
    /// collections below, which tie imported values to the project objects they changed.
    /// </summary>
    internal class PRITAVIKMain : Sumo.Plugins.Interfaces.ISumoPlugin
    {
        /// <summary>
        /// Parameter overrides applied from steady-state rows, keyed by the full header text such
        /// as "R1..V"; each entry keeps OldValue and NewValue so the clear handler can put the old
        /// value back.
        /// </summary>
        private Dictionary<string, StaticInputModificationEntry> _inputentries = new Dictionary<string, StaticInputModificationEntry>();
        /// <summary>
        /// Steady-state measured outputs, keyed first by core variable name and then by array
        /// index, where -1 means a scalar; the upgrade methods for tables and bar charts read
        /// these.
        /// </summary>
        private Dictionary<string, Dictionary<int, StaticOutputEntry>> _outputentries = new Dictionary<string, Dictionary<int, StaticOutputEntry>>();
        /// <summary>
        /// Time series from output files with numeric time rows, using the same two-level keys as
        /// _outputentries; UpgradeTimeChart turns these into measured lines.
        /// </summary>
        private Dictionary<string, Dictionary<int, DynamicOutputEntry>> _dynamicoutputentries = new Dictionary<string, Dictionary<int, DynamicOutputEntry>>();
        /// <summary>
        /// Every "Measured" table column this plugin created, paired with its tab, so the clear
        /// handler can remove exactly these and Save can record them by title.
        /// </summary>
        private List<KeyValuePair<TableTab, ColumnDescriptor>> _columnsaddedtotables = new List<KeyValuePair<TableTab, ColumnDescriptor>>();
        /// <summary>
        /// Bar chart columns created by UpgradeBarchart or restored by Load; the clear handler
        /// removes them by name.
        /// </summary>
        private List<KeyValuePair<BarChartTab, HistoColumn>> _columnsaddedtobarcharts = new List<KeyValuePair<BarChartTab, HistoColumn>>();
        /// <summary>
        /// Dynamic input tables this plugin added to the plant dynamics; the clear handler unloads
        /// each from the engine and removes it.
        /// </summary>
        private List<InputDataTable> _dynamicentries = new List<InputDataTable>();
        /// <summary>
        /// Measured time lines added to time charts, kept so they can be removed and saved.
        /// </summary>
        private List<KeyValuePair<TimeChartTab, TimeLine>> _linesaddedtocharts = new List<KeyValuePair<TimeChartTab, TimeLine>>();

        /// <summary>
        /// Tabs whose columns changed; after an import or clear, only these tables get
        /// RefreshColumns.
        /// </summary>
        private HashSet<TableTab> _modifiedtables = new HashSet<TableTab>();
        private HashSet<BarChartTab> _modifiedbarcharts = new HashSet<BarChartTab>();

        /// <summary>
        /// Set by Init; every import, load and clear goes through this project, so it must be
        /// assigned before the menu is used.
        /// </summary>
        private BasicProject _project;
        /// <summary>
        /// Starting folder for the import dialog, read from the INI in GUILoaded.
        /// </summary>
        private string _rootdir = null;
        private ToolStripMenuItem mi_main = new ToolStripMenuItem("Database");
        private ToolStripMenuItem mi_about = new ToolStripMenuItem("About");
        private ToolStripMenuItem mi_import = new ToolStripMenuItem("Import");
        /// <summary>
        /// Disabled until something has been imported or loaded, and disabled again after clearing.
        /// </summary>
        private ToolStripMenuItem mi_clear = new ToolStripMenuItem("Clear imported values");
        /// <summary>
        /// Used both as the menu caption and as the prefix of the INI key, giving "Database_Root".
        /// </summary>
        private const string _name = "Database";

        private INIManager _inimanager;
        private MainForm _mainform;

        #region ISumoPlugin Members

        /// <summary>
        /// Keeps the INI manager for GUILoaded to read, and registers a default root directory: a
        /// folder under the user's local application data that ends in the plugin name.
        /// </summary>
        public void SetDefaultINI(INIManager inimanager)
        {
            _inimanager = inimanager;
            inimanager.AddCommentedValue(_name + "_Root", System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zenlania", "Sumo16", _name), "The root directory of database tsvs");
        }

        /// <summary>
        /// Builds the plugin menu under the main form's plugin menu and reads the root directory
        /// from the INI. It uses _inimanager, so SetDefaultINI has to have run first. Clear starts
        /// disabled because nothing has been imported yet.
        /// </summary>
        public void GUILoaded(MainForm mainform)
        {
            mi_main.DropDownItems.Add(mi_import);
            mi_main.DropDownItems.Add(mi_clear);
            mi_main.DropDownItems.Add(mi_about);
            mainform.mi_plugins.DropDownItems.Add(mi_main);
            _rootdir = _inimanager[_name + "_Root"];

            mi_import.Click += new EventHandler(mi_import_Click);
            mi_clear.Click += new EventHandler(mi_clear_Click);
            mi_about.Click += new EventHandler(mi_about_Click);
            mi_clear.Enabled = false;
            _mainform = mainform;
        }

        /// <summary>
        /// Binds the plugin to a newly opened project. It only forgets the previous records: Clear
        /// does not restore parameters or remove chart elements.
        /// </summary>
        public void Init(Sumo.Logic.Projects.V1.BasicProject project)
        {
            _project = project;
            Clear();
        }

        /// <summary>
        /// Writes the records as XML. Static input entries write themselves through ObjectXML. Each
        /// other record is written as a chart Identifier plus a name in the "Line" attribute; table
        /// columns and bar chart columns reuse that attribute too. Load must therefore find the
        /// same tab ids and names again. The measured values in _outputentries and
        /// _dynamicoutputentries are not written, only the chart elements built from them.
        /// </summary>
        public void Save(string directory)
        {
            FileBuilder filebuilder = new FileBuilder(Path.Combine(directory, "Plugin_Database.xml"));
            filebuilder.Append("<DatabaseMain>\n");
            foreach (StaticInputModificationEntry entry in _inputentries.Values)
                entry.ObjectXML(filebuilder, "  ");
            foreach (InputDataTable entry in _dynamicentries)
            {
                filebuilder.Append("  ");
                ProjectXmlHelper.StartXmlTag(filebuilder, "InputDataTable");
                ProjectXmlHelper.AddXmlParam(filebuilder, "name", entry.Name);
                filebuilder.Append("/>\n");
            }
            foreach (KeyValuePair<TimeChartTab, TimeLine> pair in _linesaddedtocharts)
            {
                filebuilder.Append("  ");
                ProjectXmlHelper.StartXmlTag(filebuilder, "LineAddedToChart");
                // Identifier is the number GetChartTabById later compares against when the file is
                // loaded.
                ProjectXmlHelper.AddXmlParam(filebuilder, "Chart", pair.Key.Identifier.ToString());
                ProjectXmlHelper.AddXmlParam(filebuilder, "Line", pair.Value.FormattedName);
                filebuilder.Append("/>\n");
            }
            foreach (KeyValuePair<BarChartTab, HistoColumn> pair in _columnsaddedtobarcharts)
            {
                filebuilder.Append("  ");
                ProjectXmlHelper.StartXmlTag(filebuilder, "ColumnAddedToBarchart");
                ProjectXmlHelper.AddXmlParam(filebuilder, "Chart", pair.Key.Identifier.ToString());
                ProjectXmlHelper.AddXmlParam(filebuilder, "Line", pair.Value.Name);
                filebuilder.Append("/>\n");
            }
            foreach (KeyValuePair<TableTab, ColumnDescriptor> pair in _columnsaddedtotables)
            {
                filebuilder.Append("  ");
                ProjectXmlHelper.StartXmlTag(filebuilder, "ColumnAddedToTable");
                ProjectXmlHelper.AddXmlParam(filebuilder, "Chart", pair.Key.Identifier.ToString());
                ProjectXmlHelper.AddXmlParam(filebuilder, "Line", pair.Value.Title);
                filebuilder.Append("/>\n");
            }
            // Closing the root element here pairs with Load, which reads the children of the
            // document's first child node.
            filebuilder.Append("</DatabaseMain>");
            filebuilder.Close();
        }

        /// <summary>
        /// Empties every record and disables Clear without touching the project. Unlike
        /// mi_clear_Click, it leaves changed parameters, added columns, lines and dynamic tables in
        /// place.
        /// </summary>
        void Clear()
        {
            _inputentries.Clear();
            _columnsaddedtotables.Clear();
            _columnsaddedtobarcharts.Clear();
            _dynamicentries.Clear();
            _dynamicoutputentries.Clear();
            _linesaddedtocharts.Clear();
            _modifiedbarcharts.Clear();
            _modifiedtables.Clear();
            _outputentries.Clear();
            mi_clear.Enabled = false;
        }

        /// <summary>
        /// Linear search over the output setup's chart tabs. It returns null when no tab carries
        /// the id, which is also what happens for the -1 default Load uses when the "Chart"
        /// attribute is missing, unless some tab actually has that identifier.
        /// </summary>
        private OutputTab GetChartTabById(int id)
        {
            foreach (OutputTab tab in _project.Environment.OutputSetup.GetChartTabs().TabPages)
            {
                if (tab.Identifier == id)
                    return tab;
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the records from Plugin_Database.xml in the project directory. It clears first,
        /// so records from another project never mix in. If the file is missing, nothing is loaded.
        /// A record that cannot be matched to the current project is reported through the project's
        /// error manager and skipped. Any exception is logged and clears all records again, so
        /// nothing from a half-read file survives.
        /// </summary>
        public void Load(string directory)
        {
            string file = Path.Combine(directory, "Plugin_Database.xml");
            Clear();
            if (!SumoFileHandler.Exists(file))
                return;
            try
            {
                XmlDocument doc = new XmlDocument();
                StreamReader stream = new StreamReader(file);
                doc.LoadXml(stream.ReadToEnd());
                stream.Close();

                // Save writes no XML declaration, so the first child node is the DatabaseMain
                // element whose children are the records.
                foreach (XmlNode node in doc.ChildNodes[0].ChildNodes)
                {
                    string nodename = node.Name;
                    switch (nodename)
                    {
                        case "StaticInputModificationEntry":
                            StaticInputModificationEntry inputmod = new StaticInputModificationEntry();
                            // The entry rebuilds itself from the node, getting the plant and this
                            // plugin. Dictionary.Add throws on a repeated Key, which ends in the
                            // catch below and clears everything loaded so far.
                            inputmod.FromXml(node, _project.PlantSetup.Plant, this);
                            _inputentries.Add(inputmod.Key, inputmod);
                            break;
                        case "InputDataTable":
                            string name = ProjectXmlHelper.ReadParamString(node, "name", "");
                            InputDataTable idt = null;
                            // Takes the first plant dynamics table whose Name equals the saved
                            // name; with the default "" only a table with an empty name could
                            // match.
                            foreach (InputDataTable idtt in _project.PlantSetup.Plant.PlantDynamics)
                            {
                                if (idtt.Name == name)
                                {
                                    idt = idtt;
                                    break;
                                }
                            }
                            if (idt == null)
                                _project.ErrorManager.AddError(BasicErrorTypes.Error, LanguageSupport.Instance().Translate("@ERROR_DATABASE_FAILIDDYNAMICINPUT", name), LanguageSupport.Instance().Translate("@ERROR_DATABASE_FAILIDDYNAMICINPUT_SUGGESTION"));
                            else
                                _dynamicentries.Add(idt);
                            break;
                        case "ColumnAddedToTable":
                            string columnname = ProjectXmlHelper.ReadParamString(node, "Line", "");
                            int tableid = ProjectXmlHelper.ReadParamInt(node, "Chart", -1);
                            // The "as" cast gives null both when no tab has the id and when the
                            // tab is not a table, and both cases are reported as a missing table.
                            TableTab tabletab = GetChartTabById(tableid) as TableTab;
                            if (tabletab == null)
                            {
                                _project.ErrorManager.AddError(BasicErrorTypes.Error, LanguageSupport.Instance().Translate("@ERROR_DATABASE_TABLENOTFOUND", tableid.ToString()), LanguageSupport.Instance().Translate("@ERROR_DATABASE_TABLENOTFOUND_SUGGESTION"));
                                break;
                            }
                            ColumnDescriptor columndes = null;
                            // Columns are matched by Title, the value Save wrote for table
                            // columns; the first matching column is used.
                            foreach (ColumnDescriptor descriptor in tabletab.Chart.Columns)
                            {
                                if (descriptor.Title == columnname)
                                {
                                    columndes = descriptor;
                                    break;
                                }
                            }
                            if (columndes == null)
                            {
                                _project.ErrorManager.AddError(BasicErrorTypes.Error, LanguageSupport.Instance().Translate("@ERROR_DATABASE_TABLECOLUMNNOTFOUND", columnname), LanguageSupport.Instance().Translate("@ERROR_DATABASE_TABLECOLUMNNOTFOUND_SUGGESTION"));
                                // Inside the switch, continue moves straight to the next XML node,
                                // which here has the same effect as break.
                                continue;
                            }
                            _columnsaddedtotables.Add(new KeyValuePair<TableTab, ColumnDescriptor>(tabletab, columndes));
                            // Marking the tab means the clear handler will refresh its columns
                            // after removing this one.
                            _modifiedtables.Add(tabletab);
                            break;

                        case "ColumnAddedToBarchart":
                            string barcolumnname = ProjectXmlHelper.ReadParamString(node, "Line", "");
                            int barchartid = ProjectXmlHelper.ReadParamInt(node, "Chart", -1);
                            // As with tables, a missing tab and a tab of another kind both yield
                            // null.
                            BarChartTab barchart = GetChartTabById(barchartid) as BarChartTab;
                            if (barchart == null)
                            {
                                _project.ErrorManager.AddError(BasicErrorTypes.Error, LanguageSupport.Instance().Translate("@ERROR_DATABASE_BARCHARTNOTFOUND", barchartid.ToString()), LanguageSupport.Instance().Translate("@ERROR_DATABASE_BARCHARTNOTFOUND_SUGGESTION"));
                                break;
                            }
                            HistoColumn barcolumndesc = null;
                            // Bar chart columns are looked up by Name, matching what Save wrote
                            // for them.
                            foreach (HistoColumn descriptor in barchart.Chart.Columns.Values)
                            {
                                if (descriptor.Name == barcolumnname)
                                {
                                    barcolumndesc = descriptor;
                                    break;
                                }
                            }
                            if (barcolumndesc == null)
                            {
                                _project.ErrorManager.AddError(BasicErrorTypes.Error, LanguageSupport.Instance().Translate("@ERROR_DATABASE_BARCHARTCOLUMNNOTFOUND", barcolumnname), LanguageSupport.Instance().Translate("@ERROR_DATABASE_BARCHARTCOLUMNNOTFOUND_SUGGESTION"));
                                continue;
                            }
                            _columnsaddedtobarcharts.Add(new KeyValuePair<BarChartTab, HistoColumn>(barchart, barcolumndesc));
                            _modifiedbarcharts.Add(barchart);
                            break;

                        case "LineAddedToChart":
                            string timelinename = ProjectXmlHelper.ReadParamString(node, "Line", "");
                            int timechartid = ProjectXmlHelper.ReadParamInt(node, "Chart", -1);
                            // Time charts are found through the same identifier search and cast.
                            TimeChartTab timechart = GetChartTabById(timechartid) as TimeChartTab;
                            if (timechart == null)
                            {
                                _project.ErrorManager.AddError(BasicErrorTypes.Error, LanguageSupport.Instance().Translate("@ERROR_DATABASE_TIMECHARTNOTFOUND", timechartid.ToString()), LanguageSupport.Instance().Translate("@ERROR_DATABASE_TIMECHARTNOTFOUND_SUGGESTION"));
                                break;
                            }
                            TimeLine timeline = null;
                            // Lines are matched by FormattedName. Save wrote the measured line's
                            // own FormattedName, so the match is made against the already-added
                            // measured line.
                            foreach (TimeLine timelines in timechart.Chart.Chart.TimeLines)
                            {
                                if (timelines.FormattedName == timelinename)
                                {
                                    timeline = timelines;
                                    break;
                                }
                            }
                            if (timeline == null)
                            {
                                _project.ErrorManager.AddError(BasicErrorTypes.Error, LanguageSupport.Instance().Translate("@ERROR_DATABASE_TIMECHARTLINENOTFOUND", timelinename), LanguageSupport.Instance().Translate("@ERROR_DATABASE_TIMECHARTLINENOTFOUND_SUGGESTION"));
                                continue;
                            }
                            // Time charts are not marked as modified; the clear handler handles
                            // their refresh line by line.
                            _linesaddedtocharts.Add(new KeyValuePair<TimeChartTab, TimeLine>(timechart, timeline));
                            break;
                    }
                }

                // Only input entries or dynamic tables can make this true after a load, because
                // _outputentries is never filled from the file. Records of chart elements alone
                // leave Clear disabled.
                if (_inputentries.Count > 0 || _dynamicentries.Count > 0 || _outputentries.Count > 0)
                    mi_clear.Enabled = true;
            }
            catch (Exception ex)
            {
                // Logging and then clearing keeps a partly parsed file from leaving some records
                // while others are missing.
                SumoLogger.LogException(ex);
                Clear();
            }
        }

        #endregion

        /// <summary>
        /// Matches a node name from a file header against each unit's internal Name or its label
        /// text, and returns the first hit in the Units enumeration order. It returns null when
        /// nothing matches, which ReadInputFile reads as a header that may address the global
        /// model.
        /// </summary>
        private ProcUnit GetProcUnit(string name)
        {
            foreach (ProcUnit unit in _project.PlantSetup.Plant.Units.Values)
            {
                if (name == unit.Name || name == unit.Label.Text)
                    return unit;
            }
            return null;
        }

        /// <summary>
        /// Resolves entry.Parameter from a symbol and leaves it null when the symbol is unknown.
        /// When a model is set, the symbol is looked up there. If a process unit is also set, the
        /// model parameter is cloned into that unit's CustomParameters, replacing any earlier
        /// custom value, and the entry then edits the clone. With no model, the unit's own
        /// parameters are searched; callers must have set at least one of the two.
        /// </summary>
        public void SetParameterForEntry(StaticInputModificationEntry entry, string parametername)
        {
            entry.Parameter = null;
            if (entry.Model != null)
            {
                if (entry.Model.Parameters.ParameterBySymbol.ContainsKey(parametername))
                {
                    Parameter parameter = entry.Model.Parameters.ParameterBySymbol[parametername];
                    if (entry.ProcessUnit != null)
                        entry.Parameter = entry.ProcessUnit.CustomParameters[parameter] = parameter.Clone();
                    else
                        entry.Parameter = parameter;
                }
            }
            else
            {
                // This branch needs ProcessUnit to be non-null; ReadInputFile checks that a unit
                // or a model was found before calling.
                ProcUnit unit = entry.ProcessUnit;
                if (unit.Parameters.ParameterBySymbol.ContainsKey(parametername))
                {
                    entry.Parameter = unit.Parameters.ParameterBySymbol[parametername];
                }
                else
                    entry.Parameter = null;
            }
        }

        /// <summary>
        /// Reads one input TSV file. Row 1 holds "Time" followed by "node..parameter" headers, row
        /// 2 holds units, and data rows follow. A row whose time cell does not parse (NaN) is
        /// steady-state: each cell overwrites its parameter in the engine at once. Numeric rows
        /// become samples of a new dynamic input table. Header errors stop the file before any
        /// value is applied. A later row error stops mid-file: earlier steady-state changes stay
        /// applied and the dynamic table is not added.
        /// </summary>
        private void ReadInputFile(string file)
        {
            StreamReader reader = new StreamReader(file);
            Dictionary<string, StaticInputModificationEntry> columnmapperst = new Dictionary<string, StaticInputModificationEntry>();
            // The dynamic table is named after the file, e.g. "input_flows.tsv" becomes
            // "input_flows".
            DynamicTableEntry table = new DynamicTableEntry(Path.GetFileNameWithoutExtension(file), _project);
            Dictionary<string, DynamicInputEntry> columnmapperd = new Dictionary<string, DynamicInputEntry>();

            string line = reader.ReadLine();
            string[] headernames = line.Split('\t');
            line = reader.ReadLine();
            string[] units = line.Split('\t');
            // Headers whose node part is the global model's name address global parameters instead
            // of a unit.
            string globalsymbol = _project.PlantSetup.Plant.GlobalModel.Name;
            // Counts physical lines for error messages; both header lines are already read, so the
            // first data line is reported as 3.
            int index = 2;
            double time = 0;
            if (headernames[0] != "Time")
            {
                TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Other, LanguageSupport.Instance().Translate("@ERROR_DATABASE_INVALIDHEADER_TIME", file, headernames[0]), LanguageSupport.Instance().Translate("@ERROR_DATABASE_INVALIDHEADER_TIME_SUGGESTION"), BasicErrorTypes.Error));
                return;
            }
            for (int i = 1; i < headernames.Length; ++i)
            {
                // The ".." marker splits node and parameter, e.g. "R1..V" gives node "R1" and
                // parameter "V"; the first occurrence is used.
                int markerindex = headernames[i].IndexOf("..");
                if (markerindex < 0)
                {
                    TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Other, LanguageSupport.Instance().Translate("@ERROR_DATABASE_INVALIDHEADER", file, headernames[0]), LanguageSupport.Instance().Translate("@ERROR_DATABASE_INVALIDHEADER_SUGGESTION"), BasicErrorTypes.Error));
                    return;
                }
                string nodename = headernames[i].Substring(0, markerindex);
                string parametername = headernames[i].Substring(markerindex + 2);
                StaticInputModificationEntry param = new StaticInputModificationEntry();
                param.ArrayIndex = -1;
                {
                    // When the parameter names one array element, the name is reduced to its base
                    // plus "[]" so it matches the array parameter's symbol. Group 1 holds a
                    // 1-based position that becomes 0-based, e.g. a captured 3 gives ArrayIndex 2.
                    Match m = Constants.ParameterTables.ArrayElementRegex.Match(parametername);
                    if (m != null && m.Success)
                    {
                        parametername = parametername.Substring(0, m.Index) + "[]";
                        param.ArrayIndex = Convert.ToInt32(m.Groups[1].Value) - 1;
                    }
                }
                ProcUnit unit = GetProcUnit(nodename);
                // With no matching unit, the whole header is kept so the next check can recognise
                // a "global..parameter" form.
                if (unit == null)
                    parametername = headernames[i];
                // For the global model, the prefix and the two dots are removed, e.g. "G..k" with
                // global name "G" leaves "k".
                if (parametername.StartsWith(globalsymbol + ".."))
                {
                    param.Model = _project.PlantSetup.Plant.GlobalModel;
                    parametername = parametername.Substring(globalsymbol.Length + 2);
                }
                param.ProcessUnit = unit;

                // A header that names neither a unit nor the global model stops this file, and no
                // row is read.
                if (param.ProcessUnit == null && param.Model == null)
                {
                    TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Other, LanguageSupport.Instance().Translate("@ERROR_DATABASE_INVALIDHEADER_MISSINGUNITORMODEL", file, headernames[0], nodename), LanguageSupport.Instance().Translate("@ERROR_DATABASE_INVALIDHEADER_MISSINGUNITORMODEL_SUGGESTION"), BasicErrorTypes.Error));
                    return;
                }
                SetParameterForEntry(param, parametername);

                // An unknown parameter symbol also stops the file before any data is applied.
                if (param.Parameter == null)
                {
                    TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Other, LanguageSupport.Instance().Translate("@ERROR_DATABASE_INVALIDHEADER_MISSINGPARAMETER", file, headernames[0], parametername), LanguageSupport.Instance().Translate("@ERROR_DATABASE_INVALIDHEADER_MISSINGPARAMETER_SUGGESTION"), BasicErrorTypes.Error));
                    return;
                }

                // Each column gets both a dynamic entry and a static entry, because whether a row
                // is static or dynamic is only known per row from its time cell.
                DynamicInputEntry entry = new DynamicInputEntry();
                entry.Owner = table;
                entry.Parameter = param.Parameter;
                entry.FullName = headernames[i];
                columnmapperd[headernames[i]] = entry;
                table.Columns.Add(entry);
                columnmapperst[headernames[i]] = param;
            }
            while ((line = reader.ReadLine()) != null)
            {
                ++index;
                // Blank lines are skipped, but they still count toward the line number in
                // messages.
                if (string.IsNullOrWhiteSpace(line)) continue;
                string[] values = line.Split('\t');
                // Every data row must have exactly as many cells as each of the two header rows,
                // otherwise the rest of the file is dropped.
                if (headernames.Length != units.Length || units.Length != values.Length)
                {
                    TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Other, LanguageSupport.Instance().Translate("@ERROR_DATABASE_CELLCOUNTMISSMATCH", file, headernames.Length.ToString(), units.Length.ToString(), values.Length.ToString(), index.ToString(), line), LanguageSupport.Instance().Translate("@ERROR_DATABASE_CELLCOUNTMISSMATCH_SUGGESTION"), BasicErrorTypes.Error));
                    return;
                }
                time = SumoConverter.ToDouble(values[0]);
                // Only numeric times become sample times of the dynamic table; the steady-state
                // rows add none.
                if (!double.IsNaN(time)) table.Times.Add(time);
                for (int i = 1; i < headernames.Length; ++i)
                {
                    if (double.IsNaN(time))
                    {
                        // A header that a steady-state row already applied, in this file or an
                        // earlier file of the same import, stops the file, so a parameter is
                        // overridden only once and OldValue stays the true original.
                        if (_inputentries.ContainsKey(headernames[i]))
                        {
                            TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Other, LanguageSupport.Instance().Translate("@ERROR_DATABASE_INVALIDDATA_STEADYSTATE", file, headernames[i]), LanguageSupport.Instance().Translate("@ERROR_DATABASE_INVALIDDATA_STEADYSTATE_SUGGESTION"), BasicErrorTypes.Error));
                            return;
                        }
                        StaticInputModificationEntry param = columnmapperst[headernames[i]];
                        param.Key = headernames[i];
                        // The old value is captured before anything changes, from the scalar Value
                        // or from the one array element; the clear handler restores it.
                        if (param.ArrayIndex < 0)
                            param.OldValue = param.Parameter.Value;
                        else
                            param.OldValue = param.Parameter.ArrayValues[param.ArrayIndex];

                        // A non-numeric cell is stored as text without unit conversion. A numeric
                        // cell is converted from the file's unit to the parameter's unit, but only
                        // if that unit is among the parameter's available conversions. Otherwise
                        // the cell is reported and skipped, and the loop moves on to the next
                        // column of the row.
                        double numvalue = SumoConverter.ToDouble(values[i]);
                        if (double.IsNaN(numvalue))
                        {
                            param.NewValue = values[i];
                        }
                        else if (UnitConverter.MasterInstance.GetAvailableConversions(param.Parameter.Unit).Contains(units[i]))
                        {
                            param.NewValue = SumoConverter.ToString(UnitConverter.MasterInstance.ToNative(numvalue, units[i], param.Parameter.Unit));
                        }
                        else
                        {
                            TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Other, LanguageSupport.Instance().Translate("@ERROR_DATABASE_UNITCONVERSION", file, headernames[i], units[i], param.Parameter.Unit), LanguageSupport.Instance().Translate("@ERROR_DATABASE_UNITCONVERSION_SUGGESTION"), BasicErrorTypes.Error));
                            continue;
                        }
                        // Recorded before applying; the ContainsKey check above keeps Add from
                        // meeting a duplicate key.
                        _inputentries.Add(param.Key, param);
                        if (param.ArrayIndex < 0)
                        {
                            // Scalar path: set the value, rebuild array values with true, then
                            // send the parameter's core command so the engine uses the new value.
                            param.Parameter.Value = param.NewValue;
                            param.Parameter.CreateArrayValues(true);
                            _project.Engine.Core.CSumo_Command_Send(param.Parameter.GetCoreCommand(false));
                        }
                        else
                        {
                            // Array path: only the one element changes, the arrays are rebuilt
                            // with false, and the engine gets the same kind of command.
                            param.Parameter.ArrayValues[param.ArrayIndex] = param.NewValue;
                            param.Parameter.CreateArrayValues(false);
                            _project.Engine.Core.CSumo_Command_Send(param.Parameter.GetCoreCommand(false));
                        }
                        // Each symbol in Dimensionating names a parameter in the same collection
                        // whose array values are rebuilt after this change.
                        foreach (string dim in param.Parameter.Dimensionating)
                        {
                            param.Parameter.Collection.ParameterBySumoSymbol[dim].CreateArrayValues(false);
                        }
                    }
                    else
                    {
                        // Dynamic path: each column gets one value per numeric-time row. NaN cells
                        // are kept as NaN so the columns stay aligned with Times. A unit without a
                        // conversion throws, which ends this file and is caught by
                        // mi_import_Click.
                        DynamicInputEntry entry = columnmapperd[headernames[i]];
                        double numvalue = SumoConverter.ToDouble(values[i]);
                        if (double.IsNaN(numvalue))
                        {
                            entry.Values.Add(numvalue);
                        }
                        else if (UnitConverter.MasterInstance.GetAvailableConversions(entry.Parameter.Unit).Contains(units[i]))
                        {
                            entry.Values.Add(UnitConverter.MasterInstance.ToNative(numvalue, units[i], entry.Parameter.Unit));
                        }
                        else
                        {
                            throw new FormatException(string.Format("Unit conversion error in '{0}': '{1}' - cannot convert {2} to {3}", file, headernames[i], units[i], entry.Parameter.Unit));
                        }
                    }
                }
            }
            reader.Close();
            // The table is added only when at least one numeric time row was read. It is
            // initialised, added to the plant dynamics, sent to the engine and recorded so Clear
            // and Save can find it.
            if (table.Times.Count > 0)
            {
                table.InitializeDataTable();
                _project.PlantSetup.Plant.PlantDynamics.Add(table.DataTable);
                table.DataTable.UpdateEngine(_project, _project.Engine, true);
                _dynamicentries.Add(table.DataTable);
            }
        } //read input file

        /// <summary>
        /// Reads one output TSV with the same header and unit rows as input files; it only stores
        /// values, and the Upgrade methods display them later. A steady-state row gives one value
        /// per core name and array index; a numeric-time row adds a timed point to a series created
        /// on that column's first numeric row. Unlike input files, a header without ".." only skips
        /// its column, and an unknown engine variable is only reported. A non-numeric or
        /// unconvertible value in a time row throws and ends the file.
        /// </summary>
        private void ReadOutputFile(string file)
        {
            StreamReader reader = new StreamReader(file);
            string line = reader.ReadLine();
            string[] headernames = line.Split('\t');
            line = reader.ReadLine();
            string[] units = line.Split('\t');
            // Both arrays are indexed by column position; index 0, the Time column, stays null.
            DynamicOutputEntry[] columns = new DynamicOutputEntry[headernames.Length];
            StaticOutputEntry[] lastcolumns = new StaticOutputEntry[headernames.Length];
            if (headernames[0] != "Time")
            {
                TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Other, LanguageSupport.Instance().Translate("@ERROR_DATABASE_INVALIDHEADER_TIME", file, headernames[0]), LanguageSupport.Instance().Translate("@ERROR_DATABASE_INVALIDHEADER_TIME_SUGGESTION"), BasicErrorTypes.Error));
                return;
            }
            int index = 2;
            for (int i = 1; i < headernames.Length; ++i)
            {
                int markerindex = headernames[i].IndexOf("..");
                if (markerindex < 0)
                {
                    TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Other, LanguageSupport.Instance().Translate("@ERROR_DATABASE_INVALIDHEADER", file, headernames[i]), LanguageSupport.Instance().Translate("@ERROR_DATABASE_INVALIDHEADER_SUGGESTION"), BasicErrorTypes.Error));
                    continue;
                }
                StaticOutputEntry entry = new StaticOutputEntry();
                entry.ArrayIndex = -1;
                string nodename = headernames[i].Substring(0, markerindex);
                string parametername = headernames[i].Substring(markerindex + 2);
                Match m = Constants.ParameterTables.ArrayElementRegex.Match(parametername);
                if (m != null && m.Success)
                {
                    // Unlike input headers, no "[]" is appended, because the base name goes into
                    // the core variable name rather than a parameter lookup.
                    parametername = parametername.Substring(0, m.Index);
                    entry.ArrayIndex = Convert.ToInt32(m.Groups[1].Value) - 1;
                }
                // The core name comes from the resolved unit and the parameter name; it keys both
                // output dictionaries and the engine's Variables.
                string corename = HumanToAsciiConversion.SumoName(GetProcUnit(nodename), parametername);
                if (!_outputentries.ContainsKey(corename))
                {
                    // The per-variable slot is created before the engine check, so even an unknown
                    // variable gets an empty entry in _outputentries.
                    _outputentries[corename] = new Dictionary<int, StaticOutputEntry>();
                }
                if (!_project.Engine.Core.Variables.ContainsKey(corename))
                {
                    TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Other, LanguageSupport.Instance().Translate("@ERROR_DATABASE_INVALIDHEADER_VARIABLE", file, headernames[i], corename), LanguageSupport.Instance().Translate("@ERROR_DATABASE_INVALIDHEADER_VARIABLE_SUGGESTION"), BasicErrorTypes.Error));
                }
                entry.CoreName = corename;
                lastcolumns[i] = entry;
            }
            while ((line = reader.ReadLine()) != null)
            {
                // Line numbering matches ReadInputFile: the first data line is reported as 3.
                // Blank lines are not skipped here, so an empty line fails the cell count check
                // unless the file has only one column.
                ++index;
                string[] values = line.Split('\t');
                if (headernames.Length != units.Length || units.Length != values.Length)
                {
                    TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Other, LanguageSupport.Instance().Translate("@ERROR_DATABASE_CELLCOUNTMISSMATCH", file, headernames.Length.ToString(), units.Length.ToString(), values.Length.ToString(), index.ToString(), line), LanguageSupport.Instance().Translate("@ERROR_DATABASE_CELLCOUNTMISSMATCH_SUGGESTION"), BasicErrorTypes.Error));
                    return;
                }
                // A non-numeric time cell (NaN) marks the row as steady-state for every column.
                double time = SumoConverter.ToDouble(values[0]);
                for (int i = 1; i < headernames.Length; ++i)
                {
                    if (double.IsNaN(time))
                    {
                        if (_outputentries.ContainsKey(headernames[i]))
                        {
                            TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Other, LanguageSupport.Instance().Translate("@ERROR_DATABASE_INVALIDHEADER_LOADED", file, headernames[i]), LanguageSupport.Instance().Translate("@ERROR_DATABASE_INVALIDHEADER_LOADED_SUGGESTION"), BasicErrorTypes.Error));
                            continue;
                        }
                        StaticOutputEntry entry = lastcolumns[i];

                        // Only one steady-state value per variable and array index is kept; the
                        // first one read wins, and later ones, also from later files, are reported
                        // and skipped.
                        if (_outputentries[entry.CoreName].ContainsKey(entry.ArrayIndex))
                        {
                            TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Other, LanguageSupport.Instance().Translate("@ERROR_DATABASE_INVALIDHEADER_LOADED", file, headernames[i]), LanguageSupport.Instance().Translate("@ERROR_DATABASE_INVALIDHEADER_LOADED_SUGGESTION"), BasicErrorTypes.Error));
                            continue;
                        }

                        Variable variable = _project.Engine.Core.Variables[entry.CoreName];
                        double numvalue = SumoConverter.ToDouble(values[i]);
                        // Non-numeric text is stored unchanged; numbers are converted to the
                        // engine variable's own unit when that conversion is available.
                        if (double.IsNaN(numvalue))
                        {
                            entry.Value = values[i];
                        }
                        else if (UnitConverter.MasterInstance.GetAvailableConversions(variable.Unit).Contains(units[i]))
                        {
                            entry.Value = SumoConverter.ToString(UnitConverter.MasterInstance.ToNative(numvalue, units[i], variable.Unit));
                        }
                        else
                        {
                            TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Other, LanguageSupport.Instance().Translate("@ERROR_DATABASE_UNITCONVERSION", file, headernames[i], units[i], variable.Unit), LanguageSupport.Instance().Translate("@ERROR_DATABASE_UNITCONVERSION_SUGGESTION"), BasicErrorTypes.Error));
                            continue;
                        }
                        // The string value is parsed back into a number when a table or bar chart
                        // cell is filled.
                        _outputentries[entry.CoreName][entry.ArrayIndex] = entry;
                    }
                    else
                    {
                        DynamicOutputEntry entry = columns[i];
                        // The series for a column is created on its first numeric row, and it is
                        // registered under its core name and index unless another column or file
                        // already holds that slot.
                        if (entry == null)
                        {
                            entry = columns[i] = new DynamicOutputEntry();
                            columns[i].ArrayIndex = lastcolumns[i].ArrayIndex;
                            columns[i].CoreName = lastcolumns[i].CoreName;

                            if (!_dynamicoutputentries.ContainsKey(entry.CoreName))
                                _dynamicoutputentries[entry.CoreName] = new Dictionary<int, DynamicOutputEntry>();

                            if (_dynamicoutputentries[entry.CoreName].ContainsKey(lastcolumns[i].ArrayIndex))
                            {
                                TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Other, LanguageSupport.Instance().Translate("@ERROR_DATABASE_INVALIDHEADER_LOADED", file, headernames[i]), LanguageSupport.Instance().Translate("@ERROR_DATABASE_INVALIDHEADER_LOADED_SUGGESTION"), BasicErrorTypes.Error));
                                continue;
                            }

                            _dynamicoutputentries[columns[i].CoreName][columns[i].ArrayIndex] = columns[i];
                        }
                        Variable variable = _project.Engine.Core.Variables[entry.CoreName];
                        double numvalue = SumoConverter.ToDouble(values[i]);
                        if (double.IsNaN(numvalue))
                        {
                            // Time series accept only numbers, so a text cell in a time row throws
                            // and stops the file.
                            throw new FormatException(String.Format("File: {0} Unable to add non-number dynamics data for ({0};{1})", file, time, values[i]));
                        }
                        if (UnitConverter.MasterInstance.GetAvailableConversions(variable.Unit).Contains(units[i]))
                        {
                            // Points are stored as (time, value in the variable's unit) in file
                            // order; UpgradeTimeChart plots them in that order.
                            entry.TimedValues.Add(new KeyValuePair<double, double>(time, UnitConverter.MasterInstance.ToNative(numvalue, units[i], variable.Unit)));
                        }
                        else
                        {
                            throw new FormatException(string.Format("Unit conversion error in '{0}': '{1}' - cannot convert {2} to {3}", file, headernames[i], units[i], variable.Unit));
                        }
                    }
                }
            }
            reader.Close();
        }

        /// <summary>
        /// Adds at most one "Measured" column next to each column that has a Reference. The column
        /// list is copied first because AddColumn changes the collection during the loop. For each
        /// row with a variable, the key is the column's namespace followed by the variable symbol.
        /// A measured value with the same array index fills a REAL cell in the new column, which is
        /// created the first time a match is found. Rows without a match get no cell in that
        /// column.
        /// </summary>
        private void UpgradeTable(TableTab table)
        {
            foreach (ColumnDescriptor descriptor in new List<ColumnDescriptor>(table.Chart.Columns))
            {
                if (descriptor.Reference != null)
                {
                    ColumnDescriptor newcol = null;
                    string ns = descriptor.Reference.NameSpace;
                    foreach (OutputRow row in table.Chart.Rows)
                    {
                        if (row.Variable != null)
                        {
                            string corename = ns + row.Variable.Symbol;
                            if (_outputentries.ContainsKey(corename))
                            {
                                foreach (StaticOutputEntry entry in _outputentries[corename].Values)
                                {
                                    if (entry.ArrayIndex == descriptor.ArrayIndex)
                                    {
                                        // The measured column's name is computed with index -1,
                                        // while the column keeps the source column's array index.
                                        if (newcol == null)
                                            newcol = table.Chart.AddColumn("Measured " + descriptor.Reference.ComputeColumnName(-1), null, descriptor.ArrayIndex);
                                        row.Cells[newcol] = new OutputCell();
                                        row.Cells[newcol].Type = CType_e.REAL;
                                        row.Cells[newcol].Value = SumoConverter.ToDouble(entry.Value);
                                    }
                                }
                            }
                        }
                    }
                    // The column is recorded only if at least one row matched, so the clear
                    // handler has it to remove and Save has it to write.
                    if (newcol != null)
                    {
                        _columnsaddedtotables.Add(new KeyValuePair<TableTab, ColumnDescriptor>(table, newcol));
                        _modifiedtables.Add(table);
                    }
                }
            }
        }

        /// <summary>
        /// Bar chart version of UpgradeTable. It works on a copy of the column list, builds keys
        /// from the column's namespace and each row reference's symbol, and creates one "Measured"
        /// column per source column on the first match. Unlike tables, the column name is computed
        /// with the source column's array index, and cells take a plain double.
        /// </summary>
        private void UpgradeBarchart(BarChartTab barchart)
        {
            foreach (HistoColumn column in new List<HistoColumn>(barchart.Chart.Chart.Columns))
            {
                if (column.Reference != null)
                {
                    HistoColumn newcol = null;
                    string ns = column.Reference.NameSpace;
                    foreach (HistoRow row in barchart.Chart.Chart.Rows)
                    {
                        if (row.Reference != null)
                        {
                            string corename = ns + row.Reference.Symbol;
                            if (_outputentries.ContainsKey(corename))
                            {
                                foreach (StaticOutputEntry entry in _outputentries[corename].Values)
                                {
                                    if (entry.ArrayIndex == column.ArrayIndex)
                                    {
                                        if (newcol == null)
                                            newcol = barchart.Chart.AddColumn("Measured " + column.Reference.ComputeColumnName(column.ArrayIndex), null, column.ArrayIndex);
                                        row.Cells[newcol] = SumoConverter.ToDouble(entry.Value);
                                    }
                                }
                            }
                        }
                    }
                    if (newcol != null)
                    {
                        _columnsaddedtobarcharts.Add(new KeyValuePair<BarChartTab, HistoColumn>(barchart, newcol));
                        _modifiedbarcharts.Add(barchart);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a measured twin for each line whose reference full name and array index have an
        /// imported time series. The twin has the same color, and its points are added in the
        /// stored order. The lines are copied first because AddMeasuredParameter adds to the
        /// collection being scanned. The chart is unlocked only while lines are added, and its
        /// previous lock state is then restored.
        /// </summary>
        private void UpgradeTimeChart(TimeChartTab timechart)
        {
            Sumo.GUI.Charts.Timecharts.TimeChart chart = timechart.Chart;
            List<TimeLine> tls = new List<TimeLine>();
            tls.AddRange(chart.Chart.TimeLines);
            bool locked = chart.Chart.Locked;
            chart.Chart.Locked = false;
            foreach (TimeLine line in tls)
            {
                if (line.Reference != null && _dynamicoutputentries.ContainsKey(line.Reference.FullName) && _dynamicoutputentries[line.Reference.FullName].ContainsKey(line.ArrayIndex))
                {
                    TimeLine timeline = chart.AddMeasuredParameter("Measured " + line.FormattedName);
                    timeline.Color = line.Color;
                    foreach (KeyValuePair<double, double> xy in _dynamicoutputentries[line.Reference.FullName][line.ArrayIndex].TimedValues)
                    {
                        chart.Chart.AddDataPoint(timeline, new PointD(xy.Key, xy.Value));
                    }
                    _linesaddedtocharts.Add(new KeyValuePair<TimeChartTab, TimeLine>(timechart, timeline));
                }
            }
            chart.Chart.Locked = locked;
            // Checkbox state is refreshed so the new lines show up in the chart's line selection.
            timechart.Chart.ForceCheckCheckboxes();
        }

        /// <summary>
        /// Sends each tab to the matching upgrade method by its runtime type; tabs of any other
        /// type are left unchanged.
        /// </summary>
        private void UpgradeChart(OutputTab charttab)
        {
            if (charttab is TableTab)
                UpgradeTable(charttab as TableTab);
            else if (charttab is BarChartTab)
                UpgradeBarchart(charttab as BarChartTab);
            else if (charttab is TimeChartTab)
                UpgradeTimeChart(charttab as TimeChartTab);
        }

        /// <summary>
        /// Runs a whole import. It needs a loaded model, because parameter changes and dynamic
        /// tables are sent to the engine. After the user picks a folder, any earlier import is
        /// undone, all input files are read, the input views are refreshed, all output files are
        /// read, and every chart tab is upgraded. A failure in one file is logged and shown, and
        /// the remaining files are still read. The plant-modified flag is restored afterwards and
        /// the project is marked modified, so Save writes the records.
        /// </summary>
        private void mi_import_Click(object sender, EventArgs e)
        {
            if (!_project.Engine.IsModelLoaded)
            {
                SumoMessageBox.Show("Sumo should be ready for simulation before you can import data");
                return;
            }
            // Remembered so that the parameter edits below do not leave the plant flagged as
            // modified once the import is done.
            bool plantmodified = _project.IsPlantModified;
            FolderBrowserDialog folderDialog = new FolderBrowserDialog();
            folderDialog.ShowNewFolderButton = false;
            folderDialog.Description = "Select Scenario folder";
            folderDialog.SelectedPath = _rootdir;
            if (folderDialog.ShowDialog() != DialogResult.OK)
                return;
            // Imports do not stack: the previous import is fully undone before the new one is
            // read.
            if (_inputentries.Count > 0 || _dynamicentries.Count > 0 || _outputentries.Count > 0)
                mi_clear_Click(sender, e);

            DirectoryInfo di = new DirectoryInfo(folderDialog.SelectedPath);
            // Files whose names start with "input" and end in ".tsv" are read in the order
            // GetFiles returns them; that order decides which file wins on duplicate headers.
            foreach (FileInfo file in di.GetFiles("input*.tsv"))
            {
                try
                {
                    ReadInputFile(file.FullName);
                }
                catch (Exception ex)
                {
                    SumoLogger.LogException(ex);
                    SumoMessageBox.Show("Exception logged during PRITAVIK load of " + file.FullName);
                }
            }
            // Parameter tables are refreshed after all input files, so they show the imported
            // values before output files are read.
            _project.Environment.InputConstants.ForceRefreshTable();
            _project.Environment.InputSetup.ForceRefreshTable();

            foreach (FileInfo file in di.GetFiles("output*.tsv"))
            {
                try
                {
                    ReadOutputFile(file.FullName);
                }
                catch (Exception ex)
                {
                    SumoLogger.LogException(ex);
                    SumoMessageBox.Show("Exception logged during PRITAVIK load of " + file.FullName);
                }
            }

            // Output files are all read first, then every chart tab is upgraded once against the
            // combined measured data.
            foreach (OutputTab tab in _project.Environment.OutputSetup.GetChartTabs().TabPages)
                UpgradeChart(tab);

            foreach (TableTab tab in _modifiedtables)
                tab.Chart.RefreshColumns();

            // The undo history is emptied after the import's direct changes to parameters and
            // charts.
            UndoManager.Instance.Clear();
            _project.IsPlantModified = plantmodified;
            _project.IsProjectModified = true;
            mi_clear.Enabled = true;
            _mainform.Refresh();
        }

        /// <summary>
        /// Undoes an import. A parameter goes back to OldValue only while its current value still
        /// equals the imported NewValue, so a value edited after the import is kept; array elements
        /// are also checked against the array's length. Added table columns, bar chart columns,
        /// dynamic tables and time lines are then removed, the views are refreshed and the records
        /// are emptied. Like the import, it keeps the plant-modified flag and marks the project
        /// modified.
        /// </summary>
        private void mi_clear_Click(object sender, EventArgs e)
        {
            bool plantmodified = _project.IsPlantModified;
            foreach (StaticInputModificationEntry param in _inputentries.Values)
            {
                if (param.ArrayIndex < 0)
                {
                    //check to make sure the value is not overriden
                    if (param.NewValue == param.Parameter.Value)
                    {
                        param.Parameter.Value = param.OldValue;
                        param.Parameter.CreateArrayValues(true);
                        _project.Engine.Core.CSumo_Command_Send(param.Parameter.GetCoreCommand(false));
                    }
                }
                else
                {
                    if (param.ArrayIndex < param.Parameter.ArrayValues.Count && param.NewValue == param.Parameter.ArrayValues[param.ArrayIndex])
                    {
                        param.Parameter.ArrayValues[param.ArrayIndex] = param.OldValue;
                        param.Parameter.CreateArrayValues(false);
                        _project.Engine.Core.CSumo_Command_Send(param.Parameter.GetCoreCommand(false));
                    }
                }
                // Dependent parameters are rebuilt for every entry, including ones whose value was
                // left alone.
                foreach (string dim in param.Parameter.Dimensionating)
                {
                    param.Parameter.Collection.ParameterBySumoSymbol[dim].CreateArrayValues(false);
                }
            }
            foreach (KeyValuePair<TableTab, ColumnDescriptor> pair in _columnsaddedtotables)
            {
                pair.Key.Chart.Columns.Remove(pair.Value);
            }
            // Removing the column objects is not enough; each modified table rebuilds its
            // displayed columns from the list.
            foreach (TableTab tab in _modifiedtables)
            {
                tab.Chart.RefreshColumns();
            }
            foreach (KeyValuePair<BarChartTab, HistoColumn> pair in _columnsaddedtobarcharts)
            {
                pair.Key.Chart.RemoveColumn(pair.Value.Name);
            }
            foreach (InputDataTable tab in _dynamicentries)
            {
                // Each dynamic table is unloaded from the engine before it leaves the plant
                // dynamics, so the engine stops using it.
                _project.Engine.SendCommand(tab.GetCoreUnloadCommand());
                _project.PlantSetup.Plant.PlantDynamics.Remove(tab);
            }
            foreach (KeyValuePair<TimeChartTab, TimeLine> pair in _linesaddedtocharts)
            {
                pair.Key.Chart.Chart.TimeLines.Remove(pair.Value);
                // After a line is removed, Fast is turned off and the checkboxes are rebuilt so
                // the chart reflects the smaller line set.
                pair.Key.Chart.Chart.Fast = false;
                pair.Key.Chart.ForceCheckCheckboxes();
            }
            _linesaddedtocharts.Clear();
            _columnsaddedtotables.Clear();
            _columnsaddedtobarcharts.Clear();
            _dynamicoutputentries.Clear();
            // The input views are refreshed after the parameter values above have been restored.
            _project.Environment.InputConstants.ForceRefreshTable();
            _project.Environment.InputSetup.ForceRefreshTable();
            _inputentries.Clear();
            _outputentries.Clear();
            _dynamicentries.Clear();
            // The undo history is emptied again, because the undone changes did not go through it.
            UndoManager.Instance.Clear();
            _project.IsPlantModified = plantmodified;
            _project.IsProjectModified = true;
            mi_clear.Enabled = false;
            _mainform.Refresh();
        }

        /// <summary>
        /// Shows a fixed acknowledgement text in a plain message box with no icon.
        /// </summary>
        private void mi_about_Click(object sender, EventArgs e)
        {
            SumoMessageBox.Show("The Hach WIMS database import feature was developed with the support of Example Utility District, Sampletown (http://www.example-utility.example/)", "Sumo", MessageBoxButtons.OK, MessageBoxIcon.None);
        }
    }
}
