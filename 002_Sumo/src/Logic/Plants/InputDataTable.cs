/*
 * Holds one table of time-series input columns for the plant or a process unit, and moves it
 * between pasted text, TSV files and engine command strings. PastedData fills Columns from
 * tab-separated text and converts every value to its column's native unit. WriteCoreTSV writes
 * native values for the engine, while WriteSaveTSV writes converted values with a unit row.
 * UpdateEngine rewrites the core file when needed and sends unload and load commands. The Loaded
 * flag is set by GetCoreCommand and cleared by GetCoreUnloadCommand, which keeps those two
 * commands paired. Revalidate re-resolves the column headers against a new owner.
 */
using Sumo.Engine;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Sumo.Logic.Plants
{
    internal class InputDataTable
    {
        public ProcUnit Owner { get; set; }
        public string Name { get; set; }
        public string LastError { get; set; }
        public InterpolationType Interpolation { get; set; }
        public bool Cycle { get; set; }

        /// <summary>
        /// Only emitted when Cycle is true, and GetCoreCommand overwrites CycleStartMs with 0
        /// before formatting, so any other start value set here is not kept.
        /// </summary>
        public long CycleStartMs { get; set; }
        public long CycleTimeMs { get; set; }

        public string Command { get; set; }
        public string Filename { get; set; }
        public bool Enabled { get; set; }
        public bool ModelError { get; set; }

        public BasicProject Project { get; set; }

        public string SaveFilename { get; set; }
        public List<InputDataColumn> Columns { get; private set; }

        // has been loaded by core
        public bool Loaded { get; set; }

        /// <summary>
        /// Owner's visible name and the table name, or a "Plant" prefix when there is no owner; for
        /// example Name "Feed" with no owner gives "Plant Feed".
        /// </summary>
        public string Fullname
        {
            get
            {
                if (Owner != null) { return $"{Owner.VisibleName} {Name}"; }
                return $"Plant {Name}";
            }
        }

        /// <summary>
        /// A new table is enabled and not loaded, has no interpolation and an empty filename, and
        /// has no columns until PastedData adds them.
        /// </summary>
        public InputDataTable(BasicProject project)
        {
            Interpolation = InterpolationType.None;
            Filename = string.Empty;
            Enabled = true;
            ModelError = false;
            Columns = new List<InputDataColumn>();

            Project = project;
            Loaded = false;
        }
        
        /// <summary>
        /// Interpolation None adds no option. Example: Linear, Cycle true, CycleTimeMs 3600000,
        /// Filename a.tsv and Command x give loadtsv "a.tsv" -interpolation linear -cyclestart 0
        /// -cycletime 3600000 x;
        /// </summary>
        public string GetCoreCommand()
        {
            string interp = "";
            string cycle = "";
            switch (Interpolation)
            {
                case InterpolationType.Linear:
                    interp = " -interpolation linear";
                    break;

                case InterpolationType.Cubic:
                    interp = " -interpolation cubic";
                    break;
            }

            if (Cycle)
            {
                CycleStartMs = 0;

                cycle = $" -cyclestart {CycleStartMs} -cycletime {CycleTimeMs}";
            }

            // Only a call made while enabled and not yet loaded returns the active command and
            // sets Loaded; every other call returns the same text with a leading '#'.
            if (Enabled && !Loaded)
            {
                Loaded = true;
                return $"loadtsv \"{Filename}\"{interp}{cycle} {Command};";
            }
            return $"#loadtsv \"{Filename}\"{interp}{cycle} {Command};";
        }

        /// <summary>
        /// The command gets a leading '#' when the table is not loaded, and Loaded is always
        /// cleared, so the next GetCoreCommand on an enabled table is active again.
        /// </summary>
        public string GetCoreUnloadCommand()
        {
            StringBuilder sb = new StringBuilder();

            if (!Loaded)
            {
                sb.Append("#");
            }

            sb.Append("unloadtsv \"");
            sb.Append(Filename);
            sb.Append("\";");

            Loaded = false;

            return sb.ToString();
        }

        /// <summary>
        /// Records the path in Filename so GetCoreCommand loads this file. Columns whose core
        /// header is empty are left out of the file. Columns must hold at least one column, because
        /// the row count comes from Columns[0].Data.
        /// </summary>
        public void WriteCoreTSV(string filename)
        {
            Filename = filename;

            StreamWriter sw = new StreamWriter(filename);

            List<InputDataColumn> cols = new List<InputDataColumn>();
            string l = "";
            string h;
            foreach (var c in Columns)
            {
                h = c.GetCoreHeader();
                if (!string.IsNullOrEmpty(h))
                {
                    l = l + "\t" + h;
                    cols.Add(c);
                }
            }
            // Substring(1) drops the tab that was put in front of the first header.
            sw.WriteLine(l.Substring(1));

            for (int i = 0; i < Columns[0].Data.Count; ++i)
            {
                // The first value of each row comes from Columns[0] with no NaN check, and the
                // remaining values come from cols starting at index 1; NaN is written as "?".
                l = SumoConverter.ToString(Columns[0].Data[i]);
                for (int j = 1; j < cols.Count; ++j)
                {
                    if (Double.IsNaN(cols[j].Data[i]))
                    {
                        l += "\t?";
                    }
                    else
                    {
                        l = l + "\t" + SumoConverter.ToString(cols[j].Data[i]);
                    }
                }
                sw.WriteLine(l);
            }

            sw.Close();
        }

        /// <summary>
        /// Same layout as WriteCoreTSV, but the headers carry the owner's visible name, a second
        /// row holds unit names, and values are converted out of native units; the path is kept in
        /// SaveFilename.
        /// </summary>
        public void WriteSaveTSV(string filename)
        {
            SaveFilename = filename;

            StreamWriter sw = new StreamWriter(filename);

            List<InputDataColumn> cols = new List<InputDataColumn>();
            string l = "";
            string h;
            foreach (var c in Columns)
            {
                h = c.GetTSVHeader(Owner == null ? "" : Owner.VisibleName);
                if (!string.IsNullOrEmpty(h))
                {
                    l = l + "\t" + h;
                    cols.Add(c);
                }
            }
            sw.WriteLine(l.Substring(1));

            l = "";
            foreach (var c in cols)
            {
                l = l + "\t" + c.UnitConversion.UnitName;
            }
            sw.WriteLine(l.Substring(1));

            for (int i = 0; i < Columns[0].Data.Count; ++i)
            {
                l = SumoConverter.ToString(Columns[0].UnitConversion.ConvertFromNative(Columns[0].Data[i]));
                for (int j = 1; j < cols.Count; ++j)
                {
                    if (Double.IsNaN(cols[j].Data[i]))
                    {
                        l += "\t?";
                    }
                    else
                    {
                        l = l + "\t" + SumoConverter.ToString(cols[j].UnitConversion.ConvertFromNative(cols[j].Data[i]));
                    }
                }
                sw.WriteLine(l);
            }

            sw.Close();
        }

        /// <summary>
        /// For each column after the time column, the header built with the current owner's name is
        /// parsed against pu and its parent. The conversion is then rebuilt from the new native
        /// unit to the display unit chosen before. Owner is replaced only at the end, after the
        /// loop.
        /// </summary>
        public void Revalidate(ProcUnit pu)
        {
            ModelError = false;
            for (int i = 1; i < Columns.Count; ++i)
            {
                // The old conversion is kept so that its unit name can be reused and so that it
                // can be restored if no conversion exists.
                var cc = Columns[i].UnitConversion;

                if (!Columns[i].ParseTSVHeader(pu.Parent, pu, Columns[i].GetTSVHeader(Owner == null ? "" : Owner.VisibleName)))
                {
                    ModelError = true;
                    // The loop stops at the first failing column, so later columns are not
                    // rechecked.
                    break;
                }

                var n = Columns[i].UnitConversion.NativeUnit;
                Columns[i].UnitConversion = UnitConverter.MasterInstance.GetConversion(n, cc.UnitName);
                if (Columns[i].UnitConversion == null)
                {
                    Columns[i].UnitConversion = cc;
                    ModelError = true;
                    break;
                }
            }
            Owner = pu;
        }

        public bool PastedData(string data, bool validateHeaders, ProcUnit owner)
        {
            Owner = owner;

            // Removing carriage returns lets CRLF text split cleanly on '\n' alone.
            data = data.Replace("\r", "");

            data = HumanToAsciiConversion.NormalizeUserString(data);

            string[] lines = data.Split('\n');
            // At least a header line and a unit line are needed, and the header line must not be
            // empty.
            if (lines == null || lines.Length < 2 || lines[0] == "") 
            {
                LastError = "@ERROR_DATAINPUT_NODATAONCLIPBOARD";
                return false;
            }
            string[] words = lines[0].Split('\t');
			// A time column plus at least one data column is required.
			if (words == null || words.Length < 2)
			{
                LastError = "@ERROR_DATAINPUT_NODATAONCLIPBOARD";
                return false;
            }

            for (int i = 0; i < words.Length; ++i)
            {
                words[i] = words[i].Trim();
            }
            // Headers are trimmed before this check, so " Time " is accepted.
            if (words[0].ToLowerInvariant() != "time")
            {
                LastError = "@ERROR_DATAINPUT_FIRSTROWNOTIME";
                return false;
            }
            Columns.Add(new InputDataTimeColumn());
            for (int i = 1; i < words.Length; ++i)
            {
                InputDataColumn idc = new InputDataColumn();

                // When validated, each header must resolve to a parameter of the plant for Owner.
                // When not validated, the raw header text becomes the symbol and the conversion
                // has empty units and factor 1.
                if (validateHeaders)
                {
                    if (!idc.ParseTSVHeader(Project.PlantSetup.Plant, Owner, words[i]))
                    {
                        LastError = $"@ERROR_DATAINPUT_PARAMETERMISSING {words[i]}";
                        return false;
                    }
                }
                else
                {
                    idc.WTable = Project.PlantSetup.Plant;
                    idc.ParameterSumoSymbol = words[i];
                    idc.UnitConversion = new UnitConverter.Conversion("", "", "", 1);
                }
                Columns.Add(idc);
            }

            // An empty unit row keeps the conversions from header parsing. Otherwise there must be
            // one unit per column, time column included, and each unit is converted from that
            // column's native unit.
            if (!string.IsNullOrEmpty(lines[1]))
            {
                words = lines[1].Split('\t');
                if (words.Length != Columns.Count)
                {
                    LastError = $"@ERROR_DATAINPUT_UNITROW_COUNTMISMATCH";
                    return false;
                }

                for (int i = 0; i < words.Length; ++i)
                {
                    var h = Columns[i].UnitConversion.NativeUnit;
                    if (validateHeaders)
                    {
                        Columns[i].UnitConversion = UnitConverter.MasterInstance.GetConversion(h, words[i]);
                        if (Columns[i].UnitConversion == null)
                        {
                            LastError = "@ERROR_DATAINPUT_UNITROW_CONVERSIONERROR " + h + " -> " + words[i];
                            return false;
                        }
                    }
                    else
                    {
                        // Without validation, each column converts from the given unit to itself.
                        Columns[i].UnitConversion = UnitConverter.MasterInstance.GetConversion(words[i], words[i]);
                    }
                }
            }
            // Data starts at line index 2, empty lines such as a trailing newline are skipped, and
            // the reported row number is this zero-based line index.
            for (int i = 2; i < lines.Length; ++i)
            {
                if (lines[i] != "")
                {
                    words = lines[i].Split('\t');
                    if (words.Length != Columns.Count)
                    {
                        LastError = $"@ERROR_DATAINPUT_DATAROW_COUNTMISMATCH {i}";
                        return false;
                    }

                    for (int j = 0; j < Columns.Count && j < words.Length; ++j)
                    {
                        // A cell that parses to NaN is kept as NaN and written back as "?" later;
                        // every other value is stored in native units.
                        double d = SumoConverter.ToDouble(words[j]);
                        if (Double.IsNaN(d))
                        {
                            Columns[j].Data.Add(Double.NaN);
                        }
                        else
                        {
                            Columns[j].Data.Add(Columns[j].UnitConversion.ConvertToNative(d));
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Nothing happens while no model is loaded. A disabled table is only unloaded. On the
        /// enabled path any loaded copy is unloaded first, which clears Loaded, so the final
        /// GetCoreCommand always sends an active load.
        /// </summary>
        public void UpdateEngine(BasicProject project, ProtoEngine engine, bool writeanyway)
        {
            if (!engine.IsModelLoaded)
            {
                return;
            }

            if (!Enabled)
            {
                if (Loaded)
                {
                    engine.SendCommand(GetCoreUnloadCommand());
                    Loaded = false;
                }
                return;
            }
            // The core file is rewritten when forced, when no file name is set, or when the file
            // does not exist.
            if (writeanyway || string.IsNullOrEmpty(Filename) || !SumoFileHandler.Exists(Filename))
            {
                if (Loaded)
                {
                    engine.SendCommand(GetCoreUnloadCommand());
                }
                // For example, no owner and Name "Inflow" give Plant_Inflow.tsv inside the project
                // data path.
                var f = (Owner == null ? "Plant" : Owner.CalculatedSumoName) + "_" + Name + ".tsv";
                WriteCoreTSV(project.ProjectDataPath + Path.DirectorySeparatorChar + f);
            }
            else
            {
                if (Loaded)
                {
                    engine.SendCommand(GetCoreUnloadCommand());
                }
            }
            engine.SendCommand(GetCoreCommand());
        }
    }
}
