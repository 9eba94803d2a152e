/*
 * Table view over StateVariableRow items that reloads its data whenever a gas phase change command
 * runs.
 */
using System;
using System.Windows.Forms;
using Sumo.Support.Conversion;

using Sumo.GUI.Basic.ToolTips;
using Sumo.Support;
using Sumo.Support.Undomanager;
using Sumo.GUI.Panels.ModelConfiguration.Commands;
using Sumo.GUI.Basic.TableViews.StateVariableDescriptors;
using Sumo.Engine;

namespace Sumo.GUI.Basic.TableViews
{
  class SumoFinalStateTable : SumoTableView<StateVariableRow>
  {
    public SumoFinalStateTable()
      : base(null)
    {
      // The same handler serves execute, undo and redo, so the table also follows a gas phase
      // change being undone or redone.
      UndoManager.Instance.Executed += new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
      UndoManager.Instance.Undone += new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
      UndoManager.Instance.Redone += new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
    }

    void Instance_Executed(object sender, UndoableCommandEventArgs e)
    {
      // Any other command type is ignored.
      if (e.Command is ChangeGasPhaseCommand)
      {
        RefreshData();
      }
    }
  }
}
