/*
 * Binds the generic table view to OutputRow items, passing null to the base constructor and adding
 * nothing.
 */
#region Using directives

using System.Windows.Forms;
using Sumo.Support.Conversion;
using Sumo.Engine;

using Sumo.GUI.Basic.ToolTips;
using Sumo.GUI.Basic.TableViews.OutputDescriptors;
using Sumo.Support;

#endregion

namespace Sumo.GUI.Basic.TableViews
{
  class SumoFinalOutputTable : SumoTableView<OutputRow>
  {
    public SumoFinalOutputTable()
      : base(null)
    {
    }
  }
}
