/*
 * Undoable command that deletes one process unit's override of a global parameter, so the unit
 * follows the global value again. Execute removes the override from the unit's dictionary and
 * resends the kept override object with the global value under its per-unit engine name. Undo puts
 * the same object back with its old value, refreshes a bound table view and resends that value.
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
    class RemoveLocalParameterCommand : Logic.Projects.ProjectModifyingCommand
    {
        private Parameter _parentparam, _param;
        private string _oldvalue;        
        private object _parent;
        private ProtoEngine _engine;
        private ProcUnit _pu;
        private Boolean _recompile;

        public RemoveLocalParameterCommand(
            BasicProject project,
            ProcUnit pu,
            Parameter parentparam,
            object parent,
            ProtoEngine engine)
            : base(project)
        {
            // The indexer read requires the unit to already hold an override for parentparam; the
            // same object is kept so that undo can reinsert it.
            _param = pu.CustomParameters[parentparam];
            _parentparam = parentparam;
            _pu = pu;
            _oldvalue = pu.CustomParameters[parentparam].Value;            
            _parent = parent;
            _engine = engine;
            _recompile = (_pu.CustomParameters.Count == 0);
        }

        /// <summary>
        /// Renames the kept override to its per-unit engine name before assigning the value. The
        /// name is built from the unit's full name, the plant's global model name and the symbol,
        /// so the engine command targets the unit's copy even after it has left the dictionary.
        /// </summary>
        protected void UpdateEngine(string value)
        {
            _param.SumoName = HumanToAsciiConversion.Translate("Sumo__Plant__" + _pu.GetFullName() + "__" + _project.PlantSetup.Plant.GlobalModel.Name + "__" + _parentparam.Symbol, "_");
            _param.Value = value;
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
            _pu.CustomParameters.Remove(_parentparam);
            // The global parameter's current value is sent so that the engine's per-unit value
            // matches the global one again.
            UpdateEngine(_parentparam.Value);
        }

        protected override void doRedo()
        {
            doExecute();
            if (_parent != null && _parent is GUI.Basic.TableViews.SumoFinalTableView && _param.View != null)
            {
                (_parent as GUI.Basic.TableViews.SumoFinalTableView).RefreshData();
            }
        }

        protected override void doUndo()
        {
            _param.Value = _oldvalue;
            // The same object that execute removed is reinserted, so its view binding and name
            // carry over.
            _pu.CustomParameters[_parentparam] = _param;
            if (_parent != null && _parent is GUI.Basic.TableViews.SumoFinalTableView && _param.View != null)
            {
                _param.View.Value = (_oldvalue == null) ? _param.DefaultValue.ToDouble() : _oldvalue.ToDouble();
                (_parent as GUI.Basic.TableViews.SumoFinalTableView).RefreshData();
                (_parent as GUI.Basic.TableViews.SumoFinalTableView).Refresh();
            }
            UpdateEngine(_oldvalue);

        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_PARAMETERCHANGE", _parentparam.Name);
        }

        public override bool InContext(object context)
        {
            // Only when _recompile is set does the command also match the project's PlantSetup as
            // context.
            if (_recompile && context == _project.PlantSetup)
                return true;
            return base.InContext(context);
        }
    }

}
