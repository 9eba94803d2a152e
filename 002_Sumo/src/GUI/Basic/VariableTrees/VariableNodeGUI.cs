/*
 * Variable tree node that also remembers the WinForms TreeNode built for it.
 */
using System.Windows.Forms;

using Sumo.Engine;

namespace Sumo.GUI.Basic.VariableTrees
{
  class VariableNodeGUI : VariableNode, IVariableNodeGUI
  {
    public TreeNode TreeNode { get; set; }
  }
}
