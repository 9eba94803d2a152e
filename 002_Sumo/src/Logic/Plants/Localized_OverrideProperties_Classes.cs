using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Sumo.Support.DataManipulation;
using Sumo.Support.Conversion;

using U = Sumo.Support.Conversion.UnitConverter;
namespace Sumo.Logic.Plants
{
    //-----------------------------------------------------------------------------
    //------------- InputDataColumn ---------------------------------------
    //-----------------------------------------------------------------------------

    // An input data column; not that the bulk data comes from a shared instance
    //	(InputDataBulk)
    internal class InputDataColumn
    {

        //---------------------------------------
        //      properties
        //---------------------------------------

        // the bulk data unit; it is not a string because in the end it will NOT contain enough information.
        public WorkingTable WTable { get; set; }

        // The unit that owns the parameter; should match the owner of the model, if known; otherwise, it must be 
        //	available in unit tables
        public int OwnerUnit { get; set; }

        // The global model with respect to which OwnerUnit has to be interpreted, if any
        public Sumo.Logic.Models.Model OwnerModel { get; set; }

        // source and target unit definition; in principle, these two are interpreted with respect to
        //	a particular parameters of que relevant unit, as specified in the header line
        public U.Conversion UnitConversion { get; set; }

        // The sumo symbol of the parameter; could be 'Time' as well
        public string ParameterSumoSymbol { get; set; }

        // the numeric data from bulk; remember to do unit conversion as you recover it
        public List<double> Data { get; private set; }

        public InputDataColumn()
            : base()
        {
            this.Data = new List<double>();
            // -1 marks "no owning unit"; the header parsing and lookup methods test against it.
            OwnerUnit = -1;
        }

        // gets the parameter for this column, based on the unit, model, and parameter sumo symbol
        public virtual Parameter GetHostParameter()
        {
            String psym = ParameterSumoSymbol;
            // Unit branch: with a model, only the unit's CustomParameters entry for that model
            // parameter is returned; without a model, the unit's own table is used. In both cases
            // the result is null when nothing matches.
            if (OwnerUnit >= 0 && WTable.Units.ContainsKey(OwnerUnit))
            {
                // read from a unit
                ProcUnit pu = WTable.Units[OwnerUnit];

                // first from custom
                if (OwnerModel != null)
                {
                    // EnsureLoaded runs before Parameters is read, because the model's parameter
                    // tables may not be filled yet.
                    OwnerModel.EnsureLoaded();
                    if (OwnerModel.Parameters.ParameterBySumoSymbol.ContainsKey(psym))
                    {
                        Parameter p = OwnerModel.Parameters.ParameterBySumoSymbol[psym];
                        if (pu.CustomParameters.ContainsKey(p))
                            return pu.CustomParameters[p];
                    }
                }
                else if (pu.Parameters.ParameterBySumoSymbol.ContainsKey(psym))
                    return pu.Parameters.ParameterBySumoSymbol[psym];
                return null;
            }
            else
            {
                if (OwnerModel != null)
                {
                    OwnerModel.EnsureLoaded();
                    if (OwnerModel.Parameters.ParameterBySumoSymbol.ContainsKey(psym))
                        return OwnerModel.Parameters.ParameterBySumoSymbol[psym];
                }
                // Plant parameters are returned only when neither an owner unit nor a model is
                // set. A model that lacks the symbol yields null rather than falling through to
                // the plant.
                if (OwnerUnit < 0 && OwnerModel == null && WTable.PlantParameters.ParameterBySumoSymbol.ContainsKey(psym))
                    return WTable.PlantParameters.ParameterBySumoSymbol[psym];
                return null;

            }
        }

        /// <summary>
        /// Precondition: offset &lt; args.Length; otherwise args[ix] throws. For an offset at the
        /// last index, the result is just that element.
        /// </summary>
        static private string JoinUp(string[] args, int offset, string delimiter)
        {
            int ix = offset;
            StringBuilder sb = new StringBuilder();
            sb.Append(args[ix]);
            ix++;

            for (; ix < args.Length; ix++)
            {
                sb.Append(delimiter);
                sb.Append(args[ix]);
            }
            return sb.ToString();
        }

        // takes a tsv header and interprets it within a given context-unit. The context-unit
        //	may be a compositie unit or a proc unit; the latter is contained within the
        //	superior one.
        // If nameSpace is null, we're at the top level of the WTable
        public bool ParseTSVHeader(WorkingTable wtable, ProcUnit nameSpace, string header)
        {
            // Headers are split on the two-character token "..", so a header such as
            // "Unit1..ModelA..X" gives three parts.
            string[] separators = new string[] { ".." };
            OwnerUnit = (nameSpace == null) ? -1 : nameSpace.Identifier;
            WTable = wtable;

            // StringSplitOptions.None keeps empty parts, so a leading, trailing or doubled ".."
            // yields empty names that match no model or unit and end the prefix scan.
            string[] parts = header.Split(separators, StringSplitOptions.None);
            int ix = 0;
            // Only the first Length-1 parts can be owner names; the last part is always left for
            // the parameter symbol. When a part matches neither a model nor a unit, the loop
            // breaks and ix stays on that part.
            for (ix = 0; ix < parts.Length - 1; ix++)
            {
                // the purpose of this for loop is purely to identify the proc unit and/or the model
                //	that owns the relevant parameter

                // is it a model?
                // do not step on feet of procunit controlled models
                if (OwnerModel == null)
                {
                    // A model is tried before a unit, and only while no model has been found, so
                    // the first model name in the header decides OwnerModel.
                    Sumo.Logic.Models.Model m = Sumo.Logic.Models.ModelPalette.Instance().GetModel(parts[ix]);
                    if (m != null)
                    {
                        OwnerModel = m;
                        continue;
                    }
                }


                // is it a composite unit?
                if (OwnerUnit != -1)		// already consumed; '..' cannot follow a unit name
                    break;
                // A unit is accepted only when OwnerUnit is still -1. With a non-null nameSpace,
                // OwnerUnit is already set, so any further unit name stops the scan.
                ProcUnit p = wtable.GetUnitByVisibleName(parts[ix]);
                if (p == null)
                    break;
                OwnerUnit = p.Identifier;
                continue;
            }

            // ix points to the sumo symbol of the parameter
            String psym = JoinUp(parts, ix, "..");
            // check
            // Is psym a human symbol?

            bool done = false;					// otherwise retain the first one

            // The model is searched first: a human symbol is converted to its sumo symbol, and a
            // sumo symbol is kept as is. Source and target units are identical with factor 1.0, so
            // values are not rescaled.
            if (OwnerModel != null)
            {
                OwnerModel.EnsureLoaded();
                if (OwnerModel.Parameters.ParameterBySymbol.ContainsKey(psym))
                {
                    // it is a human symbol
                    done = true;
                    ParameterSumoSymbol = OwnerModel.Parameters.ParameterBySymbol[psym].SumoSymbol;
                    UnitConversion = new U.Conversion(OwnerModel.Parameters.ParameterBySymbol[psym].Unit,
                            OwnerModel.Parameters.ParameterBySymbol[psym].Unit, "", 1.0);
                }
                else if (OwnerModel.Parameters.ParameterBySumoSymbol.ContainsKey(psym))
                {
                    // it is a sumo symbol
                    done = true;
                    ParameterSumoSymbol = psym;
                    UnitConversion = new U.Conversion(OwnerModel.Parameters.ParameterBySumoSymbol[psym].Unit,
                            OwnerModel.Parameters.ParameterBySumoSymbol[psym].Unit, "", 1.0);
                }
            }
            // Unit parameters are searched only when no model match was found and an owner unit
            // was resolved. WTable.Units[OwnerUnit] is indexed without a ContainsKey check, so the
            // identifier must exist in the table.
            if (!done && OwnerUnit >= 0)
            {
                // try the parameters of this unit
                // Only try this if there's a valid owner unit and the model is not the global one
                ProcUnit p = WTable.Units[OwnerUnit];

                // The unit's parameter tables are refreshed before the lookup; without this,
                // symbols the expander adds would not be found.
                WTable.Project.Environment.UnitExpander.UpdateUnitParameters(WTable, p);

                if (p.Parameters.ParameterBySymbol.ContainsKey(psym))
                {
                    // it is a human symbol
                    done = true;
                    ParameterSumoSymbol = p.Parameters.ParameterBySymbol[psym].SumoSymbol;
                    UnitConversion = new U.Conversion(p.Parameters.ParameterBySymbol[psym].Unit,
                            p.Parameters.ParameterBySymbol[psym].Unit, "", 1.0);
                }
                else if (p.Parameters.ParameterBySumoSymbol.ContainsKey(psym))
                {
                    // it is a sumo symbol
                    done = true;
                    ParameterSumoSymbol = psym;
                    UnitConversion = new U.Conversion(p.Parameters.ParameterBySumoSymbol[psym].Unit,
                            p.Parameters.ParameterBySumoSymbol[psym].Unit, "", 1.0);
                }
            }

            // Try plantwide parameters
            if (!done && nameSpace == null)
            {
                WTable.Project.Environment.UnitExpander.UpdatePlantwideParameters(WTable);

                if (WTable.PlantParameters.ParameterBySymbol.ContainsKey(header))
                {
                    done = true;
                    OwnerUnit = -1;
                    OwnerModel = null;
                    ParameterSumoSymbol = WTable.PlantParameters.ParameterBySymbol[header].SumoSymbol;
                    UnitConversion = new U.Conversion(WTable.PlantParameters.ParameterBySymbol[header].Unit,
                            WTable.PlantParameters.ParameterBySymbol[header].Unit, "", 1.0);
                }
                else if (WTable.PlantParameters.ParameterBySumoSymbol.ContainsKey(header))
                {
                    done = true;
                    OwnerUnit = -1;
                    OwnerModel = null;
                    ParameterSumoSymbol = header;
                    UnitConversion = new U.Conversion(WTable.PlantParameters.ParameterBySumoSymbol[header].Unit,
                        WTable.PlantParameters.ParameterBySumoSymbol[header].Unit, "", 1.0);
                }
                // Now check the dynamic parameter tabs
                else
                {
                    // The dynamic parameter tabs are searched last. The first Symbol that equals
                    // the header wins, and both loops stop there.
                    foreach (Sumo.GUI.Basic.EquationDefinitions.EquationTab et in WTable.Project.Environment.PlantWide.GetPages())
                    {
                        foreach (Parameter p in et.DynamicParameters)
                        {
                            if (p.Symbol == header)
                            {
                                done = true;
                                OwnerUnit = -1;
                                OwnerModel = null;
                                ParameterSumoSymbol = header;
                                UnitConversion = new U.Conversion(p.Unit,
                                    p.Unit, "", 1.0);
                                break;
                            }
                        }
                        if (done)
                            break;
                    }
                }
            }
            // False means no owner combination resolved the header. OwnerUnit and OwnerModel may
            // still hold values set during the scan.
            return done;
        }

        // recovers the header; the column that OWNS this data is in nameSpace, so I have to
        //	remove this namespace from the string before going further.
        public virtual string GetTSVHeader(String nameSpace)
        {
            string ans = "";
            string param = "";
            // the unit
            if (OwnerUnit > 0)
            {
                if (WTable.Units.ContainsKey(OwnerUnit))
                {
                    ProcUnit p = WTable.Units[OwnerUnit];
                    ans = ans + p.VisibleName + "..";
                    if (OwnerModel == null)
                    {
                        if (p.Parameters.ParameterBySumoSymbol.ContainsKey(ParameterSumoSymbol))
                            param = p.Parameters.ParameterBySumoSymbol[ParameterSumoSymbol].Symbol;
                        else
                            return "";
                    }
                }
                else
                    return "";
            }

            // the model
            if (OwnerModel != null)
            {
                // Only the global model is written, compared by reference. Any other model returns
                // "".
                if ((object)OwnerModel == (object)WTable.GlobalModel)
                {
                    ans = ans + OwnerModel.Name + "..";
                    if (OwnerModel.Parameters.ParameterBySumoSymbol.ContainsKey(ParameterSumoSymbol))
                        param = OwnerModel.Parameters.ParameterBySumoSymbol[ParameterSumoSymbol].Symbol;
                    else
                        return "";
                }
                else
                    return "";
            }

            // The plantwide case checks ParameterBySymbol with the sumo symbol and writes that
            // sumo symbol unchanged.
            if (OwnerModel == null && OwnerUnit <= 0)
            {
                // probably plantwide
                if (WTable.PlantParameters.ParameterBySymbol.ContainsKey(ParameterSumoSymbol))
                    param = ParameterSumoSymbol;
                else
                    return "";
            }

            // the parameter
            ans = ans + param;

            // now, namespace
            if (!String.IsNullOrEmpty(nameSpace))
            {
                // Replace removes every occurrence of the namespace prefix, not just a leading
                // one.
                ans = ans.Replace(nameSpace + "..", "");
            }

            return ans;
        }

        // recovers the Core's header
        public virtual string GetCoreHeader()
        {
            // Core headers use "__" separators under a fixed "Sumo__Plant__" root, and the unit
            // contributes CalculatedSumoName rather than VisibleName. Apart from that, the checks
            // mirror GetTSVHeader.
            string ans = "Sumo__Plant__";
            string param = "";
            // the unit
            if (OwnerUnit > 0)
            {
                if (WTable.Units.ContainsKey(OwnerUnit))
                {
                    ProcUnit p = WTable.Units[OwnerUnit];
                    ans = ans + p.CalculatedSumoName + "__";
                    if (OwnerModel == null)
                    {
                        if (p.Parameters.ParameterBySumoSymbol.ContainsKey(ParameterSumoSymbol))
                            param = p.Parameters.ParameterBySumoSymbol[ParameterSumoSymbol].Symbol;
                        else
                            return "";
                    }
                }
                else
                    return "";
            }

            // the model
            if (OwnerModel != null)
            {
                if ((object)OwnerModel == (object)WTable.GlobalModel)
                {
                    ans = ans + OwnerModel.Name + "__";
                    if (OwnerModel.Parameters.ParameterBySumoSymbol.ContainsKey(ParameterSumoSymbol))
                        param = OwnerModel.Parameters.ParameterBySumoSymbol[ParameterSumoSymbol].Symbol;
                    else
                        return "";
                }
                else
                    return "";
            }

            if (OwnerModel == null && OwnerUnit <= 0)
            {
                // probably plantwide
                if (WTable.PlantParameters.ParameterBySymbol.ContainsKey(ParameterSumoSymbol))
                    param = ParameterSumoSymbol;
                else
                    return "";
            }

            // the parameter
            ans = ans + HumanToAsciiConversion.Translate(param, "_");

            return ans;
        }



    }


    //-----------------------------------------------------------------------------
    //------------- InputDataTimeColumn ---------------------------------------
    //-----------------------------------------------------------------------------

    // The time column in a data file
    internal class InputDataTimeColumn : InputDataColumn
    {

        public InputDataTimeColumn()
            : base()
        {
            // The time column is fixed to "Time" in days. It has no host parameter, and its
            // headers are constants.
            ParameterSumoSymbol = "Time";			// works always; it is carefully crafted that way.
            UnitConversion = U.MasterInstance.GetConversion("d", "d");
        }


        public override string GetTSVHeader(String nameSpace)
        {
            return "Time";
        }

        public override string GetCoreHeader()
        {
            return "Sumo__Time";
        }

        public override Parameter GetHostParameter()
        {
            return null;
        }

    }



    //-----------------------------------------------------------------------------
    //------------- ModelBasedProceUnit ---------------------------------------
    //-----------------------------------------------------------------------------

    // Represents a proc unit type that selects a particular UOM configuration based on its
    //	model needs.
    // Important details about BlackSheep: Depends on the caller, as the Plant does, one may want
    //  to run a viable config even in the absence of any proper candidate. In that case, BlackSheep
    //  contains the default differing in its NotWorking attribute. This will restrict its use as
    //  the color code will make the choice look suspicious.
    internal class ModelBasedProcUnit
    {
        // the various prototypes
        public MultiProcessUnit Owner { get; set; }

        // the identification of the attribute option groups to be used; it is irrelevant
        //	the fact that this group may occur in many proc unit types
        public Dictionary<String, AttributeGroup> GUIGroups { get; private set; }

        // the default proc unit in case something fails; not null.
        public ProcUnit BlackSheep { get; set; }

        // the keys of GUIGroups in the evaluation order
        public List<String> OrderedGroupKeys { get; private set; }

        // the units whose attributes a unit of this type takes on, from the most particular to
        //	the most general: the chosen instance, its model, its type variation (may be null)
        //	and its model group
        public ProcUnit Instance { get; set; }
        public ProcUnit Model { get; set; }
        public ProcUnit TypeVariation { get; set; }
        public ProcUnit ModelGroup { get; set; }

        public ModelBasedProcUnit(MultiProcessUnit owner)
        {
            this.Owner = owner;
            GUIGroups = new Dictionary<string, AttributeGroup>();
            OrderedGroupKeys = new List<string>();
        }

        // returns true if the unit is compatible with the current global model.
        // tells us whether the proc unit is appropriate for this global model
        public bool IsValidModelForUnit(WorkingTable table, ProcUnit pu, out Dictionary<String, Attribute<String>> expandedHandling)
        {
            string reason = "";
            expandedHandling = new Dictionary<string, Attribute<string>>();
            Logic.Models.Model gm = table.GlobalModel;
            // are there enough PU level attributes with Rule_Required set to correspond?
            foreach (KeyValuePair<String, Attribute<bool>> pair in pu.Attributes.PULevelAttributes)
            {
                
                if (pair.Value.Rule_Required)
                {
                    if (table.GlobalAttributes.ContainsKey(pair.Key))
                    {
                        if (pair.Value.Value != table.GlobalAttributes[pair.Key].Value)
                        {
                            reason = string.Format("PU select '{0}' for '{1}' is invalid: {2} is required to be {3} not {4}",
                                pu.Shared.CompName, gm.Name,
                                pair.Key, pair.Value, table.GlobalAttributes[pair.Key].Value);
                            Support.Logging.SumoLogger.LogTrace(Support.Logging.LogCategory.PLANT_OPERATION, reason);
                            return false;
                        }
                    }
                    else
                    {
                        // A required attribute that is absent from the global attributes is
                        // tolerated only when Rule_IfExists is set.
                        if (!pair.Value.Rule_IfExists)
                        {
                            reason = string.Format("PU select '{0}' for '{1}' is invalid: {2} is not present in model",
                                pu.Shared.CompName, gm.Name,
                                pair.Key);
                            Support.Logging.SumoLogger.LogTrace(Support.Logging.LogCategory.PLANT_OPERATION, reason);
                            return false;
                        }
                    }
                }
            }

            // expand out the attribute handling and check exists if not
            foreach (KeyValuePair<String, Attribute<String>> pair in pu.Attributes.CustomSVHandling)
            {
                // One handling entry may expand to several state-variable symbols. Later
                // expansions of the same symbol overwrite earlier ones.
                IList<ProcessCodeReader.SumoCode> ll = table.Project.Environment.UnitExpander.ExpandExpression(pair.Value.Symbol, table, gm, pu);
                foreach (ProcessCodeReader.SumoCode sc in ll)
                {
                    // check for custom equation override tables having change the handling for a StateVariable
                    String sym = sc.GetProperty("Symbol");
                    expandedHandling[sym] = new Attribute<String>(sym, pair.Value.Name, pair.Value.Value);
                    expandedHandling[sym].Rule_Constant = pair.Value.Rule_Constant;
                    // A symbol produced by expansion, rather than named literally, is always
                    // treated as if-exists, so its absence from the model does not reject the
                    // unit.
                    expandedHandling[sym].Rule_IfExists = ((pair.Value.Symbol != sym) || pair.Value.Rule_IfExists);
                    expandedHandling[sym].Rule_Required = pair.Value.Rule_Required;


                }
            }


            foreach (KeyValuePair<String, Attribute<String>> pair in expandedHandling)
            {

                bool exists = gm.StateVariables.SVFromSumoSymbol.ContainsKey(pair.Key);

                if (!pair.Value.Rule_IfExists &&
                    !exists)
                {
                    reason = string.Format("PU select '{0}' for '{1}' is invalid: {2} is not present in model",
                        pu.Shared.CompName, gm.Name,
                        pair.Key);
                    Support.Logging.SumoLogger.LogTrace(Support.Logging.LogCategory.PLANT_OPERATION, reason);
                    return false;
                }
                else if (exists && pair.Value.Rule_Required)
                {
                    string sv_handling = gm.StateVariables.SVFromSumoSymbol[pair.Key].CurrentHandling(table);
                    if (sv_handling != pair.Value.Value)
                    {
                        reason = string.Format("PU select '{0}' for '{1}' is invalid: {2} is required from model to be {3}, but it's {4}",
                            pu.Shared.CompName, gm.Name,
                            pair.Key, pair.Value.Value, sv_handling);
                        Support.Logging.SumoLogger.LogTrace(Support.Logging.LogCategory.PLANT_OPERATION, reason);
                        return false;
                    }
                }
            }

            // A non-empty ValidModels list acts as an allow list and takes precedence;
            // InvalidModels is consulted only when ValidModels is empty.
            if (pu.Shared.ValidModels.Count > 0)
            {
                if (pu.Shared.ValidModels.Contains(gm.Name))
                    return true;
                reason = string.Format("PU select '{0}' for '{1}' is invalid: Valid model cell", 
                    pu.Shared.CompName, gm.Name);
                Support.Logging.SumoLogger.LogTrace(Support.Logging.LogCategory.PLANT_OPERATION, reason);
                return false;
            }
            else if (pu.Shared.InvalidModels.Contains(gm.Name))
            {
                reason = string.Format("PU select '{0}' for '{1}' is invalid: Invalid model cell",
                    pu.Shared.CompName, gm.Name);
                Support.Logging.SumoLogger.LogTrace(Support.Logging.LogCategory.PLANT_OPERATION, reason);
                return false;
            }
            
            return true;
        }

        // for usage with validating a stream's composition to this global model
        public ProcUnit ChoosePrototype(WorkingTable table, out Dictionary<string, Attribute<string>> expandedHandling)
        {
            // if there are no groups to evaluate, the default is good
            if (GUIGroups.Count < 1)
            {
                // With no groups, the default is always returned, and its NotWorking flag records
                // whether it suits the global model.
                Owner.DefaultPrototype.NotWorking = 
                    !IsValidModelForUnit(table, Owner.DefaultPrototype, out expandedHandling);
                return Owner.DefaultPrototype;
            }

            // evaluate all proc units as candidates
            Logic.Models.Model gm = table.GlobalModel;
            // accumulated priority per candidate
            Dictionary<ProcUnit, int> cCounter = new Dictionary<ProcUnit, int>();
            // current list of candidates
            List<ProcUnit> candi = new List<ProcUnit>();
            // candidates surviving the current step
            List<ProcUnit> next = new List<ProcUnit>();
            expandedHandling = new Dictionary<string, Attribute<string>>();
            Dictionary<ProcUnit, Dictionary<String, Attribute<String>>> allHandlings
                = new Dictionary<ProcUnit, Dictionary<string, Attribute<string>>>();
            // the selection method works by gradually zeroing out the terms in
            //	the global settings and selecting the highest priority candidate
            //	at each step. If no candidates are left, we'll return the BlackSheep
            //	option.

            // reset all the 'Used' attributes
            foreach (String grpKey in OrderedGroupKeys)
            {
                foreach (KeyValuePair<String, AttributeGroupEntry> entry in GUIGroups[grpKey].Values)
                {
                    // Used flags mean "offered by at least one surviving candidate", so they are
                    // cleared before every selection.
                    entry.Value.Used = false;		// nothing is possible at this time
                }
            }
            AttributeGroup nextGroup = GUIGroups[OrderedGroupKeys[0]];

            // fill up the eligible guys.
            foreach (ProcUnit pu in this.Owner.ProcessUnits)
            {

                Dictionary<String, Attribute<String>> procUnitSVhandlings = null;

                // Only units valid for the model and carrying attribute groups become candidates.
                // Each starts with a priority of 0 and its handling map saved for the final
                // scoring.
                if (IsValidModelForUnit(table, pu, out procUnitSVhandlings))
                {
                    // evaluate OrderedGroupKeys
                    if (pu.Attributes.AttributeGroups.Count > 0)		// is it fully qualified?  Must be
                    {
                        allHandlings[pu] = procUnitSVhandlings;
                        candi.Add(pu);
                        cCounter[pu] = 0;
                        // all these options are at least valid. Mark them as used
                        foreach (KeyValuePair<String, AttributeGroupEntry> entry
                            in pu.Attributes.AttributeGroups[OrderedGroupKeys[0]].Values)
                        {
                            nextGroup.Values[entry.Key].Used = true;
                        }
                    }
                }
            }

            // is there at least something?
            if (candi.Count == 0)
                return BlackSheep;

            // There is at least one guy. Look for a more suitable one.
            if (OrderedGroupKeys.Count > 0)		// are there rules?
            {
                // first step: Prepartion: All available options must be marked as used.
                //	if no one, the first choice is from earlier stage
                String nextGroupKey = OrderedGroupKeys[0];
                foreach (ProcUnit pu in candi)
                {
                    AttributeGroup nextGrp = GUIGroups[nextGroupKey];

                    foreach (KeyValuePair<String, AttributeGroupEntry> entry
                        in pu.Attributes.AttributeGroups[nextGroupKey].Values)
                    {
                        nextGrp.Values[entry.Key].Used = true;
                    }
                }

                // now take each priority group one at a time, in order
                for (int middleMan = 0; middleMan < OrderedGroupKeys.Count; middleMan++)
                {
                    String atGroupKey = OrderedGroupKeys[middleMan];
                    nextGroupKey = (middleMan < OrderedGroupKeys.Count - 1) ?
                        OrderedGroupKeys[middleMan + 1] : null;
                    AttributeGroup atGroup = GUIGroups[atGroupKey];

                    // first, select the preferred option, if not selected, otherwise check that it remains
                    //	used
                    if (!atGroup.Selected.Used)
                    {
                        // choose another
                        foreach (KeyValuePair<String, AttributeGroupEntry> entry in atGroup.Values)
                        {
                            if (entry.Value.Used)
                            {
                                atGroup.Selected = entry.Value;
                                break;
                            }
                        }
                    }

                    // now take each eligible unit and check whether it supports the option
                    foreach (ProcUnit pu in candi)
                    {
                        // Candidates lacking the selected option are dropped for this and later
                        // groups. Survivors add that option's priority and mark which next-group
                        // options are still reachable.
                        if (pu.Attributes.AttributeGroups.ContainsKey(atGroupKey)
                            && pu.Attributes.AttributeGroups[atGroupKey].Values.ContainsKey(
                                atGroup.Selected.Symbol))
                        {
                            // valid, increase counter and mark others as used
                            next.Add(pu);
                            cCounter[pu] += pu.Attributes.AttributeGroups[atGroupKey].Values[
                                atGroup.Selected.Symbol].Priority;
                            if (nextGroupKey != null)
                            {
                                AttributeGroup nextGrp = GUIGroups[nextGroupKey];

                                foreach (KeyValuePair<String, AttributeGroupEntry> entry
                                    in pu.Attributes.AttributeGroups[nextGroupKey].Values)
                                {
                                    nextGrp.Values[entry.Key].Used = true;
                                }
                            }
                        }
                        else
                        {
                            string reason = string.Format("PU select '{0}' for '{1}' is invalid: {2} is not supported",
                                pu.Shared.CompName, gm.Name,
                                atGroup.Selected.Symbol);
                            Support.Logging.SumoLogger.LogTrace(Support.Logging.LogCategory.PLANT_OPERATION, reason);
                        }
                    }

                    // resume
                    candi = next;
                    // A fresh list is needed because candi now refers to the old next list.
                    next = new List<ProcUnit>();
                }
            }

            // if we reach here, I have a candidate set needing resolution.
            //	Select the highest priority eligible one, if needed put BlachSheep

            ProcUnit candidate = BlackSheep;
            // MinValue lets the first surviving candidate replace BlackSheep. Because the
            // comparison is strict, ties keep the earlier candidate in list order.
            double bestPriority = double.MinValue;
            foreach (ProcUnit pu in candi)
            {
                double j_priority = cCounter[pu];
                foreach (KeyValuePair<String, Attribute<String>> pair in allHandlings[pu])
                {
                    // compute the handling of this state variable in the given model
                    if (!gm.StateVariables.SVFromSumoSymbol.ContainsKey(pair.Key))
                        continue;
                    String handling = gm.StateVariables.SVFromSumoSymbol[pair.Key].CurrentHandling(table);
                    if (handling.ToLowerInvariant() != pair.Value.Value.ToLowerInvariant())
                    {
                        // Each mismatching handling subtracts 1/Count, so the total penalty is at
                        // most 1. For example, 4 handlings with 1 mismatch give 10 - 0.25 = 9.75.
                        // It mainly separates candidates with close integer priorities.
                        j_priority -= 1.0 / allHandlings[pu].Count;		// this is a correction term
                    }
                }

                // lets report this for troubleshooting
                string reason = string.Format("PU select '{0}' for '{1}' priority: {2}",
                    pu.Shared.CompName, gm.Name,
                    Support.Conversion.SumoConverter.ToString(j_priority));
                Support.Logging.SumoLogger.LogTrace(Support.Logging.LogCategory.PLANT_OPERATION, reason);

                if (j_priority > bestPriority)
                {
                    bestPriority = j_priority;
                    candidate = pu;
                }
            }

            // When BlackSheep wins because no candidate survived, it has no entry, and the empty
            // map is returned.
            if (allHandlings.ContainsKey(candidate))
                expandedHandling = allHandlings[candidate];

            return candidate;

        }


        // Deserializes to the current object from XML serialization of an IVariableOptionDictionaryProvider instance
        public bool FromXML(System.Xml.XmlNode node)
        {
            foreach (System.Xml.XmlNode cn in node.ChildNodes)
            {
                String key = ProjectXmlHelper.ReadParamString(cn, "name", "");
                if (!GUIGroups.ContainsKey(key))
                    return false;
                AttributeGroup grp = GUIGroups[key];
                // there should be just one child here
                foreach (System.Xml.XmlNode c1 in cn.ChildNodes)
                {
                    // there should be a single
                    String elemkey = ProjectXmlHelper.ReadParamString(c1, "key", "");
                    if (!grp.Values.ContainsKey(elemkey))		// mismatch
                        return false;
                    // When a group holds several children, the last one wins.
                    grp.Selected = grp.Values[elemkey];
                }
            }
            return true;
        }

        // Serializes to XML the current instance to an output stream
        public void ObjectXML(Support.DataManipulation.IStringBuilder sbuilder, string tab)
        {
            sbuilder.Append(tab);
            ProjectXmlHelper.StartXmlTag(sbuilder, "options");
            sbuilder.Append(">\n");

            foreach (KeyValuePair<String, AttributeGroup> pair in this.GUIGroups)
            {
                sbuilder.Append(tab + "  ");
                ProjectXmlHelper.StartXmlTag(sbuilder, "group");
                ProjectXmlHelper.AddXmlParam(sbuilder, "name", pair.Key);
                sbuilder.Append(">\n");
                sbuilder.Append(tab + "    ");
                ProjectXmlHelper.StartXmlTag(sbuilder, "active");
                ProjectXmlHelper.AddXmlParam(sbuilder, "key", pair.Value.Selected.Symbol);
                sbuilder.Append("/>\n");
                sbuilder.Append(tab + "  ");
                ProjectXmlHelper.CloseXmlTag(sbuilder, "group");
            }
            sbuilder.Append(tab);
            ProjectXmlHelper.CloseXmlTag(sbuilder, "options");
        }



        // creates a new ModelBasedProcUnit based on a previous one
        public ModelBasedProcUnit Clone()
        {
            ModelBasedProcUnit ans = new ModelBasedProcUnit(this.Owner);
            foreach (KeyValuePair<String, AttributeGroup> pair in GUIGroups)
            {
                ans.GUIGroups.Add(pair.Key, pair.Value.Clone());
            }
            foreach (string key in OrderedGroupKeys)
            {
                ans.OrderedGroupKeys.Add(key);
            }
            ans.BlackSheep = BlackSheep;		// don't think this thing needs cloning. Its priorities don't change.
            return ans;
        }

    }
}
