/*
 * Undoable command that switches the working table's gas phase between the value read at
 * construction and a new value. Execute and redo apply the new value, and undo restores the
 * captured one.
 */
using System;
using Sumo.Logic.Projects.V1;
using Sumo.Logic.Plants;
using Sumo.Support.Conversion;
using Sumo.Logic.Models;

namespace Sumo.GUI.Panels.ModelConfiguration.Commands
{
	class ChangeGasPhaseCommand : Logic.Projects.PlantModifyingCommand
	{
		private string _oldvalue;
		private string _newvalue;
		private WorkingTable _table;

		public ChangeGasPhaseCommand(WorkingTable table, string newvalue)
            : base(table.Project)
		{
			_oldvalue = table.GasPhase;
			_newvalue = newvalue;
			_table = table;
		}

		protected override void doExecute()
		{
			_table.GasPhase = _newvalue;
		}

		protected override void doRedo()
		{
			_table.GasPhase = _newvalue;
		}

		protected override void doUndo()
		{
			_table.GasPhase = _oldvalue;
		}

		public override string Message()
		{
			// The translation key is built from the upper-cased new value, so each gas phase value
			// needs its own matching key.
			return LanguageSupport.Instance().Translate("@TR_MODELSETUP_UNDO_GASPHASE_" + _newvalue.ToUpperInvariant());
		}
	}
}
