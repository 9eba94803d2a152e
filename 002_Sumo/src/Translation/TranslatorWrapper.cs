/*
 * Builds the input for the process-code translator from a working table and writes the result as
 * XML. Translate checks units, deletes old Unit*.ovl files and subscribes ExpansionHandler for the
 * duration of the run. It then feeds global attributes, handlings, parameters, units and
 * connections into a "Plant" root unit, which is loaded and serialized. While subscribed,
 * ExpansionHandler writes one tab-separated .ovl file per expanded unit of that root.
 * SetOutputFilePath and SetPlantWideCodeFilePath supply the two paths that Translate reads from
 * fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sumo.Logic.Plants;
using ProcessCodeReader;
using ProcessCodeTranslator;
using ProcessCodeTranslator.Events;
using Sumo.Logic.Models;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;
using Utl;

namespace Sumo.Translation
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security;

    internal class TranslatorWrapper
    {
        
        /// <summary>
        /// Destination of SerializeToXml; it is only set through SetOutputFilePath, which checks
        /// that the directory exists.
        /// </summary>
        private string _outputFilePath;
        private string _plantwide;

        private readonly object _lock = new object();

        #region Impl

        /// <summary>
        /// Root unit of the current run; ExpansionHandler ignores events until it and _table are
        /// set, and both keep their values after Translate returns.
        /// </summary>
        private ProcessUnit _root;
        private WorkingTable _table;

        #endregion Impl

        #region private ClearOVLs()

        /// <summary>
        /// Deletes the overlay files of an earlier run so that only files written during this run
        /// remain. A file that cannot be deleted is logged and skipped, and the loop goes on.
        /// </summary>
        private void ClearOVLs()
        {
            foreach (var file in Directory.EnumerateFiles(Path.Combine(_table.Project.ProjectDataPath), "Unit*.ovl"))
            {
                try
                {

                   SumoFileHandler.Delete(file);
                }
                catch (Exception e)
                {
                    SumoLogger.LogException(e);
                }
            }
        }

        #endregion private ClearOVLs()

        #region private ExpansionHandler(ExpansionEvent e)

        /// <summary>
        /// Reacts only to "Code" sheet expansions of direct children of the current root. Each
        /// record becomes one tab-separated line: Symbol, target symbol, Name, $name scope and
        /// Rule.
        /// </summary>
        private void ExpansionHandler(ExpansionEvent e)
        {
            if (_root == null || _table == null)
                return;
            if (_root != e.Expandable.Parent)
                return;
            if (e.SheetName != "Code")
                return;

            const string scopeStr = "$name";
            foreach (var unit in _table.Units)
            {
                // Units are matched by name, and the file is named after the table key, for
                // example key 7 gives Unit7.ovl; only the first match is written, because of the
                // break below.
                if (unit.Value.Name == e.Expandable.Name)
                {
                    StreamWriter sw = null;
                    try
                    {
                        

                        sw = new StreamWriter(Path.Combine(_table.Project.ProjectDataPath, string.Format("Unit{0}.ovl", unit.Key.ToString())));
                        foreach (var record in e.Expansion)
                        {
                            var to = record.GetProperty("ToSumoSymbol");
                            var from = record.GetProperty("Symbol");
                            // An empty ToSumoSymbol falls back to the record's own Symbol, so the
                            // second column is never empty when a Symbol exists.
                            if(string.IsNullOrEmpty(to))
                                to = from;

                            var scope = record.GetProperty(scopeStr);
                            sw.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}", from, to, record.GetProperty("Name"), scope, record.GetProperty("Rule"));
                        }
                    }
                    catch (Exception exc)
                    {
                        // Write errors are logged rather than thrown, so one failed overlay file
                        // does not abort the expansion; the finally block still closes the writer.
                        SumoLogger.LogException(exc);
                    }
                    finally
                    {
                        if(sw != null)
                            sw.Close();
                    }
                    break;
                }
            }
        }
        #endregion private ExpansionHandler(ExpansionEvent e)

        #region Public Functions

        public bool SetOutputFilePath(string path)
        {
            // Returns false without storing the path when its directory does not exist; for a bare
            // file name, GetDirectoryName gives an empty string and the check fails as well.
            if (!Directory.Exists(Path.GetDirectoryName(path)))
                return false;
            _outputFilePath = path;
            return true;
        }

        public bool SetPlantWideCodeFilePath(string path)
        {
            if (!SumoFileHandler.Exists(path))
                return false;
            _plantwide = path;
            return true;
        }

        #endregion Public Functions

        #region public Translate(WorkingTable table, List<SumoCode> plantwideparam, List<SumoCode> plantwidecode)

        /// <summary>
        /// Serialized by _lock, because the fields _table and _root are shared with
        /// ExpansionHandler. It returns true on success and reports problems by throwing.
        /// </summary>
        public bool Translate(WorkingTable table, List<SumoCode> plantwideparam, List<SumoCode> plantwidecode)
        {
            lock (_lock)
            {
                _table = table;
                string error = "";
                // Collects every unit marked NotWorking into a list that starts with a comma;
                // Substring(2) then strips the leading ", ". For units A and B, ", A, B" becomes
                // "A, B".
                foreach (var unit in _table.Units.Values)
                    if(unit.NotWorking)
                        error +=", "+unit.VisibleName;
                if (!string.IsNullOrEmpty(error))
                {
                    error = error.Substring(2);
                    throw new GUIFriendlyException("Not working units", "@ERROR_PRETRANSLATE_NOTWORKING", ExceptionSource.Core) { Data = { { ExDataKey.NotWorkingUnits, error } } };
                }

                ClearOVLs();

                // The delegate is kept in a variable so that the same instance can be passed to
                // Unsubscribe in the finally block.
                Action<ExpansionEvent> handler = e => ExpansionHandler(e);
                try
                {
                    EventAggregator.Instance.Subscribe(handler);

                    // This check runs after subscribing, but the finally block still unsubscribes
                    // the handler.
                    if (table.GlobalModel == null)
                        throw new ArgumentException("Please specify a global model before running the translator");
                    // Process code is searched in the configured process-code locations plus the
                    // project data folder.
                    var trans = Translator.Create(new HashSet<string>(table.Project.Environment.Settings.ProcessCodes) { table.Project.ProjectDataPath }, SumoLogger.XLSXLibLogger);


                    trans.AddModel("MODEL", table.GlobalModel.Name);

                    // Sorting is switched off only when the INI key nocompile has the value
                    // "nosort".
                    if(INIManager.Instance.Value("nocompile")=="nosort")
                        trans.DisableSorting();

                    var globalAttr = new List<SumoCode>();
                    foreach (var globalAttribute in _table.GlobalAttributes)
                    {
                        var sc = new SumoCode();
                        sc.SetProperty("Symbol", globalAttribute.Key);
                        sc.SetProperty("Default", globalAttribute.Value.Value.ToString());
                        globalAttr.Add(sc);
                    }
                    trans.SetGlobalAttributes(globalAttr);


                    // global state variables
                    var globals = new GroupedList<SumoCode>();
                    const string infoStr = "$info";
                    const string typeStr = "$type";
                    const string guiStr = "$guiId";
                    var scV = new SumoCode();
                    scV.SetProperty("Symbol", "G.SV");
                    scV.SetProperty("Default", ToUpperFirst(table.GasPhase));
                    scV.SetProperty(typeStr, "Handling");
                    scV.SetProperty(infoStr, "Scope(MODEL)");
                    globals.Add("Scope(MODEL)", scV);


                    foreach (StateVariable sventry in table.GlobalModel.StateVariables.Rows)
                    {
                        if (sventry.ChosenHandling != "default")
                        {
                            var sc = new SumoCode();
                            sc.SetProperty("Symbol", sventry.Symbol);
                            sc.SetProperty("Default", ToUpperFirst(sventry.ChosenHandling));
                            sc.SetProperty(typeStr, "Handling");
                            sc.SetProperty(infoStr, "Scope(MODEL)");
                            globals.Add("Scope(MODEL)", sc);
                        }
                    }
                    trans.SetGlobalHandlings(globals);

                    // The callback attaches a single model entry, MODEL, which is the name that
                    // trans.AddModel registered above.
                    _root = trans.CreateRoot("Plant", "", delegate(ProcessUnit pu)
                                                    {
                                                        var sc = new SumoCode();
                                                        sc.SetProperty("Symbol", "MODEL");
                                                        sc.SetProperty("$type", "Model");
                                                        var models = new List<SumoCode> { sc };

                                                        pu.SetModels(models);
                                                    }

                        );

                    var parameters = new List<SumoCode>();
                    var units = new List<SumoCode>();
                    var intpipes = new List<SumoCode>();

                    _root.SetCode(plantwidecode);

                    // The built-in PAR row always comes first; the plant-wide parameters are
                    // appended after it further down. Its limit values are quoted, while the other
                    // fields are not.
                    var pscode = new SumoCode();
                    pscode.SetProperty("Symbol", "PAR");
                    pscode.SetProperty("Name", "MODEL.PAR.Name");
                    pscode.SetProperty("Default", "MODEL.PAR.Default");
                    pscode.SetProperty("Low limit", "\"MODEL.PAR.Low limit\"");
                    pscode.SetProperty("High limit", "\"MODEL.PAR.High limit\"");
                    pscode.SetProperty("Unit", "MODEL.PAR.Unit");
                    pscode.SetProperty("$row", "SUMO");
                    parameters.Add(pscode);

                    var pipelessConnectors = new List<Connector>();

                    foreach (var pu in table.Units.Values)
                    {
                        // Model attributes are refreshed before they are read, so the values
                        // written below reflect the unit's current model.
                        pu.RefreshModelAttributes();

                        var sc = new SumoCode();
                        sc.SetProperty("Unit component", pu.Shared.CompName);
                        sc.SetProperty("Unit name", pu.Name);
                        sc.SetProperty("Models", "MODEL");
                        sc.SetProperty(guiStr, pu.Identifier.ToString());

                        // attrs in unit
                        foreach (var attr in pu.Attributes.PULevelAttributes)
                        {
                            // Constant and required attributes are left out; every other
                            // unit-level attribute is written as its value string.
                            if (!attr.Value.Rule_Constant && !attr.Value.Rule_Required)
                                sc.SetProperty(attr.Key, attr.Value.Value.ToString());
                        }
                        // attrGroups in unit
                        foreach (var group in pu.Attributes.AttributeGroups)
                        {
                            // by entries
                            foreach (var entry in group.Value.Values)
                            {
                                // model values
                                if (pu.AutoChosenPU && group.Value.Rule_GUIGroup)
                                    sc.SetProperty(entry.Key, (pu.ModelBased.GUIGroups[group.Key].Selected == pu.ModelBased.GUIGroups[group.Key].Values[entry.Key]).ToString());
                                else // user - value
                                    sc.SetProperty(entry.Key, (group.Value.Selected == entry.Value).ToString());
                            }
                        }

                        // Custom handlings are written only when they are neither constant nor
                        // required and are not "default"; for example, "steady" becomes "Steady".
                        foreach (var customsv in pu.Attributes.CustomSVHandling)
                        {
                            if(!customsv.Value.Rule_Constant && !customsv.Value.Rule_Required && customsv.Value.Value != "default")
                                sc.SetProperty(customsv.Key, ToUpperFirst(customsv.Value.Value));
                        }
                        foreach (var conn in pu.Connectors)
                        {
                            // Output connectors with no attached pipe are collected, so that a
                            // placeholder unit and a connection can be generated for each of them
                            // below.
                            if(conn.CType == ConIO.Outp && conn.Pipes.Count == 0)
                                pipelessConnectors.Add(conn);
                        }
                        units.Add(sc);
                    }

                    // pipelar
                    foreach (var pipe in table.Pipes.Values)
                    {
                        var sc = new SumoCode();
                        sc.SetProperty("Symbol", pipe.Name);
                        // Ends are written as "Owner..Connector", for example "R1..in", using each
                        // connector's original name.
                        sc.SetProperty("To", string.Format("{0}..{1}", pipe.Input.Owner.Name, pipe.Input.OriginalName));
                        sc.SetProperty("From", string.Format("{0}..{1}", pipe.Output.Owner.Name, pipe.Output.OriginalName));
                        sc.SetProperty("$type", "Internal connection");
                        intpipes.Add(sc);
                    }

                    // yalanci bikac unit daha
                    foreach (var connector in pipelessConnectors)
                    {
                        var sc = new SumoCode();
                        var comp = connector.AType;
                        // The component is chosen by the connector's AType: "G" gives
                        // EmptyInputGas, and any other value gives EmptyInput.
                        sc.SetProperty("Unit component", comp == "G" ? "EmptyInputGas" : "EmptyInput");
                        sc.SetProperty("Unit name", string.Format("EmptyInput_{0}_{1}", connector.Owner.CalculatedSumoName, connector.OriginalName));
                        sc.SetProperty("Models", "MODEL");
                        units.Add(sc);

                        // For owner R1 and connector out, this gives unit EmptyInput_R1_out,
                        // connection symbol R1out, To R1..out and From EmptyInput_R1_out..empty.
                        sc = new SumoCode();
                        sc.SetProperty("Symbol", connector.Owner.CalculatedSumoName + connector.OriginalName);
                        sc.SetProperty("To", string.Format("{0}..{1}", connector.Owner.CalculatedSumoName, connector.OriginalName));
                        sc.SetProperty("From", string.Format("EmptyInput_{0}_{1}..{2}", connector.Owner.CalculatedSumoName, connector.OriginalName, "empty"));
                        sc.SetProperty("$type", "Internal connection");
                        intpipes.Add(sc);
                    }
                    parameters.AddRange(plantwideparam);

                    _root.SetParameters(parameters);

                    _root.SetInternalConnections(intpipes);
                    
                    _root.SetStructure(units);
                    
                    // The plant-wide code path comes from SetPlantWideCodeFilePath, which stores
                    // it only if the file exists.
                    trans.SetPlantwideCode(_plantwide);

                    trans.LoadProcessUnit(_root);

                    trans.SerializeToXml(_outputFilePath);

                    return true;
                }
                finally
                {
                    // Unsubscribes on every exit path, so overlay files are written only for
                    // events raised during a Translate call.
                    EventAggregator.Instance.Unsubscribe(handler);
                }
            }
        }
        #endregion public Translate(WorkingTable table, List<SumoCode> plantwideparam, List<SumoCode> plantwidecode)

        /// <summary>
        /// Capitalizes only the first character, with invariant culture rules, and returns null or
        /// empty input as an empty string; "gas" becomes "Gas".
        /// </summary>
        public static string ToUpperFirst(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            char[] a = s.ToCharArray();
            a[0] = char.ToUpperInvariant(a[0]);
            return new string(a);
        }
    }
}
