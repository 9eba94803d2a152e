/*
 * Declares a callback taking a tree node and the selection modes a tree view can use.
 */
using System.Windows.Forms;

namespace CodersLab.Windows.Controls
{
    public delegate void TreeNodeEventHandler(TreeNode tn);

    enum TreeViewSelectionMode { SingleSelect, MultiSelect, MultiSelectSameRootBranch, MultiSelectSameLevel, MultiSelectSameLevelAndRootBranch, MultiSelectSameParent }

}
