// Stand-in for the outside multi-select TreeView control (CodersLab.Windows.Controls.TreeView) that the variable trees
// use; no package registry serves it. Written from its callers: a TreeView with SelectedNodes and SelectionMode.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CodersLab.Windows.Controls
{
    /// <summary>
    /// A TreeView in which several nodes can be selected: a click selects one node, Ctrl+click
    /// adds or removes a node, Shift+click selects the visible nodes between the last clicked
    /// node and this one. SelectionMode limits which nodes may be selected together. Selected
    /// nodes are shown in SelectionBackColor; the base class's own single selection is not used.
    /// </summary>
    class TreeView : System.Windows.Forms.TreeView
    {
        private readonly NodesCollection _selectedNodes;
        private TreeViewSelectionMode _selectionMode = TreeViewSelectionMode.SingleSelect;
        private Color _selectionBackColor = SystemColors.Highlight;
        private TreeNode _anchor;

        public TreeView()
        {
            _selectedNodes = new NodesCollection(this);
        }

        public NodesCollection SelectedNodes
        {
            get { return _selectedNodes; }
        }

        public TreeViewSelectionMode SelectionMode
        {
            get { return _selectionMode; }
            set
            {
                _selectionMode = value;
                // A narrower mode drops what it no longer allows, keeping the first node.
                if (_selectedNodes.Count > 1)
                {
                    TreeNode first = _selectedNodes[0];
                    foreach (TreeNode tn in _selectedNodes.ToArray())
                        if (tn != first && !Allowed(first, tn))
                            _selectedNodes.Remove(tn);
                }
            }
        }

        public Color SelectionBackColor
        {
            get { return _selectionBackColor; }
            set
            {
                _selectionBackColor = value;
                foreach (TreeNode tn in _selectedNodes)
                    Highlight(tn, true);
            }
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            // The selection is kept in SelectedNodes only.
            e.Cancel = true;
            base.OnBeforeSelect(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            TreeNode tn = GetNodeAt(e.Location);
            if (tn != null)
            {
                bool multi = _selectionMode != TreeViewSelectionMode.SingleSelect && e.Button == MouseButtons.Left;
                if (multi && (ModifierKeys & Keys.Control) == Keys.Control)
                {
                    if (_selectedNodes.Contains(tn))
                        _selectedNodes.Remove(tn);
                    else
                        AddRespectingMode(tn);
                    _anchor = tn;
                }
                else if (multi && (ModifierKeys & Keys.Shift) == Keys.Shift && _anchor != null && _anchor.TreeView == this)
                {
                    SelectRange(_anchor, tn);
                }
                else
                {
                    // A press on one of several selected nodes keeps them all, so that they can be
                    // dragged together; OnMouseUp narrows the selection when no drag followed.
                    if (!(_selectedNodes.Contains(tn) && _selectedNodes.Count > 1))
                    {
                        _selectedNodes.Clear();
                        _selectedNodes.Add(tn);
                    }
                    _anchor = tn;
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // A plain click on one of several selected nodes makes it the only one once no drag
            // started.
            TreeNode tn = GetNodeAt(e.Location);
            if (tn != null && e.Button == MouseButtons.Left && ModifierKeys == Keys.None && _selectedNodes.Count > 1 && _selectedNodes.Contains(tn))
            {
                _selectedNodes.Clear();
                _selectedNodes.Add(tn);
            }
            base.OnMouseUp(e);
        }

        private void AddRespectingMode(TreeNode tn)
        {
            // A node that may not join the selection starts a new one.
            if (_selectedNodes.Count > 0 && !Allowed(_selectedNodes[0], tn))
                _selectedNodes.Clear();
            _selectedNodes.Add(tn);
        }

        private void SelectRange(TreeNode from, TreeNode to)
        {
            List<TreeNode> visible = new List<TreeNode>();
            for (TreeNode n = Nodes.Count > 0 ? Nodes[0] : null; n != null; n = n.NextVisibleNode)
                visible.Add(n);
            int a = visible.IndexOf(from);
            int b = visible.IndexOf(to);
            if (a < 0 || b < 0) return;
            if (a > b)
            {
                int t = a;
                a = b;
                b = t;
            }
            _selectedNodes.Clear();
            _selectedNodes.Add(from);
            for (int i = a; i <= b; i++)
                if (visible[i] != from && Allowed(from, visible[i]))
                    _selectedNodes.Add(visible[i]);
        }

        private static TreeNode RootOf(TreeNode tn)
        {
            while (tn.Parent != null)
                tn = tn.Parent;
            return tn;
        }

        /// <summary>
        /// Whether node b may be selected together with node a.
        /// </summary>
        private bool Allowed(TreeNode a, TreeNode b)
        {
            switch (_selectionMode)
            {
                case TreeViewSelectionMode.SingleSelect:
                    return a == b;
                case TreeViewSelectionMode.MultiSelectSameRootBranch:
                    return RootOf(a) == RootOf(b);
                case TreeViewSelectionMode.MultiSelectSameLevel:
                    return a.Level == b.Level;
                case TreeViewSelectionMode.MultiSelectSameLevelAndRootBranch:
                    return a.Level == b.Level && RootOf(a) == RootOf(b);
                case TreeViewSelectionMode.MultiSelectSameParent:
                    return a.Parent == b.Parent;
                default:
                    return true;
            }
        }

        private void Highlight(TreeNode tn, bool on)
        {
            tn.BackColor = on ? _selectionBackColor : Color.Empty;
            tn.ForeColor = on ? SystemColors.HighlightText : Color.Empty;
        }

        /// <summary>
        /// The selected nodes in the order they were selected; adding and removing shows and
        /// clears the highlight.
        /// </summary>
        public class NodesCollection : IEnumerable<TreeNode>, IEnumerable
        {
            private readonly TreeView _owner;
            private readonly List<TreeNode> _nodes = new List<TreeNode>();

            internal NodesCollection(TreeView owner)
            {
                _owner = owner;
            }

            public int Count
            {
                get { return _nodes.Count; }
            }

            public TreeNode this[int index]
            {
                get { return _nodes[index]; }
            }

            public void Add(TreeNode tn)
            {
                if (tn == null || _nodes.Contains(tn)) return;
                _nodes.Add(tn);
                _owner.Highlight(tn, true);
            }

            public void Remove(TreeNode tn)
            {
                if (_nodes.Remove(tn))
                    _owner.Highlight(tn, false);
            }

            public bool Contains(TreeNode tn)
            {
                return _nodes.Contains(tn);
            }

            public void Clear()
            {
                foreach (TreeNode tn in _nodes)
                    _owner.Highlight(tn, false);
                _nodes.Clear();
            }

            public TreeNode[] ToArray()
            {
                return _nodes.ToArray();
            }

            public IEnumerator<TreeNode> GetEnumerator()
            {
                return _nodes.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return _nodes.GetEnumerator();
            }
        }
    }
}
