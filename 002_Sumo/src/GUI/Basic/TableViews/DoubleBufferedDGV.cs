/*
 * Subclasses DataGridView without adding members; its constructor does nothing extra.
 */
using System.Windows.Forms;

namespace Sumo.GUI.Basic.TableViews
{
    internal class DoubleBufferedDGV : DataGridView
    {

        public DoubleBufferedDGV()
        {
        }
    }
}
