using System.Collections.Generic;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Support;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;

namespace Sumo.GUI.Panels.PlantConfiguration.Commands
{

    using System;

    /// <summary>
    /// This class changes an existing process unit with a new process unit. It contains member functions to adjust
    /// unit positions, options, ect. Unlike most commands, this command does not remove the unit from the plant, rather
    /// it modifies mostly existing ones.
    /// </summary>
    [Serializable]
    class ChangeProcessUnitCommand : PlantModifyingCommand
    {

        /// <summary>
        /// The old process unit, used for coping the data from the old unit.
        /// </summary>
        private ProcUnit _oldprocunit;
        /// <summary>
        /// The new process unit, take old connections and old positions, but otherwise a new unit.
        /// </summary>
        private ProcUnit _newprocunit;
        /// <summary>
        /// The parent table where all this takes place.
        /// </summary>
        private WorkingTable _table;
        /// <summary>
        /// Whether or not the unit in its previous form was chosen automatically
        /// </summary>
        private bool _oldchosen;
        /// <summary>
        /// Whether or not the user indeed wanted to have the unit be chosen automatically.
        /// </summary>
        private bool _newchosen;
        /// <summary>
        /// Returns whether or not the new and old unit were incompatible
        /// </summary>
        public bool WasIncompatible { get; private set; }

        /// <summary>
        /// The process unit that will be replaced, read-only.
        /// </summary>
        public ProcUnit OldProcUnit { get { return _oldprocunit; } }

        /// <summary>
        /// Creates an instance of this command, with all parameters available.
        /// </summary>
        /// <param name="project">The project this command will change.</param>
        /// <param name="procunit">The old procunit.</param>
        /// <param name="newprototype">The prototype of the new unit.</param>
        /// <param name="autochosen">Wether the prototype will be chosen automatically.</param>
        /// <param name="expandedHandling">If specified, takes the custom supervision values as well and applies them.</param>
        public ChangeProcessUnitCommand(BasicProject project, ProcUnit procunit, ProcUnit newprototype,
                                        bool autochosen, Dictionary<string, Attribute<string>> expandedHandling)
            : base(project)
        {
            WasIncompatible = false;
            //step 1. Initialize values.
            _oldprocunit = procunit;
            _oldchosen = _oldprocunit.AutoChosenPU;
            _newchosen = autochosen;

            //step 2. See if we already know the target unit, if so we can use that instance.
            if (_oldprocunit.SameUnit.ContainsKey(newprototype))
            {
                // A unit already built for this prototype is reused from the shared SameUnit map.
                // Swapping back and forth therefore returns earlier instances along with their
                // edited state, instead of making fresh clones.
                _newprocunit = _oldprocunit.SameUnit[newprototype];
            }
            else
            {
                UnitPalette.Instance().EnsureLoad(newprototype);
                _newprocunit = newprototype.Clone(_oldprocunit.Parent);
                // The map object itself is shared, not copied, so every unit in one swap chain
                // sees the same prototype-to-unit entries.
                _newprocunit.SameUnit = _oldprocunit.SameUnit;
                _newprocunit.SameUnit[newprototype] = _newprocunit;
                // Custom model parameters are handed over by reference, so changes made through
                // either unit appear in both.
                _newprocunit.CustomModelParameters = _oldprocunit.CustomModelParameters;
            }

            //step 3. set the expanded handling, if available
            if (expandedHandling != null)
            {
                foreach (KeyValuePair<string, Attribute<string>> pair in expandedHandling)
                {
                    // A value is replaced outright when it is constant or new to the unit.
                    // Otherwise the unit's current value is kept under the incoming handling
                    // definition.
                    if (!_newprocunit.Attributes.CustomSVHandling.ContainsKey(pair.Key) || pair.Value.Rule_Constant)
                    {
                        _newprocunit.Attributes.CustomSVHandling[pair.Key] = pair.Value;
                    }
                    else
                    {
                        string val = _newprocunit.Attributes.CustomSVHandling[pair.Key].Value;
                        _newprocunit.Attributes.CustomSVHandling[pair.Key] = pair.Value;
                        _newprocunit.Attributes.CustomSVHandling[pair.Key].Value = val;
                    }
                }
            }
            // The table is taken from the old unit, so both units are placed into and looked up in
            // the same table.
            _table = _oldprocunit.Parent;
        }

        /// <summary>
        /// Copies a single parameter from the source to the dest.
        /// </summary>
        /// <param name="source">The parameter widget to copy from.</param>
        /// <param name="dest">The parameter widget to copy to.</param>
        protected void CopyParameter(Parameter source, Parameter dest)
        {
            // Only fields the user changed from their defaults are copied, so untouched fields
            // keep the destination's own defaults.
            if (source.Comment != source.DefaultComment)
                dest.Comment = source.Comment;
            if (source.DefaultValue != source.Value)
            {
                dest.Value = source.Value;
                if (dest.Rule_Array.Count > 0)
                {
                    // The array is first reset to defaults, then the overlapping elements are
                    // copied. For example, with a source length of 5 and a destination length of
                    // 3, elements 0 to 2 are copied.
                    dest.CreateArrayValues(false); //default values...
                    if (source.Rule_Array.Count > 0)
                    {
                        for (int i = 0; i < source.ArrayLength && i < dest.ArrayLength; ++i)
                        {
                            dest.ArrayValues[i] = source.ArrayValues[i];
                        }
                    }
                    // This second call rebuilds the array to match the destination's length after
                    // the copy.
                    dest.CreateArrayValues(false); //new values according to the array length.
                }
            }
        }

        /// <summary>
        /// Intended to implement the first time doing this command, but leaving room for the correct autochosen parameter.
        /// The done execute command does not know whether it is intended to be executed to execute to set the autochosen
        /// to true or false, since an attribute could have allowed it to change from true to false.
        /// </summary>
        protected override void doExecute()
        {
            doExecute(_newchosen);
        }
        /// <summary>
        /// The autochosen flag is passed in as a parameter so that undo can reapply the old flag
        /// through this same routine.
        /// </summary>
        protected void doExecute(bool autochosen)
        {
            // The flag is set before the same-unit check, so it is updated even when no swap
            // happens.
            _newprocunit.AutoChosenPU = autochosen;
            if (_newprocunit == _oldprocunit)
            {
                //nothing to do
                return;
            }
            // All connectors are checked before anything changes. On a mismatch the method
            // returns with the old unit, its pipes and the table as they were.
            WasIncompatible = false;
            foreach (Connector c in _oldprocunit.Connectors)
            {
                if(_newprocunit.GetConnector(c.OriginalName) == null)
                {
                    //new connector is missing.
                    WasIncompatible = true;
                    return;
                }
            }

            _newprocunit.Identifier = _oldprocunit.Identifier;
            _newprocunit.Name = _oldprocunit.Name;
            _newprocunit.Label.Text = _oldprocunit.Label.Text;
            _newprocunit.Label.Visible = _oldprocunit.Label.Visible;
            _newprocunit.Location = _oldprocunit.Location;
            _newprocunit.Rotates = _oldprocunit.Rotates;
            _newprocunit.VerticalMirror = _oldprocunit.VerticalMirror;
            _newprocunit.HorizontalMirror = _oldprocunit.HorizontalMirror;
            _newprocunit.ModelBased = _oldprocunit.ModelBased;
            // The new unit takes the old identifier, so it replaces the old one in the table under
            // the same key.
            _table.Units[_newprocunit.Identifier] = _newprocunit;

            _newprocunit.ShowName = _oldprocunit.ShowName;
            _newprocunit.Parent = _table;

            //Connectors
            List<string> removalOfUnconnectedPorts = new List<string>();
            foreach (Connector oldConnector in _oldprocunit.Connectors)
            {
                Connector newConnector = _newprocunit.GetConnector(oldConnector.OriginalName);


                foreach (Pipe pipe in oldConnector.Pipes)
                {
                    newConnector.Pipes.Add(pipe);
                    // Each pipe is pointed at the new connector on the end where it touched the
                    // old one.
                    if (pipe.Input == oldConnector) pipe.Input = newConnector;
                    else pipe.Output = newConnector;
                }
                // Clearing the old connector's list means the pipes belong to the new unit only.
                oldConnector.Pipes.Clear();
            }
            //Applies custom decision variable data for disconnected ports, etc. Sets the port type (i.e. pressurefixed)
            _newprocunit.Parent.Project.Environment.UnitExpander.UpdateUnitParameters(_newprocunit.Parent, _newprocunit);

            //InputData;
            _newprocunit.InputData.Clear();
            
            // The input data tables are shared by reference, not copied, and then revalidated
            // against the new unit.
            _newprocunit.InputData.AddRange(_oldprocunit.InputData);
            foreach (InputDataTable table in _newprocunit.InputData)
            {
                table.Revalidate(_newprocunit);
            }
            //Parameters...
            foreach (KeyValuePair<string, Parameter> entry in _oldprocunit.Parameters.ParameterBySymbol)
            {
                // Parameters, attributes and group choices carry over only where the new unit has
                // a matching symbol. The rest keep the new unit's defaults.
                if (_newprocunit.Parameters.ParameterBySymbol.ContainsKey(entry.Key))
                {
                    Parameter np = _newprocunit.Parameters.ParameterBySymbol[entry.Key];
                    CopyParameter(entry.Value,np);
                }
            }

            //Attributes
            foreach (
                KeyValuePair<string, Attribute<bool>> pair in
                    _oldprocunit.Attributes.PULevelAttributes)
            {
                if (_newprocunit.Attributes.PULevelAttributes.ContainsKey(pair.Key))
                {
                    _newprocunit.Attributes.PULevelAttributes[pair.Key].Value =
                        pair.Value.Value;
                }
            }
            foreach (KeyValuePair<string, AttributeGroup> pair in _oldprocunit.Attributes.AttributeGroups)
            {
                if (pair.Value.Selected != null &&
                    _newprocunit.Attributes.AttributeGroups.ContainsKey(pair.Key) &&
                    _newprocunit.Attributes.AttributeGroups[pair.Key].Values.ContainsKey(pair.Value.Selected.Symbol))
                {
                    _newprocunit.Attributes.AttributeGroups[pair.Key].Selected =
                        _newprocunit.Attributes.AttributeGroups[pair.Key].Values[pair.Value.Selected.Symbol];
                }
            }
            Dictionary<string, Attribute<string>> test = new Dictionary<string, Attribute<string>>();
            // The unit is marked NotWorking when its model rejects this configuration. The out
            // dictionary is not used.
            _newprocunit.NotWorking = !_newprocunit.ModelBased.IsValidModelForUnit(_table, _newprocunit, out test);
        }

        /// <summary>
        /// Performs the undo on the change.
        /// </summary>
        protected override void doUndo()
        {
            // Undo swaps the old and new units and runs execute with the old autochosen flag, so
            // the old unit is put back. The references are swapped back afterwards, so redo runs
            // in the original direction again. A swap that was refused has nothing to undo.
            if (WasIncompatible)
            {
                return;
            }
            ProcUnit swtch = _oldprocunit;
            _oldprocunit = _newprocunit;
            _newprocunit = swtch;
            doExecute(_oldchosen);
            _newprocunit = _oldprocunit;
            _oldprocunit = swtch;
        }

        /// <summary>
        /// Performs the redo of the operation.
        /// </summary>
        protected override void doRedo()
        {
            doExecute();
        }

        /// <summary>
        /// Returns a message for this command.
        /// </summary>
        /// <returns>A message for this command.</returns>
        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_CHANGEUNIT", _oldprocunit.Name);
        }
    }
}
