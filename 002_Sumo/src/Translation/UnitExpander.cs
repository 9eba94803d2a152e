/*
 * Turns project, plant and unit settings into input rows for the process code translator. It
 * converts what the translator returns into unit code pieces and parameter collections.
 * RefreshExpander must run first, because every expansion locks on and calls the translator it
 * creates. The unit code and unit parameter calls build attribute and handling rows from the
 * working table and unit, compare them with the unit's cached inputs, and skip expansion when
 * nothing changed. UpdateParameterCollection then merges the returned rows with the previous
 * collection, keeping user-edited values, attaching array element defaults and putting key
 * parameters in a table of their own.
 */
using ProcessCodeLexer;
using ProcessCodeReader;
using ProcessCodeTranslator;
using Sumo.Logic.Models;
using Sumo.Logic.Plants;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;
using Sumo.Support;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Utl;

namespace Sumo.Translation
{
    class UnitExpander
    {
        /// <summary>
        /// Null until RefreshExpander runs; every expanding method locks on this instance, so this
        /// class's calls into the translator never overlap.
        /// </summary>
        private ProcessCodeTranslator.ITranslateProcessCode _translator;

        public ProcessCodeTranslator.ITranslateProcessCode Translator
        {
            get { return _translator; }
        }

        /// <summary>
        /// Rebuilds the translator from the project's process code paths plus its data path, with
        /// the set dropping duplicate paths; later expansions use the new instance.
        /// </summary>
        public void RefreshExpander(Logic.Projects.V1.BasicProject project)
        {
            var extraCodepaths = new HashSet<string>(project.Environment.Settings.ProcessCodes);
            extraCodepaths.Add(project.ProjectDataPath);

            _translator = ProcessCodeTranslator.Translator.CreateWithoutSystemCode(extraCodepaths, GlobalSumo.Settings.ProcessCode);
        }

        /// <summary>
        /// Maps an element id to the signed index used when filling array defaults. A plain number
        /// is returned as is, so "3" gives 3, the third slot from the front. With a dash, the part
        /// after it is negated, so "x-2" gives -2, the third slot from the back since 0 is the
        /// last. A tail that is not a non-negative number gives int.MaxValue, which callers report
        /// as bad indexing.
        /// </summary>
        private static int IndexFromElementID(string elementID)
        {
            int pos = elementID.IndexOf('-');
            //No dash: only integer
            if (pos < 0)
            {
                return elementID.ToInt();
            }

            elementID = elementID.Substring(pos + 1);
            int ret = elementID.ToInt(-1);
            if (ret < 0)
            {
                return int.MaxValue;
            }

            return -ret;
        }

        /// <summary>
        /// Expands one expression in the MODEL scope of model m; without a unit, attributes and
        /// handlings are null. When the translator reports the symbol as not present, a one-item
        /// list holding the unexpanded input row is returned, so the caller gets the expression
        /// back instead of the out value.
        /// </summary>
        public IList<SumoCode> ExpandExpression(string expression, WorkingTable table, Model m, ProcUnit pu = null)
        {
            var attr = CreateAttributes(table, pu);
            var handlings = CreateHandlings(table, pu);

            var input = new SumoCode();
            input.SetProperty("Symbol", expression);

            IList<SumoCode> lst = null;

            ExpansionStatus status;
            lock (_translator)
            {
                status = _translator.ExpandSymbol(input, "MODEL", m.Name, new Rule("", attr, handlings), out lst);
            }

            if (status == ExpansionStatus.NotPresent)
            {
                lst = new List<SumoCode>();
                lst.Add(input);
            }

            return lst;
        }

        /// <summary>
        /// Asks the translator for the properties of a Translation.Symbol row called name,
        /// restricted to symbol; attributes marked to inherit from the plant get the literal
        /// "true". A GUIFriendlyException is logged and swallowed, so the result is null then,
        /// while other exceptions reach the caller.
        /// </summary>
        public IList<SumoCode> ExpandName(string symbol, string name, WorkingTable table, Model m, ProcUnit pu = null)
        {
            var attr = CreateAttributes(table, pu, "true");
            var handlings = CreateHandlings(table, pu);

            var input = new SumoCode();
            input.SetProperty("Symbol", "MODEL.Translation.Symbol");
            input.SetProperty("Name", name);
            input.SetProperty("$expSymbol", symbol);

            IList<SumoCode> lst = null;
            lock (_translator)
            {
                try
                {
                    lst = _translator.ExpandProperties(input, "MODEL", m.Name, new Rule("", attr, handlings), new HashSet<string> { symbol });
                }
                catch (GUIFriendlyException guiEx)
                {
                    SumoLogger.LogException(guiEx);
                    SumoLogger.LogError(LogCategory.EXCEPTION, guiEx.DataToString());
                }
            }

            return lst;
        }

        /// <summary>
        /// Rebuilds pu.Code from the unit's expanded "Code" rows; pu must not be null, since its
        /// Code is locked and its attributes are read.
        /// </summary>
        public void UpdateUnitCode(WorkingTable table, ProcUnit pu)
        {
            lock (pu.Code)
            {
                var attr = CreateAttributes(table, pu, "true");
                var handlings = CreateHandlings(table, pu);

                // Each handling group and then the attributes under "$par" go into one grouped
                // list, which serves as the fingerprint of everything the expansion depends on.
                GroupedList<SumoCode> inputs = new GroupedList<SumoCode>();
                foreach (string group in handlings.GroupNames)
                {
                    inputs.AddRange(group, handlings.GetRange(group));
                }

                inputs.AddRange("$par", attr);

                // Unchanged inputs give the same expansion, so the translator call is skipped and
                // only the hit counter rises; rows are compared by position, so reordered rows
                // count as a change.
                if (SameCode(inputs, pu.CodeExpanderCacheID))
                {
                    ++pu.CodeExpanderCacheHit;
                    return;
                }

                // The new fingerprint and a zero hit count are stored before the translator runs.
                pu.CodeExpanderCacheID = inputs; ;
                pu.CodeExpanderCacheHit = 0;

                GroupedList<SumoCode> lst;

                lock (_translator)
                {
                    // The unit's component name and the global model name select the code, with
                    // attributes and handlings passed separately even though they were merged for
                    // the fingerprint.
                    lst = _translator.ExpandProcessUnitCode(pu.Shared.CompName, "MODEL", pu.Parent.GlobalModel.Name, attr, handlings);
                }

                // Old pieces are cleared only after the expansion returned, so an exception from
                // the translator leaves the previous code in place.
                pu.Code.Clear();

                foreach (SumoCode outputSumoCode in lst.GetRange("Code"))
                {
                    // A row names its symbol in Symbol or, if that is empty, in Outputs; rows with
                    // neither are skipped, and SumoSymbol falls back to that symbol when
                    // ToSumoSymbol is empty.
                    var symbol = outputSumoCode.GetProperty("Symbol");
                    if (string.IsNullOrEmpty(symbol))
                    {
                        symbol = outputSumoCode.GetProperty("Outputs");
                    }
                    if (!string.IsNullOrEmpty(symbol))
                    {
                        var toSumoSymbol = outputSumoCode.GetProperty("ToSumoSymbol");
                        if (string.IsNullOrEmpty(toSumoSymbol))
                        {
                            toSumoSymbol = symbol;
                        }

                        var c = new CodePiece();
                        c.Symbol = symbol;
                        c.SumoSymbol = toSumoSymbol;
                        c.Unit = outputSumoCode.GetProperty("Unit");
                        pu.Code.Add(c);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the plant-wide parameters from the project's plant-wide code file, reporting
        /// merge warnings under "Plantwide"; a global model named "none" leaves them untouched.
        /// </summary>
        public void UpdatePlantwideParameters(WorkingTable table)
        {
            if (table.GlobalModel.Name == "none")
            {
                return;
            }

            // The attribute and handling builders read from a unit, so a new ProcUnit parented to
            // the table supplies the plant-level rows.
            ProcUnit fake = new ProcUnit();
            fake.Parent = table;
            var attr = CreateAttributes(table, fake, "true");
            var handlings = CreateHandlings(table, fake);

            IList<SumoCode> all;
            lock (_translator)
            {
                all = _translator.ExpandPlantwide(table.Project.GetPlantWideCodeFilePath(false), "MODEL", table.GlobalModel.Name, "Parameters", attr, handlings);
            }
            table.PlantParameters = UpdateParameterCollection(table.PlantParameters, all, "Plantwide");
        }

        /// <summary>
        /// Rebuilds pu.Parameters from the unit's "Parameters" rows, using the same fingerprint
        /// scheme as UpdateUnitCode but its own cache fields and hit counter.
        /// </summary>
        public void UpdateUnitParameters(WorkingTable table, ProcUnit pu)
        {
            lock (pu.Parameters)
            {
                var attr = CreateAttributes(table, pu, "true");
                var handlings = CreateHandlings(table, pu);

                GroupedList<SumoCode> inputs = new GroupedList<SumoCode>();
                foreach (string group in handlings.GroupNames)
                {
                    inputs.AddRange(group, handlings.GetRange(group));
                }

                inputs.AddRange("$par", attr);

                if (SameCode(inputs, pu.ParameterExpanderCacheID))
                {
                    ++pu.ParameterExpanderCacheHit;
                    return;
                }

                pu.ParameterExpanderCacheID = inputs; ;
                pu.ParameterExpanderCacheHit = 0;

                // A unit already marked NotWorking is not expanded: merging an empty list turns
                // every previous parameter into a disabled entry that keeps its value.
                if (pu.NotWorking)
                {
                    pu.Parameters = UpdateParameterCollection(pu.Parameters, new List<SumoCode>(), pu.Name);
                    return;
                }

                lock (_translator)
                {
                    try
                    {
                        // The visible name and component name select the unit, and only the
                        // "Parameters" group of the result is merged.
                        var lst = _translator.ExpandProcessUnitParameters(pu.VisibleName, pu.Shared.CompName, "MODEL", pu.Parent.GlobalModel.Name, attr, handlings);
                        pu.Parameters = UpdateParameterCollection(pu.Parameters, lst.GetRange("Parameters"), pu.Name);
                    }
                    catch (GUIFriendlyException guiEx)
                    {
                        // On a translator failure the unit is marked NotWorking, so later calls
                        // with changed inputs skip expansion; its parameters become disabled, and
                        // a localized error box is shown.
                        SumoLogger.LogException(guiEx);
                        SumoLogger.LogError(LogCategory.EXCEPTION, guiEx.DataToString());
                        pu.NotWorking = true;
                        pu.Parameters = UpdateParameterCollection(pu.Parameters, new List<SumoCode>(), pu.Name);
                        SumoMessageBox.Show(LanguageSupport.Instance().Translate("@ERROR_PROCESSCODE_SMTERROR", LanguageSupport.Instance().Translate(guiEx.LangEntry, guiEx.GetLangParams())), LanguageSupport.Instance().Translate("@ERROR_PROCESSCODE_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    catch (System.Exception ex)
                    {
                        // Any other exception is handled the same way, with the exception message
                        // in the dialog instead of the translated language entry.
                        SumoLogger.LogException(ex);
                        pu.NotWorking = true;
                        pu.Parameters = UpdateParameterCollection(pu.Parameters, new List<SumoCode>(), pu.Name);
                        SumoMessageBox.Show(LanguageSupport.Instance().Translate("@ERROR_PROCESSCODE_SMTERROR", ex.Message), LanguageSupport.Instance().Translate("@ERROR_PROCESSCODE_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
            }
        }

        /// <summary>
        /// Expands the named sheet of the unit's component with plant-inheriting attributes set to
        /// "true"; pu must not be null, and exceptions from the translator reach the caller
        /// unchanged.
        /// </summary>
        public IList<SumoCode> GetSheet(WorkingTable table, ProcUnit pu, string sheet)
        {
            var attr = CreateAttributes(table, pu, "true");
            var handlings = CreateHandlings(table, pu);

            lock (_translator)
            {
                try
                {
                    return _translator.ExpandProcessUnit(pu.Shared.CompName, "MODEL", pu.Parent.GlobalModel.Name, sheet, attr, handlings);
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Registers model m through AddModelWithCheck and then rebuilds its parameters from the
        /// model's "Parameters" code; a model named "none" is skipped. Both translator calls share
        /// one lock, so no other call through this class runs between them.
        /// </summary>
        public void UpdateModelParameters(Model m)
        {
            if (m.Name == "none")
            {
                return;
            }

            IList<SumoCode> lst;
            lock (_translator)
            {
                _translator.AddModelWithCheck("MODEL", m.Name);
                lst = _translator.GetModelCode(m.Name, "Parameters");
            }
            m.Parameters = UpdateParameterCollection(m.Parameters, lst, m.Name);
        }

        /// <summary>
        /// Builds a new collection from the expanded rows lst, reusing parameters of original by
        /// key. Matched entries are removed from original.ParameterByKey, so original is altered.
        /// Whatever stays unmatched is carried over disabled. Array element rows become proxies
        /// applied once all parameters exist. Array sizes are then checked against their
        /// dimensioning parameters, and key parameters get a first table of their own. Warnings are
        /// broadcast under blameName.
        /// </summary>
        public static ParameterCollection UpdateParameterCollection(ParameterCollection original, IList<SumoCode> lst, string blameName)
        {
            // The result starts empty with only the original's name and language prefix;
            // parameters enter it through the key match, as new rows, or as disabled leftovers.
            ParameterCollection ret = new ParameterCollection(original.Name, original.LanguagePrefix);
            const string symbolNameHeader = "$name";
            const string advancedHeader = "$adv";
            const string lineHeader = "$line";
            const string originalSymbolHeader = "$original";
            const string infoHeader = "$info";

            List<ArrayElementProxy> arrayProxies = new List<ArrayElementProxy>();
            List<Parameter> keyParameters = new List<Parameter>();

            foreach (SumoCode sc in lst)
            {
                // Each row's $name selects its table, created if missing; the advanced and matrix
                // flags are rewritten by every row of that table, so its last row decides them.
                var tableName = sc.GetProperty(symbolNameHeader).ToSafeString("");
                var tbl = ret.GetParameterTable(tableName, true);
                tbl.MarkedAdvanced = sc.GetProperty(advancedHeader) != null; // only mark pltable adv, it decides if rows are adv or not.
                tbl.Rule_Matrix = sc.GetProperty(infoHeader).ToSafeString("").Contains("GUI(Matrix)");

                var symbol = sc.GetProperty("Symbol");
                var sumoSymbol = sc.GetProperty("ToSumoSymbol");

                if (string.IsNullOrEmpty(sumoSymbol))
                {
                    sumoSymbol = symbol;
                }

                // The key joins the $line value and the Sumo symbol, so line "2" with Sumo symbol
                // "K1" gives "2K1", the form looked up in original.ParameterByKey.
                var key = sc.GetProperty(lineHeader).ToSafeString("") + sumoSymbol;

                Parameter p = null;
                bool addit = true;

                if (original.ParameterByKey.ContainsKey(key)) // existing parameter
                {
                    p = original.ParameterByKey[key];
                    p.Symbol = symbol;

                    // A non-array parameter is kept as it is when the new default equals its
                    // stored one or when its value was changed from the stored default. An
                    // unchanged value whose default moved is rebuilt below, so it picks up the new
                    // default. Array parameters are always rebuilt.
                    if (p.Rule_Array.Count == 0)
                    {
                        var sumoDefault = sc.GetProperty("Default");
                        // The new default goes through double and back, the same normalization new
                        // parameters get, so textual variants of one number compare equal.
                        var v = sumoDefault.ToDouble();
                        sumoDefault = v.ToString();
                        if (p.DefaultValue == sumoDefault || p.Value != p.DefaultValue)
                        {
                            // A kept parameter with a View takes the new default and drops the
                            // View; without a View its stored default stays.
                            if (p.DefaultValue != sumoDefault && p.View != null)
                            {
                                p.DefaultValue = sumoDefault;
                                p.View = null;
                            }
                            addit = false;
                        }
                    }

                    // Every matched parameter leaves original's key map, so what remains there
                    // after the loop is exactly the unmatched set re-added as disabled.
                    p.Disabled = false;
                    original.ParameterByKey.Remove(p.Key); // Never do this if you want to revert any change
                }

                if (addit)
                {
                    // A symbol with an element reference after its first character is an element
                    // row, not a parameter: replacing the reference with "[]" names the base
                    // array, and stripping the match's first and last characters gives the element
                    // id.
                    var m = Constants.ParameterTables.ArrayElementRegex.Match(symbol);
                    if (m != null && m.Success && m.Index > 0)
                    {
                        var elt = symbol.Replace(m.Value, "[]");
                        var iid = m.Value.Substring(1, m.Value.Length - 2);

                        var arrProxy = new ArrayElementProxy()
                        {
                            OriginalSymbol = symbol,
                            Symbol = elt,
                            Value = sc.GetProperty("Default"),
                            Index = IndexFromElementID(iid),
                        };

                        // Bad ids are reported and dropped, and good ones wait in arrayProxies
                        // until every array exists; either way the row adds no parameter.
                        if (arrProxy.Index == int.MaxValue)
                        {
                            TextBroadcaster.Broadcast(blameName, new SumoMessage(SumoMessageCategory.Initialization, string.Format("{0} has bad indexing", arrProxy.OriginalSymbol), "-", Logic.Projects.BasicErrorTypes.Warning));
                        }
                        else
                        {
                            arrayProxies.Add(arrProxy);
                        }

                        continue;
                    }

                    // New parameters take Default, or Value when Default is absent, normalized
                    // through double; Decimals is -1 when not given.
                    p = new Parameter();

                    p.Symbol = symbol;
                    p.SumoSymbol = sumoSymbol;
                    p.Key = key;
                    p.DefaultValue = sc.GetProperty("Default");
                    if (p.DefaultValue == null)
                    {
                        p.DefaultValue = sc.GetProperty("Value");
                    }
                    if (p.DefaultValue != null)
                    {
                        p.DefaultValue = p.DefaultValue.ToDouble().ToString();
                    }
                    p.Decimals = sc.GetProperty("Decimals").ToInt(-1);
                    p.Disabled = false;
                    p.Errorous = false;
                    p.DefaultComment = p.Comment = sc.GetProperty("Principle/comment").ToSafeString("");
                    p.HighLimit = sc.GetProperty("High limit").ToDouble();
                    p.LowLimit = sc.GetProperty("Low limit").ToDouble();
                    p.Name = sc.GetProperty("Name");
                    p.Rule = sc.GetProperty("Rule");
                    p.SymbolBeforeExpansion = sc.GetProperty(originalSymbolHeader);
                    p.OriginalName = sc.GetProperty("$originalName");
                    p.ExpSymbol = sc.GetProperty("$expSymbol");
                    p.Unit = sc.GetProperty("Unit");

                    if (p.DefaultValue == null) //arrays are defined over multiple SumoCodes(lines) containing &[1], Default or Value or  &[0]-Guard0 or &[-1]-Guard
                    {
                        // With no scalar default the row is an array header: each property name is
                        // lowercased and tested against the interval, tail interval and single
                        // element patterns, and every match adds proxies for this symbol.
                        foreach (var outSym in sc.PropertyNames)
                        {
                            var key2 = outSym.ToLowerInvariant();

                            //Check for intervals given in Default
                            var m2 = Constants.ParameterTables.ArrayHeaderIntervalRegex.Match(key2);
                            if (m2 != null && m2.Success)
                            {
                                int start = IndexFromElementID(m2.Groups[2].Value);
                                int end = IndexFromElementID(m2.Groups[3].Value);
                                // A bad bound gives a warning and skips the remaining pattern
                                // checks for this property.
                                if (start == int.MaxValue || end == int.MaxValue)
                                {

                                    TextBroadcaster.Broadcast(blameName, new SumoMessage(SumoMessageCategory.Initialization, string.Format("{0}  {1} has bad indexing", p.Symbol, outSym), "-", Logic.Projects.BasicErrorTypes.Warning));
                                    continue;
                                }

                                // Intervals exclude their end: start 2 and end 5 add elements 2, 3
                                // and 4, all with this property's value. A reversed interval is
                                // taken as the scalar default instead.
                                if (end >= start)
                                {
                                    for (int i = start; i < end; ++i)
                                    {
                                        var arrProxy = new ArrayElementProxy()
                                        {
                                            OriginalSymbol = string.Format("{0}  {1}", p.Symbol, outSym),
                                            Symbol = p.Symbol,
                                            Index = i,
                                            Value = sc.GetProperty(outSym),
                                        };

                                        arrayProxies.Add(arrProxy);
                                    }
                                }
                                else
                                {
                                    p.DefaultValue = sc.GetProperty(outSym);
                                }
                            }

                            //Check for Interval in tails &[-2]-&[-5]
                            m2 = Constants.ParameterTables.ArrayHeaderTailIntervalRegex.Match(key2);
                            if (m2 != null && m2.Success)
                            {
                                int start = IndexFromElementID(m2.Groups[2].Value);
                                int end = IndexFromElementID(m2.Groups[3].Value);
                                if (start == int.MaxValue || end == int.MaxValue)
                                {

                                    TextBroadcaster.Broadcast(blameName, new SumoMessage(SumoMessageCategory.Initialization, string.Format("{0}  {1} has bad indexing", p.Symbol, outSym), "-", Logic.Projects.BasicErrorTypes.Warning));
                                    continue;
                                }

                                // Tail intervals use the same end-exclusive loop without the
                                // reversed case, so a reversed pair adds nothing.
                                for (int i = start; i < end; ++i)
                                {
                                    var arrProxy = new ArrayElementProxy()
                                    {
                                        OriginalSymbol = string.Format("{0}  {1}", p.Symbol, outSym),
                                        Symbol = p.Symbol,
                                        Index = i,
                                        Value = sc.GetProperty(outSym),
                                    };

                                    arrayProxies.Add(arrProxy);
                                }
                            }

                            // A single element property adds one proxy, or a warning when its id
                            // is bad.
                            m2 = Constants.ParameterTables.ArrayHeaderElementRegex.Match(key2);
                            if (m2 != null && m2.Success)
                            {
                                string iid = m2.Groups[2].Value;

                                var arrProxy = new ArrayElementProxy()
                                {
                                    OriginalSymbol = p.Symbol + "  " + outSym,
                                    Symbol = p.Symbol,
                                    Index = IndexFromElementID(iid),
                                    Value = sc.GetProperty(outSym),
                                };

                                if (arrProxy.Index == int.MaxValue)
                                {
                                    TextBroadcaster.Broadcast(blameName, new SumoMessage(SumoMessageCategory.Initialization, string.Format("{0} has bad indexing", arrProxy.OriginalSymbol), "-", Logic.Projects.BasicErrorTypes.Warning));
                                }
                                else
                                {
                                    arrayProxies.Add(arrProxy);
                                }
                            }
                        }
                    }

                    // A new parameter starts at its default and has its rules parsed; parameters
                    // kept from original skip this.
                    p.Value = p.DefaultValue;
                    p.ParseRules();
                }

                p.Collection = ret;
                p.Table = tbl;

                // A Rule_KeyParameter above int.MinValue marks a key parameter, collected for the
                // key table built at the end.
                if (p.Rule_KeyParameter > int.MinValue)
                {
                    keyParameters.Add(p);
                }

                // A second parameter with the same Symbol or Sumo symbol is reported and left out
                // of the collection.
                if (ret.ParameterBySymbol.ContainsKey(p.Symbol) || ret.ParameterBySumoSymbol.ContainsKey(p.SumoSymbol))
                {
                    TextBroadcaster.Broadcast(blameName, new SumoMessage(SumoMessageCategory.Initialization, string.Format("{0}/{1} appears twice in {2}'s parameters", p.Symbol, p.SumoSymbol, blameName), "-", Logic.Projects.BasicErrorTypes.Warning));
                }
                else
                {
                    ret.Add(p, true);
                }
            }

            foreach (var p in original.ParameterByKey) // re-add things not set or default
            {
                // Leftovers keep their values but are disabled and added with false rather than
                // the true used for matched rows.
                p.Value.Disabled = true;
                ret.Add(p.Value, false);
            }

            //fill in array default: defaults will be corrected later
            foreach (var p in ret.ParameterBySymbol.Values)
            {
                // Arrays without defaults get them created, and their SumoSymbol is listed once in
                // the Dimensionating list of the parameter named first in Rule_Array. Any
                // exception here is ignored and leaves that array without the link.
                if (p.Rule_Array.Count > 0 && p.ArrayDefaults.Count == 0)
                {
                    try
                    {
                        p.CreateArrayDefaults();
                        var daddy = ret.ParameterBySumoSymbol[p.Rule_Array[0]];
                        if (!daddy.Dimensionating.Contains(p.SumoSymbol))
                        {
                            daddy.Dimensionating.Add(p.SumoSymbol);
                        }
                    }
                    catch
                    {
                        //If some error has slipped through to this point, ignore
                    }
                }
            }

            // Proxies fill array defaults now that every array has its default list. Positive
            // indices count from the front, starting at 1: index 3 sets ArrayDefaults[2] and
            // raises ArrayFixedElements to at least 3. An index past the count is reported.
            foreach (var p in arrayProxies)
            {
                if (!ret.ParameterBySymbol.ContainsKey(p.Symbol))
                {
                    TextBroadcaster.Broadcast(blameName, new SumoMessage(SumoMessageCategory.Initialization, string.Format("{0} does not refer to an existing array in {1}", p.OriginalSymbol, blameName), "-", Logic.Projects.BasicErrorTypes.Warning));
                    continue;
                }

                var param = ret.ParameterBySymbol[p.Symbol];
                if (p.Index > 0)
                {
                    if (p.Index > param.ArrayDefaults.Count)
                    {
                        TextBroadcaster.Broadcast(blameName, new SumoMessage(SumoMessageCategory.Initialization, string.Format("{0} indexes outside of the referred array in {1}", p.OriginalSymbol, blameName), "-", Logic.Projects.BasicErrorTypes.Warning));
                    }
                    else
                    {
                        param.ArrayDefaults[p.Index - 1] = p.Value;
                        if (param.ArrayFixedElements < p.Index)
                        {
                            param.ArrayFixedElements = p.Index;
                        }
                    }
                    continue;
                }

                // Zero and negative indices count from the back, with 0 as the last slot. With 5
                // defaults, index -1 sets ArrayDefaults[3] and raises ArrayExpandFromBack to at
                // least 2, the number of fixed tail slots. Indices that would fall before the
                // first slot are reported.
                if (-p.Index >= param.ArrayDefaults.Count)
                {
                    TextBroadcaster.Broadcast(blameName, new SumoMessage(SumoMessageCategory.Initialization, string.Format("{0} indexes outside of the referred array in {1}", p.OriginalSymbol, blameName), "-", Logic.Projects.BasicErrorTypes.Warning));
                    continue;
                }

                param.ArrayDefaults[param.ArrayDefaults.Count - 1 + p.Index] = p.Value;
                if (param.ArrayExpandFromBack < -p.Index + 1)
                {
                    param.ArrayExpandFromBack = -p.Index + 1;
                }
            }

            foreach (var p in ret.ParameterBySymbol.Values)
            {
                // Each array's values are built from its defaults, told whether the scalar value
                // was changed from the default.
                if (p.Rule_Array.Count > 0)
                {
                    p.CreateArrayValues(p.DefaultValue != p.Value);
                    // Front and back fixed counts give the minimum size: 3 fixed at the front and
                    // 2 at the back need 5 defaults, or a warning is given and the dimension check
                    // skipped.
                    int fixedSize = p.ArrayFixedElements + p.ArrayExpandFromBack;

                    Parameter daddy = ret.ParameterBySumoSymbol.ContainsKey(p.Rule_Array[0]) ? ret.ParameterBySumoSymbol[p.Rule_Array[0]] : null;

                    if (p.ArrayDefaults.Count < fixedSize)
                    {
                        Sumo.Support.Logging.TextBroadcaster.Broadcast(blameName, new SumoMessage(SumoMessageCategory.Initialization, string.Format("{0} has {1} fixed elements, but it's default size is {2} in {3}", p.Symbol, fixedSize, p.ArrayDefaults.Count, blameName), "-", Logic.Projects.BasicErrorTypes.Warning));
                        continue;
                    }

                    // The dimensioning parameter's LowLimit is raised to that minimum when it is
                    // NaN or lower, for example from 2 to 5, with a warning when that parameter is
                    // not constant.
                    if (daddy != null)
                    {
                        if (double.IsNaN(daddy.LowLimit) || daddy.LowLimit < fixedSize)
                        {
                            daddy.LowLimit = fixedSize;
                            if (!daddy.Rule_Constant)
                            {
                                Sumo.Support.Logging.TextBroadcaster.Broadcast(blameName, new SumoMessage(SumoMessageCategory.Initialization, string.Format("{0} has {1} fixed element, but {2} is not enforces this in {3}", p.Symbol, fixedSize, daddy.Symbol, blameName), "-", Logic.Projects.BasicErrorTypes.Warning));
                            }
                        }
                    }
                }
            }

            // Key parameters, sorted from highest to lowest Rule_KeyParameter, go into a new
            // non-advanced table inserted first in ret.Tables.
            if (keyParameters.Count > 0)
            {
                keyParameters.Sort(new KeyParameterComparer());
                var table = new ParameterTable(ret);
                table.Name = LanguageSupport.Instance().Translate("@TR_PARAMETERTABLE_KEYTABLE");
                table.MarkedAdvanced = false;

                ret.Tables.Insert(0, table);
                foreach (Parameter p in keyParameters)
                {
                    table.Rows.Add(p);
                    table.Table[p.Symbol] = p;
                }
            }

            return ret;
        }

        /// <summary>
        /// Builds one Handling row per state variable of the global model, all in the
        /// "Scope(MODEL)" group, or returns null without a unit. The default is the unit's custom
        /// handling for that Sumo symbol when one exists, else the variable's current handling in
        /// the table, with its first letter raised to upper case.
        /// </summary>
        private GroupedList<SumoCode> CreateHandlings(WorkingTable table, ProcUnit pu)
        {
            if (pu == null)
            {
                return null;
            }

            const string infoHeader = "$info";
            const string typeHeader = "$type";

            var ret = new GroupedList<SumoCode>();

            const string group = "Scope(MODEL)";
            foreach (StateVariable sv in table.GlobalModel.StateVariables.Rows)
            {
                var code = new SumoCode();
                code.SetProperty("Symbol", sv.Symbol);
                code.SetProperty(typeHeader, "Handling");
                code.SetProperty(infoHeader, group);
                code.SetProperty("Default", (pu.Attributes.CustomSVHandling.ContainsKey(sv.SumoSymbol) ? pu.Attributes.CustomSVHandling[sv.SumoSymbol].Value : sv.CurrentHandling(table)).ToUpperFirst());

                ret.Add(group, code);
            }

            return ret;
        }

        /// <summary>
        /// Builds attribute rows in a fixed order: the table's global attributes without a $type,
        /// then the unit's own attributes, then one row per option of each attribute group. The
        /// order matters because the unit fingerprints compare rows by position. Returns null
        /// without a unit.
        /// </summary>
        private List<SumoCode> CreateAttributes(WorkingTable table, ProcUnit pu, string inheritOverride = null)
        {
            if (pu == null)
            {
                return null;
            }

            const string typeHeader = "$type";

            List<SumoCode> lst = new List<SumoCode>();

            foreach (var attr in table.GlobalAttributes)
            {
                SumoCode code = new SumoCode();
                code.SetProperty("Symbol", attr.Key);
                code.SetProperty("Default", attr.Value.Value.ToString());
                lst.Add(code);
            }

            foreach (var attr in pu.Attributes.PULevelAttributes)
            {
                SumoCode code = new SumoCode();
                code.SetProperty("Symbol", attr.Key);
                code.SetProperty(typeHeader, "Attribute");
                //If these attribute rules with "InheritFromPlant", set the getter's default/value to PlantTable.Attribute
                //This still allows overriding attributes at unit level
                if (!string.IsNullOrEmpty(inheritOverride) && attr.Value.Rule_Inherit)
                {
                    code.SetProperty("Default", inheritOverride);
                }
                else
                {
                    code.SetProperty("Default", attr.Value.Value.ToString());
                }
                lst.Add(code);
            }

            foreach (var grp in pu.Attributes.AttributeGroups)
            {
                foreach (var kvp in grp.Value.Values)
                {
                    SumoCode code = new SumoCode();
                    code.SetProperty("Symbol", kvp.Key);
                    code.SetProperty(typeHeader, "AttributeGroup");
                    code.SetProperty("$name", grp.Value.Name);
                    // Only the selected option's row gets "True", from bool.ToString; every other
                    // option gets "False".
                    code.SetProperty("Default", (grp.Value.Selected == kvp.Value).ToString()); //This code with reference equality is intentional, no Equals() override for the AttributeChooser
                    lst.Add(code);
                }
            }

            return lst;
        }

        /// <summary>
        /// Compares two grouped fingerprints: the same instance matches, and a null never matches
        /// another list. Otherwise the group counts must agree, and each group of lst1 must match
        /// the group of the same name in lst2.
        /// </summary>
        private bool SameCode(GroupedList<SumoCode> lst1, GroupedList<SumoCode> lst2)
        {
            if (ReferenceEquals(lst1, lst2))
            {
                return true;
            }

            if (ReferenceEquals(lst1, null) || ReferenceEquals(lst2, null))
            {
                return false;
            }

            if (lst1.GroupCount != lst2.GroupCount)
            {
                return false;
            }

            foreach (var group in lst1.GroupNames)
            {
                if (!SameList(lst1.GetRange(group), lst2.GetRange(group)))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares rows pairwise in order with SumoCode.Equals; lists of different length, or with
        /// an unequal row at any position, differ.
        /// </summary>
        private bool SameList(IList<SumoCode> lst1, IList<SumoCode> lst2)
        {
            if (ReferenceEquals(lst1, lst2))
            {
                return true;
            }
            if (ReferenceEquals(lst1, null) || ReferenceEquals(lst2, null))
            {
                return false;
            }

            if (lst1.Count != lst2.Count)
            {
                return false;
            }

            for (int i = 0; i < lst1.Count; ++i)
            {
                if (!lst1[i].Equals(lst2[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
