/*
 * Binds the generic table view to MatrixRow items, passing null to the base constructor and adding
 * no behaviour of its own.
 */
#region Using directives

using System.Windows.Forms;
using Sumo.Support.Conversion;

using Sumo.GUI.Basic.ToolTips;
using Sumo.GUI.Basic.TableViews.OutputDescriptors;
using Sumo.GUI.Basic.TableViews.Interfaces;
using Sumo.Support;
using Sumo.GUI.Basic.TableViews.MatrixView;
using Sumo.Engine;

#endregion

namespace Sumo.GUI.Basic.TableViews
{
  class SumoFinalMatrixTable : SumoTableView<MatrixRow>
  {
    public SumoFinalMatrixTable()
      : base(null)
    {
    }
  }
}
