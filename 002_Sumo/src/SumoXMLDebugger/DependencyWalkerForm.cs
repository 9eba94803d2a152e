/*
 * Shows chosen model variables as draggable circles in a picture box, with arrows to the other
 * shown variables they reach through dependency links. Picking a variable from the namespace tree
 * and the variable list adds a node. UpdateNodes then rebuilds every node's edges by a
 * breadth-first walk that only follows equations in checked sections of the block tree. A
 * Ctrl-click from one selected node to another runs TrackToMain, which writes the chain of
 * equations between them into the main form's grid. Both walks use each variable's Tag as a
 * visited mark, so they reset or renumber Tag before walking.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SumoXMLDebugger
{

	/// <summary>
	/// One drawn vertex: Pos is the circle's centre and DependsOn holds the nodes its arrows point
	/// to. The brush and pens are static, so every node shares them.
	/// </summary>
	class DependencyNode
	{
		static SolidBrush _br = new SolidBrush(Color.Black);
		static Pen _pn = new Pen(Color.Black);
		static Pen _edgepn = new Pen(Color.Black, 3);

		/// <summary>
		/// Shared by drawing, by hit testing in SelectNode and by the arrow shortening in Paint.
		/// </summary>
		public static int Radius = 10;
		public SumoVariable Variable;
		public int Tag;
		public Point Pos = new Point(0, 0);
		public List<DependencyNode> DependsOn = new List<DependencyNode>();

		public DependencyNode()
		{
			// Puts the arrowhead on the shared edge pen, so each edge ends in an arrow at the node
			// it points to.
			_edgepn.EndCap = LineCap.ArrowAnchor;
		}

		public void Paint(Graphics gr)
		{
			// The single brush is recoloured before each use: light blue for the fill, then black
			// for the label.
			_br.Color = Color.LightBlue;
			gr.FillEllipse(_br, Pos.X - Radius, Pos.Y - Radius, 2 * Radius, 2 * Radius);
			gr.DrawEllipse(_pn, Pos.X - Radius, Pos.Y - Radius, 2 * Radius, 2 * Radius);

			_br.Color = Color.Black;
			gr.DrawString(Variable.FullName, SystemFonts.DefaultFont, _br, Pos);
			foreach (DependencyNode node in DependsOn)
			{
				if (node != this)
				{
					Point from = Pos;
					Point to = node.Pos;
					// Both ends move Radius toward each other, so the line runs rim to rim and the
					// arrow tip touches the target's circle.
					MoveCloser(ref from, to, Radius);
					MoveCloser(ref to, from, Radius);
					gr.DrawLine(_edgepn, from, to);
				}
				else
				{
					// A dependency on itself is drawn as a small loop circle above and to the
					// right of the centre.
					gr.DrawEllipse(_edgepn, Pos.X, Pos.Y - 2 * Radius, 2 * Radius, 2 * Radius);
				}
			}
		}

		/// <summary>
		/// Moves thispoint howmuch pixels along the line to tothisone by interpolating with weight
		/// howmuch/distance. Example: (0,0) toward (30,40) with 10 gives distance 50 and weight
		/// 0.2, so (6,8). A distance below howmuch is raised to it, so the point lands on tthisone
		/// rather than overshooting, and a zero distance does not divide by zero.
		/// </summary>
		private static void MoveCloser(ref Point thispoint, Point tothisone, int howmuch)
		{
			double thisdist = Math.Sqrt((tothisone.X - thispoint.X) * (tothisone.X - thispoint.X) + (tothisone.Y - thispoint.Y) * (tothisone.Y - thispoint.Y));
			if (thisdist < howmuch)
				thisdist = howmuch;
			thispoint.X = (int)(thispoint.X * (thisdist - howmuch) / thisdist + howmuch / thisdist * tothisone.X);
			thispoint.Y = (int)(thispoint.Y * (thisdist - howmuch) / thisdist + howmuch / thisdist * tothisone.Y);
		}
	}

	partial class DependencyWalkerForm : Form
	{
		/// <summary>
		/// Red ring drawn over the selected node.
		/// </summary>
		static Pen _pn = new Pen(Color.Red, 3);

		public XmlDebuggerForm MainForm { get; set; }

		/// <summary>
		/// Maps each section to its tree node, so the walks can test whether that section is
		/// checked.
		/// </summary>
		private Dictionary<SumoSection, TreeNode> _sections = new Dictionary<SumoSection, TreeNode>();
		/// <summary>
		/// At most one node per variable; the key check when selecting makes picking a shown
		/// variable again do nothing.
		/// </summary>
		private Dictionary<SumoVariable, DependencyNode> _nodes = new Dictionary<SumoVariable, DependencyNode>();
		private SumoXML sumoxml;
		private DependencyNode _selected;
		/// <summary>
		/// True from a mouse down on a node until mouse up or leave.
		/// </summary>
		private bool _dragging;

		public DependencyWalkerForm()
		{
			InitializeComponent();

			vlc.VariableList.SelectedValueChanged += VariableList_SelectedValueChanged;
		}

		/// <summary>
		/// A newly chosen variable gets a node at the centre of the picture box, becomes the
		/// selection, and all edges are rebuilt.
		/// </summary>
		private void VariableList_SelectedValueChanged(object sender, EventArgs e)
		{
			if (vlc.VariableList.SelectedItem == null)
				return;

			SumoVariable sv = (SumoVariable)vlc.VariableList.SelectedItem;
			if (!_nodes.ContainsKey(sv))
			{
				_nodes[sv] = new DependencyNode();
				_nodes[sv].Variable = sv;
				_nodes[sv].Pos.X = pb.Width / 2;
				_nodes[sv].Pos.Y = pb.Height / 2;
				_selected = _nodes[sv];
				UpdateNodes();
			}
		}

		/// <summary>
		/// Breadth-first search from dependent's variable along Dependent links in checked
		/// sections. _dependencies keeps, for each reached variable, the link that first reached
		/// it, so the path can be followed back. The grid is left empty if the target is never
		/// reached.
		/// </summary>
		private void TrackToMain(DependencyNode dependent, DependencyNode dependson)
		{
			System.Windows.Forms.DataGridView dv = MainForm.dgv_code;
			// Adding and clearing leaves a detached row to use as a template; each filled row is
			// added, then cloned for the next.
			dv.Rows.Clear();
			dv.Rows.Add();
			System.Windows.Forms.DataGridViewRow dr = dv.Rows[0];
			dv.Rows.Clear();
			Dictionary<SumoVariable, SumoDependency> _dependencies = new Dictionary<SumoVariable, SumoDependency>();

			// Tag 0 means unvisited and 1 means queued.
			foreach (SumoVariable sv in sumoxml.Variables.Values)
				sv.Tag = 0;

			List<SumoVariable> queue = new List<SumoVariable>();
			queue.Add(dependent.Variable);
			dependent.Variable.Tag = 1;
			while (queue.Count > 0)
			{
				SumoVariable elem = queue[0];
				queue.RemoveAt(0);
				if (dependson.Variable == elem)
				{
					// Follows the recorded links from the target back to the start. The start
					// never gets an entry, so the loop stops there, and the rows run from the
					// target end to the start end.
					while (_dependencies.ContainsKey(elem))
					{
						SumoEquation eq = _dependencies[elem].Equation;
						dr.Cells[0].Value = eq.Section.Block.Name + "/" + eq.Section.Name;
						dr.Cells[1].Value = eq.LineInSection;
						dr.Cells[2].Value = eq.Text;
						dv.Rows.Add(dr);
						dr = (System.Windows.Forms.DataGridViewRow)dr.Clone();

						elem = _dependencies[elem].Dependent;
					}

					break;
				}

				foreach (SumoDependency sd in elem.Dependent)
				{
					if (_sections[sd.Equation.Section].Checked)
						if (sd.DependsOn.Tag == 0)
						{
							sd.DependsOn.Tag = 1;
							_dependencies[sd.DependsOn] = sd;
							queue.Add(sd.DependsOn);
						}
				}
			}
		}

		/// <summary>
		/// Each shown variable reached in a walk becomes an edge and is not walked past; other
		/// variables are expanded. Each node's walk uses its own tag value, and Tag &lt; tag counts
		/// as unseen, so walk 2 treats marks of 1 left by walk 1 as fresh without resetting.
		/// </summary>
		private void UpdateNodes()
		{
			List<SumoVariable> queue = new List<SumoVariable>();
			foreach (SumoVariable sv in sumoxml.Variables.Values)
				sv.Tag = 0;

			int tag = 1;
			foreach (DependencyNode node in _nodes.Values)
			{
				node.DependsOn.Clear();
				queue.Clear();
				// The start stays unseen in its own walk, so returning to it adds the self edge.
				node.Variable.Tag = tag - 1;

				foreach (SumoDependency sd in node.Variable.Dependent)
					if (_sections[sd.Equation.Section].Checked && sd.DependsOn.Tag < tag)
					{
						sd.DependsOn.Tag = tag;
						queue.Add(sd.DependsOn);
					}

				while (queue.Count > 0)
				{
					SumoVariable elem = queue[0];
					queue.RemoveAt(0);
					if (_nodes.ContainsKey(elem))
					{
						node.DependsOn.Add(_nodes[elem]);
					}
					else
					{

						foreach (SumoDependency sd in elem.Dependent)
							if (_sections[sd.Equation.Section].Checked && sd.DependsOn.Tag < tag)
							{
								sd.DependsOn.Tag = tag;
								queue.Add(sd.DependsOn);
							}
					}
				}
				tag += 1;
			}

			pb.Refresh();
		}

		private void DependencyWalkerForm_Load(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Rebinds to a new model and drops every node; null just empties both trees.
		/// </summary>
		public void Init(SumoXML xml)
		{
			sumoxml = xml;
			vlc.SumoXML = xml;
			_nodes.Clear();
			if (xml != null)
			{
				ShowBlockSectionTree();
				ShowNamespaceTree();
			}
			else
			{
				tv_blocks.Nodes.Clear();
				tv_ns.Nodes.Clear();
			}
		}

		/// <summary>
		/// Lists only the clicked namespace's own variables, not those of its child namespaces.
		/// </summary>
		private void tv_ns_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			vlc.VariableList.Items.Clear();
			foreach (SumoVariable sv in ((SumoNamespace)e.Node.Tag).Variables)
			{
				vlc.VariableList.Items.Add(sv);
			}
		}

		private void ExtendNamespace(SumoNamespace nspace, TreeNode node)
		{
			foreach (SumoNamespace child in nspace.Children)
			{
				TreeNode cn = new TreeNode(child.Name);
				cn.Tag = child;
				node.Nodes.Add(cn);
				ExtendNamespace(child, cn);
			}
		}

		private void ShowNamespaceTree()
		{
			tv_ns.Nodes.Clear();

			foreach (SumoNamespace nspace in sumoxml.Root.Children)
			{
				TreeNode n = new TreeNode(nspace.Name);
				n.Tag = nspace;
				tv_ns.Nodes.Add(n);
				ExtendNamespace(nspace, n);
			}
		}

		private void ExtendSection(SumoSection section, TreeNode node)
		{
			_sections[section] = node;
			foreach (SumoSection sec in section.InnerSections)
			{
				TreeNode cn = new TreeNode(sec.Name);
				cn.Tag = sec;
				node.Nodes.Add(cn);
				ExtendSection(sec, cn);
			}
		}

		/// <summary>
		/// Block nodes are not added to _sections; only sections and their inner sections are
		/// registered.
		/// </summary>
		private void ShowBlockSectionTree()
		{
			tv_blocks.Nodes.Clear();
			foreach (SumoBlock block in sumoxml.Blocks)
			{
				TreeNode n = new TreeNode(block.Name);
				n.Tag = block;
				tv_blocks.Nodes.Add(n);
				foreach (SumoSection section in block.Sections)
				{
					TreeNode n1 = new TreeNode(section.Name);
					n1.Tag = section;
					n.Nodes.Add(n1);
					ExtendSection(section, n1);
				}
			}
		}

		private void tv_blocks_BeforeCheck(object sender, TreeViewCancelEventArgs e)
		{
		}

		private void pb_Paint(object sender, PaintEventArgs e)
		{
			foreach (DependencyNode dn in _nodes.Values)
			{
				dn.Paint(e.Graphics);
			}
			if (_selected != null)
				e.Graphics.DrawEllipse(_pn, _selected.Pos.X - DependencyNode.Radius, _selected.Pos.Y - DependencyNode.Radius, 2 * DependencyNode.Radius, 2 * DependencyNode.Radius);
		}

		/// <summary>
		/// Picks the node whose centre is nearest the point and strictly within Radius. With Radius
		/// 10, a squared distance of 99 selects and 100 does not.
		/// </summary>
		private void SelectNode(int x, int y)
		{
			int dist = DependencyNode.Radius * DependencyNode.Radius;
			_selected = null;
			foreach (DependencyNode n in _nodes.Values)
			{
				int d = (n.Pos.X - x) * (n.Pos.X - x) + (n.Pos.Y - y) * (n.Pos.Y - y);
				if (d < dist)
				{
					dist = d;
					_selected = n;
				}
			}
		}

		private void pb_MouseDown(object sender, MouseEventArgs e)
		{
			if (!_dragging)
			{
				// Only Ctrl on its own counts. The clicked node becomes the selection and a path
				// is traced from the previous one to it, with no drag.
				if (Control.ModifierKeys == Keys.Control)
				{
					DependencyNode prevsel = _selected;
					SelectNode(e.X, e.Y);
					if (_selected != null && prevsel != null)
						TrackToMain(prevsel, _selected);
					return;
				}
				else
				{
					SelectNode(e.X, e.Y);
					if (_selected != null)
					{
						_dragging = true;
						tb_varname.Text = _selected.Variable.FullName;
					}
					pb.Refresh();
				}
			}
		}

		private void pb_MouseLeave(object sender, EventArgs e)
		{
			_dragging = false;
		}

		private void pb_MouseUp(object sender, MouseEventArgs e)
		{
			_dragging = false;
		}

		/// <summary>
		/// Edges are drawn from the current positions, so they follow the dragged node.
		/// </summary>
		private void pb_MouseMove(object sender, MouseEventArgs e)
		{
			if (_dragging && _selected != null)
			{
				_selected.Pos.X = e.X;
				_selected.Pos.Y = e.Y;
				pb.Refresh();
			}
		}

		private void deleteSelectedNodeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (_selected == null)
				return;

			_nodes.Remove(_selected.Variable);
			_selected = null;
			// Rebuilds edges so no other node keeps an arrow to the removed one.
			UpdateNodes();
		}

		private void tv_blocks_AfterCheck(object sender, TreeViewEventArgs e)
		{
			// Setting the children raises their own AfterCheck, so the new state spreads through
			// the whole subtree.
			bool check = e.Node.Checked;
			foreach (TreeNode sn in e.Node.Nodes)
				sn.Checked = check;
			UpdateNodes();
		}

		private void DependencyWalkerForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Cancelling and hiding keeps the form and its nodes for reuse.
			e.Cancel = true;
			Hide();
		}

		private void mainFormToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MainForm.Focus();
		}
	}
}
