/*
 * Shows a borderless, topmost popup list of icon-and-text rows and reports which row was clicked.
 * Callers Clear it, Add each row in order, then call ShowDropDown at a screen point. Each row is
 * an ExplorerLikeButton inside a scrolling panel, and its Tag carries a DropDownInfo that the
 * custom paint handler reads to draw the icon and text. Clicking a row stores its index in
 * SelectedIndex and raises Selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Sumo.Support.DataManipulation;

namespace Sumo.GUI.Basic.Buttons
{
    [DesignerCategory("gui")]
    internal class ExplorerLikeDropDown : Form
    {
        public event EventHandler Selected;

        public int SelectedIndex { get; set; }
        public int ItemHeight { get; set; }
        public int MaxHeight { get; set; }

        private SolidBrush _br = new SolidBrush(Color.Black);
        private List<Button> _buttons = new List<Button>();
        private IContainer components;
        private Panel pn;

        public ExplorerLikeDropDown()
        {
            this.InitializeComponent();
            ItemHeight = 23;
            MaxHeight = 200;
        }

        /// <summary>
        /// Disposes the row buttons and shrinks the form to 20 pixels wide, the floor from which
        /// Add widens it again.
        /// </summary>
        public void Clear()
        {
            foreach (Button b in _buttons)
            {
                b.Dispose();
            }
            _buttons.Clear();
            Width = 20;
        }

        public void Add(IImageWrapper image, string str)
        {
            Button b = new ExplorerLikeButton();
            // Widens the popup to fit the longest label; Add never shrinks it, only Clear does.
            int w = ExpectedButtonWidth(str);

            if (w > Width)
            {
                Width = w;
            }

            this.pn.Controls.Add(b);

            b.Dock = DockStyle.Top;
            b.BackColor = SystemColors.Control;
            b.Height = ItemHeight;
            DropDownInfo info = new DropDownInfo();
            b.Paint += new PaintEventHandler(b_Paint);
            b.Click += new EventHandler(b_Click);
            info.Image = image;
            info.Text = str;
            // Index is the position at insertion time, so indices follow Add order and restart at
            // 0 after Clear.
            info.Index = _buttons.Count;
            b.Tag = info;
            _buttons.Add(b);
        }

        private void b_Click(object sender, EventArgs e)
        {
            Button b = sender as Button; 

            if (b == null)
            {
                return; 
            }

            DropDownInfo info = b.Tag as DropDownInfo; 

            if (info == null)
            {
                return; 
            }

            // SelectedIndex is set before Selected is raised, so handlers can read it.
            this.SelectedIndex = info.Index;

            if (Selected != null)
            {
                Selected(this, EventArgs.Empty);
            }
        }

        void b_Paint(object sender, PaintEventArgs e)
        {
            Button b = sender as Button; 

            if (b == null)
            {
                return; 
            }

            DropDownInfo info = b.Tag as DropDownInfo;

            if (info == null)
            {
                return; 
            }

            SizeF sz = e.Graphics.MeasureString(info.Text, this.Font); 

            if (info.Image != null)
            {
                info.Image.DrawImage(e.Graphics, 5, (b.Height - info.Image.Height) / 2);
            }

            // Text starts at ItemHeight + 6, which leaves an icon column as wide as a row is tall;
            // both the icon and the text are centred vertically.
            e.Graphics.DrawString(info.Text, this.Font, _br, ItemHeight + 6, (b.Height - sz.Height) / 2);
        }

        private int ExpectedButtonWidth(string text)
        {
            // Example: a 100-pixel label with ItemHeight 23 gives 133, which covers the label, the
            // icon column and 10 pixels of padding.
            return TextRenderer.MeasureText(text, Font).Width + 10 + ItemHeight;
        }

        public void ShowDropDown(Point place)
        {
            this.Location = place;
            NativeMethods.ShowInactiveTopmost(this);
            int wanted = _buttons.Count * ItemHeight;
            // Height fits all rows up to MaxHeight. Twelve rows of 23 pixels want 276 and are
            // capped at 200; the panel's AutoScroll then lets the user scroll to the rest.
            this.Height = Math.Min(wanted, MaxHeight);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pn = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // pn
            // 
            this.pn.AutoScroll = true;
            this.pn.BackColor = System.Drawing.Color.White;
            this.pn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pn.Location = new System.Drawing.Point(0, 0);
            this.pn.Name = "pn";
            this.pn.Size = new System.Drawing.Size(145, 124);
            this.pn.TabIndex = 0;
            // 
            // ExplorerLikeDropDown
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(145, 124);
            this.Controls.Add(this.pn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ExplorerLikeDropDown";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "ExplorerLikeDropDown";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }

    class DropDownInfo
    {
        public string Text { get; set; }
        public IImageWrapper Image { get; set; }
        public int Index { get; set; }
    }
}
