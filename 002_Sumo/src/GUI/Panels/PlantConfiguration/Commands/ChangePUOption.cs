namespace Sumo.GUI.Panels.PlantConfiguration.Commands
{

    using System;
    using System.Collections.Generic;
    using Logic.Plants;
    using Logic.Projects;
    using Logic.Projects.V1;
    using Support.Conversion;
    using Support.EventArguments;

    /// <summary>
    /// Executes a command that changes an option of a process unit and, if needed, replaces the unit by the newly chosen one.
    /// </summary>
    [Serializable]
    class ChangePUOption : PlantModifyingCommand
    {
        /// <summary>
        /// The process unit which will be changed.
        /// </summary>
        private ProcUnit _pu;
        /// <summary>
        /// The new process unit, will be stored to be used when undoing
        /// </summary>
        private ProcUnit _new;
        /// <summary>
        /// The event argument, containing the settings to which the node function model is to be changed to.
        /// </summary>
        private DoubleStringEventArgs _e;
        /// <summary>
        /// Stores the old options so it can be changed back if the user wants to undo this operation.
        /// </summary>
        private Dictionary<string, AttributeGroupEntry> _oldselected = new Dictionary<string, AttributeGroupEntry>();

        /// <summary>
        /// Instantiates a new Command that will apply new options to a GUI process unit.
        /// </summary>
        /// <param name="project">The project in which the change will occur. Used for preliminary evaluation.</param>
        /// <param name="pu">The process unit which will have its options changed.</param>
        /// <param name="e">The event containing the setting change.</param>
        public ChangePUOption(BasicProject project, ProcUnit pu, DoubleStringEventArgs e)
            : base(project)
        {
            _pu = pu;
            _e = e;
        }

        /// <summary>
        /// Returns a message for this command.
        /// </summary>
        /// <returns>A message for this command.</returns>
        public override string Message()
        {
            return Sumo.Support.Conversion.LanguageSupport.Instance().Translate("@TR_GUI_UNDO_CHANGEPUOPTION", _pu.VisibleName);
        }

        /// <summary>
        /// The execute function, also used during redo.
        /// </summary>
        protected override void doExecute()
        {
            // The saved selections are refilled on every execute, so redo saves the choices as
            // they are at that moment.
            _oldselected.Clear();
            Dictionary<string, Attribute<string>> exprc;

            //save old options
            foreach (KeyValuePair<string, AttributeGroup> pair in _pu.ModelBased.GUIGroups)
            {
                _oldselected[pair.Key] = pair.Value.Selected;
            }
            // Msg1 names the GUI group and Msg2 names the entry to select. An unknown key throws
            // before any change is made.
            _pu.ModelBased.GUIGroups[_e.Msg1].Selected = _pu.ModelBased.GUIGroups[_e.Msg1].Values[_e.Msg2];

            // Autochosen is forced to true, so the prototype is picked from the current options.
            _pu.AutoChosenPU = true;
            ProcUnit chosen = _pu.ModelBased.ChoosePrototype(_pu.Parent, out exprc);
            // The unit is swapped only when the component name differs. Otherwise the option
            // change alone is enough.
            if (chosen.Shared.CompName != _pu.Shared.CompName)
            {
                ChangeProcessUnitCommand cmd = new ChangeProcessUnitCommand(_project,
                                                                            _pu, chosen, true, exprc);
                // The inner command runs directly and is not added as its own entry, so this
                // command is the only entry in the undo history.
                cmd.Execute();
            }
            // The unit is looked up by identifier because a swap may have placed a different
            // instance under that key.
            _new = _pu.Parent.Units[_pu.Identifier];
        }

        /// <summary>
        /// The undo 
        /// </summary>
        protected override void doUndo()
        {
            Dictionary<string, Attribute<string>> exprc;
            //restore all attribute groups
            foreach (KeyValuePair<string, AttributeGroup> pair in _pu.ModelBased.GUIGroups)
            {
                // The groups are read from _pu, which is the unit from before any swap. Each saved
                // key must exist in _oldselected.
                pair.Value.Selected = _oldselected[pair.Key];
            }

            //choose a new node function.
            _pu.AutoChosenPU = true;
            exprc = new Dictionary<string, Attribute<string>>();
            ProcUnit chosen = _pu.ModelBased.ChoosePrototype(_pu.Parent, out exprc);
            // The comparison is against _new, the unit that is current after execute, and any swap
            // starts from it.
            if (chosen.Shared.CompName != _new.Shared.CompName)
            {
                ChangeProcessUnitCommand cmd = new ChangeProcessUnitCommand(_project,
                                                                            _new, chosen, true, exprc);
                cmd.Execute();
            }
            
        }

        /// <summary>
        /// Redo operation.
        /// </summary>
        protected override void doRedo()
        {
            doExecute();
        }
    }
}
