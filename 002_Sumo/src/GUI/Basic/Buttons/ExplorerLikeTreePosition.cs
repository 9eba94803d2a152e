/*
 * Shows a breadcrumb bar built from a tree node and its parents, with ">" buttons between the node
 * buttons. Clicking a node button raises NodeSelected for that node. Clicking a ">" button lays
 * the hidden combo box over it, lists the children of the ancestor it stands for, and raises
 * NodeSelected for the chosen child. _lastopened holds the covered ">" button so it can be shown
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Sumo.GUI.Basic.Buttons {
	internal class ExplorerLikeTreePosition : UserControl {

		List<Button> _topbuttons = new List<Button>();

		Button _lastopened = null;
		ExplorerLikeDropDown _eldd = new ExplorerLikeDropDown();

		const int delimit_width = 15;

		static System.Drawing.SolidBrush _br = new System.Drawing.SolidBrush(System.Drawing.Color.Black);

		private System.ComponentModel.IContainer components;
		private ComboBox cb_children;

		public event EventHandler<TreePosEventArgs> NodeSelected;

		public ExplorerLikeTreePosition() {
			InitializeComponent();

			_eldd.Selected += new EventHandler(_eldd_Selected);
		}

		/// <summary>
		/// Takes the child at the drop-down's selected index from the node behind the last opened
		/// "&gt;" button.
		/// </summary>
		void _eldd_Selected(object sender, EventArgs e) {
			_eldd.Hide();
			if(NodeSelected != null)
				NodeSelected(sender, new TreePosEventArgs((_lastopened.Tag as ITreePosition).GetChildren()[_eldd.SelectedIndex]));
		}

		private void ExplorerLikeTreePosition_Load(object sender, EventArgs e) {

		}

		private int ExpectedButtonWidth(string text) {
			return TextRenderer.MeasureText(text, Font).Width + 10;
		}

		/// <summary>
		/// Walks from pos up through its parents while tw sums the width used so far, so nodes
		/// nearer the root are dropped first when space runs out.
		/// </summary>
		public void ApplyTreePosition(ITreePosition pos) {
			_lastopened = null;
			_eldd.Hide();

			foreach(Button bt in _topbuttons) 
				bt.Dispose();
			_topbuttons.Clear();

			ITreePosition curr = pos;

			int tw = 0;

			while(curr != null) {

				string text = curr.GetText();

				int expw = ExpectedButtonWidth(text);

				if(curr != pos)
					expw += delimit_width;

				// A node may take at most half the width. Its text is cut to the longest prefix
				// plus "..." whose measured width stays under alpha, keeping the candidate before
				// the limit was reached; for example, Width 200 gives expw 100 and, for pos, alpha
				// 80.
				if(expw > Width / 2) {
					expw = Width / 2;
					if(tw + expw <= Width && text.Length > 0) {
						int alpha = expw - 20;
						if(curr != pos)
							alpha -= delimit_width;
						string lastString = "...";
						string currString = lastString;
						int sz = TextRenderer.MeasureText(lastString, Font).Width;
						int i = 1;
						while(sz < alpha) {
							lastString = currString;
							currString = text.Substring(0, i) + "...";
							sz = TextRenderer.MeasureText(currString, Font).Width;
							i++;
						}
						text = lastString;
					}
				}
				// Stops at the first node that doesn't fit, so no ancestor above it is shown.
				if(tw + expw > Width) {
					curr = null;
					break;
				}

				Button bt = new ExplorerLikeButton();
				bt.Text = text;

				// Each ancestor gets a ">" button tagged with that ancestor. expw gives up the ">"
				// width, which tw counts separately.
				if(curr != pos) {
					Button delimit = new ExplorerLikeButton();
					delimit.Text = ">";
					delimit.Width = delimit_width;
					delimit.Height = Height;
					delimit.Top = 0;
					delimit.Tag = curr;
					delimit.Font = Font;
					delimit.Click += new EventHandler(delimitbutton_Click);
					_topbuttons.Add(delimit);
					tw += delimit_width;
					expw -= delimit_width;
				}

				bt.Width = expw;
				bt.Height = Height;
				bt.Top = 0;
				bt.Tag = curr;
				bt.Click += new EventHandler(bt_Click);
				bt.Font = Font;

				_topbuttons.Add(bt);

				curr = curr.GetParent();

				tw += expw;
			}

			// Buttons were added deepest first, so subtracting each width from the total puts pos
			// at the right and each ">" between an ancestor and its child.
			foreach(Button bt in _topbuttons) {

				tw -= bt.Width;
				bt.Left = tw;

				Controls.Add(bt);
				bt.Show();
			}
		}

		void bt_Click(object sender, EventArgs e) {
			if(NodeSelected != null)
				NodeSelected(this, new TreePosEventArgs((sender as Button).Tag as ITreePosition));
		}

		/// <summary>
		/// Shows the previously covered "&gt;" again before covering the clicked one with the combo
		/// box at the same bounds.
		/// </summary>
		private void delimitbutton_Click(object sender, EventArgs e) {
			Button bt = sender as Button;

			if(_lastopened != null) {
				_lastopened.Show();
			}

			if(bt == null) return;
			_lastopened = bt;

			cb_children.Items.Clear();
			cb_children.Left = bt.Left;
			cb_children.Top = bt.Top;
			cb_children.Width = bt.Width;
			cb_children.Height = bt.Height;

			ITreePosition pos = bt.Tag as ITreePosition;
			if(pos == null) return;

			foreach(ITreePosition item in pos.GetChildren()) {
				cb_children.Items.Add(item);
			}

			// The list is as wide as the widest child text plus 30 pixels, which leaves room for
			// the 20-pixel icon column drawn in cb_children_DrawItem.
			cb_children.DropDownHeight = 300;
			cb_children.DropDownWidth = CalculateCBWidth(pos.GetChildren());

			bt.Hide();
			cb_children.Show();
			cb_children.DroppedDown = true;
			cb_children.Focus();
		}

		private int CalculateCBWidth(List<ITreePosition> lst) {

			int currw = 0;
			int maxw = 0;

			foreach(ITreePosition item in lst) {
				currw = TextRenderer.MeasureText(item.GetText(), Font).Width;
				if(maxw < currw)
					maxw = currw;
			}
			return maxw + 30;
		}

		/// <summary>
		/// Every row is 18 pixels high. Children are read again from the open "&gt;" button's node,
		/// and any index outside that list is skipped.
		/// </summary>
		private void cb_children_MeasureItem(object sender, MeasureItemEventArgs e) {
			ITreePosition pos = _lastopened.Tag as ITreePosition;
			if(pos == null) return;
			var lst = pos.GetChildren();
			if(e.Index < 0 || e.Index >= lst.Count) return;

			e.ItemHeight = 18;
			e.ItemWidth = TextRenderer.MeasureText(lst[e.Index].GetText(), Font).Width + 20;
		}

		private void cb_children_DrawItem(object sender, DrawItemEventArgs e) {

			ITreePosition pos = _lastopened.Tag as ITreePosition;
			if(pos == null) return;
			var lst = pos.GetChildren();
			if(e.Index < 0 || e.Index >= lst.Count) return;

			string itemText = lst[e.Index].GetText();

			System.Drawing.SizeF strSz = e.Graphics.MeasureString(itemText, Font);
			e.DrawBackground();

			var img = lst[e.Index].GetImage();
			// Icon and text are centred on 9, half the 18-pixel row, and the text starts at x 20
			// after the icon.
			img.DrawImage(e.Graphics, 0, e.Bounds.Top + 9 - img.Height / 2);

			e.Graphics.DrawString(itemText, Font, _br, 20, e.Bounds.Top + 9 - strSz.Height / 2); 
		}

		private void cb_children_DropDownClosed(object sender, EventArgs e) {
			if(_lastopened != null) {
				_lastopened.Show();
			}
			cb_children.Hide();
		}

		private void cb_children_SelectedIndexChanged(object sender, EventArgs e) {
			if(cb_children.SelectedIndex < 0) return;

			if(_lastopened == null) return;

			ITreePosition pos = _lastopened.Tag as ITreePosition;
			if(pos == null) return;
			var lst = pos.GetChildren();
			if(cb_children.SelectedIndex < 0 || cb_children.SelectedIndex >= lst.Count) return;

			if(NodeSelected != null)
				NodeSelected(this, new TreePosEventArgs(lst[cb_children.SelectedIndex]));
		}

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.cb_children = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// cb_children
			// 
			this.cb_children.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cb_children.DropDownHeight = 100;
			this.cb_children.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_children.DropDownWidth = 100;
			this.cb_children.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cb_children.FormattingEnabled = true;
			this.cb_children.ItemHeight = 18;
			this.cb_children.Location = new System.Drawing.Point(46, 3);
			this.cb_children.Name = "cb_children";
			this.cb_children.Size = new System.Drawing.Size(121, 24);
			this.cb_children.TabIndex = 0;
			this.cb_children.Visible = false;
			this.cb_children.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cb_children_DrawItem);
			this.cb_children.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.cb_children_MeasureItem);
			this.cb_children.SelectedIndexChanged += new System.EventHandler(this.cb_children_SelectedIndexChanged);
			this.cb_children.DropDownClosed += new System.EventHandler(this.cb_children_DropDownClosed);
			// 
			// ExplorerLikeTreePosition
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.cb_children);
			this.Name = "ExplorerLikeTreePosition";
			this.Size = new System.Drawing.Size(150, 30);
			this.Load += new System.EventHandler(this.ExplorerLikeTreePosition_Load);
			this.ResumeLayout(false);
		}
	}

	internal class TreePosEventArgs : EventArgs {
		public ITreePosition TreePosition { get; private set; }
		public TreePosEventArgs(ITreePosition pos) {
			TreePosition = pos;
		}
	}
}
