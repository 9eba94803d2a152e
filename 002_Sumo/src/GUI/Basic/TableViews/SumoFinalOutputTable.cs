#region Using directives

using System.Windows.Forms;
using Sumo.Support.Conversion;
using Sumo.Engine;
using Sumo.Probe;

using Sumo.GUI.Basic.ToolTips;
using Sumo.GUI.Basic.TableViews.OutputDescriptors;
using Sumo.Support;
using Sumo.Support.Tables;
using Sumo.ISO14040;
using Sumo.GUI.Basic.Dialogs;

#endregion

namespace Sumo.GUI.Basic.TableViews
{
  /// <summary>
  /// Concrete table over OutputRow items; all behaviour comes from SumoTableView.
  /// </summary>
  class SumoFinalOutputTable : SumoTableView<OutputRow>
  {
    public SumoFinalOutputTable()
      : base(null)
    {
    }
  }
}
