/*
 * Provides an undoable change of the selected parameter in one model option table: execute and
 * redo select the new parameter, and undo selects the one that was active when the command was
 * built. Selecting recolours the labels, updates the optional status indicator, applies the
 * parameter's Value as semicolon-separated plant commands and then tells the owning collection to
 * settle dependent tables. The constructor decides once whether the change needs a rebuild, and
 * that decision controls both the hooks and InContext.
 */
using System;
using Sumo.Support.Undomanager;
using Sumo.Logic.Projects;
using Sumo.Support.DataManipulation;
using Sumo.Support.Logging;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;
using System.Windows.Forms;

namespace Sumo.Logic.SystemCodes.Commands {
    class ChangeModelOptionCommand : PlantModifyingCommand {
        private ModelOptionParameter _old, _new;
        private ModelOptionTable _mot;
        /// <summary>
        /// Stays true unless old and new both exist and share the same non-empty Rule_Buildgroup.
        /// </summary>
        private Boolean _rebuild = true;

        public ChangeModelOptionCommand(BasicProject project, ModelOptionTable mot, ModelOptionParameter select)
            : base(project) {
            _mot = mot;
            _old = mot.Selected;
            _new = select;
            if (_new != null && _old != null &&
                !String.IsNullOrEmpty(_new.Rule_Buildgroup) && _new.Rule_Buildgroup == _old.Rule_Buildgroup)
                _rebuild = false;
        }

        /// <summary>
        /// Handles the prefixes attribute, smtgasphase, svhandling and coreset without regard to
        /// case, and ignores any other statement; "attribute X true; coreset A B" runs two
        /// statements.
        /// </summary>
        protected void ParseCommand(ModelOptionParameter mop, string command) {
            if (String.IsNullOrWhiteSpace(command)) return;

            command = command.Trim();
            foreach (String line in command.Split(';')) {
                String l = line.Trim();
                if (l.ToLowerInvariant().StartsWith("attribute ")) {
                    // Splits on single spaces, so doubled spaces shift the positions of the parts.
                    String[] parts = l.Split(' ');
                    _project.PlantSetup.Plant.GlobalAttributes[parts[1]] = new Plants.Attribute<Boolean>(parts[1], parts[1], SumoConverter.ToBool(parts[2]));
                }
                else if (l.ToLowerInvariant().StartsWith("smtgasphase ")) {
                    // Substring(12) skips "smtgasphase " (11 letters plus the space).
                    _project.PlantSetup.Plant.GasPhase = l.Substring(12).ToLowerInvariant();
                }
                else if (l.ToLowerInvariant().StartsWith("svhandling ")) {
                    // "svhandling S h" sets the handling of a known state variable S. A value of
                    // "*" keeps the current handling but still records mop as HandlingSet. Errors
                    // such as missing parts are swallowed.
                    try {
                        String[] parts = l.Split(' ');
                        if (_project.PlantSetup.Plant.GlobalModel.StateVariables.SVFromSumoSymbol.ContainsKey(parts[1])) {
                            if (parts[2] != "*")
                                _project.PlantSetup.Plant.GlobalModel.StateVariables.SVFromSumoSymbol[parts[1]].ChosenHandling = parts[2].ToLowerInvariant();
                            _project.PlantSetup.Plant.GlobalModel.StateVariables.SVFromSumoSymbol[parts[1]].HandlingSet = mop;
                        }
                    }
                    catch (Exception) { }
                }
                else if (l.ToLowerInvariant().StartsWith("coreset ")) {
                    // "coreset A B" stores CoreSet["A"] = "B", and Substring(4) sends "set A B" to
                    // a loaded engine.
                    string[] parts = (l.Substring(8)).Split(' ');
                    _project.PlantSetup.Plant.CoreSet[parts[0]] = parts[1];
                    if (_project.Engine.IsModelLoaded)
                        _project.Engine.SendCommand(l.Substring(4));
                }
            }
        }

        protected void Select(ModelOptionParameter mop) {
            // Marshals the call to the UI thread through the first row's label, so the table needs
            // at least one row.
            if (_mot.Rows[0].Label.InvokeRequired) {
                _mot.Rows[0].Label.Invoke(new MethodInvoker(() => Select(mop)));
                return;
            }
            // The previous selection goes back to the normal or inactive colour depending on its
            // Enabled value.
            if (_mot.Selected != null)
                _mot.Selected.Label.ForeColor = _mot.Selected.Enabled ? Sumo.Support.DataManipulation.SumoSettings.GUISettings.NormalColor : Sumo.Support.DataManipulation.SumoSettings.GUISettings.InactiveColor;
            _mot.Selected = mop;
            if (_mot.Selected != null)
                _mot.Selected.Label.ForeColor = Sumo.Support.DataManipulation.SumoSettings.GUISettings.SelectedColor;
            if (_mot.StatusLabel != null) {
                // The translation key is "@TR_MODELOPTION_SHORT_" + TranslatedName + "_" + the
                // upper-cased symbol; a null selection gives empty text.
                LanguageSupport.Instance().AddControl(_mot.StatusLabel, LanguageSupport.ToolStripStatusLabelText,
                    mop == null ? "" : "@TR_MODELOPTION_SHORT_" + _mot.TranslatedName + "_" + mop.Symbol.ToUpperInvariant());
            }
            if (mop != null) ParseCommand(mop, mop.Value);
            // Always runs, even when mop is null, so other tables can re-choose; the collection's
            // re-entrancy guard absorbs nested calls.
            _mot.Owner.SelectionChanged();
        }

        protected override void doExecute() {
            Select(_new);
        }

        protected override void doRedo() {
            Select(_new);
        }

        protected override void doUndo() {
            Select(_old);
        }

        /// <summary>
        /// The plant-modified notification is raised only for changes that need a rebuild; the undo
        /// and redo hooks follow the same rule.
        /// </summary>
        protected override void doExecuteHook() {
            if (_rebuild) _project.OnPlantModified();
        }

        protected override void doUndoHook() {
            if (_rebuild) _project.OnPlantModified();
        }

        protected override void doRedoHook() {
            if (_rebuild) _project.OnPlantModified();
        }

        /// <summary>
        /// A rebuilding change matches the model-modifying context or the base rules. Any other
        /// change matches null, the plant-modifying context, or its own Context.
        /// </summary>
        public override bool InContext(Object context) {
            if (_rebuild) {
                if (Constants.UndoManager.ModelModifyingCommand == context) return true;
                return base.InContext(context);
            }
            else {
                if (context == null || Constants.UndoManager.PlantModifyingCommand == context || Context == context) return true;
                return false;
            }
        }

        public override string Message() {
            return LanguageSupport.Instance().Translate("@TR_UNDO_MODELOPTION", _new == null ? "null" : _new.Label.Text);
        }
    }
}
