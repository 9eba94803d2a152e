namespace Sumo.GUI.Panels.PlantConfiguration.Commands
{

    using System;
    using Logic.Plants;
    using Logic.Projects;
    using Support.Conversion;

    /// <summary>
    /// Command that changes a single attribute in a process unit.
    /// </summary>
    [Serializable]
    class ChangeAttribute : PlantModifyingCommand
    {
        /// <summary>
        /// Process unit which's attribute is to be changed
        /// </summary>
        private ProcUnit _pu;
        /// <summary>
        /// Attribute in process unit to be changed
        /// </summary>
        private string _att;
        /// <summary>
        /// The attribute's new value
        /// </summary>
        private bool _newval;
        /// <summary>
        /// The attribute's value prior to change.
        /// </summary>
        private bool _oldval;

        /// <summary>
        /// Instantiates a new ChangeAttribute command.
        /// </summary>
        /// <param name="pu">Process unit which's attribute is to be changed.</param>
        /// <param name="attribute">The attribute's symbol.</param>
        /// <param name="value">The attribute's new value.</param>
        public ChangeAttribute(ProcUnit pu, string attribute, bool value)
            : base(pu.Parent.Project)
        {
            _pu = pu;
            _att = attribute;
            _newval = value;
            // The old value is read once here, when the command is built, so undo restores the
            // value the attribute had at construction time, not at execution time. An unknown
            // symbol fails here, before anything is changed.
            _oldval = pu.Attributes.PULevelAttributes[attribute].Value;
        }

        /// <summary>
        /// First time implementation of execute
        /// </summary>
        protected override void doExecute()
        {
            // Execute and redo set the same stored value, so repeating them leaves the unit in the
            // same state.
            _pu.Attributes.PULevelAttributes[_att].Value = _newval;
        }

        /// <summary>
        /// Redo after undo
        /// </summary>
        protected override void doRedo()
        {
            _pu.Attributes.PULevelAttributes[_att].Value = _newval;
        }

        /// <summary>
        /// The undo implementation
        /// </summary>
        protected override void doUndo()
        {
            // Undo writes back the captured value even when another change touched the attribute
            // after this command ran.
            _pu.Attributes.PULevelAttributes[_att].Value = _oldval;
        }

        /// <summary>
        /// Returns a message describing this command.
        /// </summary>
        /// <returns>A message describing this command.</returns>
        public override string Message()
        {
            // The translated true or false word is built from the new value, so the history shows
            // what the attribute was set to.
            string val = _newval ? LanguageSupport.Instance().Translate("@TR_GUI_GENERAL_TRUE") : LanguageSupport.Instance().Translate("@TR_GUI_GENERAL_FALSE");
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_CHANGEATTRIBUTE",_pu.VisibleName,_pu.Attributes.PULevelAttributes[_att].Name,val);
        }

    }
}
