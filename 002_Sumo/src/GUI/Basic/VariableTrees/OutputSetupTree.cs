/*
 * Browses and searches a plant's output-variable hierarchy and lets the user drag variables out of
 * it. Four views share one docked area and only one is visible at a time: a breadcrumb panel with
 * a child list, a filtered tree, the complete raw tree and a filtered raw tree. FillInfo must be
 * called first; it stores the display trees and builds the full raw tree. Typing in the search box
 * runs a background filter that sets each DisplayTreeNode's Alive flag and collects new top-level
 * roots, then rebuilds the target tree by marshalling every node insertion back to the UI thread.
 * Dragging leaf variables or whole tables starts a drag with VariableItemsArgs built from the
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using CodersLab.Windows.Controls;
using Sumo.Logic.Plants;
using Sumo.Support.Logging;
using Sumo.Support.Conversion;

using System.Drawing;
using System.Threading;
using System.Linq;
using Sumo.Engine;
using Sumo.GUI.Basic.Buttons;

namespace Sumo.GUI.Basic.VariableTrees
{
    class OutputSetupTree : UserControl
    {
        /// <summary>
        /// These four constants index _views, _trees, _DTNtoTN and _TNtoDTN alike, so one integer
        /// names a view and all of its bookkeeping. _currentView starts at 0, which is the
        /// breadcrumb panel.
        /// </summary>
        private const int _FullView = 0;
        private const int _SearchTree = 1;
        private const int _FullRawTree = 2;
        private const int _SearchRawTree = 3;
        private const int _NumTrees = 4;
        
        private Font _boldfonttv;

        /// <summary>
        /// The full and search slots hold the same tree object, and so do the two raw slots,
        /// because filtering only flips Alive flags and never copies nodes.
        /// </summary>
        private DisplayParameterTree[] _trees = new DisplayParameterTree[_NumTrees];
        /// <summary>
        /// Maps each display node to the TreeNode built for it in that view.
        /// FillTreeNodeWithDisplay keeps this map and _TNtoDTN inverse to each other, so every
        /// display node has at most one TreeNode per view.
        /// </summary>
        private Dictionary<DisplayTreeNode, TreeNode>[] _DTNtoTN = new Dictionary<DisplayTreeNode, TreeNode>[_NumTrees];
        private Dictionary<TreeNode, DisplayTreeNode>[] _TNtoDTN = new Dictionary<TreeNode, DisplayTreeNode>[_NumTrees];
        private WorkingTable _table;
        System.ComponentModel.IContainer components;
        private int _currentView;

        private Control[] _views = new Control[_NumTrees];

        TextBox tb_search;
        CodersLab.Windows.Controls.TreeView tv_search;
        ComboBox cb_search;
        CodersLab.Windows.Controls.TreeView tv_fullraw;
        CodersLab.Windows.Controls.TreeView tv_searchraw;
        ProgressBar pb;
        Panel pn_full;
        ListBox lb_entries;
        ExplorerLikeTreePosition pn_buttons;
        SolidBrush _br = new SolidBrush(Color.Black);
        Button bt_symbol;
        private TableLayoutPanel pn_top;

        /// <summary>
        /// Node whose children currently fill lb_entries. Navigation, owner drawing and dragging in
        /// the list all index into its Children list.
        /// </summary>
        private DisplayTreeNode _fullselected;

        /// <summary>
        /// Set by the UI thread when new text arrives while a filter is still running. Every
        /// recursive filter and build step checks it and returns early. thread_Filter clears it
        /// again at the start of each run.
        /// </summary>
        private bool _tf_canceled = false;
        private Thread _tf_thread = null;
        /// <summary>
        /// Set while a thread is waiting for the running filter to finish before it starts another
        /// one. Only one waiter is created, so repeated typing just overwrites _tf_filterfor and
        /// _tf_lookfor, and the waiter picks up the latest values.
        /// </summary>
        private Thread _tf_restarter = null;
        private readonly object _tf_lock = new object();
        private string _tf_filterfor = "";
        private TreeSearch _tf_lookfor = TreeSearch.Variable;
        /// <summary>
        /// Display nodes that become top-level entries of the rebuilt search tree. The filter fills
        /// this list, and thread_UpdateTree reads it afterwards on the same thread.
        /// </summary>
        private List<DisplayTreeNode> _tf_newroots = new List<DisplayTreeNode>();

        public OutputSetupTree()
        {
            InitializeComponent();
            this._boldfonttv = new Font(this.Font, FontStyle.Bold);
            LanguageSupport.Instance().LanguageChanged += OutputSetupTree_LanguageChanged;

            // Index 1 is the second entry in the enum order used by
            // OutputSetupTree_LanguageChanged. The index is cast straight to TreeSearch elsewhere,
            // so combo items must stay in that order.
            cb_search.SelectedIndex = 1;

            _views[_FullView] = pn_full;
            _views[_SearchTree] = tv_search;
            _views[_FullRawTree] = tv_fullraw;
            _views[_SearchRawTree] = tv_searchraw;

            // Every view is docked to fill the same area and hidden. Only the current one is shown
            // afterwards, so switching views is just a Hide/Show pair.
            for (int i = 0; i < _NumTrees; i++)
            {
                _DTNtoTN[i] = new Dictionary<DisplayTreeNode, TreeNode>();
                _TNtoDTN[i] = new Dictionary<TreeNode, DisplayTreeNode>();   
                _views[i].Dock = DockStyle.Fill;
                _views[i].Hide();
            }
            _views[_currentView].Show();

            // The marquee bar occupies the same area as the trees, so it stands in for the hidden
            // tree while a search rebuild runs.
            pb.Dock = DockStyle.Fill;
            pb.Hide();

            lb_entries.AllowDrop = true;

            HoverFocusHelper.RegisterControl(pn_full, null);
            HoverFocusHelper.RegisterControl(tv_search, null);
            HoverFocusHelper.RegisterControl(tv_fullraw, null);
            HoverFocusHelper.RegisterControl(tv_searchraw, null);
            HoverFocusHelper.RegisterBreaker(tb_search);

            #region SizeFix
            // Centres the text box vertically against the combo box. For example, with a combo
            // height of 24 and margins of 4 and 4, h is 32; a text box of height 22 then gets top
            // and bottom margins of (32-22)/2 = 5.
            int h = cb_search.Height + cb_search.Margin.Top + cb_search.Margin.Bottom;
            tb_search.Margin = new Padding(tb_search.Margin.Left, (h - tb_search.Height) / 2, tb_search.Margin.Right, (h - tb_search.Height) / 2);
            pn_top.Height = h + pn_top.Padding.Top + pn_top.Padding.Bottom;
            bt_symbol.Height = cb_search.Height + 1;

            #endregion
        }

        /// <summary>
        /// Rebuilds the combo entries from translated labels in enum order from ProcUnit to Raw,
        /// then restores the previous index. Restoring the index raises SelectedIndexChanged, which
        /// reruns the search with the new labels in place.
        /// </summary>
        void OutputSetupTree_LanguageChanged(object sender, EventArgs e)
        {
            int si = cb_search.SelectedIndex;
            cb_search.Items.Clear();

            int max = 20;

            for (TreeSearch t = TreeSearch.ProcUnit; t <= TreeSearch.Raw; t++)
            {
                string text = LanguageSupport.Instance().Translate("@TR_OUTPUTSETUPTREE_SEARCH_" + t.ToString().ToUpperInvariant());
                cb_search.Items.Add(text);
                int w = TextRenderer.MeasureText(text, cb_search.Font).Width;
                if (w > max)
                    max = w;
            }
            cb_search.SelectedIndex = si;
        }

        #region Switch TreeView

        /// <summary>
        /// Selecting the full view again only repaints it. Selecting the same view again, or an
        /// index outside 0..3, does nothing. Otherwise the old view is hidden and the new one
        /// shown.
        /// </summary>
        private void SwitchToView(int newView)
        {
            if (_currentView == _FullView && newView == _FullView)
            {
                this.Refresh();
                return;
            }

            if (newView == _currentView) return;

            if (newView < 0 || newView >= 4) return;
            _views[_currentView].Hide();

            _currentView = newView;

            _views[_currentView].Show();
        }

        #endregion

        #region TreeView Synchronization Helpers
        
        /// <summary>
        /// Each helper in this region re-enters itself through a synchronous Invoke when called
        /// from a filter thread, then yields its time slice. Control state is therefore only ever
        /// changed on the UI thread.
        /// </summary>
        private void tv_BeginUpdate(System.Windows.Forms.TreeView tv)
        {
            if (tv.InvokeRequired)
            {
                tv.Invoke(new MethodInvoker(delegate
                {
                    tv_BeginUpdate(tv);
                }));
                Thread.Sleep(0);
                return;
            }
            // The tree is hidden and the progress bar shown for the whole rebuild, so partial
            // results are never visible.
            pb.Show();
            tv.Hide();
            tv.BeginUpdate();
        }

        private void tv_EndUpdate(System.Windows.Forms.TreeView tv)
        {
            if (tv.InvokeRequired)
            {
                tv.Invoke(new MethodInvoker(delegate
                {
                    tv_EndUpdate(tv);
                }));
                Thread.Sleep(0);
                return;
            }
            tv.EndUpdate();
            // If the run was canceled, the tree stays hidden and the progress bar stays up,
            // because the restarter is about to launch another run that will show the tree when it
            // finishes.
            if (!_tf_canceled)
            {
                pb.Hide();
                tv.Show();
            }
        }

        private void tv_Nodes_Add(System.Windows.Forms.TreeView tv, TreeNode tn, bool expandtoo)
        {
            if (tv.InvokeRequired)
            {
                tv.Invoke(new MethodInvoker(delegate
                {
                    tv_Nodes_Add(tv, tn, expandtoo);
                }));
                Thread.Sleep(0);
                return;
            }

            tv.Nodes.Add(tn);
            if (expandtoo)
                tn.Expand();
            else
                tn.Collapse(true);
        }

        /// <summary>
        /// Marshals through tv_search only to reach the UI thread. The parent node may belong to
        /// either search tree.
        /// </summary>
        private void tn_Nodes_Add(TreeNode parent, TreeNode tn, bool expandtoo)
        {
            if (tv_search.InvokeRequired)
            {
                tv_search.Invoke(new MethodInvoker(delegate
                {
                    tn_Nodes_Add(parent, tn, expandtoo);
                }));
                Thread.Sleep(0);
                return;
            }

            parent.Nodes.Add(tn);
            if (expandtoo)
                tn.Expand();
            else
                tn.Collapse(true);
        }

        private void tv_Nodes_Clear(System.Windows.Forms.TreeView tv)
        {
            // An empty tree returns before any cross-thread check, which saves one Invoke round
            // trip per rebuild.
            if (tv.Nodes.Count == 0) return;
            if (tv.InvokeRequired)
            {
                tv.Invoke(new MethodInvoker(delegate
                {
                    tv_Nodes_Clear(tv);
                }));
                Thread.Sleep(0);
                return;
            }
            tv.Nodes.Clear();
        }

        #endregion

        #region DisplayTree To TreeNode

        /// <summary>
        /// Builds TreeNodes for the Alive children of dtn, depth-first. Each child's subtree is
        /// completed before the child is attached to tn. Dead children are skipped together with
        /// their whole subtree. Nodes are expanded except in ProcUnit mode, where matches arrive
        /// collapsed.
        /// </summary>
        private void thread_UpdateTree_Rec(int searchtree, TreeNode tn, DisplayTreeNode dtn)
        {
            if (_tf_canceled)  return; 
            for (int i = 0; i < dtn.Children.Count; i++)
            {
                DisplayTreeNode disNode = dtn.Children[i];
                
                if (disNode.Alive == false) continue;

                TreeNode newNode = new TreeNode();
                FillTreeNodeWithDisplay(newNode, disNode, searchtree);

                thread_UpdateTree_Rec(searchtree, newNode, disNode);

                tn_Nodes_Add(tn, newNode, _tf_lookfor != TreeSearch.ProcUnit);
            }
        }

        /// <summary>
        /// The local variable shadows the tv_search field, so this method works on whichever search
        /// tree the index selects.
        /// </summary>
        private void thread_UpdateTree(int searchTree)
        {
            System.Windows.Forms.TreeView tv_search = _views[searchTree] as System.Windows.Forms.TreeView;

            tv_BeginUpdate(tv_search);

            tv_Nodes_Clear(tv_search);
            foreach (DisplayTreeNode root in _tf_newroots)
            {
                // A cancel between roots clears the partial result, so a stale half-built tree is
                // never left behind.
                if (_tf_canceled)
                {
                    tv_Nodes_Clear(tv_search);
                    tv_EndUpdate(tv_search);
                    return; 
                }
                
                TreeNode tn = new TreeNode();
                FillTreeNodeWithDisplay(tn, root, searchTree);

                thread_UpdateTree_Rec(searchTree, tn, root);

                tv_Nodes_Add(tv_search, tn, _tf_lookfor != TreeSearch.ProcUnit);
            }
            
            tv_EndUpdate(tv_search);
        }

        #endregion

        #region Regular Expression Filtering 

        /// <summary>
        /// Decides Alive bottom-up. A variable lives if its formatted name contains the filter
        /// text, ignoring case. A ProcUnit is dropped when units are selected in the plant view and
        /// it is not one of them. ProcUnit and Pipe nodes live if any child lives. Any other node
        /// lives only if a child lives and flag b is false. A dead node that still has living
        /// children promotes those children into _tf_newroots.
        /// </summary>
        private void thread_Filter_Variables_Rec(DisplayTreeNode node)
        {
            if (_tf_canceled)
            {
                return;
            }
            if (node.Category == DisplayNodeType.Variable)
            {
                node.Alive = node.FormattedName.ToLowerInvariant().Contains(_tf_filterfor.ToLowerInvariant());
                return;
            }

            bool a = false;
            bool b = false;

            // there is no safety this node even matches the filtered Unit
            if (node.Category == DisplayNodeType.ProcUnit)
            {
                ProcUnit proc = (node.Tag as ProcUnit);
                WorkingTable t = proc.Parent;
                if ((t.Project.Environment.DrawingBoard.PlantView.SelectedUnits.Any())
                    && !(t.Project.Environment.DrawingBoard.PlantView.SelectedUnits.Contains(proc))
                    )
                {
                    node.Alive = false;
                    return;
                }
            }

            if (node.Category == DisplayNodeType.ProcUnit)
            {
                ProcUnit proc = (node.Tag as ProcUnit);
                WorkingTable t = proc.Parent;
                if ((t.Project.Environment.DrawingBoard.PlantView.SelectedUnits.Any())
                    && !(t.Project.Environment.DrawingBoard.PlantView.SelectedUnits.Contains(proc))
                    )
                {
                    node.Alive = false;
                    return;
                }
            }

            foreach (DisplayTreeNode dtn in node.Children)
            {
                thread_Filter_Variables_Rec(dtn);
                a |= dtn.Alive;

                // b becomes true when any child is a ProcUnit, or when this node is of category
                // Max or Pipe and has at least one child. Grouping nodes above process units are
                // thereby hidden, and their matching units surface as roots.
                b |= (dtn.Category == DisplayNodeType.ProcUnit) || (node.Category == DisplayNodeType.Max) || (node.Category == DisplayNodeType.Pipe);
            }

            if (_tf_canceled)
            {
                return;
            }

            if (node.Category == DisplayNodeType.ProcUnit || node.Category == DisplayNodeType.Pipe)
                node.Alive = a;
            else node.Alive = a && !b;

            // Children are promoted after the recursion into them has finished. Deeper promoted
            // nodes therefore enter _tf_newroots before shallower ones, and that is the order the
            // roots appear in the tree.
            if (node.Alive == false && a)
            {
                foreach (DisplayTreeNode dtn in node.Children)
                {
                    if (dtn.Alive)
                        _tf_newroots.Add(dtn);
                }
            }
        }

        /// <summary>
        /// Same Alive and promotion rules as thread_Filter_Variables_Rec, except that variables are
        /// matched on their Symbol instead of their formatted name.
        /// </summary>
        private void thread_Filter_Symbol_Rec(DisplayTreeNode node)
        {
            if (_tf_canceled) return;
            if (node.Category == DisplayNodeType.Variable)
            {
                node.Alive = node.Symbol.ToLowerInvariant().Contains(_tf_filterfor.ToLowerInvariant());
                return;
            }

            bool a = false;
            bool b = false;

            // there is no safety this node even matches the filtered Unit
            if (node.Category == DisplayNodeType.ProcUnit)
            {
                ProcUnit proc = (node.Tag as ProcUnit);
                WorkingTable t = proc.Parent;
                if ((t.Project.Environment.DrawingBoard.PlantView.SelectedUnits.Any())
                    && !(t.Project.Environment.DrawingBoard.PlantView.SelectedUnits.Contains(proc))
                    )
                {
                    node.Alive = false;
                    return;
                }
            }

            foreach (DisplayTreeNode dtn in node.Children)
            {
                thread_Filter_Symbol_Rec(dtn);
                a |= dtn.Alive;

                b |= (dtn.Category == DisplayNodeType.ProcUnit) || (node.Category == DisplayNodeType.Max) || (node.Category == DisplayNodeType.Pipe);
            }

            if (_tf_canceled)
            {
                return;
            }

            if (node.Category == DisplayNodeType.ProcUnit || node.Category == DisplayNodeType.Pipe)
                node.Alive = a;
            else node.Alive = a && !b;

            if (node.Alive == false && a)
            {
                foreach (DisplayTreeNode dtn in node.Children)
                {
                    if (dtn.Alive)
                        _tf_newroots.Add(dtn);
                }
            }
        }

        /// <summary>
        /// Marks a whole matched subtree as visible. The only exception is the search tree's root,
        /// which is never set Alive.
        /// </summary>
        private void thread_Filter_Full_Rec(DisplayTreeNode node)
        {
            if (_tf_canceled)
            {
                return;
            }

            node.Alive = (node != _trees[_SearchTree].Root);

            foreach (DisplayTreeNode dtn in node.Children)
                thread_Filter_Full_Rec(dtn);
        }

        /// <summary>
        /// Looks for ProcUnit, Pipe and Port nodes whose name contains the filter text. A match
        /// marks its entire subtree Alive and becomes a root, and nothing below it is searched
        /// further. MinorCategory and Table nodes end the descent. Nodes on the path are not given
        /// an Alive value here.
        /// </summary>
        private void thread_Filter_ProcUnit_Rec(DisplayTreeNode node)
        {
            if (_tf_canceled)
            {
                return;
            }

            if (node.Category == DisplayNodeType.MinorCategory || node.Category == DisplayNodeType.Table) return;
            else if (node.Category == DisplayNodeType.ProcUnit
                || node.Category == DisplayNodeType.Pipe || node.Category == DisplayNodeType.Port)
            {
                if (node.FormattedName.ToLowerInvariant().Contains(_tf_filterfor.ToLowerInvariant()))
                {
                    foreach (DisplayTreeNode dtn in node.Children)
                        thread_Filter_Full_Rec(dtn);

                    node.Alive = true;
                    _tf_newroots.Add(node);
                }
                else
                    foreach (DisplayTreeNode dtn in node.Children)
                        thread_Filter_ProcUnit_Rec(dtn);
            }
            else
            {
                foreach (DisplayTreeNode dtn in node.Children)
                    thread_Filter_ProcUnit_Rec(dtn);
            }
        }

        /// <summary>
        /// Body of every filter thread. It resets shared state, marks Alive flags according to the
        /// search mode, and then rebuilds the matching search view unless a newer search has
        /// cancelled this one. Raw mode filters the raw tree by names; every other mode filters the
        /// display tree.
        /// </summary>
        private void thread_Filter()
        {
            this._tf_newroots.Clear();
            this._tf_canceled = false;

            switch (_tf_lookfor)
            {
                case TreeSearch.ProcUnit:
                    thread_Filter_ProcUnit_Rec(_trees[_SearchTree].Root);
                    break;
                case TreeSearch.Symbol:
                    thread_Filter_Symbol_Rec(_trees[_SearchTree].Root);
                    break;
                case TreeSearch.Raw:
                    thread_Filter_Variables_Rec(_trees[_SearchRawTree].Root);
                    break;
                default:
                    thread_Filter_Variables_Rec(_trees[_SearchTree].Root);
                    break;
            }

            if (_tf_canceled)
            {
                return;
            }

            thread_UpdateTree((_tf_lookfor != TreeSearch.Raw) ? _SearchTree : _SearchRawTree);
        }

        #endregion

        #region DisplayNode to TreeNode

        /// <summary>
        /// Synchronously copies an entire display subtree into TreeNodes without looking at Alive.
        /// It is used for the unfiltered raw view.
        /// </summary>
        private void FillInfoRec(TreeNode tn, DisplayTreeNode node, int treenum)
        {
            
            foreach (DisplayTreeNode disNode in node.Children)
            {
                TreeNode newNode = new TreeNode();
                FillTreeNodeWithDisplay(newNode, disNode, treenum);
                FillInfoRec(newNode, disNode, treenum);
                tn.Nodes.Add(newNode);
            }
          
        }

        /// <summary>
        /// Always runs on the UI thread. It sets colour by category: red for units, pipes and
        /// ports, black for variables, blue otherwise. The label is the Symbol in Symbol mode;
        /// otherwise it is the formatted name, falling back to SumoName when that is blank or
        /// whitespace.
        /// </summary>
        private void FillTreeNodeWithDisplay(TreeNode tn, DisplayTreeNode node, int treenum)
        {
            if (tv_search.InvokeRequired)
            {
                tv_search.Invoke(new MethodInvoker(delegate
                    {
                        FillTreeNodeWithDisplay(tn, node, treenum);
                    }));
                return;
            }

            switch (node.Category)
            {
                case DisplayNodeType.ProcUnit:
                case DisplayNodeType.Pipe:
                case DisplayNodeType.Port:
                    tn.ForeColor = Color.Red;
                    break;
                case DisplayNodeType.Variable:
                    tn.ForeColor = Color.Black;
                    break;
                case DisplayNodeType.MinorCategory:
                case DisplayNodeType.Table:
                default:
                    tn.ForeColor = Color.Blue;
                    break;
            }
            if (_tf_lookfor == TreeSearch.Symbol && node.Category == DisplayNodeType.Variable)
                tn.Text = node.Symbol;
            else tn.Text = ((String.IsNullOrWhiteSpace(node.FormattedName)) ? node.SumoName : node.FormattedName);
            // Rebuilding a node replaces its TreeNode. The old reverse entry is removed first, so
            // _TNtoDTN never maps a discarded TreeNode.
            if (_DTNtoTN[treenum].ContainsKey(node))
                _TNtoDTN[treenum].Remove(_DTNtoTN[treenum][node]);
            _DTNtoTN[treenum][node] = tn;
            _TNtoDTN[treenum][tn] = node;

            tn.ToolTipText = node.SumoName;
        }

        /// <summary>
        /// Attaches list icons recursively. ProcUnits get a rendered miniature sized 20 pixels
        /// times the DPI ratio, tables and other groups get fixed icons, and variables get none.
        /// DrawNode relies on these images.
        /// </summary>
        public void CreateImageRec(DisplayTreeNode node)
        {
            switch (node.Category)
            {
                case DisplayNodeType.ProcUnit:
                    node.Image = new ProcUnitSmallImageWrapper(node.Tag as ProcUnit, (int)(20 * SumoSettings.GUISettings.DPIHandler.DPIRatio));
                    break;
                case DisplayNodeType.Table:
                    node.Image = new ImageWrapper(Properties.Resources.table2);
                    break;
                case DisplayNodeType.Variable:
                    break;
                default:
                    node.Image = new ImageWrapper(Properties.Resources.directory);
                    break;
            }

            foreach (DisplayTreeNode dtn in node.Children)
            {
                CreateImageRec(dtn);
            }
        }

        #endregion

        

        #region Interface

        /// <summary>
        /// Entry point for new data; callers on other threads are marshalled to the UI thread. Only
        /// the display tree gets icons. The full raw tree is built right away under _tf_lookfor =
        /// Raw, so its labels use names rather than symbols. Search trees are built later, when the
        /// user types.
        /// </summary>
        public void FillInfo(WorkingTable table, DisplayParameterTree tree, DisplayParameterTree raw)
        {
            if (pn_full.InvokeRequired)
            {
                pn_full.Invoke(new MethodInvoker(delegate
                {
                    FillInfo(table, tree, raw);
                }));
                return;
            }
            _tf_lookfor = TreeSearch.Variable;
            _trees[_FullView] = tree;
            _trees[_SearchTree] = tree;
            _trees[_FullRawTree] = raw;
            _trees[_SearchRawTree] = raw;
            _table = table;
            CreateImageRec(tree.Root);

            tv_fullraw.BeginUpdate();
            tv_fullraw.Nodes.Clear();

            _tf_lookfor = TreeSearch.Raw;
            TreeNode con = new TreeNode();
            FillTreeNodeWithDisplay(con, raw.Root, _FullRawTree);
            FillInfoRec(con, raw.Root, _FullRawTree);
            con.Collapse(false);
            tv_fullraw.Nodes.Add(con);
            
            tv_fullraw.EndUpdate();

            SwitchToView(_FullView);
            SelectItem(tree.Root, false);
        }

        /// <summary>
        /// Empties every tree and the child list and nulls _trees. With _trees nulled,
        /// tb_search_TextChanged ignores typing until FillInfo runs again.
        /// </summary>
        public void Clear()
        {
            if (tv_search.InvokeRequired)
            {
                tv_search.Invoke(new MethodInvoker(delegate
                {
                    Clear();
                }));
                return;
            }
            tv_search.Nodes.Clear();
            tv_fullraw.SelectedNodes.Clear();
            tv_fullraw.Nodes.Clear();
            tv_searchraw.SelectedNodes.Clear();
            tv_searchraw.Nodes.Clear();
            for (int i = 0; i < _NumTrees; i++)
                _trees[i] = null;
            pn_buttons.ApplyTreePosition(null);
            lb_entries.Items.Clear();
            if (this._table != null)
                this._table = null;
        }
        
        #endregion

        #region Controls Event Listener

        /// <summary>
        /// In the full view this makes sel the browsed node: it updates the breadcrumb and lists
        /// sel's children. In a tree view it selects only sel's TreeNode, re-adding it at top level
        /// if it is not attached to this tree, then expands it and scrolls to it. Nodes never built
        /// for the current view are ignored.
        /// </summary>
        private void SelectItem(DisplayTreeNode sel, bool focus = true)
        {
            if (_views[_currentView].InvokeRequired)
            {
                _views[_currentView].Invoke(new MethodInvoker(delegate
                {
                    SelectItem(sel);
                }));
                return;
            }
            if (_currentView == _FullView)
            {
                _fullselected = sel;
                pn_buttons.ApplyTreePosition(_fullselected);
                lb_entries.Items.Clear();
                foreach (DisplayTreeNode dtn in sel.Children)
                    lb_entries.Items.Add(dtn);
            }
            else
            {
                if (_DTNtoTN[_currentView].ContainsKey(sel))
                {
                    TreeNode tn = _DTNtoTN[_currentView][sel];
                    CodersLab.Windows.Controls.TreeView tv = _views[_currentView] as CodersLab.Windows.Controls.TreeView;

                    if(tn.TreeView != tv)
                    {
                        tv.Nodes.Add(tn);
                    }

                    tv.SelectedNodes.Clear();
                    tv.SelectedNodes.Add(tn);

                    if (tn.Parent != null)
                        tn.Parent.Expand();
                    tn.Expand();
                    tn.EnsureVisible();
                }
            }
            if (focus)
                this.Focus();
        }

        #endregion

        #region DragDrop Events

        /// <summary>
        /// Search views fall back to their full counterparts before jumping, so the target can
        /// always be found. If the full view is currently showing a table, the jump lands on a
        /// child table with the same formatted name under the target. For example, browsing another
        /// unit's table of the same name keeps the user on that table.
        /// </summary>
        public void OnQuickJump(object jumper)
        {
            if (_currentView == _SearchTree)
                SwitchToView(_FullView);
            else if (_currentView == _SearchRawTree)
                SwitchToView(_FullRawTree);
            if (_trees == null) return;
            if (_trees[_currentView] == null) return;
            if (_trees[_currentView].QuickJump == null) return;
            if (_trees[_currentView].QuickJump.ContainsKey(jumper))
            {
                DisplayTreeNode node = _trees[_currentView].QuickJump[jumper];
                if (_currentView == _FullView && _fullselected != null && _fullselected.Category == DisplayNodeType.Table)
                {
                    foreach (DisplayTreeNode dtn in node.Children)
                    {
                        if (dtn.Category == DisplayNodeType.Table && dtn.FormattedName == _fullselected.FormattedName)
                        {
                            node = dtn;
                            break;
                        }
                    }
                }
                SelectItem(node, false);
            }
        }

        /// <summary>
        /// Finds which view raised the event so the right reverse map is used. Only selected leaf
        /// nodes become VariableItems, and nodes for which Create returns null are left out. A drag
        /// starts only when at least one item was created.
        /// </summary>
        private void tv_MouseDown(object sender, MouseEventArgs e)
        {
            CodersLab.Windows.Controls.TreeView tv = (CodersLab.Windows.Controls.TreeView)sender;
            int id = _currentView;
            for (int i = 0; i < _NumTrees; i++)
            {
                if (_views[i] == tv)
                    id = i;
            }

            if (tv.SelectedNodes.Count > 0)
            {
                List<VariableItem> list = new List<VariableItem>();

                foreach (TreeNode tn in tv.SelectedNodes)
                {
                    if (tn.Nodes.Count == 0)
                    {
                        VariableItem it = VariableItem.Create(_table.Project.Engine, _table, _TNtoDTN[id][tn].SumoName, _TNtoDTN[id][tn].SumoName, _TNtoDTN[id][tn].Decimals);
                        if (it != null)
                            list.Add(it);
                    }
                }

                if (list.Count > 0)
                    this.DoDragDrop(new VariableItemsArgs(list), DragDropEffects.All);
            }
        }

        #endregion

        #region Search Structure

        /// <summary>
        /// Runs until it either starts a new filter thread or stops because the full view is
        /// showing. The lock matches tb_search_TextChanged, so a filter thread started there
        /// meanwhile is seen and waited for instead of running alongside a second one.
        /// </summary>
        private void thread_Restarter()
        {
            while (true)
            {
                Thread running = _tf_thread;
                if (running != null && running.IsAlive)
                {
                    running.Join();
                }

                lock (_tf_lock)
                {
                    // A run that the UI thread started meanwhile can still be canceled by later
                    // typing, so it is waited for as well.
                    if (_tf_thread != null && _tf_thread.IsAlive) continue;

                    // Cleared inside the lock, so a later TextChanged call knows it must create a
                    // new restarter if it cancels the thread started below.
                    _tf_restarter = null;

                    if (_currentView == _FullView) return;

                    _tf_thread = new Thread(thread_Filter);
                    _tf_thread.CurrentCulture =
                    _tf_thread.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;
                    _tf_thread.Start();
                    return;
                }
            }
        }

        #endregion

        #region Controls

        /// <summary>
        /// Empty text shows the matching unfiltered view and starts no thread. Otherwise the search
        /// view is shown and a filter runs. If one is already running, it is cancelled and a
        /// restarter queues the new text, which keeps at most one filter thread touching the shared
        /// _tf_ fields.
        /// </summary>
        private void tb_search_TextChanged(object sender, EventArgs e)
        {
            if (_trees[_SearchTree] == null) return;

            if ((TreeSearch)cb_search.SelectedIndex == TreeSearch.Raw)
            {
                if (tb_search.Text == "")
                {
                    SwitchToView(_FullRawTree);
                    return;
                }
                else SwitchToView(_SearchRawTree);
            }
            else
            {
                if (tb_search.Text == "")
                {
                    SwitchToView(_FullView);
                    return;
                }
                else SwitchToView(_SearchTree);
            }
            lock (_tf_lock)
            {
                if (_tf_thread != null && _tf_thread.IsAlive)
                {
                    _tf_canceled = true;
                    _tf_filterfor = tb_search.Text;
                    _tf_lookfor = (TreeSearch)cb_search.SelectedIndex;
                    if (_tf_restarter == null || !_tf_restarter.IsAlive)
                    {
                        _tf_restarter = new Thread(thread_Restarter);
                        _tf_restarter.CurrentCulture =
                        _tf_restarter.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;
                        _tf_restarter.Start();
                    }
                }
                else
                {
                    _tf_filterfor = tb_search.Text;
                    _tf_lookfor = (TreeSearch)cb_search.SelectedIndex;
                    _tf_thread = new Thread(thread_Filter);
                    _tf_thread.CurrentCulture =
                    _tf_thread.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;
                    _tf_thread.Start();
                }
            }
        }

        /// <summary>
        /// Changing the mode reruns the search with the current text, then returns keyboard focus
        /// to the visible view.
        /// </summary>
        private void cb_search_SelectedIndexChanged(object sender, EventArgs e)
        {
            tb_search_TextChanged(sender, e);
            if (_views != null
                && _currentView >= 0
                && _currentView < _views.Length
                && _views[_currentView] != null
                )
                _views[_currentView].Focus();
        }

        /// <summary>
        /// Reselecting the browsed node rebuilds the breadcrumb and the list for the new size. Any
        /// failure is logged and reported in a message box instead of being thrown.
        /// </summary>
        private void pn_buttons_Resize(object sender, EventArgs e)
        {
            try
            {
                if (this._fullselected != null)
                {
                    this.SelectItem(this._fullselected);
                }
            }
            catch (Exception ex)
            {
                SumoLogger.LogError(LogCategory.GUI_OPERATION, "Resize Error");
                SumoLogger.LogException(ex);
                SumoMessageBox.Show("Resize error occured. Please send the log to support@vendor.example (logs are found at View->Directories->Logs)");
            }
        }

        /// <summary>
        /// Refreshes the browsed node and replaces the designer's combo labels with translated
        /// ones.
        /// </summary>
        private void OutputSetupTree_Load(object sender, EventArgs e)
        {
            //FIX for DPI
            this.pn_buttons_Resize(sender, e);
            this.OutputSetupTree_LanguageChanged(this, EventArgs.Empty);
        }

        private void bt_parent_Click(object sender, EventArgs e)
        {
            if (_fullselected != null && _fullselected.Parent != null)
            {
                SelectItem(_fullselected.Parent);
            }
        }        

        /// <summary>
        /// Clicking a non-variable entry drills into it; variables are left for dragging. The index
        /// is checked against Children because list items and children are kept in the same order.
        /// </summary>
        private void lb_entries_MouseUp(object sender, MouseEventArgs e)
        {
            if (_fullselected != null && lb_entries.SelectedIndex >= 0 && lb_entries.SelectedIndex < _fullselected.Children.Count
                && _fullselected.Children[lb_entries.SelectedIndex].Category != DisplayNodeType.Variable)
            {
                SelectItem(_fullselected.Children[lb_entries.SelectedIndex]);
            }
        }

        private void lb_entries_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (_fullselected == null || e.Index < 0 || e.Index >= _fullselected.Children.Count)
            {
                return;
            }

            DisplayTreeNode dtn = _fullselected.Children[e.Index];

            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            e.DrawBackground();
            DrawNode(e.Graphics, dtn, e.Bounds);
        }

        /// <summary>
        /// Label choice follows the combo mode, as in the trees. When an icon is present, the text
        /// is shifted right by the text's line height plus 5 pixels, and both are centred
        /// vertically in the row.
        /// </summary>
        private void DrawNode(Graphics gr, DisplayTreeNode node, Rectangle bounds)
        {
            string text = "";
            TreeSearch search = (TreeSearch)cb_search.SelectedIndex;
            if (search == TreeSearch.Symbol && node.Category == DisplayNodeType.Variable)
            {
                text = node.Symbol;
            }
            else
            {
                text = node.FormattedName;
            }

            SizeF length = gr.MeasureString(text, this.Font);


            
            if(node.Image != null)
            {
                node.Image.DrawImage(gr, bounds.Left, bounds.Top + bounds.Height / 2 - node.Image.Height / 2);
                gr.DrawString(text, this.Font, _br, bounds.Left + length.Height + 5, bounds.Top + bounds.Height / 2 - length.Height / 2);
            }
            else
            {
                gr.DrawString(text, this.Font, _br, bounds.Left + 5, bounds.Top + bounds.Height / 2 - length.Height / 2);
            }
        }

        /// <summary>
        /// Paints a unit so that its longer side fills ItemSize, keeping the aspect ratio, with
        /// rotation temporarily set to zero. For Width 40, Height 20 and ItemSize 16, ns = 16*20/40
        /// = 8, so it is drawn 16 by 8 centred at x+8, y+8. SpecAngles is restored afterwards.
        /// </summary>
        private void DrawProcessUnit(Graphics gr, ProcUnit pu, float x, float y, float ItemSize)
        {
            if (pu == null) return;
            float sa = pu.SpecAngles;
            pu.SpecAngles = 0;
            if (pu.Width >= pu.Height)
            {
                float ns = ItemSize * pu.Height / pu.Width;
                pu.PaintRec(gr, x + ItemSize / 2, y + ItemSize / 2, ItemSize, ns, 0, false, true, 1);
            }
            else
            {
                float ns = ItemSize * pu.Width / pu.Height;
                pu.PaintRec(gr, x + ItemSize / 2, y + ItemSize / 2, ns, ItemSize, 0, false, true, 1);
            }
            pu.SpecAngles = sa;
        }

        /// <summary>
        /// Only variables and tables can start a drag from the child list.
        /// </summary>
        private bool DraggableNode(DisplayTreeNode node)
        {
            switch (node.Category)
            {
                case DisplayNodeType.Variable:
                case DisplayNodeType.Table:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Collects every variable at or below node, copying each one's Rule onto the created item.
        /// Tables therefore drag all the variables they contain.
        /// </summary>
        private void CreateVariables_Rec(DisplayTreeNode node, List<VariableItem> lst)
        {
            if (node.Category == DisplayNodeType.Variable)
            {
                VariableItem vi = VariableItem.Create(_table.Project.Engine, _table, node.SumoName, node.SumoName, node.Decimals);
                if (vi != null)
                {
                    vi.Rule = node.Rule;
                    lst.Add(vi);
                }
            }
            else
            {
                foreach (DisplayTreeNode dtn in node.Children)
                {
                    CreateVariables_Rec(dtn, lst);
                }
            }
        }

        /// <summary>
        /// DoDragDrop blocks until the drop ends. A table also sends its formatted name with the
        /// items, and a single variable sends null. Afterwards a dragged variable is deselected,
        /// while a table keeps its selection.
        /// </summary>
        private void lb_entries_MouseDown(object sender, MouseEventArgs e)
        {
            if (lb_entries.SelectedIndex < 0
                || _fullselected == null
                || _fullselected.Children.Count <= lb_entries.SelectedIndex
                || !DraggableNode(_fullselected.Children[lb_entries.SelectedIndex]))
            {
                return;
            }
            List<VariableItem> lst = new List<VariableItem>();

            DisplayTreeNode node = _fullselected.Children[lb_entries.SelectedIndex];

            CreateVariables_Rec(node, lst);

            if (lst.Count > 0)
            {
                var pfn = node.Category != DisplayNodeType.Variable ? node.FormattedName : null;
                this.DoDragDrop(new VariableItemsArgs(lst, pfn), DragDropEffects.All);
            }

            if (lb_entries.SelectedIndex != -1 && _fullselected.Children[lb_entries.SelectedIndex].Category == DisplayNodeType.Variable)
            {
                lb_entries.SelectedIndex = -1;
            }
        }

        #endregion

        private void pn_buttons_NodeSelected(object sender, TreePosEventArgs e)
        {
            DisplayTreeNode st2 = e.TreePosition as DisplayTreeNode;
            if (st2 == null) return;

            SelectItem(st2);
        }

        /// <summary>
        /// A drop back onto the list inside the selected row's rectangle acts as a click on that
        /// row and opens it. A drop anywhere else clears the selection.
        /// </summary>
        private void lb_entries_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(VariableItemsArgs)))
            {
                Rectangle rec = lb_entries.GetItemRectangle(lb_entries.SelectedIndex);
                Point clpnt = lb_entries.PointToClient(new Point(e.X, e.Y));
                if (rec.Top <= clpnt.Y && rec.Bottom >= clpnt.Y)
                {
                    lb_entries_MouseUp(sender, new MouseEventArgs(MouseButtons.Left, 1, e.X, e.Y, 0));
                }
                else lb_entries.SelectedIndex = -1;
            }
        }

        private void lb_entries_DragEnter(object sender, DragEventArgs e)
        {
            // The list accepts its own drags only while a row is selected, so lb_entries_DragDrop
            // always has a valid row rectangle.
            e.Effect = (lb_entries.SelectedIndex >= 0 && e.Data.GetDataPresent(typeof(VariableItemsArgs))) ? DragDropEffects.All : DragDropEffects.None;
        }

        private void lb_entries_DragLeave(object sender, EventArgs e)
        {
            lb_entries.SelectedIndex = -1;
        }

        /// <summary>
        /// The chosen symbol is appended to the search text, which raises TextChanged and starts a
        /// new search.
        /// </summary>
        private void bt_symbol_Click(object sender, EventArgs e)
        {
            InsertSymbolForm isf = new InsertSymbolForm();
            isf.InsertSymbol += isf_InsertSymbol;
            isf.ShowDialog();
        }

        private void isf_InsertSymbol(object sender, StringEventArgs e)
        {
            tb_search.Text += e.Message;
        }

        public void DPIChanged(object sender, DPIChangedEventArgs e)
        {
            // Scales the owner-drawn row height; for example, a DPIScale of 1.5 gives rows 30
            // pixels high.
            this.lb_entries.ItemHeight = (int)(20 * Constants.DPI.DPIScale);
        }

        #region Disposable

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer-created components are released only on explicit disposal, before the base
            // control cleans up.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tb_search = new System.Windows.Forms.TextBox();
            this.bt_symbol = new System.Windows.Forms.Button();
            this.cb_search = new System.Windows.Forms.ComboBox();
            this.pb = new System.Windows.Forms.ProgressBar();
            this.pn_full = new System.Windows.Forms.Panel();
            this.lb_entries = new System.Windows.Forms.ListBox();
            this.pn_buttons = new Sumo.GUI.Basic.Buttons.ExplorerLikeTreePosition();
            this.pn_top = new System.Windows.Forms.TableLayoutPanel();
            this.tv_searchraw = new CodersLab.Windows.Controls.TreeView();
            this.tv_fullraw = new CodersLab.Windows.Controls.TreeView();
            this.tv_search = new CodersLab.Windows.Controls.TreeView();
            this.pn_full.SuspendLayout();
            this.pn_top.SuspendLayout();
            this.SuspendLayout();
            // 
            // tb_search
            // 
            this.tb_search.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tb_search.Location = new System.Drawing.Point(4, 4);
            this.tb_search.Margin = new System.Windows.Forms.Padding(4);
            this.tb_search.Name = "tb_search";
            this.tb_search.Size = new System.Drawing.Size(288, 22);
            this.tb_search.TabIndex = 0;
            this.tb_search.TextChanged += new System.EventHandler(this.tb_search_TextChanged);
            // 
            // bt_symbol
            // 
            this.bt_symbol.Dock = System.Windows.Forms.DockStyle.Top;
            this.bt_symbol.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.bt_symbol.Location = new System.Drawing.Point(300, 3);
            this.bt_symbol.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.bt_symbol.Name = "bt_symbol";
            this.bt_symbol.Size = new System.Drawing.Size(69, 29);
            this.bt_symbol.TabIndex = 2;
            this.bt_symbol.Text = "Ω";
            this.bt_symbol.UseVisualStyleBackColor = true;
            this.bt_symbol.Click += new System.EventHandler(this.bt_symbol_Click);
            // 
            // cb_search
            // 
            this.cb_search.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cb_search.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_search.FormattingEnabled = true;
            this.cb_search.Items.AddRange(new object[] {
            "Process Units",
            "Variables",
            "Symbols"});
            this.cb_search.Location = new System.Drawing.Point(377, 4);
            this.cb_search.Margin = new System.Windows.Forms.Padding(4);
            this.cb_search.Name = "cb_search";
            this.cb_search.Size = new System.Drawing.Size(171, 24);
            this.cb_search.TabIndex = 1;
            this.cb_search.SelectedIndexChanged += new System.EventHandler(this.cb_search_SelectedIndexChanged);
            // 
            // pb
            // 
            this.pb.Location = new System.Drawing.Point(247, 69);
            this.pb.Margin = new System.Windows.Forms.Padding(4);
            this.pb.Name = "pb";
            this.pb.Size = new System.Drawing.Size(133, 28);
            this.pb.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.pb.TabIndex = 6;
            // 
            // pn_full
            // 
            this.pn_full.Controls.Add(this.lb_entries);
            this.pn_full.Controls.Add(this.pn_buttons);
            this.pn_full.Location = new System.Drawing.Point(285, 256);
            this.pn_full.Margin = new System.Windows.Forms.Padding(4);
            this.pn_full.Name = "pn_full";
            this.pn_full.Size = new System.Drawing.Size(267, 123);
            this.pn_full.TabIndex = 7;
            // 
            // lb_entries
            // 
            this.lb_entries.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lb_entries.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lb_entries.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.lb_entries.FormattingEnabled = true;
            this.lb_entries.ItemHeight = 20;
            this.lb_entries.Location = new System.Drawing.Point(0, 37);
            this.lb_entries.Margin = new System.Windows.Forms.Padding(4);
            this.lb_entries.Name = "lb_entries";
            this.lb_entries.Size = new System.Drawing.Size(267, 86);
            this.lb_entries.TabIndex = 1;
            this.lb_entries.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.lb_entries_DrawItem);
            this.lb_entries.DragDrop += new System.Windows.Forms.DragEventHandler(this.lb_entries_DragDrop);
            this.lb_entries.DragEnter += new System.Windows.Forms.DragEventHandler(this.lb_entries_DragEnter);
            this.lb_entries.DragLeave += new System.EventHandler(this.lb_entries_DragLeave);
            this.lb_entries.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lb_entries_MouseDown);
            this.lb_entries.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lb_entries_MouseUp);
            // 
            // pn_buttons
            // 
            this.pn_buttons.Dock = System.Windows.Forms.DockStyle.Top;
            this.pn_buttons.Location = new System.Drawing.Point(0, 0);
            this.pn_buttons.Margin = new System.Windows.Forms.Padding(5);
            this.pn_buttons.Name = "pn_buttons";
            this.pn_buttons.Size = new System.Drawing.Size(267, 37);
            this.pn_buttons.TabIndex = 2;
            this.pn_buttons.NodeSelected += new System.EventHandler<Sumo.GUI.Basic.Buttons.TreePosEventArgs>(this.pn_buttons_NodeSelected);
            // 
            // pn_top
            // 
            this.pn_top.ColumnCount = 3;
            this.pn_top.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 53.76344F));
            this.pn_top.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 13.97849F));
            this.pn_top.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 32.25806F));
            this.pn_top.Controls.Add(this.cb_search, 2, 0);
            this.pn_top.Controls.Add(this.tb_search, 0, 0);
            this.pn_top.Controls.Add(this.bt_symbol, 1, 0);
            this.pn_top.Dock = System.Windows.Forms.DockStyle.Top;
            this.pn_top.Location = new System.Drawing.Point(0, 0);
            this.pn_top.Name = "pn_top";
            this.pn_top.RowCount = 1;
            this.pn_top.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pn_top.Size = new System.Drawing.Size(552, 35);
            this.pn_top.TabIndex = 8;
            // 
            // tv_searchraw
            // 
            this.tv_searchraw.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tv_searchraw.Location = new System.Drawing.Point(209, 159);
            this.tv_searchraw.Margin = new System.Windows.Forms.Padding(4);
            this.tv_searchraw.Name = "tv_searchraw";
            this.tv_searchraw.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            this.tv_searchraw.SelectionMode = CodersLab.Windows.Controls.TreeViewSelectionMode.MultiSelect;
            this.tv_searchraw.ShowLines = false;
            this.tv_searchraw.ShowNodeToolTips = true;
            this.tv_searchraw.ShowPlusMinus = false;
            this.tv_searchraw.ShowRootLines = false;
            this.tv_searchraw.Size = new System.Drawing.Size(91, 84);
            this.tv_searchraw.TabIndex = 5;
            this.tv_searchraw.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tv_MouseDown);
            // 
            // tv_fullraw
            // 
            this.tv_fullraw.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tv_fullraw.Location = new System.Drawing.Point(21, 159);
            this.tv_fullraw.Margin = new System.Windows.Forms.Padding(4);
            this.tv_fullraw.Name = "tv_fullraw";
            this.tv_fullraw.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            this.tv_fullraw.SelectionMode = CodersLab.Windows.Controls.TreeViewSelectionMode.MultiSelect;
            this.tv_fullraw.ShowLines = false;
            this.tv_fullraw.ShowPlusMinus = false;
            this.tv_fullraw.ShowRootLines = false;
            this.tv_fullraw.Size = new System.Drawing.Size(91, 84);
            this.tv_fullraw.TabIndex = 4;
            this.tv_fullraw.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tv_MouseDown);
            // 
            // tv_search
            // 
            this.tv_search.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tv_search.Location = new System.Drawing.Point(90, 316);
            this.tv_search.Margin = new System.Windows.Forms.Padding(4);
            this.tv_search.Name = "tv_search";
            this.tv_search.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            this.tv_search.SelectionMode = CodersLab.Windows.Controls.TreeViewSelectionMode.MultiSelect;
            this.tv_search.ShowLines = false;
            this.tv_search.ShowPlusMinus = false;
            this.tv_search.ShowRootLines = false;
            this.tv_search.Size = new System.Drawing.Size(91, 84);
            this.tv_search.TabIndex = 2;
            this.tv_search.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tv_MouseDown);
            // 
            // OutputSetupTree
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pn_full);
            this.Controls.Add(this.tv_searchraw);
            this.Controls.Add(this.tv_fullraw);
            this.Controls.Add(this.tv_search);
            this.Controls.Add(this.pb);
            this.Controls.Add(this.pn_top);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "OutputSetupTree";
            this.Size = new System.Drawing.Size(552, 492);
            this.Load += new System.EventHandler(this.OutputSetupTree_Load);
            this.pn_full.ResumeLayout(false);
            this.pn_top.ResumeLayout(false);
            this.pn_top.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion



        #endregion
    }
}
