/*
 * Undoable command that gives one process unit its own value for a global model parameter. If the
 * unit has no override yet, execute creates one as a clone of the global parameter. Its engine
 * name is built from the unit's full name, the plant's global model name and the symbol. Execute
 * then sets its value and sends it to the engine. Undo restores the prior override value, or, when
 * none existed before, resets and syncs the override and then removes it again.
 */
using System;
using System.Collections.Generic;
using Sumo.Support.DataManipulation;
using Sumo.Engine;
using Sumo.Support.Logging;
using Sumo.Support.Conversion;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects.V1;

namespace Sumo.GUI.Panels.ModelConfiguration.Commands
{
    class ChangeLocalParameterCommand : Logic.Projects.ProjectModifyingCommand
    {
        private Parameter _parentparam, _param;
        private string _oldval;
        private double _newval;
        private object _parent;
        private ProtoEngine _engine;
        private ProcUnit _pu;
        private Boolean _recompile;

        public ChangeLocalParameterCommand(
            BasicProject project,
            ProcUnit pu,
            Parameter parentparam,
            double value,
            object parent,
            ProtoEngine engine)
            : base(project)
        {
            _parentparam = parentparam;
            _pu =  pu;
            // Null marks that the unit had no override of this parameter before the command ran,
            // and undo uses it to drop the override afterwards.
            _oldval = pu.CustomParameters.ContainsKey(_parentparam) ? pu.CustomParameters[_parentparam].Value : null;
            _newval = value;
            _parent = parent;
            _engine = engine;
            // True when this is the unit's first custom parameter; only then does the command also
            // count as plant-modifying in InContext.
            _recompile = (_pu.CustomParameters.Count == 0);
        }

        /// <summary>
        /// Relies on _param, which doExecute assigns, so it is only usable after the first execute.
        /// </summary>
        protected void UpdateEngine()
        {
            SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Set parameter value. Known name: '" + _param.SumoName + "'");
            if (_engine.IsModelLoaded)
            {
                string command = _param.GetCoreCommand(false);
                if (!String.IsNullOrEmpty(command))
                {
                    _engine.SendCommand(command);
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
        protected override void doExecute()
        {            
            if (!_pu.CustomParameters.ContainsKey(_parentparam))            
            {
                _pu.CustomParameters[_parentparam] = _parentparam.Clone();
                _pu.CustomParameters[_parentparam].SumoName = HumanToAsciiConversion.Translate("Sumo__Plant__" + _pu.GetFullName() + "__"+_project.PlantSetup.Plant.GlobalModel.Name+"__" + _parentparam.Symbol, "_");
            }
            // _param is reassigned on every execute, so after redo it points at the override
            // currently in the dictionary, including one recreated after an undo removed it.
            _param = _pu.CustomParameters[_parentparam];

            if (_newval == _param.DefaultValue.ToDouble())
            {
                _param.Value = _param.DefaultValue;
            }
            else
            {
                _param.Value = SumoConverter.ToString(_newval);
            }
            UpdateEngine();
        }

        protected override void doRedo()
        {
            doExecute();
            if (_parent != null && _parent is GUI.Basic.TableViews.SumoFinalTableView && _param.View != null)
            {
                _param.View.Value = _newval;
                (_parent as GUI.Basic.TableViews.SumoFinalTableView).RefreshData();
            }
        }

        protected override void doUndo()
        {
            _param.Value = _oldval;
            if (_parent != null && _parent is GUI.Basic.TableViews.SumoFinalTableView && _param.View != null)
            {
                // With no earlier override, the view falls back to the parameter's default value.
                _param.View.Value = (_oldval == null) ? _param.DefaultValue.ToDouble() : _oldval.ToDouble();
                (_parent as GUI.Basic.TableViews.SumoFinalTableView).RefreshData();
                (_parent as GUI.Basic.TableViews.SumoFinalTableView).Refresh();
            }
            UpdateEngine();

            // Removal comes last so that UpdateEngine still works on the override object first.
            if (_oldval == null)
            {
                _pu.CustomParameters.Remove(_parentparam);
            }

        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_PARAMETERCHANGE", _parentparam.Name);
        }

        public override bool InContext(object context)
        {
            if (_recompile && context == Constants.UndoManager.PlantModifyingCommand)
                return true;
            return base.InContext(context);
        }
    }


}
