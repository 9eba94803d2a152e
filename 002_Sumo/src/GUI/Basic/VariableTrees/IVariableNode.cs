/*
 * Tree of engine variables in which each node has a parent, child nodes, a Variable, a short name,
 * a full name and a Leafs number. The GUI variant also ties a node to a WinForms TreeNode.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Sumo.GUI.Basic.VariableTrees
{
    using Sumo.Engine;

    interface IVariableNode : System.IComparable
    {
        List<VariableNode> Children { get; }
        IVariableNode Parent { get; set; }

        Variable Variable { get; set; }
        string Name { get; set; }
        string FullName { get; set; }
        int Leafs { get; set; }
    }

    interface IVariableNodeGUI : IVariableNode, System.IComparable
    {
        TreeNode TreeNode { get; set; }
    }

    enum TreeSearch { ProcUnit, Variable, Symbol, Raw, Max }
}
