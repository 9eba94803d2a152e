namespace Sumo.GUI.Panels.PlantConfiguration.Commands
{

    using System;
    using Logic.Plants;
    using Logic.Projects;
    using Support.Conversion;

    /// <summary>
    /// Like all attributes, this command does not really change the unit, rather it alters the chosen entry of an
    /// attribute group and the unit's autochosen status.
    /// </summary>
    [Serializable]
    class ChangeAttributeGroupSelection : PlantModifyingCommand
    {
        /// <summary>
        /// The unit that will change
        /// </summary>
        private ProcUnit _pu;
        /// <summary>
        /// The symbol of the attribute group
        /// </summary>
        private string _att;
        /// <summary>
        /// The new selected attribute for the ProcessUnit
        /// </summary>
        private AttributeGroupEntry _newval;
        /// <summary>
        /// The old selected attribute for the ProcessUnit
        /// </summary>
        private AttributeGroupEntry _oldval;
        /// <summary>
        /// Autochosen status before execution
        /// </summary>
        private bool _oldauto;
        /// <summary>
        /// Autochosen status after execution
        /// </summary>
        private bool _newauto;

        /// <summary>
        /// Instantiates a new ChangeAttributeGroupSelection command.
        /// </summary>
        /// <param name="pu">The process unit who's group's entry is to be changed.</param>
        /// <param name="attribute">The attribute's symbol.</param>
        /// <param name="value">The attribute group entry's symbol.</param>
        /// <param name="autoselect">Wether or not the process unit should be considered autochosen.</param>
        public ChangeAttributeGroupSelection(ProcUnit pu, string attribute, string value, bool autoselect)
            : base(pu.Parent.Project)
        {
            _pu = pu;
            _att = attribute;
            // The new entry is looked up once, when the command is built. An unknown group or
            // entry symbol fails here, before anything changes.
            _newval = pu.Attributes.AttributeGroups[attribute].Values[value];
            // Both old values are captured at construction, so undo returns to the state from
            // before this command was created.
            _oldval = pu.Attributes.AttributeGroups[attribute].Selected;
            _oldauto = pu.AutoChosenPU;
            _newauto = autoselect;
        }

        /// <summary>
        /// The first time execution
        /// </summary>
        protected override void doExecute()
        {
            _pu.Attributes.AttributeGroups[_att].Selected = _newval;
            // The selection and the autochosen flag are always set together, so undo and redo keep
            // them consistent with each other.
            _pu.AutoChosenPU = _newauto;
        }

        /// <summary>
        /// The redo operation, this is executed after undo to reconstruct changes.
        /// </summary>
        protected override void doRedo()
        {
            _pu.Attributes.AttributeGroups[_att].Selected = _newval;
            _pu.AutoChosenPU = _newauto;
        }

        /// <summary>
        /// The undo operation for the command
        /// </summary>
        protected override void doUndo()
        {
            _pu.Attributes.AttributeGroups[_att].Selected = _oldval;
            // Undo restores both values in the same order as execute. The old selection may be
            // null if the group had no choice yet.
            _pu.AutoChosenPU = _oldauto;
        }

        /// <summary>
        /// Returns a message describing this command
        /// </summary>
        /// <returns>A message decribing this command</returns>
        public override string Message()
        {
            // The message uses the new entry's name whether or not the command has been undone.
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_CHANGEATTRIBUTEGROUPENTRY", _pu.VisibleName, _pu.Attributes.AttributeGroups[_att].Name, _newval.Name);
        }
    }
}
