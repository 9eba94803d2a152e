/*
 * Undoable command that sets a global model parameter's value and pushes the change to the running
 * engine. Execute stores the value as text, using the parameter's default string when the number
 * equals the default, and then calls UpdateEngine. Redo also writes the number into the bound
 * table view and refreshes it. Undo restores the previous text and view value before resyncing the
 * engine. UpdateEngine only talks to the engine once a model is loaded and the parameter produces
 * a non-empty command.
 */
using System;
using System.Collections.Generic;
using Sumo.Support.DataManipulation;
using Sumo.Support.Conversion;
using Sumo.Logic.Plants;
using Sumo.Support.Logging;
using Sumo.Logic.Projects.V1;
using Sumo.Logic.Models;
using Sumo.Engine;

namespace Sumo.GUI.Panels.ModelConfiguration.Commands
{
    class ChangeGlobalParameterCommand : Logic.Projects.ProjectModifyingCommand
    {
        private Parameter _param;
        /// <summary>
        /// The previous value is kept as the stored string, so undo restores it exactly rather than
        /// as a reformatted number.
        /// </summary>
        private string _oldval;
        private double _newval;
        private object _parent;
        private ProtoEngine _engine;
        private Model _model;

        public ChangeGlobalParameterCommand(
            BasicProject project,
            Model model,
            Parameter param, 
            double value, 
            object parent, 
            ProtoEngine engine)
            : base(project)
        {
            _param = param;
            _oldval = param.Value;
            _newval = value;
            _parent = parent;
            _param = param;
            _engine = engine;
            _model = model;
        }

        /// <summary>
        /// Besides sending the parameter's own command, this sends an explicit set command with the
        /// global value to every process unit that has custom parameters but no override of this
        /// one. Each such command is addressed by a name built from the unit's calculated name, the
        /// model name and the parameter symbol, passed through HumanToAsciiConversion. Units
        /// without any custom parameters are not addressed.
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

                    // if there are local parameter instances, we need to sent them as well
                    foreach (KeyValuePair<int, ProcUnit> pu in _project.PlantSetup.Plant.Units)
                    {
                        if (pu.Value.CustomParameters.Count > 0)
                        {
                            // no need to sent these parameters. they will be updated by their own command
                            if (!(pu.Value.CustomParameters.ContainsKey(_param)))
                            {
                                string name = HumanToAsciiConversion.Translate("Sumo__Plant__"  + pu.Value.CalculatedSumoName + "__" + _model.Name + "__" + _param.Symbol, "_");
                                _engine.SendCommand(String.Format("set {0} {1};", name, _param.Value));
                            }
                        }
                    }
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
            // Comparing against the parsed default lets a value equal to the default keep the
            // default's exact text instead of a reformatted number.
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
            // The view is only touched when the command came from a SumoFinalTableView and the
            // parameter has a view attached.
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
                _param.View.Value = _oldval.ToDouble();
                (_parent as GUI.Basic.TableViews.SumoFinalTableView).RefreshData();
                // Because this undo is triggered by the grid itself, it does not update its editor value.
                (_parent as GUI.Basic.TableViews.SumoFinalTableView).Refresh();

            }
            UpdateEngine();
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_PARAMETERCHANGE", _param.Name);
        }
    }
}
