using System;
using System.Linq;
using Sumo.Logic.Plants;
using Sumo.Logic.Models;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;

namespace Sumo.Engine
{
    /// <summary>
    /// A clase used by the CSV exportation engine for not duplicating the logic of getting the full name of each variable.
    /// The original name of a variable has a set of underscores that always work  like:
    /// 
    /// Sumo(__) - TableName(__) - Owner object name(__) - Symbol
    /// 
    /// The owner object can be blank, a ProcUnit, a model, a procunit and a model, a piped name, a piped name and a model
    /// but the structure always work the same. So if you have two underscores (__), your variable is either a system variable
    /// or a plant wide thing. Three indicates a Unit typically, and four, five, or six can be a combination of Unit, pipe and model.
    /// 
    /// There is no such thing as a connector and a unit ( :( ), because even that they do work for the engine, shows then the
    /// same value, so it does not really works that way, so there is not even a notation for such situation.
    /// 
    /// On the other hand, we can identify things that the Auto Naming feature does not work with: Unit - Unit, Unit - Pipe - Unit
    /// and models by name, instead of symbols (which is also wrong).
    /// 
    /// N.B.: If it happens that the Sumo variable is actually one of those undocumented behaviors, we will need to handle accordingly.
    /// </summary>
    class VariableItem
    {
        #region Fields

        private bool _ownedByModel;
        private Model _ownerModel;
        private WorkingTable _owningTable;
        private ProcUnit _cachedOwnerUnit;

        private int _ownerUnitId = -1;
        private string _ownerConnName = "";

        #endregion

        #region Auto Properties

        /// <summary>
        /// The current working sheet.
        /// </summary>
        public WorkingTable Table
        {get;set;}

        /// <summary>
        /// The variable name (last component of its name)
        /// </summary>
        public string Symbol { get; set; }

        /// <summary>
        /// The Sumo symbol of this variable, i.e, PThe_asAN  from Sumo__Plant__PThe_asAN
        /// </summary>
        public string SumoSymbol
        {
            get;set;
        }

        /// <summary>
        /// The full name of this variable, including namespaces
        /// </summary>
        public string FullName
        {
            get;set;
        }

        /// <summary>
        /// The full name with their sumo symbol based names
        /// </summary>
        public string FullNameWithSumoSymbol
        {
            get;set;
        }

        /// <summary>
        /// The namespace of this variable, including trailing underscores.
        /// </summary>
        public string NameSpace
        {
            get;set;
        }

        /// <summary>
        /// The original variable object referencing this item
        /// </summary>
        public Variable ReferredVariable { get; set; }

        /// <summary>
        /// The kind of owner this variable has
        /// </summary>
        public VariableType Type { get; set; }

        /// <summary>
        /// The preferred number of decimals for displaying the value
        /// </summary>
        public int PreferredDecimals { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Computes the formatted name of the variable depending on the VarIdentifier setting
        /// </summary>
        public string FormattedName
        {
            get
            {
                if (SumoSettings.GUISettings.VariableIdentifier == SumoSettings.VarIdentifier_e.Name
                    && ReferredVariable != null)     return ReferredVariable.FormattedName;
                else    return Symbol;
            }
        }

        /// <summary>
        /// Handles the updaing of the owner unit
        /// </summary>
        public Logic.Plants.ProcUnit OwnerUnit
        {
            get
            {
                // With no table known (never assigned a unit) no lookup is possible, so null is
                // returned.
                if (_owningTable == null) return null;

                // Looked up by id each time so a unit replaced in the table is picked up; if the
                // id is gone the last known instance is still returned.
                if (_owningTable.Units.ContainsKey(_ownerUnitId))
                {
                    _cachedOwnerUnit = _owningTable.Units[_ownerUnitId];
                    return _cachedOwnerUnit;
                }

                return _cachedOwnerUnit;
            }
            set
            {
                if (value != null)
                {
                    _cachedOwnerUnit = value;
                    _ownerUnitId = value.Identifier;
                    // The owning table is taken from the unit.
                    _owningTable = value.Parent;
                }
                else
                {
                    // Clearing the unit leaves _owningTable untouched.
                    _cachedOwnerUnit = null;
                    _ownerUnitId = -1;
                }
            }
        }

        /// <summary>
        /// Handles the updating of the owner connector
        /// </summary>
        public Connector OwnerConnector
        {
            get
            {
                ProcUnit unit = OwnerUnit;
                if (unit == null) return null;

                // Only the connector name is stored, so the connector is re-fetched from the
                // current owner unit on every read.
                return unit.GetConnector(_ownerConnName);
            }
            set
            {
                // Stored as a name, so this property resolves only while OwnerUnit is set.
                _ownerConnName = value == null ? "" : value.OriginalName;
            }
        }

        public Model OwnerModel
        {
            get
            {
                // The instance that was assigned is returned.
                if (!_ownedByModel) return null;
                return _ownerModel;
            }
            set
            {
                // Assigning any non-null model marks the item as model-owned and keeps the instance.
                _ownedByModel = value != null;
                _ownerModel = value;
            }
        }

        #endregion

        #region For data manager

        public string Rule { get; set; }

        public object Context { get; set; }

        #endregion

        #region Constructors/Initializers

        private VariableItem(){}

        /// <summary>
        /// Rebuilds the FullName based on the symbol and the meta properties. This is due that sometimes
        /// Sumo often returns the wrong name after a recalculation (and even in the same TAB->BFD button call)
        /// We decided to reconstruct this value each time to avoid that problem
        /// </summary>
        public void Reconstruct()
        {
            // Every branch dereferences the owners the Type implies, so Type must have been set
            // together with those owners.
            switch (Type)
            {
                case VariableType.System:
                    // Two components, e.g. Symbol "Time" gives "Sumo__Time".
                    FullName = string.Format("Sumo{0}{1}", "__", Symbol);
                    break;
                case VariableType.PlantWide:
                    FullName = string.Format("{0}{1}", "Sumo__Plant__", Symbol);
                    break;
                case VariableType.Unit:
                    // Throws a NullReferenceException if OwnerUnit could not be resolved; Type and
                    // owners must be consistent before calling.
                    FullName = string.Format("{0}{1}{2}{3}"
                        , "Sumo__Plant__"
                        , this.OwnerUnit.GetFullName().Replace("..", "__")
                        , "__"
                        , Symbol);
                    break;
                case VariableType.Model:
                    FullName = string.Format("{0}{1}{2}{3}"
                        , "Sumo__Plant__"
                        , HumanToAsciiConversion.Translate(this.OwnerModel.Name, "_")
                        , "__"
                        , Symbol);
                    break;
                case VariableType.Connector:
                    // The "<<" marker sits between the owner unit and the piped name, e.g.
                    // "Sumo__Plant__P1__<<Pipe3__Q" for unit P1, piped name Pipe3 and symbol Q.
                    FullName = string.Format("{0}{1}__<<{2}__{3}"
                        , "Sumo__Plant__"
                        , this.OwnerConnector.Owner.GetFullName()
                        , this.OwnerConnector.PipedName
                        , Symbol);
                    break;
                case VariableType.UnitModel:
                    FullName = string.Format("{0}{1}{2}{3}{4}{5}"
                        , "Sumo__Plant__"
                        , this.OwnerUnit.GetFullName().Replace("..", "__")
                        , "__"
                        , HumanToAsciiConversion.Translate(this.OwnerModel.Name, "_")
                        , "__"
                        , Symbol);
                    break;
                case VariableType.ConnectorModel:
                    FullName = string.Format("{0}{1}__<<{2}__{3}__{4}"
                        , "Sumo__Plant__"
                        , this.OwnerConnector.Owner.GetFullName()
                        , this.OwnerConnector.PipedName
                        , HumanToAsciiConversion.Translate(this.OwnerModel.Name, "_")
                        , Symbol);
                    break;
                // Undefined lands here, so Reconstruct throws for any item whose owners were not
                // recognised by Create.
                default: 
                    throw new NotImplementedException(
                        string.Format("This type of variable is not implemented: {0}\nOriginal name: {1}"
                        , Type.ToString()
                        , this.FullName));
            }

            FullName = HumanToAsciiConversion.Translate(FullName, "_");
            // Valid only because FullName ends with Symbol unchanged by the ASCII translation; if
            // translation altered Symbol's characters the cut would land in the wrong place.
            NameSpace = FullName.Substring(0, FullName.Length - Symbol.Length);
            FullNameWithSumoSymbol = NameSpace + SumoSymbol;
        }

        /// <summary>
        /// Updates the reference to point to the right variable (if possible)
        /// </summary>
        /// <param name="engine"></param>
        public void UpdateFromEngine(ProtoEngine engine)
        {
            // Rebuilt first so the lookup key reflects the current owners, not a possibly stale
            // stored name.
            Reconstruct();

            // When no match is found the item keeps the reconstructed names and its previous
            // ReferredVariable.
            if (engine.Core.VariablesBySumoSymbols.ContainsKey(FullNameWithSumoSymbol))
            {
                this.ReferredVariable = engine.Core.VariablesBySumoSymbols[FullNameWithSumoSymbol];
                this.FullName = ReferredVariable.FullName;

                // Symbol is re-derived from the engine's full name, e.g. "Sumo__Plant__P1__Q"
                // gives "Q".
                int i = FullName.LastIndexOf("__");
                if (i >= 0)
                {
                    this.Symbol = FullName.Substring(i + "__".Length);
                }
            }
        }

        #endregion

        #region Static Little Methods

        /// <summary>
        /// Simulates the search of a unit (and another object related in the middle of the name) in the current
        /// working table based on the sumo name.
        /// </summary>
        /// <param name="table">The table to search on</param>
        /// <param name="sumoname">The name on Sumo format</param>
        /// <returns></returns>
        static ProcUnit LookForPU(WorkingTable table, string sumoname)
        {
            foreach (ProcUnit unit in table.Units.Values)
                if (unit.CalculatedSumoName == sumoname)
                    return unit;

            return null;
        }

        /// <summary>
        /// Simulates the search of a pipe in the current working table.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="sumoname"></param>
        /// <returns></returns>
        static Pipe LookForPipe(WorkingTable table, string sumoname)
        {
            foreach (Pipe pipe in table.Pipes.Values)
                if (pipe.CalculatedSumoName == sumoname)
                    return pipe;

            return null;
        }

        /// <summary>
        /// Simulates the search of a connector in the current working table.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="sumoname"></param>
        /// <returns></returns>
        static Connector LookForConnector(WorkingTable table, string sumoname)
        {
            foreach (ProcUnit unit in table.Units.Values)
            {
                // Prefix check narrows the search to units whose name starts the piped name before
                // scanning their connectors.
                if (sumoname.StartsWith(unit.CalculatedSumoName))
                {
                    foreach (Connector conn in unit.Connectors)
                        if (conn.PipedName == sumoname)
                            return conn;
                }
            }

            return null;
        }

        #endregion

        #region Creators

        /// <summary>
        /// Creates an instance based on the SumoName and engine for performing the analysis
        /// </summary>
        /// <param name="engine">The engine element (used to compare variable and identify with best accuracy the variables)</param>
        /// <param name="table">The current TAB object</param>
        /// <param name="fullPath">A string with the path of 4 (optionally 5) components</param>
        /// <returns></returns>
        public static VariableItem Create(ProtoEngine engine, WorkingTable table, string fullPath, string fullPathSumo = null, int decimals = 0, object context = null)
        {
            //First, split it and identify the basic components and globals
            string[] components = fullPath.Split(new string[] { "__" }, StringSplitOptions.RemoveEmptyEntries);
            // Split with RemoveEmptyEntries never returns null; an empty or all-separator path
            // yields zero components and no item.
            if (components == null || components.Length == 0) return null;

            //Second, create the base instance
            VariableItem item = new VariableItem();
            item.Table = table;
            item.FullName = fullPath;
            item.PreferredDecimals = decimals;
            item.Context = context;

            if(engine != null && engine.Core.Variables != null && engine.Core.Variables.ContainsKey(fullPath))
            {
                item.ReferredVariable = engine.Core.Variables[fullPath];
                item.FullNameWithSumoSymbol = item.ReferredVariable.FullNameWithSumoSymbol;
            }
            else if(!string.IsNullOrEmpty(fullPathSumo)) item.FullNameWithSumoSymbol = fullPathSumo;
            else item.FullNameWithSumoSymbol = item.FullName;

            item.Symbol = components[components.Length - 1];

            // SumoSymbol comes from the text after the last "__"; with no separator the plain
            // symbol and full name are used instead.
            int separatorPos = item.FullNameWithSumoSymbol.LastIndexOf("__");
            if(separatorPos >= 0) item.SumoSymbol = item.FullNameWithSumoSymbol.Substring(separatorPos + "__".Length);
            else
            {
                item.SumoSymbol = item.Symbol;
                item.FullNameWithSumoSymbol = item.FullName;
            }

            // Assumes FullName ends with Symbol; a path with trailing "__" would make this cut
            // wrong, since empty entries were dropped.
            item.NameSpace = item.FullName.Substring(0, item.FullName.Length - item.Symbol.Length);

            //Third, try to do the logic to identify how Sumo expects me to access these variables.
            switch (components.Length)
            {
                // A single component is rejected, so callers must handle a null result.
                case 1: //This is not spported by sumo, I cannot make it work.
                    return null;
                case 2: //This is a sistem variable, not depending on time
                    item.Type = VariableType.System;
                    return item;
                case 3: //This is a variable depending on the whole model.
                    item.Type = VariableType.PlantWide;
                    return item;
                default:
                    item.Type = VariableType.Undefined;
                    //This is a variable depending on equipment, connector and/or model (any combination)
                    //we will inspect what each mean, so 4 means eq, con, model or ( [eq/pipe] [model] )
                    //5 means pipe/model

                    //Will not use the offset logic, but all the known possible situations
                    item.OwnerUnit = null;
                    item.OwnerModel = null;
                    item.OwnerConnector = null;
                    // Index 0 and 1 are the "Sumo" and table prefixes and the last one is the
                    // symbol, so only the middle components name owners.
                    for (int i = 2; i < components.Length - 1; i++)
                    {
                        //first, let me look by a PU
                        if (item.OwnerUnit == null)
                        {
                            ProcUnit unit = LookForPU(table, components[i]);
                            if (unit != null)
                            {
                                item.OwnerUnit = unit;
                                item.Type = VariableType.Unit;
                                // Skips model lookup for this component since it already matched a
                                // unit.
                                continue; //If a PU variable is a connector is a Conn/PU item, so try next block
                            }

                            //second, let me look by a Pipe
                            Pipe pipe = LookForPipe(table, components[i]);
                            if (pipe != null)
                            {
                                item.OwnerUnit = pipe.Output.Owner;
                                item.OwnerConnector = pipe.Output;
                                item.Type = VariableType.Connector;
                            }


                            // Runs even when a pipe matched, so a connector match overrides the
                            // pipe's output connector.
                            Connector con = LookForConnector(table, components[i]);
                            if(con != null)
                            {
                                item.OwnerUnit = con.Owner;
                                item.OwnerConnector = con;
                                item.Type = VariableType.Connector;
                            }
                        }

                        //third, let me look by a model
                        item.OwnerModel = ModelPalette.Instance().GetModel(components[i]);
                        if (item.OwnerModel != null)
                        {
                            //Now evaluate the item so far to decide the type and stop evaluation
                            switch(item.Type)
                            {
                                case VariableType.Unit:
                                    item.Type = VariableType.UnitModel;
                                    continue;
                                case VariableType.Connector: 
                                    item.Type = VariableType.ConnectorModel;
                                    continue;
                                // Reached with Undefined or an earlier model type, which both
                                // become a plain model variable.
                                default: 
                                    //Particular case of a Model without a symbol/connector, this is
                                    //a Plant Wide
                                    item.Type = VariableType.Model;
                                    continue;
                            }
                        }
                    }

                    //We are set!
                    return item;
            }            
        }

        #endregion

        #region Services

        /// <summary>
        /// Calculates the best preferred representation of this variable
        /// </summary>
        /// <param name="arrayindex">if the variable is an array, which index the item have</param>
        /// <returns></returns>
        public string ComputeFormattedName(int arrayindex = -1)
        {
            string first = "";
            string second = "";

            first = FormattedName;
            switch (Type)
            {
                case VariableType.Connector: 
                    if(OwnerConnector.Pipes.Count > 0) 
                        second = string.Format("({0})", OwnerConnector.TranslatedPipedName);
                    else second = string.Format("({0} {1})", OwnerUnit.VisibleName, OwnerConnector.TranslatedName);
                    break;
                case VariableType.ConnectorModel: 
                    if(OwnerConnector.Pipes.Count > 0) 
                        second = string.Format("({0} {1})", OwnerConnector.TranslatedPipedName, OwnerModel.Name);
                    else second = string.Format("({0} {1} {2})", OwnerUnit.VisibleName, OwnerConnector.TranslatedName, OwnerModel.Name);
                    break;
                case VariableType.Model: 
                    second = string.Format("({0})", OwnerModel.Name);
                    break;
                case VariableType.System:
                case VariableType.PlantWide:
                    second = "";
                    break;
                case VariableType.Unit:
                    second = string.Format("({0})", OwnerUnit.VisibleName);
                    break;
                case VariableType.UnitModel:
                    second = string.Format("({0} {1})", OwnerUnit.VisibleName, OwnerModel.Name);
                    break;
                default:
                    second = "";
                    break;
            }

            // A trailing space remains when the second part is empty, as for System and PlantWide.
            if(arrayindex == -1) return string.Format("{0} {1}", first, second); 
            else return string.Format("{0} #{1} {2}", first, arrayindex + 1, second);
        }
        /// <summary>
        /// Calculates the best preferred representation of this variable for the column name
        /// </summary>
        /// <param name="arrayindex">if the variable is an array, its position in it</param>
        /// <returns></returns>
        public string ComputeColumnName(int arrayindex = -1)
        {
            string first = string.Empty;

            switch (Type)
            {
                case VariableType.System:
                    first = "System";
                    break;
                case VariableType.PlantWide:
                    first = "Plant";
                    break;
                case VariableType.Undefined:
                    // Drops the trailing "__" of the namespace, e.g. "Sumo__Plant__X__" gives
                    // "Sumo__Plant__X".
                    first = this.NameSpace.Substring(0, this.NameSpace.Length - 2);
                    break;
                case VariableType.Unit:
                    first = this.OwnerUnit.VisibleName;
                    break;
                case VariableType.Connector:
                    Connector con = this.OwnerConnector;
                    ProcUnit owner = con.Owner;

                    // With exactly one pipe the name depends on which end the Context refers to;
                    // otherwise the owning unit's name is used.
                    if (con.Pipes.Count == 1)
                    {
                        //If the context, is this connector, then, prepend the unit name
                        if (this.Context == con)
                        {
                            first = owner.VisibleName + " " + con.TranslatedName;
                        }
                        //If the context is the other connector, then use their
                        else if(this.Context == con.Pipes[0].OtherConnector(con))
                        {
                            Connector conn = con.Pipes[0].OtherConnector(con);
                            first = conn.Owner.VisibleName + " " + conn.TranslatedName;
                        }
                        //Otherwise, go naral
                        else
                        {
                            first = con.TranslatedPipedName;
                        }
                    }
                    else
                    {
                        first = owner.VisibleName + " " + con.TranslatedName;
                    }
                    break;
                case VariableType.UnitModel:
                    ProcUnit procUnit = this.OwnerUnit;
                    Model model = this.OwnerModel;
                    first = procUnit.VisibleName + " " + model.Name;
                    break;
                case VariableType.ConnectorModel:
                    Connector conMod = this.OwnerConnector;
                    ProcUnit ownerMod = conMod.Owner;
                    Model modl = this.OwnerModel;
                    first = ownerMod.VisibleName + " " + conMod.TranslatedPipedName + " " + modl.Name;
                    break;
                case VariableType.Model:
                    first = this.OwnerModel.Name;
                    break;
            }

            // Index shown one-based, e.g. arrayindex 2 gives "Pump #3".
            if (arrayindex >= 0) first = string.Format("{0} #{1}", first, arrayindex + 1);

            return first;
        }

        #endregion
    }
}
