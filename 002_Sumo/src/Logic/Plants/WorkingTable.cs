/*
 * Holds the editable plant: process units and pipes keyed by one shared identifier counter, plus
 * the global model, plant-wide parameters, plant input tables, global attributes and core
 * settings. Adding a unit or connecting a pipe first checks names and labels, then runs an
 * undo-manager command. SavePlantXML and LoadPlantXML write and rebuild the plant; loading creates
 * models, then units, then pipes, and ends with SanityIDCheck. WriteScriptForCore turns the plant
 * into a core script and links core variables to parameters, which OnSystemStateLoaded later reads
 * back. NewDocument must run before any load or add, because those calls report errors through the
 * project it stores.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Sumo.Support.Conversion;
using Sumo.Logic.Projects;
using Sumo.Support.Undomanager;
using Sumo.Logic.Models;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;
using Sumo.Support;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using Sumo.Engine;
using System.Threading;
using Sumo.GUI.Panels.PlantConfiguration.Commands;
using Sumo.SumoExport;
using System.Linq;
using V1 = Sumo.Logic.Projects.V1;

namespace Sumo.Logic.Plants
{
    class WorkingTable
    {
        #region delimit
        /// <summary>
        /// Single-element array wrapping NSDelimit, in the form that the string-array overloads of
        /// String.Split take.
        /// </summary>
        private static string[] _delimit = new string[] { NSDelimit };

        /// <summary>
        /// Joins a unit's name to one of its connectors' original names in the separated-values
        /// export, giving entries such as "Unit1..In".
        /// </summary>
        public const string NSDelimit = "..";
        #endregion
        #region fields
        /// <summary>
        /// Set only by NewDocument. The add, connect and load methods pass it to their commands and
        /// report problems through its ErrorManager, so it must be set before they run.
        /// </summary>
        private Sumo.Logic.Projects.V1.BasicProject _project;

        /// <summary>
        /// Written as the name attribute of the plantdefinition root element by SavePlantXML.
        /// </summary>
        private string _plantinstance = "Plant";
        /// <summary>
        /// Keyed by each unit's Identifier. Units and pipes draw identifiers from the same NextPID
        /// counter, so a key must never appear in both dictionaries; SanityIDCheck enforces this.
        /// </summary>
        private Dictionary<int, ProcUnit> _units = new Dictionary<int, ProcUnit>();
        /// <summary>
        /// Keyed by each pipe's Identifier, in the same identifier space as _units.
        /// </summary>
        private Dictionary<int, Pipe> _pipes = new Dictionary<int, Pipe>();
        /// <summary>
        /// For each component name, the next numeric suffix AddUnit tries for an automatic unit
        /// name. A value of 2 means the bare name has already been handed out once.
        /// </summary>
        private Dictionary<string, int> _nextuid = new Dictionary<string, int>();
        /// <summary>
        /// Backing field for GlobalModel; read directly only through the property.
        /// </summary>
        private Model _globalmodel;

        private LanguageSupport _lang = LanguageSupport.Instance();

        private UndoManager _undomanager = UndoManager.Instance;
        /// <summary>
        /// Counter for the default "PipeN" names built in Connect. It is separate from the
        /// identifier counter and only grows until NewDocument resets it.
        /// </summary>
        private int _nextwid = 1;
        /// <summary>
        /// Next free identifier for units and pipes. It is saved as the nextpid attribute and
        /// restored from it on load.
        /// </summary>
        private int _nextpid = 1;

        /// <summary>
        /// Maps an XML id to the name or label read from a procunit node before the unit is built.
        /// Error messages for units or pipes that failed to load use it to name the unit.
        /// </summary>
        Dictionary<int, string> _wannabeunits = new Dictionary<int, string>();
        #endregion fields
        #region properties
        /// <summary>
        /// The project passed to the last NewDocument call.
        /// </summary>
        public Sumo.Logic.Projects.V1.BasicProject Project
        {
            get { return _project; }
        }

        /// <summary>
        /// Set by LoadPlantXML when the plant version differs and by LoadModelFromNode when a
        /// model's MD5 check differs. NewDocument clears it.
        /// </summary>
        public bool IncompatibleLoad { get; set; }
        /// <summary>
        /// Set by SavePlantXML before the file is opened and by LoadPlantXML after the XML has
        /// parsed.
        /// </summary>
        public string SaveFile { get; set; }
        /// <summary>
        /// The setter is private; the constructor is the only code shown that assigns it.
        /// </summary>
        public string PlantInstanceName
        {
            get { return _plantinstance; }
            private set { _plantinstance = value; }
        }

        public Dictionary<int, Pipe> Pipes { get { return _pipes; } }
        public Dictionary<int, ProcUnit> Units { get { return _units; } }
        /// <summary>
        /// Set to the palette singleton in the constructor; AddUnit and LoadProcUnitXMLNode look
        /// prototypes up through it.
        /// </summary>
        public UnitPalette UnitPalette { get; set; }
        public ModelPalette ModelPalette { get; set; }
        /// <summary>
        /// The setter raises GlobalModelChanged on every assignment, even when the value is the
        /// same or null.
        /// </summary>
        public Model GlobalModel
        {
            get
            {
                return _globalmodel;
            }
            set
            {
                _globalmodel = value;
                if (GlobalModelChanged != null)
                    GlobalModelChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Raised from the GlobalModel setter, with EventArgs.Empty.
        /// </summary>
        public event EventHandler GlobalModelChanged;

        /// <summary>
        /// Raised inside AddUnit's undo group, after AddUnitCommand has run and before the group is
        /// finished.
        /// </summary>
        public event EventHandler<ProcUnitArgs> UnitBeingAdded;
        public event EventHandler<ProcUnitArgs> UnitBeingDeleted;
        /// <summary>
        /// Raised by Disconnect, DisconnectAll and EV_PipeBeingDeleted before the pipe is taken
        /// away, so listeners still see it connected.
        /// </summary>
        public event EventHandler<PipeEventArgs> PipeBeingDeleted;

        /// <summary>
        /// Reading returns the current value and then advances the counter, so each read hands out
        /// a new identifier. With the counter at 5, a read returns 5 and leaves 6. Any read, even a
        /// debugger watch, uses one up. Code that only needs the value, such as SavePlantXML, uses
        /// _nextpid directly.
        /// </summary>
        public int NextPID
        {
            get { return _nextpid++; }
            set { _nextpid = value; }
        }

        /// <summary>
        /// NewDocument resets this to "default"; LoadPlantXML takes it from the gasphase attribute
        /// when present; SavePlantXML writes it back.
        /// </summary>
        public string GasPhase { get; set; }
        /// <summary>
        /// Each pair becomes a "set key value;" line at the end of a cold-start script.
        /// </summary>
        public Dictionary<string, string> CoreSet { get; private set; }

        /// <summary>
        /// Plant-level input tables. Each is saved to a TSV file next to the plant XML and written
        /// as a core TSV on cold start.
        /// </summary>
        public List<InputDataTable> PlantDynamics { get; private set; }
        /// <summary>
        /// Rebuilt by NewDocument with the same name and prefix the constructor uses. Parameterset
        /// nodes are matched on load against its name.
        /// </summary>
        public ParameterCollection PlantParameters { get; set; }

        /// <summary>
        /// Boolean flags saved under the attributes element. On load, entries from the file
        /// overwrite any that share a key.
        /// </summary>
        public Dictionary<string, Attribute<bool>> GlobalAttributes { get; private set; }
        #endregion
        #region constructor
        /// <summary>
        /// Subscribes to the engine's SystemStateLoaded event. It also copies the current thread
        /// culture's decimal separator into HumanToAsciiConversion, so conversions follow the
        /// user's locale from then on.
        /// </summary>
        public WorkingTable(ProtoEngine engine)
        {
            SaveFile = "";
            UnitPalette = Sumo.Logic.Plants.UnitPalette.Instance();
            ModelPalette = Sumo.Logic.Models.ModelPalette.Instance();
            HumanToAsciiConversion.DecimalSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            PlantInstanceName = "Plant";
            CoreSet = new Dictionary<string, string>();
            engine.SystemStateLoaded += OnSystemStateLoaded;

            
            PlantDynamics = new List<InputDataTable>();
            PlantParameters = new ParameterCollection("plantwideparameters", "@FILE_PLANT_");
            GlobalAttributes = new Dictionary<string, Attribute<bool>>();
        }
        #endregion constructor
        #region methods

        /// <summary>
        /// After the engine loads a state, copies each core variable's current value into the
        /// Parameter linked to it by InitParameter. Later comparisons then start from the core's
        /// actual values. Variables with no linked parameter are skipped. The sender must be a
        /// ProtoEngine with a Core, or the "as" cast yields null and the first access throws.
        /// </summary>
        public void OnSystemStateLoaded(object sender, StringEventArgs e)
        {
            SumoCore core = (sender as ProtoEngine).Core;
            foreach (Variable v in core.Variables.Values)
            {
                if (v.Parameter != null)
                    v.Parameter.LastSentValue = core.CSumo_Var_Get(v.FullName);
            }
        }

        #region utilities

        /// <summary>
        /// Returns null rather than throwing when the id is not a unit; a pipe id also gives null.
        /// </summary>
        public ProcUnit GetUnitByID(int id)
        {
            if (_units.ContainsKey(id))
            {
                return _units[id];
            }
            return null;
        }

        /// <summary>
        /// Returns null when the id belongs to no pipe, including when it is a unit's id.
        /// </summary>
        public Pipe GetPipeByID(int id)
        {
            if (_pipes.ContainsKey(id))
            {
                return _pipes[id];
            }
            return null;
        }

        /// <summary>
        /// Checks both dictionaries because units and pipes share one identifier space.
        /// </summary>
        public bool IsIDused(int id)
        {
            return _units.ContainsKey(id) || _pipes.ContainsKey(id);
        }

        /// <summary>
        /// Linear search on VisibleName. The first match in dictionary enumeration order wins, and
        /// null comes back when none match.
        /// </summary>
        public ProcUnit GetUnitByVisibleName(string name)
        {
            foreach (ProcUnit pu in this.Units.Values)
            {
                if (name == pu.VisibleName)
                    return pu;
            }
            return null;
        }

        /// <summary>
        /// Hit test. X runs from Left inclusive to Left+Width exclusive; Y runs from 12 units above
        /// Top to Top+Height, both strict. For a unit at Left 100, Width 50, Top 200, Height 40,
        /// the point (120,192) hits because 192 &gt; 188, but (150,210) misses because x must be
        /// below 150. The first match in enumeration order is returned.
        /// </summary>
        public ProcUnit IsUnit(float x, float y)
        {
            foreach (ProcUnit pu in _units.Values)
            {
                if (x >= pu.Left && x < pu.Left + pu.Width &&
                    y > pu.Top - 12f && y < pu.Top + pu.Height)
                    return pu;
            }
            return null;
        }

        /// <summary>
        /// Checks a label against other units' and pipes' label texts and then against model names.
        /// The object o is skipped so it can keep its own label. The order of the checks decides
        /// which reason is reported when several apply. A blank or whitespace label gives
        /// NoNameGiven.
        /// </summary>
        public AllowedNameResult AllowedLabel(string label, object o)
        {
            // This could be quite slow...
            if (String.IsNullOrWhiteSpace(label))
                return AllowedNameResult.NoNameGiven;

            // Unit labels are checked before pipe labels, so a clash with both reports
            // ProcUnitName.
            foreach (ProcUnit pu in Units.Values)
            {
                if (o == pu)
                    continue;
                if (label == pu.Label.Text)
                    return AllowedNameResult.ProcUnitName;
            }
            foreach (Pipe p in Pipes.Values)
            {
                if (o == p)
                    continue;
                if (label == p.Label.Text)
                    return AllowedNameResult.PipeName;
            }
            // A label equal to any palette model name is refused even when no unit or pipe uses
            // it.
            if (ModelPalette.Instance().GetModel(label) != null)
                return AllowedNameResult.ModelName;
            return AllowedNameResult.Valid;
        }
        
        /// <summary>
        /// Returns the label unchanged if AllowedLabel accepts it, otherwise appends 2, 3 and so on
        /// until one is free. With "Tank" and "Tank2" taken, it returns "Tank3". An empty label is
        /// refused as NoNameGiven, so the first candidate tried is "2".
        /// </summary>
        public string FirstAllowedLabel(string label, object o)
        {
            if (AllowedLabel(label, o) == AllowedNameResult.Valid)
                return label;
            int i = 2;
            string candidate = label + i.ToString();
            while (AllowedLabel(candidate, o) != AllowedNameResult.Valid)
            {
                i++;
                candidate = label + i.ToString();
            }
            return candidate;
        }

        /// <summary>
        /// Validates a unit name in a fixed order: null unit or empty name, equal to the unit's
        /// current name (SameAsPrev), characters outside the allowed pattern, a leading or trailing
        /// underscore, a double underscore, a model name, a pipe name, then a unit name. The unit
        /// itself is not skipped in the unit loop and SameAsPrev is not Valid, so callers that need
        /// Valid clear unit.Name first, as AddUnit and LoadProcUnitXMLNode do.
        /// </summary>
        public AllowedNameResult AllowedName(string name, 
            ProcUnit unit)
        {
            if (unit == null)
            {
                return AllowedNameResult.NoNameGiven;
            }

            if (String.IsNullOrEmpty(name))
            {
                return AllowedNameResult.NoNameGiven;
            }

            // Only a match on the current Name counts here; an identical name on another unit is
            // caught by the loop at the end.
            if (unit.Name == name)
            {
                return AllowedNameResult.SameAsPrev;
            }

            string checkname = name;

            if (!Constants.ProcUnit.ValidCharsInPlantV4Name.IsMatch(checkname))
            {
                return AllowedNameResult.InvalidCharacter;
            }

            if (checkname.StartsWith("_") || checkname.EndsWith("_"))
            {
                return AllowedNameResult.StartsWithSpecial;
            }

            // A double underscore counts as an invalid character even when every single character
            // passes the pattern.
            if (checkname.Contains("__"))
            {
                return AllowedNameResult.InvalidCharacter;
            }

            // Is the name already used by a model?
            if (ModelPalette.Instance().GetModel(checkname) != null)
            {
                // Yes, can't use this identifier
                return AllowedNameResult.ModelName;
            }

            // Unit names share a namespace with pipe names, so a unit cannot take a name any pipe
            // already has.
            foreach (Pipe pipe in _pipes.Values)
            {
                if (pipe.Name == name)
                {
                        // Don't allow connections with the same name than pipes
                    return AllowedNameResult.PipeName;
                }
            }

            foreach (ProcUnit pu in _units.Values)
            {
                if (name == pu.Name)
                {
                    // Don't allow connections with the same name than units
                    return AllowedNameResult.ProcUnitName;
                }
            }

            return AllowedNameResult.Valid;
        }

        /// <summary>
        /// Steps back the automatic-name suffix counter for the unit's component name. The key must
        /// already be in _nextuid, meaning AddUnit has run for that component; otherwise the
        /// dictionary indexer throws KeyNotFoundException. A counter lowered to 1 makes AddUnit try
        /// the bare name again and reset the counter to 2.
        /// </summary>
        public void CancelAddingUnit(ProcUnit unit)
        {
            _nextuid[unit.Shared.MultiPU.CompName]--;
        }
        #endregion
        #region protocol

        /// <summary>
        /// Clones a prototype into a new unit with a fresh identifier, a unique name and a unique
        /// label, then adds it through AddUnitCommand inside an undo group. LoadProcUnitXMLNode
        /// relies on the unit being in Units under that identifier once this returns. The unit is
        /// returned, and customAddedSV ends up empty when autochoose is false.
        /// </summary>
        public ProcUnit AddUnit(ProcUnit protoType, bool autochoose)
        {
            Dictionary<string, Attribute<string>> customAddedSV;

            if (autochoose)
            {
                // With autochoose, the prototype is replaced by the one its multi-unit's
                // model-based logic chooses for this plant, which also supplies extra custom
                // state-variable handling entries.
                protoType = protoType.Shared.MultiPU.ModelBased.ChoosePrototype(this, out customAddedSV);
            }
            else {
                customAddedSV = new Dictionary<string, Attribute<string>>();
            }
            
            // Ensure that the multipu is loaded.
            UnitPalette.EnsureLoad(protoType);
            // The clone is made only after EnsureLoad, so the prototype's multi-unit data is
            // present when it is copied.
            ProcUnit tmpUnit = protoType.Clone(this);

            // Chosen entries only fill keys the clone lacks; handling the clone already has is
            // kept.
            foreach (var pred in customAddedSV)
            {
                if (!tmpUnit.Attributes.CustomSVHandling.ContainsKey(pred.Key))
                    tmpUnit.Attributes.CustomSVHandling[pred.Key] = pred.Value;
            }
            // Maps the prototype to the new unit in the clone's SameUnit table.
            tmpUnit.SameUnit[protoType] = tmpUnit;

            // No identifier?
            if (tmpUnit.Identifier == -1)
            {
                // Use the next one available
                tmpUnit.Identifier = NextPID;
            }

            // Names are shown only when both the global setting and the prototype allow it.
            tmpUnit.ShowName = SumoSettings.WorkingTableSettings.ShowProcUnitNames && protoType.ShowName;

            // Parent is set before the naming loop, which calls AllowedName on this unit.
            tmpUnit.Parent = this;

            // Starts as a non-Valid result so the naming loop runs at least once.
            AllowedNameResult r = AllowedNameResult.InvalidCharacter;
            string candidate = "";
            string transname = "";
            
            // Clearing Name keeps AllowedName from answering SameAsPrev when a candidate equals
            // the name copied from the prototype.
            tmpUnit.Name = "";
            while ( r != AllowedNameResult.Valid )
            {
                // The first unit of a component takes the bare component name and sets the counter
                // to 2. Later units try name+counter and advance it. For component "Tank" this
                // gives "Tank", then "Tank2", then "Tank3", skipping any candidate AllowedName
                // refuses. Each candidate goes through HumanToAsciiConversion.Translate with "_",
                // and then every underscore is stripped before the check.
                if (_nextuid.ContainsKey(tmpUnit.Shared.MultiPU.CompName) && _nextuid[tmpUnit.Shared.MultiPU.CompName] > 1)
                    candidate = tmpUnit.Shared.MultiPU.CompName + _nextuid[tmpUnit.Shared.MultiPU.CompName]++;
                else
                {
                    candidate = tmpUnit.Shared.MultiPU.CompName;
                    _nextuid[tmpUnit.Shared.MultiPU.CompName] = 2;
                }
                transname = HumanToAsciiConversion.Translate(candidate, "_");
                transname = transname.Replace("_","");
                r = AllowedName(transname, tmpUnit);
            }
            tmpUnit.Name = transname;

            // The label starts from the untranslated component name and is made unique among
            // labels separately from the name.
            tmpUnit.Label.Text = FirstAllowedLabel( tmpUnit.Shared.MultiPU.CompName, tmpUnit);

            tmpUnit.Label.Visible = SumoSettings.WorkingTableSettings.UnitLabelVisible;

            // Create the command
            _undomanager.BeginGroupCommandExecution(new GroupCommand());
            // UnitBeingAdded is raised before FinishGroupCommandExecution, so any command a
            // handler runs through this undo manager falls between the begin and finish calls
            // together with AddUnitCommand.
            _undomanager.Execute(new Sumo.Logic.Plants.Commands.AddUnitCommand(_project, this, tmpUnit));

            if (UnitBeingAdded != null)
                UnitBeingAdded(this, new ProcUnitArgs(tmpUnit));
            _undomanager.FinishGroupCommandExecution();
            return tmpUnit;
        } 

        /// <summary>
        /// Pipe names go through the same checks in the same order as unit names, and are checked
        /// against both pipe and unit names. Callers that need Valid clear pipe.Name first, as
        /// LoadPipeFromNode does.
        /// </summary>
        public AllowedNameResult AllowedName(string name,
            Pipe pipe)
        {
            if (pipe == null)
            {
                return AllowedNameResult.NoNameGiven;
            }

            if (String.IsNullOrEmpty(name))
            {
                return AllowedNameResult.NoNameGiven;
            }

            if (pipe.Name == name)
            {
                return AllowedNameResult.SameAsPrev;
            }

            string checkname = name;

            if (!Constants.ProcUnit.ValidCharsInPlantV4Name.IsMatch(checkname))
            {
                return AllowedNameResult.InvalidCharacter;
            }

            if (checkname.StartsWith("_") || checkname.EndsWith("_"))
            {
                return AllowedNameResult.StartsWithSpecial;
            }

            if (checkname.Contains("__"))
            {
                return AllowedNameResult.InvalidCharacter;
            }

            // Is the name already used by a model?
            if (ModelPalette.Instance().GetModel(checkname) != null)
            {
                // Yes, can't use this identifier
                return AllowedNameResult.ModelName;
            }

            // The pipe itself is not skipped here, which is another reason the caller clears its
            // Name before checking.
            foreach (Pipe tmpPipe in _pipes.Values)
            {
                if (tmpPipe.Name == name)
                {
                    // Don't allow pipes with the same name than pipes
                    return AllowedNameResult.PipeName;
                }
            }

            foreach (ProcUnit pu in _units.Values)
            {
                if (name == pu.Name)
                {
                    // Don't allow connections with the same name than units
                    return AllowedNameResult.ProcUnitName;
                }
            }

            return AllowedNameResult.Valid;
        }

        /// <summary>
        /// The event fires before PipeDisconnectCommand runs, so listeners see the pipe while it is
        /// still connected.
        /// </summary>
        public void Disconnect(Pipe pipe)
        {
            if (PipeBeingDeleted != null)
                PipeBeingDeleted(this, new PipeEventArgs(pipe));
            _undomanager.Execute(new Sumo.Logic.Plants.Commands.PipeDisconnectCommand(_project, this, pipe));
        }

        /// <summary>
        /// Creates a pipe between two connectors, sorted into an input and an output by CType. It
        /// returns null without executing anything when both are inputs, both are outputs, their
        /// ATypes differ, or either connector already has a pipe. If A is an output "L" connector
        /// and B an input "L" connector, output=A and input=B.
        /// </summary>
        public Pipe Connect(Connector A, Connector B, string name = null)
        {
            Connector input;
            Connector output;
            // First check connection direction
            if (A.CType == ConIO.Inp)
            {
                if (B.CType == ConIO.Inp)
                {
                    // Can't connect A,B are both inputs!
                    return null;
                }
                input = A;
                output = B;
            }
            else
            {
                // A is not an input here, so it becomes the output unless both connectors are
                // outputs.
                if (B.CType == ConIO.Outp && A.CType == ConIO.Outp)
                {
                    // Can't connect A,B are both outputs!
                    return null;
                }
                output = A;
                input = B;
            }

            // Material types must match exactly, such as "L" with "L"; the style chosen below
            // depends on this shared value.
            if (A.AType != B.AType)
            {
                return null;
            }

            // Each connector may carry at most one pipe, so an occupied input or output refuses
            // the connection.
            if (input.Pipes.Count > 0)
            {
                return null;
            }

            if (output.Pipes.Count > 0)
            {
                return null;
            }

            Pipe newPipe = new Pipe();
            newPipe.ShowName = SumoSettings.WorkingTableSettings.ShowPipeNames;
            newPipe.Input = input;
            newPipe.Output = output;
            
            // Create unique identifier
            newPipe.Identifier = NextPID;
            
            // Assign pipe name
            newPipe.Parent = this;

            // A given name is used as is; LoadPipeFromNode checks it afterwards. With no name, a
            // pipe touching an EXTERNALPORTS unit keeps whatever Name a new Pipe starts with. Any
            // other pipe gets "Pipe" plus the next _nextwid that no pipe uses: with Pipe1 and
            // Pipe2 present and the counter at 1, it tries Pipe1, then Pipe2, takes Pipe3 and
            // leaves the counter at 4. Unit names are not consulted here.
            if (name == null || string.IsNullOrEmpty(name))
            {
                if (A.Owner.Shared.Category != "EXTERNALPORTS" && B.Owner.Shared.Category != "EXTERNALPORTS")
                {
                    string newName;

                    bool nameAllowed;
                    do
                    {
                        newName = "Pipe" + (_nextwid++);
                        nameAllowed = true;
                        foreach (Pipe pip in Pipes.Values)
                        {
                            if (pip.Name == newName)
                            {
                                nameAllowed = false;
                                break;
                            }
                        }
                    } while (!nameAllowed);

                    newPipe.Name = newName;
                }
            }
            else
            {
                newPipe.Name = name;
            }

            // Assign pipe style
            if (input.AType == "L")
                newPipe.PipeStyle = new LiquidPipeStyle("Water");
            else if (input.AType == "G")
                newPipe.PipeStyle = new GasPipeStyle("Gas");
            else
                newPipe.PipeStyle = new SolidPipeStyle("Solid");

            newPipe.Label.Visible = SumoSettings.WorkingTableSettings.PipeLabelVisible;
            // The label is derived from the final name and made unique among unit and pipe labels.
            newPipe.Label.Text = FirstAllowedLabel(newPipe.Name, newPipe);

            // The pipe is returned after PipeConnectCommand has been executed through the undo
            // manager.
            _undomanager.Execute(new Sumo.Logic.Plants.Commands.PipeConnectCommand(_project, this, newPipe));
            return newPipe;
        }

        /// <summary>
        /// The width change runs as an undoable command with no checks here.
        /// </summary>
        public void ChangePipeWidth(Pipe pipe, float newwidth)
        {
            _undomanager.Execute(new Sumo.Logic.Plants.Commands.ChangePipeWidthCommand(_project, pipe, newwidth));
        }

        /// <summary>
        /// Only checks that the new connector is an input. Unlike ChangePipeOutput, it does not
        /// require the connector to be free.
        /// </summary>
        public void ChangePipeInput(Pipe pipe, Connector newcon)
        {
            // We can only change an input with another input..
            if (newcon.CType != ConIO.Inp)
                return;
            _undomanager.Execute(new Sumo.Logic.Plants.Commands.ChangePipeInputCommand(_project, pipe, newcon));
        }

        /// <summary>
        /// The new connector must be an output with no pipes; otherwise the call silently does
        /// nothing.
        /// </summary>
        public void ChangePipeOutput(Pipe pipe, Connector newcon)
        {
            // We can only change an output with free another output
            if (newcon.CType != ConIO.Outp ||
                newcon.Pipes.Count > 0)
                return;
            _undomanager.Execute(new Sumo.Logic.Plants.Commands.ChangePipeOutputCommand(_project, pipe, newcon));
        }

        /// <summary>
        /// Raises PipeBeingDeleted for the connector's first pipe on each pass and adds a
        /// disconnect command for it to one NameManipulatingGroupCommand. That group is executed
        /// once, so undo treats the removal as a single step.
        /// </summary>
        public void DisconnectAll(Connector c)
        {
            var ngc = new Sumo.Logic.Plants.Commands.NameManipulatingGroupCommand();
            while (c.Pipes.Count > 0)
            {
                if (PipeBeingDeleted != null)
                    PipeBeingDeleted(this, new PipeEventArgs(c.Pipes[0]));
                
                ngc.AddCommand(new Sumo.Logic.Plants.Commands.PipeDisconnectCommand(_project, this, c.Pipes[0]));
            }
            _undomanager.Execute(ngc);
        }
        #endregion protocol
        #region save/load
        
        /// <summary>
        /// Writes a text export using the caller's separator. Its sections are: external port
        /// lines; a unit table whose columns are the union of every unit's PU-level attribute keys
        /// and custom state-variable handling keys; rows for empty inputs; the internal
        /// connections; and an external connections table. If the file cannot be opened, a
        /// translated IOException is thrown. Column order follows HashSet enumeration.
        /// </summary>
        public void SaveToSV(string filename, string sep)
        {
            
            StreamWriter sw = null;
            try {
                sw = new StreamWriter(filename);
            } catch (Exception )
            {
                throw new IOException(_lang.Translate("@ERROR_DRAWINGBOARD_IO_FILEWRITE", new string[] { filename }));
            }
            sw.WriteLine("External connections");
            /* Save external connections */
            foreach (Pipe p in Pipes.Values)
            {
                // A pipe with an external end writes the port's name with the other end's AType
                // and CType, such as "Port(L.x)". A pipe with both ends external writes two lines.
                if (p.Input.Owner.Shared.Category == "EXTERNALPORTS")
                {
                    sw.WriteLine(p.Input.Owner.CalculatedSumoName + "(" + p.Output.AType + "." + ConIOString.ToStr(p.Output.CType) + ")");
                }
                if (p.Output.Owner.Shared.Category == "EXTERNALPORTS")
                {
                    sw.WriteLine(p.Output.Owner.CalculatedSumoName + "(" + p.Input.AType + "." + ConIOString.ToStr(p.Input.CType) + ")");
                }
            }

            // The sets remove keys repeated across units, so each key gets a single column.
            HashSet<string> outputParameters = new HashSet<string>();
            HashSet<string> outputSemantics = new HashSet<string>();
            HashSet<string> outputSensors = new HashSet<string>();

            foreach (ProcUnit pu in this.Units.Values)
            {
                foreach (string s in pu.Attributes.PULevelAttributes.Keys)
                    outputParameters.Add(s);
                foreach (string s in pu.Attributes.CustomSVHandling.Keys)
                    outputSemantics.Add(s);
            }
            List<string> outPar = new List<string>(outputParameters);
            List<string> outSem = new List<string>(outputSemantics);
            List<string> outSen = new List<string>(outputSensors);

            sw.WriteLine();
            sw.Write("Unit components");
            sw.Write(sep + "Unit name");
            sw.Write(sep + "Label");
            sw.Write(sep + "Position");
            foreach (string param in outPar)
            {
                sw.Write(sep + param);
            }
            sw.Write(sep + "MODELS");
            foreach (string model in outSem)
            {
                sw.Write(sep + model);
            }
            foreach (string model in outSen)
            {
                sw.Write(sep + model);
            }
            sw.WriteLine();
            /* Save processing units specifications */
            List<Connector> emptyInputs = new List<Connector>();
            foreach (ProcUnit pu in _units.Values)
            {
                foreach (Connector c in pu.Connectors)
                {
                    if (c.Pipes.Count == 0) 
                    { 
                        emptyInputs.Add(c);
                    }
                }

                sw.Write(pu.Shared.CompName + sep);
                sw.Write(pu.CalculatedSumoName + sep);
                sw.Write(pu.VisibleName + sep);
                sw.Write(pu.Location.ToString() + sep);

                // Every column writes a value when the unit has one and always writes the
                // separator, so rows stay aligned with the header.
                foreach (string param in outPar)
                {
                    if (pu.Attributes.PULevelAttributes.ContainsKey(param))
                    {
                        sw.Write(pu.Attributes.PULevelAttributes[param].Value.ToString());
                    }
                    sw.Write(sep);
                }

                // The MODELS column is filled with the fixed text "MODEL_1" for every unit.
                sw.Write("MODEL_1" + sep);

                foreach (string param in outSem)
                {
                    if (pu.Attributes.CustomSVHandling.ContainsKey(param))
                    {
                        sw.Write(pu.Attributes.CustomSVHandling[param].Value.ToString());
                    }
                    sw.Write(sep);
                }
                sw.WriteLine();
            }
            /* Save empty input pipes */
            int i = 1;
            foreach (Connector c in emptyInputs)
            {
                if (c.CType == ConIO.Inp)
                {
                    sw.Write("EmptyInput" + sep);
                    sw.Write("EmptyInput" + i + sep);
                    sw.Write("EmptyInput" + i + sep);
                    sw.Write("{Not Present}" + sep);
                    foreach (string param in outPar)
                    {
                        sw.Write(sep);
                    }
                    sw.Write("MODEL_1" + sep);
                    foreach (string param in outSem)
                    {
                        sw.Write(sep);
                    }
                    foreach (string param in outSen)
                    {
                        sw.Write(sep);
                    }
                    sw.WriteLine();
                    i++;
                }
            }
            sw.WriteLine("");
            sw.WriteLine("Internal connections");
            sw.WriteLine("Symbol" + sep + "Label" + sep + "From" + sep + "To");
            /* Save Internal connections */
            foreach (Pipe p in _pipes.Values)
            {
                // Only pipes with neither end on an external port are written here. From is the
                // output connector's owner and name joined by NSDelimit, and To is the input side.
                if (p.Input.Owner.Shared.Category == "EXTERNALPORTS" || p.Output.Owner.Shared.Category == "EXTERNALPORTS")
                    continue;
                
                string output = p.Output.Owner.CalculatedSumoName + NSDelimit + p.Output.OriginalName;
                string input = p.Input.Owner.CalculatedSumoName + NSDelimit + p.Input.OriginalName;
                if (p.Output.Owner.Shared.Category == "EXTERNALPORTS")
                {
                    output = p.Output.Owner.CalculatedSumoName;
                }
                if (p.Input.Owner.Shared.Category == "EXTERNALPORTS")
                {
                    input = p.Input.Owner.CalculatedSumoName;
                }
                sw.WriteLine(p.CalculatedSumoName + sep + p.Label.Text + sep + output + sep + input);
            }
            i = 1;
            foreach (Connector c in emptyInputs)
            {
                if (c.CType == ConIO.Inp)
                {
                    // Uses the owner's Name rather than CalculatedSumoName for the target of each
                    // empty-input connection.
                    sw.WriteLine("EmptyInputConnection" + i.ToString() + sep + "EmptyInputConnection" + i.ToString() + sep + "EmptyInput" + i.ToString() + "..empty" + sep + c.Owner.Name + NSDelimit + c.OriginalName);
                    i++;
                }
            }
            sw.WriteLine();
            sw.WriteLine("External connections");
            sw.WriteLine("Symbol" + sep + "Type" + sep + "From" + sep + "To");
            // Only pipes with at least one external end are written. These rows use Name instead
            // of CalculatedSumoName, and the external end is written as the port's name alone,
            // without a connector.
            foreach (Pipe p in _pipes.Values)
            {
                if (p.Input.Owner.Shared.Category != "EXTERNALPORTS" && p.Output.Owner.Shared.Category != "EXTERNALPORTS")
                    continue;

                string output = p.Output.Owner.Name + NSDelimit + p.Output.OriginalName;
                string input = p.Input.Owner.Name + NSDelimit + p.Input.OriginalName;
                if (p.Output.Owner.Shared.Category == "EXTERNALPORTS")
                {
                    output = p.Output.Owner.Name;
                }
                if (p.Input.Owner.Shared.Category == "EXTERNALPORTS")
                {
                    input = p.Input.Owner.Name;
                }
                sw.WriteLine(p.Name + sep + p.Label.Text + sep + output + sep + input);
            }

            sw.Close();
        }

        /// <summary>
        /// Writes the plant as XML. The root holds name, version "4.2" (LoadPlantXML flags any
        /// other version as incompatible), gasphase, the global model name or "(null)", and
        /// nextpid. After it come attributes, parameters, input tables, units, pipes and the global
        /// model. Each input table is also saved as a TSV file named "save_plant_"+Name in
        /// datapath. SaveFile is updated before the file is opened, so it changes even when opening
        /// fails.
        /// </summary>
        public void SavePlantXML(string filename, string datapath)
        {
            SaveFile = filename;
            FileBuilder outputStream = null;
            try {
                outputStream = new FileBuilder(filename);

            } catch (Exception )
            {
                throw new IOException(_lang.Translate("@ERROR_DRAWINGBOARD_IO_FILEWRITE", new string[] { filename }));
            }
            outputStream.Append("<plantdefinition");

            ProjectXmlHelper.AddXmlParam(outputStream, "name", PlantInstanceName);

            // Plant file version.
            ProjectXmlHelper.AddXmlParam(outputStream, "version", "4.2");

            ProjectXmlHelper.AddXmlParam(outputStream, "gasphase", GasPhase);

            if (GlobalModel == null)
                ProjectXmlHelper.AddXmlParam(outputStream, "globalmodel", "(null)");
            else
                ProjectXmlHelper.AddXmlParam(outputStream, "globalmodel", GlobalModel.Name);

            // Reads the field rather than NextPID so saving does not use up an identifier.
            ProjectXmlHelper.AddXmlParam(outputStream, "nextpid", _nextpid.ToString());

            outputStream.Append(">\n");

            ProjectXmlHelper.StartXmlTag("  ", outputStream, "attributes");
            outputStream.Append(">\n");
            foreach (KeyValuePair<string,Attribute<bool>>  kvp in GlobalAttributes)
            {
                ProjectXmlHelper.StartXmlTag("    ", outputStream, "attribute");
                ProjectXmlHelper.AddXmlParam(outputStream, "key", kvp.Key);
                ProjectXmlHelper.AddXmlParam(outputStream, "value", kvp.Value.Value.ToString());
                outputStream.Append("/>\n");
            }
            ProjectXmlHelper.CloseXmlTag(outputStream, "attributes");

            PlantParameters.ObjectXml(outputStream, "  ");

            foreach (InputDataTable table in PlantDynamics)
            {
                // The data attribute stores this full path; LoadPlantXML keeps only its file name
                // and joins it to ProjectDataPath.
                string newsavefilename = Path.Combine(datapath, "save_plant_" + table.Name);
                table.WriteSaveTSV(newsavefilename);
                outputStream.Append("  ");
                ProjectXmlHelper.StartXmlTag(outputStream, "inputdata");

                ProjectXmlHelper.AddXmlParam(outputStream, "name", table.Name);
                ProjectXmlHelper.AddXmlParam(outputStream, "data", newsavefilename);
                ProjectXmlHelper.AddXmlParam(outputStream, "filename", table.Filename);
                ProjectXmlHelper.AddXmlParam(outputStream, "interpolation", ((int)table.Interpolation).ToString());
                ProjectXmlHelper.AddXmlParam(outputStream, "cyclestartms", table.CycleStartMs.ToString());
                ProjectXmlHelper.AddXmlParam(outputStream, "cycletimems", table.CycleTimeMs.ToString());
                ProjectXmlHelper.AddXmlParam(outputStream, "cycle", table.Cycle.ToString());
                ProjectXmlHelper.AddXmlParam(outputStream, "enabled", table.Enabled.ToString());

                outputStream.Append("/>\n");
            }

            // Create tags for each proc. unit.
            foreach (ProcUnit tmpUnit in _units.Values)
            {
                // Units are written before pipes. Loading selects each element kind separately, so
                // this order does not matter for reading back.
                tmpUnit.ObjectXML(outputStream, "  ", datapath);
            }

            // Create tags for each pipe.
            foreach (Pipe tmpPipe in _pipes.Values)
            {
                tmpPipe.ObjectXML(outputStream, "  ");
            }
            
            // Write global model to file
            if (GlobalModel != null)
                GlobalModel.ObjectXML(outputStream, "  ");

            // Cap XML file
            outputStream.Append("</plantdefinition>\n");
            outputStream.Close();
        }
        
        /// <summary>
        /// Resets the plant for a new or about-to-load document: units, pipes, undo history, name
        /// counters, identifier counter, the incompatibility flag, gas phase, the model palette,
        /// plant input tables and plant parameters. GlobalAttributes, CoreSet, GlobalModel and
        /// PlantInstanceName are left as they are. PlantParameters becomes a new collection, so
        /// references to the old one do not see later changes.
        /// </summary>
        public void NewDocument( Sumo.Logic.Projects.V1.BasicProject project)
        {
            // Reset fields
            _project = project;
            _units.Clear();
            _pipes.Clear();
            _undomanager.Clear();
            _nextuid.Clear();
            _nextwid = 1;
            _nextpid = 1;
            _undomanager.LastExecutedCommand = null;
            IncompatibleLoad = false;
            GasPhase = "default";
            ModelPalette.ResetAll();
            PlantDynamics.Clear();
            PlantParameters = new ParameterCollection("plantwideparameters", "@FILE_PLANT_");

            _wannabeunits.Clear();
        }


        /// <summary>
        /// Bounding box of the drawing. Each unit's top is raised by the default font height, and
        /// both end points of each pipe are included. It falls back to 0,0,20,20 when empty and
        /// otherwise adds a 10-unit margin. For a single unit at Left 100, Top 50, Width 40, Height
        /// 30 with font height h, the result is x 90, y 40-h, width 60, height 50+h.
        /// </summary>
        public System.Drawing.RectangleF GetPlantBoundaries()
        {
            float top = float.PositiveInfinity, left = float.PositiveInfinity,
                right = float.NegativeInfinity, bottom = float.NegativeInfinity;
            foreach (ProcUnit pu in _units.Values)
            {
                if (pu.Left < left)
                    left = pu.Left;
                if (pu.Top - Constants.DPI.DefaultFontHeight < top)
                    top = pu.Top - Constants.DPI.DefaultFontHeight;
                if (pu.Left + pu.Width > right)
                    right = pu.Left + pu.Width;
                if (pu.Top + pu.Height > bottom)
                    bottom = pu.Top + pu.Height;
            }
            foreach (Pipe p in _pipes.Values)
            {
                if (p.InputPoint.X < left)
                    left = p.InputPoint.X;
                if (p.InputPoint.Y < top)
                    top = p.InputPoint.Y;
                if (p.InputPoint.X > right)
                    right = p.InputPoint.X;
                if (p.InputPoint.Y > bottom)
                    bottom = p.InputPoint.Y;

                if (p.OutputPoint.X < left)
                    left = p.OutputPoint.X;
                if (p.OutputPoint.Y < top)
                    top = p.OutputPoint.Y;
                if (p.OutputPoint.X > right)
                    right = p.OutputPoint.X;
                if (p.OutputPoint.Y > bottom)
                    bottom = p.OutputPoint.Y;
            }

            // Left can still be infinite only when there are no units and no pipes.
            if (float.IsInfinity(left))
            {
                left = 0.0f;
                right = 20.0f;
                top = 0.0f;
                bottom = 20.0f;
            }
            else
            {
                // Extend limits to give a margin around.
                left -= 10f;
                right += 10f;
                top -= 10f;
                bottom += 10f;
            }

            return new System.Drawing.RectangleF(left, top, right - left, bottom - top);
        }

        /// <summary>
        /// Takes the global model named in the program settings. If the palette has no such model,
        /// it falls back to the model named "none" and broadcasts an initialization error.
        /// GlobalModelChanged fires once for each assignment, so twice on the fallback path.
        /// </summary>
        public void AssignDefaultGlobalModel()
        {
            GlobalModel = ModelPalette.GetModel(GlobalSumo.Settings.ProgramSettings.GetDefaultModel());
            if (GlobalModel != null)
            {
                ModelPalette.EnsureLoad(GlobalModel);
                return;
            }
            GlobalModel = ModelPalette.GetModel("none");
            ModelPalette.EnsureLoad(GlobalModel);
            TextBroadcaster.Broadcast(this,
                new SumoMessage(SumoMessageCategory.Initialization,
                LanguageSupport.Instance().Translate("@ERROR_WORKINGTABLE_NODEFAULTMODEL", new string[] { GlobalSumo.Settings.ProgramSettings.GetDefaultModel() }),
                LanguageSupport.Instance().Translate("@ERROR_WORKINGTABLE_NODEFAULTMODEL_SUGGESTION"), BasicErrorTypes.Error
                ));
        }

        /// <summary>
        /// Loads a plant XML file into the current document. The current directory is switched to
        /// datapath before the file is opened, so a relative filename resolves there, and it is set
        /// back only at the end. The root element must be the document's first child node, as
        /// SavePlantXML writes it. Version differences, model failures and broken units or pipes
        /// are reported through the project's ErrorManager, and loading carries on.
        /// </summary>
        public void LoadPlantXML(string filename, string datapath)
        {
            // Save and restore current directory
            string currentDirectory = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(datapath);
            StreamReader inputStream = new StreamReader(filename);

            string xmlContents = inputStream.ReadToEnd();
            XmlDocument PlantXML = new XmlDocument();
            // With XmlResolver set to null, no external resources referenced by the document are
            // fetched while it is parsed.
            PlantXML.XmlResolver = null;
            inputStream.Close();

            PlantXML.LoadXml(xmlContents);

            SaveFile = filename;

            // Any version other than "4.2", including a missing one, sets IncompatibleLoad and
            // records a main error. Versions "3" and "3.1" get their own message, and loading
            // carries on either way.
            if (PlantXML.ChildNodes[0].Attributes["version"] == null || PlantXML.ChildNodes[0].Attributes["version"].Value != "4.2" )
            {
                string mainstring = "@PROJECTISSUES_PLANTVERSION_DIFFERENT";
                if (PlantXML.ChildNodes[0].Attributes["version"] != null && (PlantXML.ChildNodes[0].Attributes["version"].Value == "3" || PlantXML.ChildNodes[0].Attributes["version"].Value == "3.1"))
                { mainstring = "@PROJECTISSUES_PLANTVERSION_WEFTECBETA"; }
                IncompatibleLoad = true;
                _project.ErrorManager.AddError(

                    BasicErrorTypes.Main, LanguageSupport.Instance().Translate(mainstring),
                    LanguageSupport.Instance().Translate("@PROJECTISSUES_PLANTVERSION_DIFFERENT_SUGGESTION"), 0);
            }
            
            // The root's "ph" attribute becomes the pH global attribute, true only when its value
            // is "on". A later attribute element with key "pH" overrides it.
            if (PlantXML.ChildNodes[0].Attributes["ph"] != null)
            {
                GlobalAttributes["pH"] = new Attribute<bool>("pH", "pH", PlantXML.ChildNodes[0].Attributes["ph"].Value == "on");
            }
            foreach (XmlNode node in PlantXML.SelectNodes("/plantdefinition/attributes/attribute"))
            {
                string key = ProjectXmlHelper.ReadParamString(node, "key", "");
                if(!string.IsNullOrEmpty(key))
                    GlobalAttributes[key] = new Attribute<bool>(key, key, ProjectXmlHelper.ReadParamBool(node, "value", false));
            }

            if (PlantXML.ChildNodes[0].Attributes["gasphase"] != null)
            {
                GasPhase = PlantXML.ChildNodes[0].Attributes["gasphase"].Value;
            }
            // Stage 0 means GetModel threw. Once it returns, stage is 1, so a null result is also
            // reported with the model-failure message, not the not-found one. Either way the
            // default global model is assigned.
            int stage = 0;
            string globalmodelname = ProjectXmlHelper.ReadParamString(PlantXML.ChildNodes[0], "globalmodel", "");
            try
            {
                GlobalModel = ModelPalette.GetModel(globalmodelname);
                stage = 1;
                if (GlobalModel == null || !GlobalModel.EnsureLoaded())
                {
                    throw new IOException("couldn't load model");
                }
            }
            catch (Exception ee)
            {
                SumoLogger.LogException(ee);
                _project.ErrorManager.AddError(
                    BasicErrorTypes.Error, LanguageSupport.Instance().Translate(
                    (stage == 0 ? "@PROJECTISSUES_MODELNOTFOUND" : "@PROJECTISSUES_MODELFAILURE"), new string[] { globalmodelname }),
                    LanguageSupport.Instance().Translate("@PROJECTISSUES_MODELFAILURE_SUGGESTION"), 105);

                AssignDefaultGlobalModel();
            }

            // The nextpid attribute is required; if it is missing, the access throws and nothing
            // here catches it. The counter is set before units and pipes are added, and set again
            // at the end because AddUnit and Connect advance it while handing out temporary
            // identifiers that the file's ids then replace.
            int currentNextPID = Convert.ToInt32(PlantXML.ChildNodes[0].Attributes["nextpid"].Value);
            _nextpid = currentNextPID;

            // Each input table that fails to load is logged and left out without stopping the
            // load. Both file paths are rebuilt from ProjectDataPath and the bare file names in
            // the node. If building a path throws an ArgumentException, only that is logged, and
            // the following ReadAllText uses whatever SaveFilename holds.
            foreach (XmlNode node in PlantXML.SelectNodes("/plantdefinition/inputdata"))
            {
                InputDataTable idt = new InputDataTable(Project);

                idt.Project = _project;

                try
                {
                    idt.Name = node.Attributes["name"].Value;
                    idt.Owner = null;
                    idt.Interpolation = (InterpolationType)ProjectXmlHelper.ReadParamInt(node, "interpolation", 0);
                    idt.Cycle = ProjectXmlHelper.ReadParamBool(node, "cycle", false);
                    idt.CycleStartMs = ProjectXmlHelper.ReadParamLong(node, "cyclestartms", 0);
                    idt.CycleTimeMs = ProjectXmlHelper.ReadParamLong(node, "cycletimems", 0);
                    idt.Enabled = ProjectXmlHelper.ReadParamBool(node, "enabled", true);
                    try
                    {
                        idt.SaveFilename = Path.Combine(Project.ProjectDataPath,
                            Path.GetFileName(ProjectXmlHelper.ReadParamString(node, "data", "")));
                        idt.Filename = Path.Combine(Project.ProjectDataPath,
                            Path.GetFileName(ProjectXmlHelper.ReadParamString(node, "filename", "")));
                    }
                    catch (ArgumentException argexc)
                    {
                        SumoLogger.LogException(argexc);
                    }
                    string tsvcontents = File.ReadAllText(idt.SaveFilename);
                    idt.PastedData(tsvcontents, true, null);

                    PlantDynamics.Add(idt);
                }
                catch (Exception e)
                {
                    SumoLogger.LogException(e);
                }
            }

            // Both parametertable nodes and parameterset nodes named like PlantParameters update
            // the plant-wide parameters, each after the unit expander refreshes them.
            foreach (XmlNode node in PlantXML.SelectNodes("/plantdefinition/parametertable"))
            {
                Project.Environment.UnitExpander.UpdatePlantwideParameters(this);
                PlantParameters.UpdateParametersFromXMLNode(node, Project.ErrorManager, "Plantwide Parameters", true);
            }
            foreach (XmlNode node in PlantXML.SelectNodes("/plantdefinition/parameterset"))
            {
                if (ProjectXmlHelper.ReadParamString(node, "name", "") == PlantParameters.Name)
                {
                    Project.Environment.UnitExpander.UpdatePlantwideParameters(this);
                    PlantParameters.UpdateParametersFromXMLNode(node, Project.ErrorManager, "Plantwide Parameters", true);
                }
            }

            // Models are loaded first, then units, then pipes. Pipes are found through the ids
            // units received from the file, so every unit must be in place before any pipe is
            // read.
            foreach (XmlNode node in PlantXML.SelectNodes("/plantdefinition/model"))
            {
                LoadModelFromNode(node);
            }

            foreach (XmlNode node in PlantXML.SelectNodes("/plantdefinition/procunit"))
            {
                int oldid;
                LoadProcUnitXMLNode(node, true, out oldid);
            }

            foreach (XmlNode node in PlantXML.SelectNodes("/plantdefinition/pipe"))
            {
                LoadPipeFromNode(Units, node, true);
            }
            // Update procunit representations if need be..
            List<ICommand> commands = new List<ICommand>();
            // A unit flagged NotWorking gets its prototype chosen again. When that gives a
            // different component, a ChangeProcessUnitCommand is queued and an info message is
            // recorded. The commands run after the loop, so nothing they do to _units happens
            // during the enumeration.
            foreach (ProcUnit pu in _units.Values)
            {
                if (pu.NotWorking)
                {
                    Dictionary<string, Attribute<string>> customAddedSV;
                    var newPU = pu.ModelBased.ChoosePrototype(this, out customAddedSV);
                    if (newPU.Shared.CompName != pu.Shared.CompName)
                    {
                        // Update this unit automatically!
                        commands.Add(new ChangeProcessUnitCommand(_project, pu, newPU, true, customAddedSV) );
                        Project.ErrorManager.AddError(
                            BasicErrorTypes.Info,
                            LanguageSupport.Instance().Translate("@PROJECTISSUES_PROCESSUNIT_OPTIONS_BETTERCHOICE", new string[] { pu.VisibleName }),
                            LanguageSupport.Instance().Translate("@PROJECTISSUES_PROCESSUNIT_OPTIONS_BETTERCHOICE_SUGGESTION"), 5);
                    }
                }
            }
            foreach (ICommand cmd in commands)
                _undomanager.Execute(cmd);
            // Clearing the history afterwards means the load, including these automatic
            // replacements, cannot be undone.
            _undomanager.Clear();
            _undomanager.LastExecutedCommand = null;
            
            _nextpid = currentNextPID;
            
            //  RESTORE THE DIRECTORY!
            Directory.SetCurrentDirectory(currentDirectory);

            // Runs after the counter is restored so that every loaded id is checked against the
            // saved nextpid.
            SanityIDCheck();
        }
        
        /// <summary>
        /// Throws IOException when a dictionary key differs from its object's Identifier, is not
        /// below _nextpid, or is also used by the other dictionary. With _nextpid at 10, a pipe
        /// with id 10 counts as damaged.
        /// </summary>
        public void SanityIDCheck()
        {
            /* I don't put any logging here because this is an internal consistency check*/
            foreach (KeyValuePair<int, ProcUnit> kvp in _units)
            {
                if (kvp.Key != kvp.Value.Identifier || kvp.Key >= _nextpid || GetPipeByID(kvp.Key) != null)
                {
                    throw new IOException("Plant file is damaged - ProcUnitID#" + kvp.Key + "~" + kvp.Value.Identifier);
                }
            }
            foreach (KeyValuePair<int, Pipe> kvp in _pipes)
            {
                if (kvp.Key != kvp.Value.Identifier || kvp.Key >= _nextpid || GetUnitByID(kvp.Key) != null)
                {
                    throw new IOException("Plant file is damaged - PipeID#" + kvp.Key + "~" + kvp.Value.Identifier);
                }
            }
        }

        /// <summary>
        /// Create a ProcUnit from an Xml node, load the data, 
        /// and return it. It will have the same ID number as found in the XmlNode's "id" attribute.
        /// </summary>
        /// <param name="node">The XML node of type procunit</param>
        /// <param name="loadID">If true, Xml ID attribute will be set as this new unit's ID. If false, make no updates to the ID field.</param>
        /// <param name="oldId">The loaded ID</param>
        /// <returns>The new unit, or null if no new unit could be created (check the error log).</returns>
        public ProcUnit LoadProcUnitXMLNode(XmlNode node, bool loadID, out int oldId)
        {
            // With loadID the node's name or label is recorded in _wannabeunits before creation,
            // so later errors about this unit or its pipes can name it.
            ProcUnit newUnit = null;
            string name;

            string compname = string.Empty;
            if (node.Attributes["class"] != null)
                compname = node.Attributes["class"].Value;
            int id = ProjectXmlHelper.ReadParamInt(node, "id", 0);
            if (loadID)
            {
                name = ProjectXmlHelper.ReadParamString(node, "name", compname);
                string label = ProjectXmlHelper.ReadParamString(node, "label", "");

                _wannabeunits[id] = string.IsNullOrEmpty(label) ? name : label;
            }
                

            oldId = -1;
            try
            {
                if (node == null || node.Name != "procunit")
                {
                    return null;
                }
                // Prototypes are looked up by lower-cased component name, then by exact name among
                // multi-units. A class found in neither throws KeyNotFoundException, which the
                // catch reports as a missing unit before returning null. AddUnit runs without
                // autochoose, so the unit gets a temporary identifier, name and label first.
                if (UnitPalette.Units.ContainsKey(compname.ToLowerInvariant()))
                {
                    newUnit = AddUnit(UnitPalette.Units[compname.ToLowerInvariant()], false);
                }
                else
                {
                    // use the default prototype of the multi unit instead
                    newUnit = AddUnit(UnitPalette.MultiPUs[compname].DefaultPrototype, false);
                }
                // Moves the unit from its temporary key to the id in the file. A duplicate id
                // makes Dictionary.Add throw ArgumentException, and the catch reports that as a
                // missing unit.
                if (loadID)
                {
                    Units.Remove(newUnit.Identifier);
                    newUnit.Identifier = Convert.ToInt32(node.Attributes["id"].Value);
                    oldId = newUnit.Identifier;
                    Units.Add(newUnit.Identifier, newUnit);
                }
                else
                {
                    // Without loadID the unit keeps its new identifier, and oldId returns the
                    // file's id so the caller can map old ids to new ones.
                    oldId = Convert.ToInt32(node.Attributes["id"].Value);
                }
            }
            catch (Exception e)
            {
                SumoLogger.LogException(e);
                _project.ErrorManager.AddError(
                    BasicErrorTypes.Error, LanguageSupport.Instance().Translate("@PROJECTISSUES_PROCUNITMISSING", new string[] { ( 0 < id && _wannabeunits.ContainsKey(id) ? compname + " - " + _wannabeunits[id] : compname) }),
                    LanguageSupport.Instance().Translate("@PROJECTISSUES_PROCUNITMISSING_SUGGESTION"), 100);
                return null;
            }

            // A false result from FromXML produces a warning, but the unit stays in the plant.
            if (!newUnit.FromXML(node))
            {
                _project.ErrorManager.AddError(
                    BasicErrorTypes.Warning, LanguageSupport.Instance().Translate("@PROJECTISSUES_PROCUNITPARAM", new string[] { compname + " - " + newUnit.VisibleName }),
                    LanguageSupport.Instance().Translate("@PROJECTISSUES_PROCUNITPARAM_SUGGESTION"), 5);
            }

            string oldname = newUnit.Name;

            // The unit is already in Units at this point, so its Name is cleared before the check;
            // otherwise AllowedName would report SameAsPrev or match the unit against itself.
            name = newUnit.Name;
            newUnit.Name = "";

            if (this.AllowedName(name, newUnit) != AllowedNameResult.Valid)
            {
                if (String.IsNullOrWhiteSpace(newUnit.Label.Text))
                {
                    newUnit.Label.Text = FirstAllowedLabel(name, newUnit);
                    newUnit.Label.Visible = true;
                }

                // A refused name is replaced by the ASCII form of the component name plus "_" and
                // the first free number, so with Tank_1 taken a Tank unit becomes Tank_2. A blank
                // label is set from the old name and made visible so the user still sees it, and a
                // warning records both names.
                name = Sumo.Support.Conversion.HumanToAsciiConversion.Translate(newUnit.Shared.CompName, "");
                int i = 1;
                while (this.AllowedName(name + "_" + i.ToString(), newUnit) != AllowedNameResult.Valid)
                {
                    i++;
                }
                name = name + "_" + i.ToString();

                Project.ErrorManager.AddError(BasicErrorTypes.Warning,
                    LanguageSupport.Instance().Translate("@PROJECTISSUES_INVALIDUNITNAME",
                    new string[] { oldname, name }),
                    LanguageSupport.Instance().Translate("@PROJECTISSUES_INVALIDUNITNAME_SUGGESTION"), 100);
            }

            newUnit.Name = name;
            
            return newUnit;
        }

        /// <summary>
        /// Rebuilds a pipe from its node by finding both connectors through the given unit
        /// dictionary and calling Connect with the stored name; an absent name means Connect picks
        /// a default. Any failure, such as a missing unit id or connector, or Connect returning
        /// null and the next access throwing, is logged and reported with the unit names from
        /// _wannabeunits before returning null.
        /// </summary>
        public Pipe LoadPipeFromNode(Dictionary<int, ProcUnit> units, XmlNode node, bool loadID)
        {

            int inputUnitID = -1;
            int outputUnitID = -1;
            string inputConnector = "";
            string outputConnector = "";
            string name = "";
            try
            {
                if (node == null || node.Name != "pipe")
                {
                    return null;
                }
                outputUnitID = Convert.ToInt32(node.Attributes["outputunit"].Value);
                inputUnitID = Convert.ToInt32(node.Attributes["inputunit"].Value);
                inputConnector = node.Attributes["inputconn"].Value;
                outputConnector = node.Attributes["outputconn"].Value;
                Connector C = units[outputUnitID].GetConnector(outputConnector);
                Connector D = units[inputUnitID].GetConnector(inputConnector);

                if (node.Attributes["name"] != null && node.Attributes["name"].Value != null)
                    name = node.Attributes["name"].Value.ToString();

                Pipe newPipe = Connect(C, D, name);
                if (loadID)
                {
                    // Moves the pipe from its temporary key to the file's id, just as
                    // LoadProcUnitXMLNode does for units.
                    Pipes.Remove(newPipe.Identifier);
                    newPipe.Identifier = Convert.ToInt32(node.Attributes["id"].Value);
                    Pipes.Add(newPipe.Identifier, newPipe);
                }
                newPipe.FromXML(node);
                string oldname = newPipe.Name;
                name = newPipe.Name;
                // Cleared so the pipe, already in Pipes, is neither SameAsPrev nor a match against
                // itself.
                newPipe.Name = "";
                if (this.AllowedName(name, newPipe) != AllowedNameResult.Valid)
                {
                    if (string.IsNullOrWhiteSpace(newPipe.Label.Text))
                    {
                        newPipe.Label.Text = FirstAllowedLabel(name, newPipe);
                        newPipe.Label.Visible = true;
                    }

                    // The fallback name is "Pipe" plus the first number AllowedName accepts, with
                    // no underscore, so with Pipe1 taken it becomes Pipe2.
                    name = "Pipe";
                    int i = 1;
                    while (this.AllowedName(name + i.ToString(), newPipe) != AllowedNameResult.Valid)
                    {
                        i++;
                    }
                    name += i.ToString();

                    Project.ErrorManager.AddError(BasicErrorTypes.Warning,
                        LanguageSupport.Instance().Translate("@PROJECTISSUES_INVALIDPIPENAME",
                        new string[] { oldname, name }),
                        LanguageSupport.Instance().Translate("@PROJECTISSUES_INVALIDPIPENAME_SUGGESTION"), 90);
                }
                newPipe.Name = name;
                return newPipe;
            }
            catch (Exception e)
            {
                // If an id could not be read it stays -1 and the message uses "Unknown unit".
                string inputunitname = (_wannabeunits.ContainsKey(inputUnitID) ? _wannabeunits[inputUnitID] : "Unknown unit");
                string outputunitname = (_wannabeunits.ContainsKey(outputUnitID) ? _wannabeunits[outputUnitID] : "Unknown unit");
                
                
                SumoLogger.LogException(e);
                _project.ErrorManager.AddError(
                    BasicErrorTypes.Error, LanguageSupport.Instance().Translate("@PROJECTISSUES_PIPECONNECTION",
                    new string[] { inputunitname, inputConnector, outputunitname, outputConnector}),
                    LanguageSupport.Instance().Translate("@PROJECTISSUES_PIPECONNECTION_SUGGESTION"), 90);
                return null;
            }
        }

        /// <summary>
        /// Looks up the named model and loads it. Message and severity are switched as each stage
        /// passes so that the catch reports where it failed: not found, then load failure, then a
        /// parameter warning. A differing MD5 only sets IncompatibleLoad and adds an info message.
        /// Null is returned only when the model is missing or fails to load; parameter errors still
        /// return the model.
        /// </summary>
        public Model LoadModelFromNode(XmlNode node)
        {
            string msg = "@PROJECTISSUES_MODELNOTFOUND";
            BasicErrorTypes errtype = BasicErrorTypes.Error;
            string suggestion = "@PROJECTISSUES_MODELFAILURE_SUGGESTION";

            string name = ProjectXmlHelper.ReadParamString(node, "name", "");
            Model newModel = null;
            try
            {
                newModel = ModelPalette.GetModel(name);
                if (newModel == null)
                {
                    throw new IOException("couldn't find model");
                }
                if (ProjectXmlHelper.ReadParamString(node, "md5check", "") !=
                    newModel.MD5Check)
                {
                    IncompatibleLoad = true;
                    _project.ErrorManager.AddError(
                        BasicErrorTypes.Info, LanguageSupport.Instance().Translate("@PROJECTISSUES_MODEL_CHANGED", new string[] { name }),
                        LanguageSupport.Instance().Translate("@PROJECTISSUES_MODEL_CHANGED_SUGGESTION"), 105);
                }
                msg = "@PROJECTISSUES_MODELFAILURE";
                if (!ModelPalette.Instance().EnsureLoad(newModel))
                {
                    throw new IOException("couldn't load model");
                }
            }
            catch (Exception e)
            {
                SumoLogger.LogException(e);
                _project.ErrorManager.AddError(
                    errtype, LanguageSupport.Instance().Translate(msg, new string[] { name }),
                    LanguageSupport.Instance().Translate(suggestion), 105);
                return null;
            }

            try
            {
                errtype = BasicErrorTypes.Warning;
                suggestion = "@PROJECTISSUES_MODELPARAM_SUGGESTION";
                msg = "@PROJECTISSUES_MODELPARAM";
                newModel.FromXML(node, _project.ErrorManager);
                return newModel;
            }
            catch (Exception)
            {
                _project.ErrorManager.AddError(
                    errtype, LanguageSupport.Instance().Translate(msg, new string[] { name }),
                    LanguageSupport.Instance().Translate(suggestion), 105);
                return newModel;
            }
        }
        #endregion
        #region core
        /// <summary>
        /// Writes the script for the requested start type into the project data path and returns
        /// one core command that executes it. The path here joins with Path.DirectorySeparatorChar,
        /// while the script itself uses forward slashes.
        /// </summary>
        public List<string> GetInputCommandsForCore(SumoCore core, SCSType scstype)
        {
            /// Creates scripts in string array form
            List<string> rv = new List<string>();
            string scriptname = "script_" + scstype.ToString() + ".scs";
            WriteScriptForCore(Project.ProjectDataPath, scriptname, core, scstype);
            rv.Add("execute \"" + Project.ProjectDataPath + Path.DirectorySeparatorChar + scriptname + "\"");
            return rv;
        }

        /// <summary>
        /// Names the parameter and resets LastSentValue to empty. When the core has a variable of
        /// that name, it links the variable to the parameter, which OnSystemStateLoaded later
        /// reads, and appends the parameter's command. A missing variable appends nothing and
        /// broadcasts a warning unless the parameter is a constant.
        /// </summary>
        void InitParameter(IStringBuilder sb, SumoCore core, Parameter p, string fullname, bool forcevalue = false)
        {
            p.SumoName = fullname;
            p.LastSentValue = String.Empty;
            if (core.Variables.ContainsKey(fullname))
            {
                core.Variables[fullname].Parameter = p;
                sb.Append(p.GetCoreCommand(forcevalue));
            }
            else
            {
                if (!p.Rule_Constant)
                {
                    TextBroadcaster.Broadcast(this,
                        new SumoMessage(SumoMessageCategory.CoreMessages,
                            LanguageSupport.Instance().Translate("@WARNING_GUICORE_VARIABLEMISSING", 
                                      new string[] { fullname }),
                            LanguageSupport.Instance().Translate("@WARNING_GUICORE_VARIABLEMISSING_SUGGESTION"), 
                            BasicErrorTypes.Warning
                      ));
                }
            }
        }

        /// <summary>
        /// Builds a core script in dir. A cold start writes, in order: dynamic mode, plant
        /// parameters, global model parameters and plant input tables. Every type then writes each
        /// unit's parameters. A cold start also writes unit input tables, local model parameters
        /// and the CoreSet options. Backslashes in dir become "/" and a trailing "/" is added, so
        /// "C:\data" becomes "C:/data/".
        /// </summary>
        public void WriteScriptForCore(string dir, string scriptname, SumoCore core, SCSType scstype)
        {
            dir = dir.Replace("\\", "/");
            if (!dir.EndsWith("/"))
                dir += "/";
            SumoLogger.LogDebug(LogCategory.PROJECT, "Create script at " + dir + scriptname);
            FileBuilder fb = new FileBuilder(dir + scriptname);

            fb.Append("path \"" + dir + "\";\n");
            if (scstype == SCSType.ColdStart)
            {
                fb.Append("mode dynamic;\n");
                
                fb.Append("#plantwide parameters\n");
                foreach (Parameter parameter in PlantParameters.ParameterBySymbol.Values)
                {
                    // Plant parameters are named "Sumo__Plant__" followed by the translated
                    // symbol; global model parameters put the model name and "__" before the
                    // symbol.
                    InitParameter(fb, core, parameter, "Sumo__Plant__" + HumanToAsciiConversion.Translate(parameter.Symbol, "_"), false);
                    
                }
                fb.Append("#global model\n");
                foreach (Parameter parameter in this.GlobalModel.Parameters.ParameterBySymbol.Values)
                {
                    InitParameter(fb, core, parameter, "Sumo__Plant__" + HumanToAsciiConversion.Translate(GlobalModel.Name + "__" + parameter.Symbol, "_"), false);
                    foreach (ProcUnit pu in Units.Values)
                    {
                        // Every unit with any custom parameters gets its own clone of each global
                        // parameter it does not override, under a unit-specific name. The clone
                        // keeps its own SumoName and LastSentValue. Units without custom
                        // parameters use only the plant-level variable.
                        if (pu.CustomParameters.Count > 0 && !pu.CustomParameters.ContainsKey(parameter))
                        {
                            Parameter global = parameter.Clone();
                            InitParameter(fb, core,global, HumanToAsciiConversion.Translate("Sumo__Plant__" + pu.GetFullName() + "__" + GlobalModel.Name + "__" + parameter.Symbol, "_"), false);
                        }
                    }
                }
                foreach (InputDataTable idt in PlantDynamics)
                {
                    fb.Append("# plant dynamics " + idt.Name + "\n");
                    string filename = "Plant_" + idt.Name + ".tsv";
                    idt.Loaded = false;
                    idt.WriteCoreTSV(dir + filename);
                    fb.Append(idt.GetCoreCommand() + "\n");
                }
            }

            // Units
            foreach (KeyValuePair<int, ProcUnit> kvp in _units)
            {
                ProcUnit punit = kvp.Value;

                // The unit expander updates the unit's parameters before they are written.
                this.Project.Environment.UnitExpander.UpdateUnitParameters(this, punit);
                
                fb.Append("# id#" + kvp.Key + ": " + punit.GetFullName() + "\n");
                foreach (ParameterTable pt in punit.Parameters.Tables)
                {
                    fb.Append("# parameters " + pt.Name + "\n");
                    foreach (Parameter parameter in pt.Table.Values)
                    {
                        // Disabled parameters are skipped. Expanded parameters (those with a
                        // SymbolBeforeExpansion) are written for every script type and forced on a
                        // cold start; the rest are written only on a cold start.
                        if (parameter.Disabled == true)
                            continue;
                        if (!String.IsNullOrEmpty(parameter.SymbolBeforeExpansion))
                        {
                            InitParameter(fb, core, parameter, HumanToAsciiConversion.SumoName(punit, parameter.Symbol), scstype == SCSType.ColdStart);
                        }
                        else
                        {
                            if (scstype == SCSType.ColdStart)
                                InitParameter(fb, core, parameter, HumanToAsciiConversion.SumoName(punit, parameter.Symbol), false);
                        }
                    }
                }
                if (scstype == SCSType.ColdStart)
                {
                    foreach (InputDataTable idt in punit.InputData)
                    {
                        fb.Append("# inputsetup " + idt.Name + "\n");
                        string filename = punit.CalculatedSumoName + "_" + idt.Name + ".tsv";
                        idt.Loaded = false;
                        idt.WriteCoreTSV(dir + filename);
                        fb.Append(idt.GetCoreCommand() + "\n");

                    }
                    if (punit.CustomParameters.Count > 0)
                    {
                        fb.Append("#local model parameters\n");
                        foreach (KeyValuePair<Parameter, Parameter> pair in punit.CustomParameters)
                        {
                            // A local parameter is written only when its key's SumoSymbol belongs
                            // to the current global model.
                            if (GlobalModel.Parameters.ParameterBySumoSymbol.ContainsKey(pair.Key.SumoSymbol))
                            {
                                InitParameter(fb, core, pair.Value, HumanToAsciiConversion.Translate("Sumo__Plant__" + punit.GetFullName() + "__" + GlobalModel.Name + "__" + pair.Value.Symbol, "_"), false);
                            }
                        }
                    }
                }
            }
            // Settings for the model
            if (scstype == SCSType.ColdStart)
            {
                fb.Append("#model options\n");
                foreach (KeyValuePair<string, string> kvp in CoreSet)
                {
                    fb.Append("set ");
                    fb.Append(kvp.Key);
                    fb.Append(" ");
                    fb.Append(kvp.Value);
                    fb.Append(";\n");
                }
            }
            
            // The whole script is logged at debug level before the file is closed.
            SumoLogger.LogDebug(LogCategory.PROJECT, "Script:\n" + fb.ToString());

            // Close file
            fb.Close();
        }
        #endregion core
        #region events
        
        // broadcasters
        public void EV_UnitBeingDeleted(ProcUnit pu)
        {
            // Lets other code raise UnitBeingDeleted, since a C# event can only be invoked inside
            // its declaring class.
            if (UnitBeingDeleted != null)
                UnitBeingDeleted(this, new ProcUnitArgs(pu));
        }

        public void EV_PipeBeingDeleted(Pipe p)
        {
            // Same as EV_UnitBeingDeleted, but for PipeBeingDeleted.
            if (PipeBeingDeleted != null)
                PipeBeingDeleted(this, new PipeEventArgs(p));
        }

        #endregion events
        #endregion methods
    }
}
