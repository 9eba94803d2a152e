/*
 * Shows the engine's variables as a namespace tree that the user can filter and focus. FillData
 * takes a core. CreateTree splits each variable's full name on the core's delimiter into
 * VariableNodeGUI model nodes under a shared root. VariablesPut then rebuilds the WinForms tree
 * from that model through the recursive VariablePut, which applies the current filter. Filter text
 * comes from the text box on Enter or from the Focus menu on a namespace. Hovering shows a tooltip
 * with a value or a variable count, and left clicks in the icon area toggle the node's images.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Sumo.Engine;
using Sumo.GUI.Basic.ToolTips;
using System.Xml.Serialization;
using Sumo.Support.Conversion;


namespace Sumo.GUI.Basic.VariableTrees
{
  partial class SumoHierarchyTree : UserControl
  {
    Font _boldfonttv;
    string _filter = "";

    SumoCore _core;
    IVariableNode _variableroot = new VariableNodeGUI();

    /// <summary>
    /// lastly shown tooltip
    /// </summary>
    TreeNode tn_lastshown;

    public SumoHierarchyTree()
    {
      InitializeComponent();
      Support.Conversion.HoverFocusHelper.RegisterControl(tv_vars, null);
    }

    /// <summary>
    /// Puts v into the tree if it or any descendant matches the filter, and returns whether it did.
    /// topmost decides between the tree's root and the parent's node. The parent's node is already
    /// in place, because the parent builds it before recursing.
    /// </summary>
    bool VariablePut(IVariableNodeGUI v, TreeView tv, bool topmost)
    {
      bool any = false;
      bool more = false;

      // The "$" prefix lets a filter anchor at the start of a name: "$a." matches a.x but not
      // b.a.x, and an empty filter matches every variable.
      if (v.Variable != null)
        any = ("$" + v.FullName).Contains(_filter);
      else
        if (_filter.StartsWith(v.FullName))
          more = true;

      // TreeNodes are created once and reused on later passes. Namespaces get the bold font, and
      // Tag keeps the model node for the event handlers.
      if (v.TreeNode == null)
      {
        v.TreeNode = new TreeNode(v.Name);
        if (v.Variable == null)
          v.TreeNode.NodeFont = _boldfonttv;

        v.TreeNode.StateImageIndex = 0;
        v.TreeNode.ImageIndex= 0;
        v.TreeNode.Tag = v;
      }
      // Clearing must come before the recursion: each child re-adds itself to this node, so
      // clearing later would drop them.
      v.TreeNode.Nodes.Clear();

      foreach (IVariableNodeGUI n in v.Children)
      {
        any |= VariablePut(n, tv, more);
      }

      any &= !more;

      if (any)
      {
        if (topmost)
          tv.Nodes.Add(v.TreeNode);
        else
          (v.Parent as IVariableNodeGUI).TreeNode.Nodes.Add(v.TreeNode);
      }
      return any;
    }

    void VariablesPut()
    {
      // Clear all variables
      tv_vars.SuspendLayout();
      tv_vars.Nodes.Clear();

      // recursive tree sort
      foreach (IVariableNodeGUI n in _variableroot.Children)
      {
        VariablePut(n, tv_vars, true);
      }

      foreach (TreeNode n in tv_vars.Nodes)
      {
        if (((IVariableNode)n.Tag).Variable == null)
        {
          string s = n.Text;
          n.Text = s;
        }
      }

      tv_vars.ResumeLayout();
    }

    public void FillData(Engine.SumoCore core)
    {
      // The tree and the shared root are cleared first, so a repeated call does not append a
      // second copy of the variables. With no core or no variables, the tree stays empty.
      _boldfonttv = new Font(tv_vars.Font, FontStyle.Bold);

      // Set simulation, set treeviews, clear tabels and clear parameters
      _core = core;
      tv_vars.Nodes.Clear();

      _variableroot.Children.Clear();
      _variableroot.Leafs = 0;
      if (core == null || core.Variables == null)
        return;

      CreateTree();
      VariablesPut();
    }

    private void tv_vars_MouseLeave(object sender, EventArgs e)
    {
      tn_lastshown = null;
    }

    /// <summary>
    /// Refreshes the open tooltip with the current value of the last hovered variable. It does
    /// nothing before the model is configured, after the mouse has left the tree, or for a
    /// namespace.
    /// </summary>
    public void UpdateToolTip()
    {
      // Exit if there is nothing to show
      if (_core.ModelLoaded < SumoCore.Loadprogress.Configured)
        return;
      if (tn_lastshown == null)
        return;

      IVariableNode v = ((IVariableNode)tn_lastshown.Tag);
      if (v.Variable == null)
        return;

      ToolTipWindow.UpdateToolTip(v.FullName, _core.CSumo_Var_Get(v.Variable.FullName));
    }

    public void Filter(string filter)
    {
      _filter = filter;
      tb_filter.Text = filter;
      VariablesPut();

    }

    public void Clear()
    {
      tv_vars.Nodes.Clear();
    }

    private void tv_vars_NodeMouseHover(object sender, TreeNodeMouseHoverEventArgs e)
    {
      if (_core.ModelLoaded < SumoCore.Loadprogress.Configured)
        return;

      TreeNode n = e.Node;

      // Check if this is the new tooltip window
      if (tn_lastshown != n)
      {
        IVariableNode varn = (IVariableNode)n.Tag;
        string fullname = varn.FullName;

        if (varn.Variable != null)
        {
          ToolTipWindow.ShowToolTip(fullname, _core.CSumo_Var_Get(varn.Variable.FullName),
            Cursor.Position.X - 5,
            Cursor.Position.Y - 5,
            Cursor.Position.X + 5,
            Cursor.Position.Y + 5,
            Cursor.Position.X, Cursor.Position.Y);
        }
        else
        {
          // For a namespace, the count shown is Leafs: the number of variables at or below it.
          ToolTipWindow.ShowToolTip(fullname + " (namespace)",
            varn.Leafs.ToString() + " variables",
            Cursor.Position.X - 5,
            Cursor.Position.Y - 5,
            Cursor.Position.X + 5,
            Cursor.Position.Y + 5,
            Cursor.Position.X, Cursor.Position.Y);
        }
        tn_lastshown = n;
      }
    }

    private void tb_filter_KeyPress(object sender, KeyPressEventArgs e)
    {
      // Char 13 is Enter, so the typed filter applies only when the user confirms it.
      if (e.KeyChar == (Char)13)
      {
        Filter(tb_filter.Text);
      }
    }

    IVariableNode _selected;

    private void focusToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Appending the delimiter makes VariablePut treat the right-clicked namespace as focused:
      // "a.b" becomes filter "a.b." and only its contents remain, at the top level.
      Filter(_selected.FullName + _core.NameSpaceDelimiter);
    }

    public void ShowClick(IVariableNodeGUI node, bool show)
    {
    }

    private void tv_vars_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
    {
      if (e.Button == System.Windows.Forms.MouseButtons.Right)
      {
        IVariableNodeGUI node= (IVariableNodeGUI)e.Node.Tag;
        // Only namespace nodes open the menu. The node is kept in _selected for the Focus item.
        if (node.Variable == null)
        {
          tv_vars.SelectedNode = null;
          _selected = node;
          cm.Show(tv_vars, e.Location);
        }
      }
      else if (e.Button == System.Windows.Forms.MouseButtons.Left)
      {
        // x is made relative to the end of the indent plus one and a half item heights. With
        // ItemHeight 16, Indent 19 and Level 1, a click at X 50 gives 50 - 19 - 24 = 7. That falls
        // inside (0, 14), so the state image toggles.
        int x = e.X;
        int h = e.Node.TreeView.ItemHeight;
        x -= (e.Node.Level * e.Node.TreeView.Indent);
        x -= h * 3 / 2;
        if (x > 0 && x < h - 2)
        {
          // 2 - index swaps 0 and 2 and leaves 1 unchanged; in the image list these are the
          // unchecked, partial and checked icons.
          e.Node.StateImageIndex = 2 - e.Node.StateImageIndex;
          return;
        }
        if (x > h - 2 && x < h *2 - 4 )
        {
          // The second zone toggles the normal image the same way and copies it to
          // SelectedImageIndex, so the icon stays when the node is selected.
          e.Node.ImageIndex = 2 - e.Node.ImageIndex;
          e.Node.SelectedImageIndex= e.Node.ImageIndex;
        }
      }
    }

    private void tv_vars_AfterCheck(object sender, TreeViewEventArgs e)
    {

    }

    /// <summary>
    /// Children are sorted with VariableNode.CompareTo. The shared root is not a key in vardict, so
    /// its direct children keep the order they were first met.
    /// </summary>
    void SortTree(Dictionary<string,VariableNodeGUI> vardict)
    {
      foreach (string s in vardict.Keys)
      {
        vardict[s].Children.Sort();
      }
    }

    void CreateTree()
    {
      _variableroot.FullName = "root";
      _variableroot.Name = "";
      _variableroot.Variable = null;

      Dictionary<string, VariableNodeGUI> vardict= new Dictionary<string,VariableNodeGUI>();

      foreach (Variable v in _core.Variables.Values)
      {
        // split on dot
        string s= v.FullName;
        // A name without the delimiter goes under a "?" namespace, so with delimiter "." the name
        // x becomes ?.x.
        if (s.IndexOf(_core.NameSpaceDelimiter) < 0)
          s= "?" + _core.NameSpaceDelimiter + s;
        // RemoveEmptyEntries drops empty segments, so a doubled or trailing delimiter adds no
        // nameless node.
        string[] parts = s.Split(new string[]{_core.NameSpaceDelimiter}, StringSplitOptions.RemoveEmptyEntries);
        IVariableNode parent = _variableroot;
        // put node in tree
        string full = "";
        foreach (string p in parts)
        {
          if (full != "")
            full += _core.NameSpaceDelimiter;
          full += p;
          VariableNodeGUI child;
          if (!vardict.ContainsKey(full))
          {
            child = new VariableNodeGUI();
            child.Variable = null;
            child.Name = p;
            child.FullName= full;

            parent.Children.Add(child);
            child.Parent = parent;
            vardict[full] = child;
          }
          parent = vardict[full];
          // Leafs is raised on every node along the path, so it counts the variables at or below
          // each node. For a.b.x, each of a, a.b and a.b.x gains one.
          parent.Leafs++;
        }
        // finally add the variable
        parent.Variable = v;
      }
      SortTree(vardict);
    }
  }
}
