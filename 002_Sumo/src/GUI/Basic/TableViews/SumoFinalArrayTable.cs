/*
 * Table view over ArrayRow items that can report the total width of its visible columns.
 */
#region Using directives

using System.Windows.Forms;
using Sumo.Support.Conversion;
using Sumo.Engine;

using Sumo.GUI.Basic.ToolTips;
using Sumo.GUI.Basic.TableViews.OutputDescriptors;
using Sumo.Support;
using Sumo.GUI.Basic.TableViews.ArrayDescriptors;

#endregion

namespace Sumo.GUI.Basic.TableViews
{
  class SumoFinalArrayTable : SumoTableView<ArrayRow>
  {
    public SumoFinalArrayTable()
      : base(null)
    {
    }

    public int CalculatedWidth
    {
      get
      {
        int width = 0;
        foreach (DataGridViewColumn col in dgv.Columns)
        {
          if (col.Visible)
            width += col.Width;
        }
        // Hidden columns are skipped, so visible columns of 100 and 60 give 163: their sum plus a
        // fixed 3.
        return width + 3;
      }
    }
  }
}
