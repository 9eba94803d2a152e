/*
 * Builds and holds the single palette of process units, read from .xlsx unit files found in a list
 * of directories. LoadPalette first registers every file as a proxy that records only its path,
 * name and category, and places units into groups, either from their group folder or as a
 * one-member group of their own. It then fills each proxy in place through EnsureLoad and
 * LoadUnit, which turn the file's tagged Unit entries into connectors, attributes, model rules,
 * images and tools. Problems are reported as broadcast messages, a unit that fails to load stays
 * listed but marked failed, and only groups whose setup succeeds are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;
using Sumo.Support.DataManipulation;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Drawing;
using Utl;
using Sumo.Support;
using Sumo.Support.Conversion;
using ProcessCodeReader;
using Sumo.Logic.Projects;
using Sumo.Support.DataManipulation.BinaryLogic;


namespace Sumo.Logic.Plants
{
    internal class UnitPalette
    {
        public const string ExternalPortsCategory = "EXTERNALPORTS";

        /// <summary>
        /// Live dictionary keyed by unit name without regard to case; LoadPalette clears it in
        /// place, so a reference held by a caller sees the reload.
        /// </summary>
        public CaselessDictionary<ProcUnit> Units { get { return _units; } }
        /// <summary>
        /// Returns the current group dictionary; LoadPalette replaces it with a new, filtered one
        /// at the end, so a reference taken before a reload keeps the old groups.
        /// </summary>
        public CaselessDictionary<MultiProcessUnit> MultiPUs { get { return _multipus; } }

        /// <summary>
        /// The value this has when a unit's images are parsed is the one passed to the condition
        /// objects; assigning it later does not reach conditions already built.
        /// </summary>
        public BasicEnvironment Environment { get; set; }

        CaselessDictionary<ProcUnit> _units = new CaselessDictionary<ProcUnit>();
        CaselessDictionary<MultiProcessUnit> _multipus = new CaselessDictionary<MultiProcessUnit>();
        CaselessDictionary<Image> _loadedImages = new CaselessDictionary<Image>();

        /// <summary>
        /// Maps each recognised condition pattern to a factory that builds the condition from the
        /// regex match; ParseImageCondition uses the first pattern that matches a piece of a rule.
        /// </summary>
        Dictionary<Regex, Func<Match, ILogicMethod>> _conditionTypes = new Dictionary<Regex, Func<Match, ILogicMethod>>();

        /// <summary>
        /// Private so that only the static singleton exists. The factory lambdas read Environment
        /// each time they run, not here, so they pick up whatever value it has at load time.
        /// </summary>
        private UnitPalette()
        {
            _conditionTypes[Sumo.Support.DataManipulation.Constants.ImageConditions.Simulating] = (m) => new PUImageEntryConditionLoadedState(Environment, true);
            _conditionTypes[Sumo.Support.DataManipulation.Constants.ImageConditions.Modelling]   = (m) => new PUImageEntryConditionLoadedState(Environment, false);
            _conditionTypes[Sumo.Support.DataManipulation.Constants.ImageConditions.ParameterCheck] = (m) => new PUImageEntryConditionParameterCheck(Environment, m.Groups[1].Value);
            _conditionTypes[Sumo.Support.DataManipulation.Constants.ImageConditions.VariableCheck] = (m) => new PUImageEntryConditionVariableCheck(Environment, m.Groups[1].Value);
            // ValueCheck uses three groups: the left operand, the operator text turned into a
            // binary operator by BinaryOperatorExpander, and the right operand, with both operands
            // trimmed.
            _conditionTypes[Sumo.Support.DataManipulation.Constants.ImageConditions.ValueCheck] = (m) => new PUImageEntryCondition(Environment, m.Groups[1].Value.Trim(), BinaryOperatorExpander.FromString(m.Groups[2].Value), m.Groups[3].Value.Trim());
        }

        /// <summary>
        /// Returns the group already registered under compname, or tries to create one. A
        /// successful group is stored in MultiPUs before returning; null means no path worked, and
        /// since nothing is stored, a later call with the same name tries again.
        /// </summary>
        private MultiProcessUnit CreateMultiPU(List<string> paths, string category, string compname)
        {
            MultiProcessUnit multipu = null;
            if (!MultiPUs.ContainsKey(compname))
            {
                // Paths are tried from the last to the first and the first success wins; with
                // LoadPalette's directory list this means the last palette directory that yields
                // the group is used.
                for (int i = paths.Count - 1; i >= 0; i--)
                {
                    string dir = paths[i];
                    // A fresh object per attempt, so state left by a failed LoadMultiProcessUnit
                    // call is discarded.
                    multipu = new MultiProcessUnit();
                    // A path ending in .xlsx is accepted at once as the group's directory. The
                    // check is case-sensitive: 'Pump.XLSX' does not take this branch and goes to
                    // LoadMultiProcessUnit instead.
                    if (dir.EndsWith(".xlsx"))
                    {
                        multipu.CompName = compname;
                        multipu.Directory = dir;
                        MultiPUs[compname] = multipu;
                        return multipu;
                    }
                    else if (multipu.LoadMultiProcessUnit(dir, category, compname))
                    {
                        MultiPUs[compname] = multipu;
                        return multipu;
                    }
                }
                return null;
            }
            else
            {
                // An existing group is returned untouched, whichever paths it was first created
                // from.
                return MultiPUs[compname];
            }
        }

        private static Regex _ArgReg = new Regex("^([a-zA-Z_][a-zA-Z0-9_]*)\\(([a-zA-Z_][a-zA-Z0-9_]*)\\.(inp|out)\\)$");
        private static Regex _AttrReg = new Regex("^([a-zA-Z_][a-zA-Z0-9_]*)\\(([a-zA-Z_][a-zA-Z0-9_]*)\\)$");
        private static Regex _PosReg = new Regex("^([0-9]+);([0-9]+)$");

        /// <summary>
        /// Singleton instance
        /// </summary>
        static UnitPalette _instance = new UnitPalette();

        /// <summary>
        /// Very ugly function to parse strings in the form
        /// 
        /// ValueCheck('Simtype' == 'Springvand')
        /// ParameterCheck(ParameterName)
        /// Simulating
        /// Modelling
        /// 
        /// with several conditions joined by ampersands; all of them must hold.
        /// </summary>
        ILogicMethod ParseImageCondition(string rule)
        {
            // A blank rule means the image has no conditions, so it gets a condition that always
            // holds.
            if (string.IsNullOrWhiteSpace(rule))
                return new LogicTrue();

            LogicAnd logicAnd   = new LogicAnd();
            // Splitting is on every '&', including one inside a ValueCheck's quoted value. For
            // example 'Simulating & ParameterCheck(Flow)' gives the trimmed pieces 'Simulating'
            // and 'ParameterCheck(Flow)', and each matched piece becomes one argument of the
            // LogicAnd.
            var args            = rule.Split("&".ToCharArray());
            foreach (string ss in args)
            {
                string arg      = ss.Trim();
                bool found = false;
                // Only the first matching pattern is used, so a piece never yields two conditions;
                // if two patterns could match the same piece, which one wins depends on the
                // dictionary's enumeration order.
                foreach (var kvp in _conditionTypes)
                {
                    var m = kvp.Key.Match(arg);
                    
                    if (m != null && m.Success)
                    {
                        logicAnd.Arguments.Add(kvp.Value(m));
                        found = true;
                        break;
                    }
                   
                }
                if (found == false)
                {
                    // One unrecognised piece rejects the whole rule; inside LoadUnitCore this
                    // exception reaches the general handler and the unit fails to load.
                    throw new Exception("Unknown condition: " + arg);
                }
            }
            return logicAnd;
        }

        /// <summary>
        /// Returns the one shared palette created at type initialisation.
        /// </summary>
        public static UnitPalette Instance()
        {
            return _instance;
        }

        /// <summary>
        /// Rebuilds the palette in two passes: first every .xlsx file is registered as a proxy,
        /// then each proxy is loaded from its file and groups are set up. Within a category folder,
        /// group subfolders are read before the category's own files, so on a name clash the group
        /// member is kept and the loose file is reported as a duplicate. Earlier directories in the
        /// list likewise win clashes with later ones.
        /// </summary>
        public void LoadPalette(List<string> directories)
        {
            // Only units are cleared; MultiPUs keeps its groups from any earlier call until it is
            // replaced at the end.
            Units.Clear();
            foreach (string dir in directories)
            {
                // Directories that do not exist are skipped without a message.
                if (Directory.Exists(dir))
                {
                    // A failure anywhere in one directory is logged and broadcast; units already
                    // added from it stay, and the next directory is still read.
                    try
                    {
                        DirectoryInfo info = new DirectoryInfo(dir);
                        // Files directly in the root get an empty category and no parent group.
                        foreach (FileInfo file in info.GetFiles("*.xlsx"))
                        {
                            if (!SumoFileHandler.IgnoreFile(file))
                                LoadProxyUnit(file.FullName, "", null);
                        }
                        // Turns a category folder's full path into one relative to the root: for
                        // root C:\Units (8 characters) and folder C:\Units\Pumps, Substring(9)
                        // yields 'Pumps'.
                        int rootLen = info.FullName.Length;
                        foreach (DirectoryInfo category in info.GetDirectories())
                        {
                            foreach (DirectoryInfo sub in category.EnumerateDirectories())
                            {
                                // All palette directories are passed, not just dir, so the group
                                // may come from another directory. If no group can be created,
                                // none of this folder's files are loaded.
                                MultiProcessUnit multipu = CreateMultiPU(directories, category.Name, sub.Name);
                                if (multipu != null)
                                {
                                    foreach (FileInfo file in sub.GetFiles("*.xlsx"))
                                    {
                                        // Names are compared in lower case, so 'MultiPU.xlsx' and
                                        // 'Valves Group Info.xlsx' in folder Valves are skipped
                                        // rather than loaded as units.
                                        string fname = file.Name.ToLowerInvariant();
                                        if (fname != "multipu.xlsx" && fname != sub.Name.ToLowerInvariant() + " group info.xlsx" && !SumoFileHandler.IgnoreFile(file))
                                            LoadProxyUnit(file.FullName, category.FullName.Substring(rootLen + 1), multipu);
                                    }
                                }
                            }
                            // Loose files in a category folder have no parent; LoadProxyUnit gives
                            // each a one-member group of its own.
                            foreach (FileInfo file in category.GetFiles("*.xlsx"))
                            {
                                if (!SumoFileHandler.IgnoreFile(file))
                                    LoadProxyUnit(file.FullName, category.FullName.Substring(rootLen + 1), null);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        SumoLogger.LogException(ex);
                        TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Initialization,
                            LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_EXCEPTION", ex.Message),
                            LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_EXCEPTION_SUGGESTION"), BasicErrorTypes.Error));
                    }
                }
            }
            // Second pass: each proxy is filled in place from its file. A unit that fails stays in
            // Units, marked so that EnsureLoad will not read it again.
            foreach (ProcUnit pu in Units.Values)
            {
                EnsureLoad(pu);
            }
            // Groups are set up only after every unit has had its load attempted, and a group
            // whose SetupMultiPU returns false is left out of the new dictionary.
            CaselessDictionary<MultiProcessUnit> newmulti = new CaselessDictionary<MultiProcessUnit>();
            foreach (var vv in MultiPUs)
            {
                if (vv.Value.SetupMultiPU())
                {
                    newmulti[vv.Key] = vv.Value;
                }
            }
            _multipus = newmulti;
        }

        /// <summary>
        /// Makes sure a ProcUnit is fully loaded
        /// If ProxyForFile is filled it will attempt to load the real file
        /// </summary>
        public bool EnsureLoad(ProcUnit pu)
        {
            // An empty ProxyForFile means the unit was loaded already, since LoadUnitCore clears
            // it on success.
            if (string.IsNullOrEmpty(pu.Shared.ProxyForFile))
                return true;
            // A unit marked failed by LoadUnit is not read again; EnsureLoad only loads it once
            // ProxyForFile holds a path again.
            if (pu.Shared.ProxyForFile == "_FAILED_")
                return false;
            // Loads into the same object, so references already taken to the proxy see the full
            // unit.
            return LoadUnit(pu, pu.Shared.ProxyForFile, pu.Shared.Category);
        }

        /// <summary>
        /// Registers a unit that is not loaded yet: ProxyForFile holds its path until EnsureLoad
        /// reads it. Returns null with an error message when the name is taken; otherwise the new
        /// unit, tied to parent through SetCommon when a parent is given.
        /// </summary>
        public ProcUnit LoadProxyUnit(string path, string category, MultiProcessUnit parent)
        {
            ProcUnit result = new ProcUnit();
            result.Shared.ProxyForFile = path;
            result.Shared.Category = category;
            string[] pathlist = path.Replace("\\", "/").Split('/');
            // The name is the file name without '.xlsx', e.g. 'C:\Units\Pumps\Pump A.xlsx' gives
            // 'Pump A'; backslashes become slashes first so either separator works. Replace is
            // case-sensitive and removes every '.xlsx' in the name.
            result.Shared.CompName = pathlist[pathlist.Length - 1].Replace(".xlsx", "");
            result.Shared.ExcelFile = path;
            // A unit outside any group folder is wrapped in its own one-member group and is that
            // group's default, unless its name is taken: the kept unit's group stays as it is.
            if (parent == null && !_units.ContainsKey(result.Shared.CompName))
            {
                List<string> paths = new List<string>();
                paths.Add(result.Shared.ExcelFile);
                // The group key is the unit name with a leading space, e.g. ' Pump A'. The
                // one-element list holds the file path itself, so CreateMultiPU takes its .xlsx
                // branch, unless a group with that key exists already, in which case it is reused
                // and this unit becomes its default.
                MultiProcessUnit multipu = CreateMultiPU(paths, category, " " + result.Shared.CompName);
                if (multipu != null)
                {
                    multipu.Category = category;
                    multipu.DefaultPrototype = result;
                    multipu.DefaultUnit = result.Shared.CompName;
                    result.Shared.MultiPU = multipu;
                    multipu.ProcessUnits.Add(result);
                }
            }
            // Names are compared without case, so "pump.xlsx" in two categories counts as a
            // duplicate.
            if (_units.ContainsKey(result.Shared.CompName))
            {
                // The unit registered first keeps the name; the message names both files.
                TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Initialization,
                    LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_UNITDUPLICATE", result.Shared.CompName, _units[result.Shared.CompName].Shared.ExcelFile, result.Shared.ExcelFile),
                    LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_UNITDUPLICATE_SUGGESTION"), BasicErrorTypes.Error));
                return null;
            }
            _units.Add(result.Shared.CompName, result);
            if (parent != null)
            {
                // Linked only once the unit is in Units, so a duplicate is never joined to a
                // group.
                parent.SetCommon(result);
            }
            return result;
        }

        /// <summary>
        /// Fills unit from the tagged entries of its file and returns whether it loaded. Each
        /// entry's $type picks a case; a case that broadcasts an error and returns false stops at
        /// that entry and leaves what was already added on the unit. Any exception, from the
        /// readers, image loading or condition parsing, is caught below and also yields false.
        /// </summary>
        private bool LoadUnitCore(ProcUnit unit, string path, string category)
        {
            string[] pathlist = path.Replace("\\", "/").Split('/');
            unit.Shared.CompName = pathlist[pathlist.Length - 1].Replace(".xlsx", "");
            // Folder of the unit file, against which image file names in Appearance entries are
            // resolved.
            string dir = System.IO.Path.GetDirectoryName(path);
            unit.Shared.Category = category;
            unit.Shared.ExcelFile = path;
            // Prefix under which the file's Translation section is registered; attribute group
            // entries and the parameter collection use the same prefix.
            unit.Shared.LanguagePrefix = "@FILE_" + path;
            try
            {
            // Fingerprint of the file contents, stored on the unit.
            unit.Shared.MD5Check = DConv.MD5ofFile(path);
            // Reads the file through the configured process code reader; entries tagged Unit
            // describe the unit, while Translation, Display and Popup sections are read further
            // down.
            SourceCode code = GlobalSumo.Settings.ProcessCode.GetSourceCode(path);
            IList<SumoCode> PUInfo = code.GetTaggedCode<SumoCode>("Unit");
            // A file without Unit entries fails without any message.
            if (PUInfo.Count == 0)
            {
                return false;
            }
            foreach (SumoCode entry in PUInfo)
            {
                string type = entry.GetProperty("$type");
                switch (type)
                {
                    case "Port":
                        // Direction must be exactly 'in' or 'out' in lower case; any other text
                        // fails the load.
                        string direction = entry.GetProperty("Direction");
                        ConIO io = ConIO.Inp;
                        switch (direction)
                        {
                            case "in":
                                io = ConIO.Inp;
                                break;
                            case "out":
                                io = ConIO.Outp;
                                break;
                            default:
                                TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Initialization,
                                    LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_CONNECTOR_DIRECTION", unit.Shared.CompName, direction),
                                    LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_CONNECTOR_DIRECTION_SUGGESTION"),
                                    BasicErrorTypes.Error));
                                return false;
                        }
                        // Position is 'x;y'; text without a ';' leaves posL with one element, and
                        // reading posL[1] then throws, which fails the load in the general
                        // handler.
                        string[] posL = entry.GetProperty("Position").Split(';');
                        PointF pos = new PointF((float)SumoConverter.ToDouble(posL[0], 50), (float)SumoConverter.ToDouble(posL[1], 50));
                        Connector c = new Connector(unit, entry.GetProperty("Symbol"), entry.GetProperty("Phase"), io, pos);
                        unit.Connectors.Add(c);
                        string rule = DConv.ToSafeString(entry.GetProperty("Rule"), "");
                        // Rule text is matched as a substring; if several ports carry DisplayPort,
                        // the last one wins.
                        if (rule.Contains("DisplayPort"))
                        {
                            unit.DisplayPort = c;
                        }
                        // The first port becomes the Sankey port by default and a later port
                        // marked SankeyPort replaces it: for ports A, B (SankeyPort), C the result
                        // is B, since C finds one set and has no such rule.
                        if (rule.Contains("SankeyPort") || unit.SankeyPort == null)
                        {
                            unit.SankeyPort = c;
                        }
                        break;
                    case "Attribute":
                        Attribute<bool> au = new Attribute<bool>();
                        // Convert.ToBoolean accepts only 'true' or 'false' in any case, and null
                        // gives false; other text throws and fails the load.
                        au.Value = Convert.ToBoolean(entry.GetProperty("Default"));
                        string rulestr = DConv.ToSafeString(entry.GetProperty("Rule"), "");
                        // Hidden counts as constant here, unlike for Handling entries.
                        au.Rule_Constant = rulestr.Contains("Constant") || rulestr.Contains("Fixed") || rulestr.Contains("Hidden");
                        au.Rule_IfExists = rulestr.Contains("IfExists");
                        au.Rule_Required = rulestr.Contains("Required");
                        au.Symbol = entry.GetProperty("Symbol");
                        au.Name = entry.GetProperty("Name");
                        au.Rule_Inherit = rulestr.Contains("Inherit");
                        // Keyed by symbol, so a later entry with the same symbol replaces an
                        // earlier one.
                        unit.Attributes.PULevelAttributes[au.Symbol] = au;
                        break;
                    case "AttributeGroup":
                        string group = entry.GetProperty("$name");
                        AttributeGroup group_a;
                        // Entries sharing a $name build one group; the GUI(Group) flag is read
                        // from the $info of the group's first entry only.
                        if (unit.Attributes.AttributeGroups.ContainsKey(group))
                        {
                            group_a = unit.Attributes.AttributeGroups[group];
                        }
                        else
                        {
                            group_a = new AttributeGroup(group);
                            group_a.Rule_GUIGroup = DConv.ToSafeString(entry.GetProperty("$info"), "").Contains("GUI(Group)");
                            unit.Attributes.AttributeGroups.Add(group, group_a);
                        }
                        AttributeGroupEntry e = new AttributeGroupEntry(
                            entry.GetProperty("Symbol"),
                            DConv.ToSafeString(entry.GetProperty("Name"), ""),
                            DConv.ToSafeString(entry.GetProperty("Rule"), ""),
                            unit.Shared.LanguagePrefix
                            );
                        // If several entries are marked default, the last one is selected; a group
                        // with none fails the check after the loop.
                        if (SumoConverter.ToBool(entry.GetProperty("Default")))
                        {
                            group_a.Selected = e;
                        }
                        group_a.Values[e.Symbol] = e;
                        // Any attribute group sets AutoChosenPU on the unit.
                        unit.AutoChosenPU = true;
                        break;
                    case "Handling":
                        string xxx = DConv.ToSafeString(entry.GetProperty("$info"), "");
                        // Only the exact $info 'Scope(MODEL)' is accepted; any other scope fails
                        // the load.
                        if (xxx == "Scope(MODEL)")
                        {
                            Attribute<string> h = new Attribute<string>();
                            h.Value = entry.GetProperty("Default");
                            string rulestr2 = DConv.ToSafeString(entry.GetProperty("Rule"), "");
                            // Unlike Attribute, Hidden does not make a handling entry constant.
                            h.Rule_Constant = rulestr2.Contains("Constant") || rulestr2.Contains("Fixed");
                            h.Rule_IfExists = rulestr2.Contains("IfExists");
                            h.Rule_Required = rulestr2.Contains("Required");
                            h.Symbol = entry.GetProperty("Symbol");
                            h.Name = entry.GetProperty("Name");
                            unit.Attributes.CustomSVHandling[h.Symbol] = h;
                        }
                        else
                        {
                            TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Initialization,
                                LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_HANDLING_SCOPE", unit.Shared.CompName, xxx),
                                LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_HANDLING_SCOPE_SUGGESTION"),
                                BasicErrorTypes.Error));
                            return false;
                        }
                        break;
                    case "Model":
                        // The entry's Symbol must be 'MODEL'; any other symbol fails the load.
                        if (entry.GetProperty("Symbol") != "MODEL")
                        {
                            TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Initialization,
                                LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_MODEL_EXACTLYONE", unit.Shared.CompName),
                                LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_MODEL_EXACTLYONE_SUGGESTION"),
                                BasicErrorTypes.Error));
                            return false;
                        }
                        string eee = DConv.SafeTrim(entry.GetProperty("Valid"));
                        if (!string.IsNullOrEmpty(eee))
                        {
                            // A ';'-separated list with each name trimmed: 'A ; B' adds 'A' and
                            // 'B'. Names are added to whatever the lists already hold.
                            string[] valid = eee.Split(';');
                            for (int i = 0; i < valid.Length; i++)
                            {
                                string model = valid[i];
                                unit.Shared.ValidModels.Add(model.Trim());
                            }
                        }
                        eee = DConv.SafeTrim(entry.GetProperty("Invalid"));
                        if (!string.IsNullOrEmpty(eee))
                        {
                            string[] invalid = eee.Split(';');
                            for (int i = 0; i < invalid.Length; i++)
                            {
                                string model = invalid[i];
                                unit.Shared.InvalidModels.Add(model.Trim());
                            }
                        }
                        // The product is non-zero only when both lists have entries: 2 valid and 0
                        // invalid give 0 and no message, 1 and 1 give 1 and a message. Loading
                        // continues either way.
                        if (unit.Shared.ValidModels.Count * unit.Shared.InvalidModels.Count != 0)
                        {
                            TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Initialization,
                                LanguageSupport.Instance().Translate("@WARNING_DRAWINGBOARD_UNITPALETTE_MODEL_VALIDINVALID", unit.Shared.CompName),
                                LanguageSupport.Instance().Translate("@WARNING_DRAWINGBOARD_UNITPALETTE_MODEL_VALIDINVALID_SUGGESTION"),
                                BasicErrorTypes.Error));
                        }
                        break;
                    case "Appearance":
                        string condition = DConv.ToSafeString(entry.GetProperty("Rule"), "");
                        string __Symbol = DConv.ToSafeString(entry.GetProperty("Symbol"), "");

                        // CustomSize and image entries overwrite each other's size, so the last
                        // such entry in the file decides the unit's size.
                        if (__Symbol == "CustomSize")
                        {
                            // Split on both ';' and 'x', so '120x80' and '120;80' both give width
                            // 120 and height 80.
                            string[] res = entry.GetProperty("Value").Split(";x".ToCharArray());
                            unit.Width = SumoConverter.ToInt(res[0]);
                            unit.Height = SumoConverter.ToInt(res[1]);
                        }
                        else if (__Symbol == "SankeyRole")
                        {
                            // Only 'hidden', in any case, turns the role off; any other value,
                            // including none, leaves it on.
                            if (DConv.ToSafeString(entry.GetProperty("Value"), "").ToLowerInvariant() == "hidden")
                                unit.Rule_SankeyRole = false;
                            else
                                unit.Rule_SankeyRole = true;
                        }
                        else
                        {
                            //First, initialize images
                            Image m = Image.FromFile(System.IO.Path.Combine(dir, DConv.SafeTrim(entry.GetProperty("Value"))));

                            // The Rule column holds the display condition; an unknown condition
                            // throws from ParseImageCondition and fails the load.
                            ILogicMethod imageConditionsMethod = ParseImageCondition(condition);

                            unit.Shared.Images.Add(new PUImageEntry(__Symbol, m, imageConditionsMethod));

                            // The unit takes a fifth of the image's pixel size, e.g. a 250x150
                            // image gives 50 by 30.
                            unit.Width = m.Width * 0.2f;
                            unit.Height = m.Height * 0.2f;

                        }
                        break;
                    case "Tool":
                        var tt = new PUTool(entry.GetProperty("Symbol"), entry.GetProperty("Name"), entry.GetProperty("Value"));
                        // A tool whose Init fails is skipped; continue moves on to the next entry
                        // and the unit still loads.
                        if (!tt.Init(GlobalSumo.Settings.ProgramSettings.ProcessCodes))
                            continue;
                        unit.Shared.Tools.Add(tt);
                        break;
                    default:
                        // Any other $type fails the load, so every entry kind in a Unit section
                        // must be one of the cases above.
                        TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Initialization,
                            LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_UNKNOWN_TABLE", unit.Shared.CompName, type),
                            LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_UNKNOWN_TABLE_SUGGESTION"),
                            BasicErrorTypes.Error));
                        return false;
                }
            }
            // Cleared here to mark the unit as loaded; the checks below run after it, and if they
            // fail LoadUnit overwrites it with the failure marker.
            unit.Shared.ProxyForFile = "";
            // The radius grows with the square root of the area: a 50 by 30 unit gives sqrt(1500)
            // / 7, about 5.5.
            unit.Shared.ConnectorRadius = (float)(Math.Sqrt((double)(unit.Width * unit.Height)) / 7d);
            unit.Parameters = new ParameterCollection(unit.Shared.CompName + " Parameters", "@FILE_" + unit.Shared.ExcelFile);
            LanguageSupport.Instance().AddFileBasedLanguage(unit.Shared.LanguagePrefix, code.GetCode("Translation"));
            // Every attribute group needs a default entry; the first group without one fails the
            // load.
            foreach (var groupEntry in unit.Attributes.AttributeGroups)
            {
                if (groupEntry.Value.Selected == null)
                {
                    TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Initialization,
                        LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_ATTRIBUTEGROUP_NODEFAULT", unit.Shared.CompName, groupEntry.Value.Name),
                        LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_ATTRIBUTEGROUP_NODEFAULT_SUGGESTION"),
                        BasicErrorTypes.Error));
                    return false;
                }
            }
            #region popups/displays
            // Display and popup tables are only checked here. A location other than Location(Unit)
            // must name one of the unit's connectors by its OriginalName, e.g. Location(Inlet);
            // otherwise a warning lists the valid choices and loading continues.
            foreach (SumoTable displaytable in code.GetTablesOf("Display"))
            {
                string info = displaytable.Header.GetProperty("$info");
                string name = displaytable.Header.GetProperty("$name");
                bool found = false;
                string validargs = "";
                if (info != "Location(Unit)")
                {
                    foreach (Connector connector in unit.Connectors)
                    {
                        // validargs collects the candidates for the warning; it is complete only
                        // when no match stops the loop, which is the only case in which it is
                        // shown.
                        string post = string.Format("Location({0})", connector.OriginalName);
                        validargs += string.Format(", '{0}'", post);
                        if (info == post)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Initialization,
                            LanguageSupport.Instance().Translate("@WARNING_DRAWINGBOARD_UNITPALETTE_POPUP_INVALID", unit.Shared.CompName, name, info, validargs),
                            LanguageSupport.Instance().Translate("@WARNING_DRAWINGBOARD_UNITPALETTE_POPUP_INVALID_SUGGESTION"),
                            BasicErrorTypes.Warning));
                    }
                }


            }
            // Same check as for Display tables, applied to Popup tables.
            foreach (SumoTable popuptable in code.GetTablesOf("Popup"))
            {
                string info = popuptable.Header.GetProperty("$info");
                string name = popuptable.Header.GetProperty("$name");
                bool found = false;
                string validargs = "";
                if (info != "Location(Unit)")
                {
                    foreach (Connector connector in unit.Connectors)
                    {
                        string post = string.Format("Location({0})", connector.OriginalName);
                        validargs += string.Format(", '{0}'", post);
                        if (info == post)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Initialization,
                            LanguageSupport.Instance().Translate("@WARNING_DRAWINGBOARD_UNITPALETTE_DISPLAY_INVALID", unit.Shared.CompName, name, info, validargs),
                            LanguageSupport.Instance().Translate("@WARNING_DRAWINGBOARD_UNITPALETTE_DISPLAY_INVALID_SUGGESTION"),
                            BasicErrorTypes.Warning));
                    }
                }
            }
            #endregion
                return true;
            }
            catch (Utl.GUIFriendlyException e)
            {
                // Tags the exception with the unit name before logging, then broadcasts the
                // exception's own translated message.
                e.Data[ExDataKey.ProProUnitTemplate] = unit.Shared.CompName;
                SumoLogger.LogException(e);
                SumoLogger.LogError(LogCategory.EXCEPTION, e.DataToString());
                TextBroadcaster.Broadcast(this,
                    new SumoMessage(SumoMessageCategory.Initialization, LanguageSupport.Instance().Translate(e.LangEntry, e.GetLangParams()),
                        LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_EXCEPTION_SUGGESTION"), BasicErrorTypes.Error));
                return false;
            }
            catch (Exception ex)
            {
                // Any other exception gives a generic message naming the unit; the details go to
                // the log only.
                SumoLogger.LogException(ex);
                TextBroadcaster.Broadcast(this,
                    new SumoMessage(SumoMessageCategory.Initialization, LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_EXCEPTION", unit.Shared.CompName),
                        LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_UNITPALETTE_EXCEPTION_SUGGESTION"), BasicErrorTypes.Error));
                return false;
            }
        }

        /// <summary>
        /// Loads the pcode, if there are any changes to the path, they should be made before these
        /// methods are called
        /// </summary>
        public bool LoadUnit(ProcUnit unit, string path, string category)
        {
            ProcUnit target;
            if (unit == null)
                target = new ProcUnit();
            else
                target = unit;
            bool loaded = LoadUnitCore(target, path, category);
            if (!loaded)
            {
                // Marks the unit failed so EnsureLoad returns false at once instead of reading the
                // file again.
                target.Shared.ProxyForFile = "_FAILED_";
            }
            return loaded;
        }
    }
}
