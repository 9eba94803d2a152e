/*
 * Undoable command that replaces the working table's global model and carries each unit's custom
 * values over from the previous model. Execute and redo install the new model first. They then
 * copy, per process unit, the values stored under the old model's name into custom parameters of
 * the new model, matched by symbol. Undo only puts the old model back. The command also claims
 * membership in the model-modifying undo context.
 */
using System.Collections.Generic;
using System.Linq;
using Sumo.Logic.Projects.V1;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
using Sumo.Logic.Models;
using Sumo.Support.DataManipulation;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Panels.ModelConfiguration.Commands
{
    class ChangeGlobalModelCommand : PlantModifyingCommand
    {
        Model _old, _new;
        WorkingTable _table;

        public ChangeGlobalModelCommand(BasicProject project, WorkingTable table, Model oldModel, Model newModel)
            :base(project)
        {
            _table = table;
            _old = oldModel;
            _new = newModel;
        }

        /// <summary>
        /// Parameters are matched across models by SumoSymbol, and symbols the new global model
        /// lacks are skipped. A missing custom entry is first created by cloning the new model's
        /// parameter, and the value is then written to that clone rather than to the model's own
        /// parameter instance.
        /// </summary>
        private void CopyModelParameters(string from)
        {
            foreach (ProcUnit pu in _table.Units.Values)
            {
                if (pu.CustomModelParameters.ContainsKey(from))
                {
                    foreach (KeyValuePair<Parameter, Parameter> p in pu.CustomModelParameters[from])
                    {
                        if (_table.GlobalModel.Parameters.ParameterBySumoSymbol.ContainsKey(p.Key.SumoSymbol))
                        {
                            Parameter other = _table.GlobalModel.Parameters.ParameterBySumoSymbol[p.Key.SumoSymbol];
                            if (!pu.CustomParameters.ContainsKey(other)) pu.CustomParameters[other] = other.Clone();
                            pu.CustomParameters[other].Value = p.Value.Value;
                        }
                    }
                }
            }
        }

        protected override void doExecute()
        {
            _table.GlobalModel = _new;
            // Runs after the model swap because the lookup reads _table.GlobalModel, which must
            // already be the new model.
            CopyModelParameters(_old.Name);
        }

        protected override void doRedo()
        {
            _table.GlobalModel = _new;
            CopyModelParameters(_old.Name);
        }

        protected override void doUndo()
        {
            _table.GlobalModel = _old;
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_GLOBALMODELCHANGE", _new.Name, _old.Name);
        }

        public override bool InContext(object context)
        {
            if (context == Constants.UndoManager.ModelModifyingCommand)
                return true;
            return base.InContext(context);
        }
    }
}
