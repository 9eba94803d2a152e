/*
 * Defines the undoable commands that the input-configuration panel runs against a project. Each
 * derives from ProjectModifyingCommand and implements doExecute, doRedo, doUndo and a translated
 * Message. Most commands read the old value in their constructor, so they must be built before the
 * model is changed. The table commands set one property on an InputDataTable and then call its
 * UpdateEngine. The parameter and array commands store values as strings and rebuild array values.
 * They send a core command only when the model is loaded and the command text is non-empty.
 * Commands that add, rename or delete tables also delete the table's files on disk, ignoring any
 * failure, and some refresh list boxes or table views.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects.V1;
using Sumo.Logic.Projects;
using Sumo.Support.Conversion;
using Sumo.Logic.Models;
using Sumo.Support.DataManipulation;
using Sumo.Engine;

using Sumo.Support.Logging;
using Sumo.GUI.Basic.TableViews;
using Sumo.GUI.Basic.TableViews.ArrayDescriptors;
using Sumo.GUI.Panels.InputConfiguration;

namespace Sumo.GUI.Panels.InputConfiguration.Commands
{
    /// <summary>
    /// Switches whether an input table cycles. The old flag is read from the table at construction,
    /// so later changes to table.Cycle before execution would be lost on undo. Each step writes the
    /// flag and then pushes the table to the engine passed in, with false as the last argument.
    /// </summary>
    class ChangeCycleActiveCommand: ProjectModifyingCommand {
        InputDataTable _table;
        bool _old, _new;
        ProtoEngine _engine;
        public ChangeCycleActiveCommand(InputDataTable table, bool cycle, ProtoEngine engine, BasicProject project) : base(project) {
            _table = table;
            _new = cycle;
            _old = table.Cycle;
            _engine = engine;            
        }

        /// <summary>
        /// doExecute and doRedo are identical, so redo simply reapplies the new flag and resends
        /// the table.
        /// </summary>
        protected override void doExecute() {
            _table.Cycle = _new;
            _table.UpdateEngine(_project, _engine, false);
        }
        protected override void doRedo() {
            _table.Cycle = _new;
            _table.UpdateEngine(_project, _engine, false);
        }
        protected override void doUndo() {
            _table.Cycle = _old;
            _table.UpdateEngine(_project, _engine, false);
        }

        /// <summary>
        /// The text key depends on the requested value, so the message reads as "set cycle" or "no
        /// cycle" even after undo.
        /// </summary>
        public override string Message() {
            return LanguageSupport.Instance().Translate(_new ? "@TR_DATAINPUT_UNDO_SETCYCLE" : "@TR_DATAINPUT_UNDO_NOCYCLE", _table.Name);
        }
    }


    /// <summary>
    /// Changes the cycle start time, kept in milliseconds as a long. It follows the same snapshot,
    /// assign and UpdateEngine pattern as the cycle flag command.
    /// </summary>
    class ChangeCycleStartCommand : ProjectModifyingCommand {
        InputDataTable _table;
        long _old, _new;
        ProtoEngine _engine;
        public ChangeCycleStartCommand(InputDataTable table, long time, ProtoEngine engine, BasicProject project) : base(project) {
            _table = table;
            _new = time;
            _old = table.CycleStartMs;
            _engine = engine;
        }

        protected override void doExecute() {
            _table.CycleStartMs = _new;
            _table.UpdateEngine(_project, _engine, false);
        }
        protected override void doRedo() {
            _table.CycleStartMs = _new;
            _table.UpdateEngine(_project, _engine, false);
        }
        protected override void doUndo() {
            _table.CycleStartMs = _old;
            _table.UpdateEngine(_project, _engine, false);
        }

        public override string Message() {
            return LanguageSupport.Instance().Translate("@TR_DATAINPUT_UNDO_CHANGECYCLESTART", _table.Name);
        }
    }

    /// <summary>
    /// Changes the cycle length in milliseconds. The old value is taken from CycleTimeMs when the
    /// command is built, and every step resends the whole table through UpdateEngine.
    /// </summary>
    class ChangeCycleTimeCommand : ProjectModifyingCommand {
        private InputDataTable _table;
        private long _old, _new;
        private ProtoEngine _engine;
        public ChangeCycleTimeCommand(InputDataTable table, long time, ProtoEngine engine, BasicProject project) : base(project) {
            _table = table;
            _new = time;
            _old = table.CycleTimeMs;
            _engine = engine;
        }

        protected override void doExecute() {
            _table.CycleTimeMs = _new;
            _table.UpdateEngine(_project, _engine, false);
        }
        protected override void doRedo() {
            _table.CycleTimeMs = _new;
            _table.UpdateEngine(_project, _engine, false);
        }
        protected override void doUndo() {
            _table.CycleTimeMs = _old;
            _table.UpdateEngine(_project, _engine, false);
        }

        public override string Message() {
            return LanguageSupport.Instance().Translate("@TR_DATAINPUT_UNDO_CHANGECYCLETIME", _table.Name);
        }
    }

    /// <summary>
    /// Renames an input table. Unlike the cycle commands, each step deletes the table's current
    /// files first and then calls UpdateEngine on _project.Engine with true as the last argument.
    /// </summary>
    class ChangeDynamicDataNameCommand: ProjectModifyingCommand {
        InputDataTable _table;
        string _old, _new;
        ProtoEngine _engine;
        public ChangeDynamicDataNameCommand(InputDataTable table, string value, ProtoEngine engine, BasicProject project): base(project){
            _table = table;
            _new = value;
            _old = table.Name;
            _engine = engine;            
        }

        /// <summary>
        /// Deletes the files named by Filename and SaveFilename, skipping either one when its path
        /// is null or empty. Every exception from a delete is swallowed, so a missing or locked
        /// file does not stop the rename. The path properties themselves are left unchanged here.
        /// </summary>
        private void DeleteTable() {
            if(!string.IsNullOrEmpty(_table.Filename)) {
                try {
                    SumoFileHandler.Delete(_table.Filename);
                } catch(Exception) { }
            }
            if(!string.IsNullOrEmpty(_table.SaveFilename)) {
                try {
                    SumoFileHandler.Delete(_table.SaveFilename);
                } catch(Exception) { }
            }
        }

        /// <summary>
        /// The order matters: files are deleted while the table still has its previous name, then
        /// the name is changed, then the engine is updated with the new name.
        /// </summary>
        protected override void doExecute() {
            DeleteTable();
            _table.Name = _new;
            _table.UpdateEngine(_project, _project.Engine, true);
        }
        protected override void doRedo() {
            DeleteTable();
            _table.Name = _new;
            _table.UpdateEngine(_project, _project.Engine, true);
        }
        /// <summary>
        /// Undo follows the same order, removing the files written under the new name before
        /// restoring the old one.
        /// </summary>
        protected override void doUndo() {
            DeleteTable();
            _table.Name = _old;
            _table.UpdateEngine(_project, _project.Engine, true);
        }

        /// <summary>
        /// _table.Name is read when the message is built, so after an undo the message shows the
        /// restored name.
        /// </summary>
        public override string Message() {
            return LanguageSupport.Instance().Translate("@TR_DATAINPUT_UNDO_NAMECHANGE", _table.Name);
        }

        /// <summary>
        /// Claims the input setup environment object as its context and leaves every other context
        /// to the base class.
        /// </summary>
        public override bool InContext(object context) {
            if( context == _project.Environment.InputSetup ) {
                return true;
            } else {
                return base.InContext(context);
            }
        }
    }

    /// <summary>
    /// Adds an input table either to the plant-level PlantDynamics list, when no ProcUnit is given,
    /// or to the unit's InputData list. The full list is copied before and after the add, so undo
    /// and redo replace the whole list instead of removing or inserting a single item.
    /// </summary>
    class AddDynamicDataTableCommand : ProjectModifyingCommand {
        InputDataTable _table;
        ProcUnit _pu;
        List<InputDataTable> _old, _new;
        public AddDynamicDataTableCommand(InputDataTable table, ProcUnit pu, BasicProject project) : base(project) {
            _table = table;
            _old = new List<InputDataTable>();
            _new = new List<InputDataTable>();
            _pu = pu;  
        }

        /// <summary>
        /// The name comes from the list count before the insert. For example, with three existing
        /// tables the new one is named "Table3" and ends up as the fourth entry. Owner is set only
        /// in the unit branch.
        /// </summary>
        protected override void doExecute() {
            if( _pu == null ) {   
                _table.Name = "Table" + _project.PlantSetup.Plant.PlantDynamics.Count;
                _old.AddRange(_project.PlantSetup.Plant.PlantDynamics);
                _project.PlantSetup.Plant.PlantDynamics.Add(_table);
                _new.AddRange(_project.PlantSetup.Plant.PlantDynamics);
            } else {
                _table.Name = "Table" + _pu.InputData.Count;
                _old.AddRange(_pu.InputData);
                _table.Owner = _pu;
                _pu.InputData.Add(_table);
                _new.AddRange(_pu.InputData);
            }
            // The engine is updated only after the table is in its list, with true as the last
            // argument, as in the rename command.
            _table.UpdateEngine(_project, _project.Engine, true);
        }
        /// <summary>
        /// Redo depends on the _new snapshot filled by doExecute, so execute must have run first.
        /// Redo sends the table with false, does not rename it, and then replaces the list contents
        /// with that snapshot.
        /// </summary>
        protected override void doRedo() {
            _table.UpdateEngine(_project, _project.Engine, false);
            if( _pu == null ) {
                _project.PlantSetup.Plant.PlantDynamics.Clear();
                _project.PlantSetup.Plant.PlantDynamics.AddRange(_new);
            } else {
                _pu.InputData.Clear();
                _pu.InputData.AddRange(_new);
            }
        }
        /// <summary>
        /// The engine unload, file deletes and clearing of the paths happen only when a model is
        /// loaded. If no model is loaded, undo only restores the list and the table keeps any file
        /// paths it had.
        /// </summary>
        protected override void doUndo() {
            if( _project.Engine.IsModelLoaded ) {
                _project.Engine.Core.CSumo_Command_Send(_table.GetCoreUnloadCommand());
                if(!string.IsNullOrEmpty(_table.SaveFilename)) {
                    try {
                        SumoFileHandler.Delete(_table.SaveFilename);
                    } catch(Exception) { }
                }
                if(!string.IsNullOrEmpty(_table.Filename)) {
                    try {
                        SumoFileHandler.Delete(_table.Filename);
                    } catch(Exception) { }
                }
                // The paths are emptied after the files are deleted, so the table holds no file
                // reference once it has been removed.
                _table.Filename = string.Empty;
                _table.SaveFilename = string.Empty;
            }

            // Restoring from the _old snapshot also overwrites any other change made to the list
            // since the command executed.
            if( _pu == null ) {
                _project.PlantSetup.Plant.PlantDynamics.Clear();
                _project.PlantSetup.Plant.PlantDynamics.AddRange(_old);
            } else {
                _pu.InputData.Clear();
                _pu.InputData.AddRange(_old);
            }
        }
        public override string Message() {
            return LanguageSupport.Instance().Translate("@TR_DATAINPUT_UNDO_ADDTABLE", _table.Name);
        }

        public override bool InContext(object context) {
            if( context == _project.Environment.InputSetup ) {
                return true;
            } else {
                return base.InContext(context);
            }
        }
    }


    /// <summary>
    /// Toggles whether a parameter is offered on the simulate tab and keeps the simulate
    /// environment's ParameterSelection in step with that flag.
    /// </summary>
    class ChangeParameterAOSTCommand : ProjectModifyingCommand {
        Parameter _param;
        bool _oldval;
        bool _newval;
        object _parent;
        Model _model;
        ProcUnit _unit;
        ParameterTable _paramtable;
        public ChangeParameterAOSTCommand(BasicProject project, Model model, ProcUnit pu,  ParameterTable pt, Parameter param, bool aost, object parent) : base(project) {
            _param = param;
            _oldval = param.AvailableOnSimulateTab;
            _newval = aost;
            _parent = parent;
            _param = param;
            _model = model;
            _unit = pu;
            _paramtable = pt;
        }

        /// <summary>
        /// When adding, the selection is keyed to the process unit if there is one, otherwise to
        /// the model, together with the parameter table. Removal is by the parameter alone.
        /// </summary>
        private void RefreshParameterSelection(bool val) {
            if(val) {
                _project.Environment.Simulate.ParameterSelection.Add(_unit != null ? (object)_unit : (object)_model, _paramtable, _param);
            } else {
                _project.Environment.Simulate.ParameterSelection.Remove(_param);
            }
        }

        protected override void doExecute() {
            _param.AvailableOnSimulateTab = _newval;
            RefreshParameterSelection(_newval);
        }
        protected override void doRedo() {
            doExecute();
        }
        /// <summary>
        /// Undo writes the flag captured at construction and then adds or removes the selection to
        /// match it.
        /// </summary>
        protected override void doUndo() {
            _param.AvailableOnSimulateTab = _oldval;
            RefreshParameterSelection(_oldval);
        }

        /// <summary>
        /// The key follows the requested value, giving an "on" or "off" message.
        /// </summary>
        public override string Message() {
            return LanguageSupport.Instance().Translate(_newval ? "@TR_GUI_UNDO_PARAMETERAOSTCHANGE_ON" : "@TR_GUI_UNDO_PARAMETERAOSTCHANGE_OFF", _param.Name);
        }

    }

    /// <summary>
    /// Changes only the Comment text of a parameter. It does not update the engine or refresh any
    /// view.
    /// </summary>
    class ChangeParameterCommentCommand: ProjectModifyingCommand {
        Parameter _param;
        string _oldval, _newval;
        object _parent;
        public ChangeParameterCommentCommand(BasicProject project, Parameter param, string value, object parent) : base(project) {
            _param = param;
            _oldval = param.Comment;
            _newval = value;
            _parent = parent;
            _param = param;
        }

        protected override void doExecute() {
            _param.Comment = _newval;
        }
        protected override void doRedo() {
            doExecute();
            
        }
        protected override void doUndo() {
            _param.Comment = _oldval;
            
        }

        public override string Message() {
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_PARAMETERCOMMENTCHANGE", _param.Name);
        }

    }

    /// <summary>
    /// Sets one element of an array parameter through its ArrayRow. The row Index is 1-based, so it
    /// is shifted by one to address ArrayValues; for example, row 1 maps to ArrayValues[0]. The
    /// previous element is kept as its stored string, so undo restores the exact text.
    /// </summary>
    class SetArrayElementValueCommand: ProjectModifyingCommand {
        ArrayRow _param;
        string _oldval;
        double _newval;
        object _parent,_arrayparent;
        ProtoEngine _engine;
        int _index;
        public SetArrayElementValueCommand(BasicProject project, ArrayRow param, double value, object parent, object arrayparent, ProtoEngine engine) : base(project) {
            _index = param.Index - 1;
            _param = param;
            _oldval = param.Owner.ArrayValues[_index];
            _newval = value;
            _parent = parent;
            _arrayparent = arrayparent;
            _param = param;
            _engine = engine;
        }

        /// <summary>
        /// Sends a core command only when a model is loaded and the owner returns a non-empty
        /// command for this element. An empty result is logged as "no change since last send", and
        /// no command is sent.
        /// </summary>
        protected void UpdateEngine()
        {
            SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Set array element value. Known name: '" + _param.Owner.SumoName + "'");
            if (_engine.IsModelLoaded)
            {
                string exec = _param.Owner.GetCoreCommand(_index);
                if (!string.IsNullOrEmpty(exec))
                {
                    _engine.SendCommand(exec);
                    SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Command sent");
                }
                else
                {
                    SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "No change since last send");
                }
            }
            else
            {
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Model is not yet loaded");
            }
        }

        /// <summary>
        /// When the new number equals the parsed default, the default string itself is stored
        /// rather than a converted number. For example, with default "0" and value 0.0 the element
        /// becomes "0". Otherwise the number is converted with SumoConverter. The array values are
        /// then rebuilt with false before the engine is told.
        /// </summary>
        protected override void doExecute() {
            _param.Value = _newval;
            if( _newval == SumoConverter.ToDouble(_param.Owner.DefaultValue) )
            {
                _param.Owner.ArrayValues[_index] = _param.Owner.DefaultValue;
            } else {
                _param.Owner.ArrayValues[_index] = SumoConverter.ToString(_newval);
            }
            _param.Owner.CreateArrayValues(false);
            UpdateEngine();
        }
        /// <summary>
        /// Redo reruns doExecute and then refreshes the UI, which doExecute does not do. It
        /// re-expands the array if it is the one currently expanded in an InputConstantsSetup, and
        /// copies the values into the owner's view before reloading a SumoFinalTableView.
        /// </summary>
        protected override void doRedo() {
            doExecute();
            if( _arrayparent != null && _arrayparent is InputConstantsSetup ) {
                InputConstantsSetup setup = _arrayparent as InputConstantsSetup;
                if( setup.ExpandedArray == _param.Owner ) {
                    setup.ExpandArray(_param.Owner, _param.Owner.View);
                }
            }

            if( _parent != null && _parent is SumoFinalTableView && _param.Owner.View != null ) {
                _param.Owner.View.UpdateArrayValues(_param.Owner);
                (_parent as SumoFinalTableView).RefreshData();
            }            
        }

        /// <summary>
        /// Undo restores the saved string and derives the row's numeric Value from it. It refreshes
        /// the same views as redo, also calling Refresh, and sends the engine update last.
        /// </summary>
        protected override void doUndo() {
            _param.Owner.ArrayValues[_index] = _oldval;
            _param.Value = SumoConverter.ToDouble(_oldval);
            _param.Owner.CreateArrayValues(false);
            if( _arrayparent != null && _arrayparent is InputConstantsSetup ) {
                InputConstantsSetup setup = _arrayparent as InputConstantsSetup;
                if( setup.ExpandedArray == _param.Owner ) {
                    setup.ExpandArray(_param.Owner, _param.Owner.View);
                }
            }

            if( _parent != null && _parent is SumoFinalTableView && _param.Owner.View != null ) {
                _param.Owner.View.UpdateArrayValues(_param.Owner);
                (_parent as SumoFinalTableView).RefreshData();
                (_parent as SumoFinalTableView).Refresh();
            }
            UpdateEngine();
        }

        public override string Message() {
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_PARAMETERCHANGE", _param.Owner.Name + " (" + _param.Index + ") ");
        }

    }


    /// <summary>
    /// Sets one element of a matrix parameter directly on the Parameter. Here _index is kept
    /// 1-based, so every access to ArrayValues and GetCoreCommand subtracts one, while the message
    /// shows the 1-based index.
    /// </summary>
    class SetMatrixElementValueCommand : ProjectModifyingCommand {
        Parameter _param;
        string _oldval;
        double _newval;
        object _parent;
        ProtoEngine _engine;
        int _index;
        public SetMatrixElementValueCommand(BasicProject project, Parameter param, double value, object parent, int index, ProtoEngine engine) : base(project) {
            _index = index;
            _param = param;
            _oldval = param.ArrayValues[_index - 1];
            _newval = value;
            _parent = parent;
            _param = param;
            _engine = engine;
        }

        protected void UpdateEngine() {
            SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Set array element value. Known name: '" + _param.SumoName + "'");
            if (_engine.IsModelLoaded)
            {
                string exec = _param.GetCoreCommand(_index - 1);
                if (!string.IsNullOrEmpty(exec))
                {
                    _engine.SendCommand(exec);
                    SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Command sent");
                }
                else
                {
                    SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "No change since last send");
                }
            }
            else
            {
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Model is not yet loaded");
            }
        }

        /// <summary>
        /// Uses the same default-string substitution as the array command, but there is no separate
        /// numeric Value to update.
        /// </summary>
        protected override void doExecute() {
            if(_newval == SumoConverter.ToDouble(_param.DefaultValue))
            {
                _param.ArrayValues[_index - 1] = _param.DefaultValue;
            }
            else
            {
                _param.ArrayValues[_index - 1] = SumoConverter.ToString(_newval);
            }
            _param.CreateArrayValues(false);

            UpdateEngine();
        }

        /// <summary>
        /// Redo refreshes the parameter's view and the SumoFinalMatrixTable only when the parent is
        /// such a table and a view exists.
        /// </summary>
        protected override void doRedo() {
            doExecute();
            if( _parent != null && _parent is SumoFinalMatrixTable && _param.View != null ) {
                _param.View.UpdateArrayValues(_param);
                (_parent as SumoFinalMatrixTable).RefreshData();
            }
        }

        /// <summary>
        /// Undo restores the saved string and rebuilds the arrays, then refreshes the view before
        /// the engine update, whereas execute updates the engine immediately.
        /// </summary>
        protected override void doUndo() {
            _param.ArrayValues[_index - 1] = _oldval;
            _param.CreateArrayValues(false);

            if( _parent != null && _parent is SumoFinalMatrixTable && _param.View != null ) {
                _param.View.UpdateArrayValues(_param);
                (_parent as SumoFinalMatrixTable).RefreshData();
            }
            UpdateEngine();
        }

        public override string Message() {
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_PARAMETERCHANGE", _param.Name + " (" + _index + ") ");
        }

    }

    /// <summary>
    /// Enables or disables an input table. Every step sets the flag first and then decides what to
    /// send from the table's current Enabled value.
    /// </summary>
    class ToggleEnabledInputTableCommand : ProjectModifyingCommand {
        InputDataTable _table;
        bool _old, _new;
        ProtoEngine _engine;
        public ToggleEnabledInputTableCommand(InputDataTable table, bool value, ProtoEngine engine, BasicProject project) : base(project) {
            _table = table;
            _new = value;
            _old = table.Enabled;
            _engine = engine;
        }

        /// <summary>
        /// Does nothing when the engine is null or no model is loaded. An enabled table is resent
        /// in full, and a disabled one is only unloaded, and only if it has a Filename. Files on
        /// disk are left in place in both cases.
        /// </summary>
        protected void UpdateEngine() {
            if( _engine != null && _engine.IsModelLoaded ) {
                if( _table.Enabled ) {
                    _table.UpdateEngine(_project, _engine, false);
                } else {
                    if(! string.IsNullOrEmpty(_table.Filename)) {
                        _engine.SendCommand(_table.GetCoreUnloadCommand());
                    }
                }
            }
        }

        protected override void doExecute() {
            _table.Enabled = _new;
            UpdateEngine();
        }
        protected override void doRedo() {
            _table.Enabled = _new;
            UpdateEngine();
        }
        protected override void doUndo() {
            _table.Enabled = _old;
            UpdateEngine();
        }
        public override string Message() {
            return LanguageSupport.Instance().Translate(_new ? "@TR_DATAINPUT_UNDO_ENABLE" : "@TR_DATAINPUT_UNDO_DISABLE", _table.Name);
        }

        /// <summary>
        /// Like the add and rename commands, this command treats the input setup environment as its
        /// context.
        /// </summary>
        public override bool InContext(object context) {
            if( context == _project.Environment.InputSetup ) {
                return true;
            } else {
                return base.InContext(context);
            }
        }
    }

    /// <summary>
    /// Changes a table's interpolation type, capturing the previous type at construction. Each step
    /// resends the table to the stored engine with false.
    /// </summary>
    class ChangeInputInterpolationCommand : ProjectModifyingCommand {
        InputDataTable _table;
        InterpolationType _old, _new;
        ProtoEngine _engine;
	    public ChangeInputInterpolationCommand(InputDataTable table, InterpolationType type, ProtoEngine engine, BasicProject project) : base(project) {
            _table = table;
            _new =  type;
            _old = table.Interpolation;
            _engine = engine;         
        }

        protected override void doExecute() {
            _table.Interpolation = _new;
            _table.UpdateEngine(_project, _engine, false);
        }
        protected override void doRedo() {
            _table.Interpolation = _new;
            _table.UpdateEngine(_project, _engine, false);
        }
        protected override void doUndo() {
            _table.Interpolation = _old;
            _table.UpdateEngine(_project, _engine, false);
        }

        public override string Message() {
            return LanguageSupport.Instance().Translate("@TR_DATAINPUT_UNDO_CHANGEINTERPOLATION", _table.Name);
        }
    }


    /// <summary>
    /// Changes a scalar parameter value. The old value is kept as the stored string, and the new
    /// one as a double converted on each execute.
    /// </summary>
    class ChangeSetParameterValueCommand: ProjectModifyingCommand {
        Parameter _param;
        string _oldval;
        double _newval;
        object _parent;
        ProtoEngine _engine;
        public ChangeSetParameterValueCommand(BasicProject project, Parameter param, double value, object parent, ProtoEngine engine) : base(project) {
            _param = param;
            _oldval = param.Value;
            _newval = value;
            _parent = parent;
            _param = param;
            _engine = engine;
        }

        protected void UpdateEngine() {
            SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Set parameter value. Known name: '" + _param.SumoName + "'");
            if( _engine.IsModelLoaded ) {
                string exec = _param.GetCoreCommand(false);
                if( !string.IsNullOrEmpty(exec) ) {
                    _engine.SendCommand(exec);
                    SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Command sent");
                } else {
                    SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "No change since last send");
                }
            } else {
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Model is not yet loaded");
            }
        }

        /// <summary>
        /// The default string is stored verbatim when the number matches it. The parameter's own
        /// arrays are rebuilt with true only if it has array rules. Then each parameter named in
        /// Dimensionating is looked up by symbol in the collection and rebuilt with false, before
        /// the engine update.
        /// </summary>
        protected override void doExecute() {
            if( _newval == SumoConverter.ToDouble(_param.DefaultValue) ) {
                _param.Value = _param.DefaultValue;
            } else {
                _param.Value = SumoConverter.ToString(_newval);
            }
            if(_param.Rule_Array.Count > 0) {
                _param.CreateArrayValues(true);
            }
            foreach( string symbol in _param.Dimensionating ) {
                _param.Collection.ParameterBySumoSymbol[symbol].CreateArrayValues(false);
            }            
            UpdateEngine();
        }
        /// <summary>
        /// doExecute already updates the engine. Redo then sets the view's numeric value, reloads
        /// the table view and repeats the array rebuilds.
        /// </summary>
        protected override void doRedo() {
            doExecute();
            if( _parent != null && _parent is SumoFinalTableView && _param.View != null ) {
                _param.View.Value = _newval;
                (_parent as SumoFinalTableView).RefreshData();
            }
            if( _param.Rule_Array.Count > 0 ) {
                _param.CreateArrayValues(true);
            }
            foreach( string symbol in _param.Dimensionating ) {
                _param.Collection.ParameterBySumoSymbol[symbol].CreateArrayValues(false);
            }
        }

        /// <summary>
        /// Undo restores the saved string, refreshes the view from its parsed value, rebuilds the
        /// same arrays as execute and sends the engine update last.
        /// </summary>
        protected override void doUndo() {
            _param.Value = _oldval;
            if( _parent != null && _parent is SumoFinalTableView && _param.View != null ) {
                _param.View.Value = SumoConverter.ToDouble(_oldval);
                (_parent as SumoFinalTableView).RefreshData();
                (_parent as SumoFinalTableView).Refresh();
            }
            if( _param.Rule_Array.Count > 0 ) {
                _param.CreateArrayValues(true);
            }
            foreach( string symbol in _param.Dimensionating ) {
                _param.Collection.ParameterBySumoSymbol[symbol].CreateArrayValues(false);
            }
            UpdateEngine();
        }

        public override string Message() {
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_PARAMETERCHANGE", _param.Name);
        }
    }

    /// <summary>
    /// Deletes the input table currently selected in the list box. The table is found at execute
    /// time, not at construction. It is searched for in PlantDynamics when no unit is given, and in
    /// the unit's InputData otherwise.
    /// </summary>
    class CommandDeleteInputTable : ProjectModifyingCommand {
        ProcUnit _unit;
        ListBox _list;
        DataInputForm _form;
        InputDataTable _deletedTable;
        ProtoEngine _engine;

        public CommandDeleteInputTable(BasicProject project, ProcUnit unit, ListBox list, DataInputForm form, ProtoEngine engine) : base(project) {
            _unit = unit;
            _list = list;
            _form = form;
            _deletedTable = null;
            _engine = engine;
        }

        protected override void doExecute() {
            // Expects the list to have a selected item, whose text is used as the table name. Find
            // returns the first table with that name.
            string tableName = _list.SelectedItem.ToString();
            if( !string.IsNullOrEmpty(tableName) ) {
                if( _unit == null ) {
                    _deletedTable = _project.PlantSetup.Plant.PlantDynamics.Find(x => x.Name == tableName);
                } else {
                    _deletedTable = _unit.InputData.Find(x => x.Name == tableName);
                }

                // If no table matches, nothing changes and _deletedTable stays null, which makes
                // undo and redo do nothing.
                if( _deletedTable != null ) {
                    if( _unit == null ) {
                        _project.PlantSetup.Plant.PlantDynamics.Remove(_deletedTable);
                    } else {
                        _unit.InputData.Remove(_deletedTable);
                    }
                    _list.Items.Remove(_list.SelectedItem);

                    // File deletes ignore every exception, as in the rename command.
                    if(!string.IsNullOrEmpty(_deletedTable.Filename)) {
                        try {
                            SumoFileHandler.Delete(_deletedTable.Filename);
                        } catch(Exception) { }
                    }
                    if(!string.IsNullOrEmpty(_deletedTable.SaveFilename)) {
                        try {
                            SumoFileHandler.Delete(_deletedTable.SaveFilename);
                        } catch(Exception) { }
                    }

                    // The unload check uses Filename, so the paths are emptied only after it runs.
                    // Emptying them first would skip the unload.
                    if( _engine.IsModelLoaded && ! string.IsNullOrEmpty(_deletedTable.Filename) ) {
                        _engine.SendCommand(_deletedTable.GetCoreUnloadCommand());
                    }
                    _deletedTable.Filename = string.Empty;
                    _deletedTable.SaveFilename = string.Empty;

                    _form.ClearTable();
                }
            }
        }

        /// <summary>
        /// Undo appends the table to the end of its list rather than its former position. It adds
        /// the name back to the list box, shows the table in the form with the plant, and then
        /// updates the engine with true.
        /// </summary>
        protected override void doUndo() {
            if( _deletedTable != null ) {
                if( _unit == null ) {
                    _project.PlantSetup.Plant.PlantDynamics.Add(_deletedTable);
                } else {
                    _unit.InputData.Add(_deletedTable);
                }
                _list.Items.Add(_deletedTable.Name);
                _form.ShowTable(_deletedTable, _project.PlantSetup.Plant);

                _deletedTable.UpdateEngine(_project, _engine, true);
            }
        }

        /// <summary>
        /// Redo repeats the deletion on the stored table reference instead of the list selection.
        /// It removes the list box entry by the table's name, then deletes the files, sends the
        /// unload and clears the paths in the same order as execute.
        /// </summary>
        protected override void doRedo() {
            if( _deletedTable != null ) {
                if( _unit == null ) {
                    _project.PlantSetup.Plant.PlantDynamics.Remove(_deletedTable);
                } else {
                    _unit.InputData.Remove(_deletedTable);
                }
                _list.Items.Remove(_deletedTable.Name);
                if(!string.IsNullOrEmpty(_deletedTable.Filename)) {
                    try {
                        SumoFileHandler.Delete(_deletedTable.Filename);
                    } catch(Exception) { }
                }
                if(!string.IsNullOrEmpty(_deletedTable.SaveFilename)) {
                    try {
                        SumoFileHandler.Delete(_deletedTable.SaveFilename);
                    } catch(Exception) { }
                }

                if( _engine.IsModelLoaded && !string.IsNullOrEmpty(_deletedTable.Filename) ) {
                    _engine.SendCommand(_deletedTable.GetCoreUnloadCommand());
                }

                _deletedTable.Filename = string.Empty;
                _deletedTable.SaveFilename = string.Empty;
                _form.ClearTable();
            }
        }

        public override string Message() {
            return LanguageSupport.Instance().Translate("@TR_INPUTSETUP_LABEL_COMMAND_DELETE_TABLE");
        }
    }
}
