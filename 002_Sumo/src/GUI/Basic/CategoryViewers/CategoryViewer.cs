/*
 * Draws categories of picture items as a grid of icons under collapsible headers, and maps mouse
 * positions back to items. AddObject groups items by category, keeping first-seen order in
 * _categories while _objs holds each Category. Painting walks that order, writes each header,
 * records in Category.YPos the y just below it, and lays icons out _inarow per row. The mouse
 * handlers read YPos and _inarow from the last paint, so hit-testing assumes a paint has happened
 * since the layout changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Sumo.Support.Conversion;
using Sumo.GUI.Basic.ToolTips;
using System.Drawing;
using System.ComponentModel;
using Sumo.Logic.Models;

namespace Sumo.GUI.Basic.CategoryViewers
{
    internal class CategoryViewer : UserControl
    {
        public float GridSize { get; set; }
        public float ItemSize { get; set; }
        public float CategorySpace { get; set; }
        public float ScrollUp { get; set; }
        public string LanguageComponent { get; set; }

        public ObjectSelectedEventArgs Selected { get; set; }
        public event EventHandler<ObjectSelectedEventArgs> ObjectClick;
        public event EventHandler EstimatedHeightChanged;

        /// <summary>
        /// Icons per row. Paint and EstimatedHeight recompute it as Width / GridSize, never below
        /// 1.
        /// </summary>
        private int _inarow = 5;
        /// <summary>
        /// Dictionary order is not used for drawing; this list sets the order in which headers
        /// appear.
        /// </summary>
        private List<String> _categories = new List<string>();
        private Dictionary<string, Category> _objs = new Dictionary<string, Category>();
        private SolidBrush _br = new SolidBrush(Color.Black);
        private IContainer components;
        private Pen _pn = new Pen(Color.FromArgb(153, 153, 153));

        public CategoryViewer()
        {
            this.GridSize = 30;
            this.CategorySpace = 24;
            this.ItemSize = 24;
            InitializeComponent();
            this.LanguageComponent = "";
            this.DoubleBuffered = true;
            MouseDown += new MouseEventHandler(CategoryViewer_MouseDown);
        }

        /// <summary>
        /// Height needed to show everything. Each open category needs ceil(count / _inarow) rows:
        /// with Width 160 and GridSize 30, _inarow is 5 and 12 items take (12 + 4) / 5 = 3 rows.
        /// One spare row is added, plus one CategorySpace per category whether it is open or
        /// closed. Returns 0 at zero width.
        /// </summary>
        public float EstimatedHeight
        {
            get
            {
                if (this.Width == 0)
                {
                    return 0;
                }
                _inarow = (int)(this.Width / GridSize);
                if (_inarow < 1)
                {
                    _inarow = 1;
                }
                int cnt = 0;
                foreach (KeyValuePair<string, Category> kp in _objs)
                {
                    if (!kp.Value.Closed)
                    {
                        cnt += (kp.Value.Objects.Count + _inarow - 1) / _inarow;
                    }
                }
                return ((cnt + 1) * GridSize) + (_categories.Count * CategorySpace);
            }
        }
        /// <summary>
        /// Exposes the live dictionary; only categories created through AddObject are also in
        /// _categories and so get drawn.
        /// </summary>
        public Dictionary<string, Category> Categories
        {
            get { return _objs; }
        }

        private void CategoryViewer_Paint(object sender, PaintEventArgs e)
        {
            this.Font = new Font(this.Font, FontStyle.Bold);
            float pos = -ScrollUp;
            float x = 0;
            float ox = x;

            _inarow = (int)(this.Width / GridSize);
            if (_inarow < 1)
            {
                _inarow = 1;
            }
            Graphics g = e.Graphics;
            SizeF sz = g.MeasureString("A", Font);
            for (int i = 0; i < _categories.Count; ++i)
            {
                _br.Color = ForeColor;
                // The header text sits on the bottom edge of the CategorySpace band, indented by
                // the gap between GridSize and ItemSize.
                g.DrawString(ObjectSelectedEventArgs.CategoryTranslate(LanguageComponent, _categories[i]), Font, _br, GridSize - ItemSize, pos + CategorySpace - sz.Height);
                pos += CategorySpace;
                // YPos is the top of this category's first icon row; the mouse handlers use it to
                // find the category under the pointer.
                _objs[_categories[i]].YPos = pos;

                if (!_objs[_categories[i]].Closed)
                {
                    for (int j = 0; j < _objs[_categories[i]].Objects.Count; ++j)
                    {
                        // Wraps before a cell would overflow. With Width 160 and GridSize 30,
                        // cells start at 0, 30, 60, 90 and 120, and x = 150 wraps, which matches
                        // _inarow 5.
                        if (x > this.Width - GridSize)
                        {
                            x = ox;
                            pos += GridSize;
                        }

                        // Scales the longer side of the image to ItemSize, keeping the aspect
                        // ratio, then centres it in the GridSize cell. A 48×32 image becomes 24×16
                        // and sits 7 pixels down in a 30-pixel cell.
                        if (_objs[_categories[i]].Objects[j].Image.Width >= _objs[_categories[i]].Objects[j].Image.Height)
                        {
                            float internheight = (ItemSize * _objs[_categories[i]].Objects[j].Image.Height / _objs[_categories[i]].Objects[j].Image.Width);
                            g.DrawImage(_objs[_categories[i]].Objects[j].Image, x + (GridSize - ItemSize) / 2.0f, pos + (GridSize - internheight) / 2.0f, ItemSize, internheight);
                        }
                        else
                        {
                            float internwidth = (ItemSize * _objs[_categories[i]].Objects[j].Image.Width / _objs[_categories[i]].Objects[j].Image.Height);
                            g.DrawImage(_objs[_categories[i]].Objects[j].Image, x + (GridSize - internwidth) / 2.0f, pos + (GridSize - ItemSize) / 2.0f, internwidth, ItemSize);
                        }

                        x += GridSize;
                    }

                    pos += GridSize;
                } else
                {
                    // A closed category shows only its header, with a rule under it.
                    g.DrawLine(_pn, 0, pos, this.Width, pos);
                }

                x = ox;
            }
        }

        /// <summary>
        /// The item whose tooltip is currently showing, so moving within one cell does not show it
        /// again.
        /// </summary>
        private ObjectSelectedEventArgs _lastshown = null;
        private void CategoryViewer_MouseMove(object sender, MouseEventArgs e)
        {
            float x = 0;
            int i;
            Category cat = null;
            int row, column, index;

            // Finds the last category whose YPos is at or above the pointer; the loop stops at the
            // first category that starts below it.
            for (i = 0; i < _categories.Count; ++i)
            {
                if (_objs[_categories[i]].YPos > e.Y)
                {
                    break;
                }

                cat = _objs[_categories[i]];
            }

            if (cat == null || cat.Closed)
            {
                return;
            }

            row = (int)((e.Y - cat.YPos) / GridSize);
            column = (int)((e.X - x) / GridSize);
            // Example: with YPos 24, GridSize 30 and _inarow 5, a pointer at (70, 60) gives row 1,
            // column 2, index 7.
            index = row * _inarow + column;

            if (column >= _inarow || cat.Objects.Count <= index)
            {
                ToolTipWindow.HideToolTip();
                _lastshown = null;
                return;
            }

            if (_lastshown != cat.Objects[index])
            {
                _lastshown = cat.Objects[index];
                ToolTipWindow.ShowToolTip("", _lastshown.Description, (int)x + (int)(column * GridSize), (int)cat.YPos + (int)(row * GridSize), (int)x + (int)((column + 1) * GridSize), (int)cat.YPos + (int)((row + 1) * GridSize), e.X, e.Y);
            }

        }

        void CategoryViewer_MouseDown(object sender, MouseEventArgs e)
        {
            int i;
            Category cat = null;
            int row, column, index;

            for (i = 0; i < _categories.Count; ++i)
            {
                if (_objs[_categories[i]].YPos > e.Y)
                {
                    // Tests the first category below the pointer. If the pointer lies inside its
                    // header band, between YPos - CategorySpace and YPos, the header was clicked
                    // and the category toggles; otherwise the click belongs to the previous
                    // category. With CategorySpace 24 and a first YPos of 24, a click at y = 10
                    // toggles the first category.
                    if (_objs[_categories[i]].YPos - CategorySpace >= e.Y)
                    {
                        break;
                    }
                    _objs[_categories[i]].Closed = !_objs[_categories[i]].Closed;
                    if (EstimatedHeightChanged != null)
                    {
                        EstimatedHeightChanged(this, EventArgs.Empty);
                    }
                    Refresh();
                    return;
                }

                cat = _objs[_categories[i]];
            }

            if (cat == null || cat.Closed)
            {
                return;
            }
            
            row = (int)((e.Y - cat.YPos) / GridSize);
            column = (int)(e.X / GridSize);
            index = row * _inarow + column;
            if (column < _inarow && cat.Objects.Count > index)
            {
                Selected = cat.Objects[index];
            } else
            {
                return;
            }
            
            if (ObjectClick != null)
            {
                // Selected itself is passed as the event arguments, so handlers get the wrapped
                // object, its image and its description.
                ObjectClick(this, Selected); 
            }

            Refresh();
        }

        /// <summary>
        /// Creates the category on first use. The viewer's current LanguageComponent is copied into
        /// the item, so it must be set before items are added.
        /// </summary>
        public void AddObject(IComparable obj, Image im,  String desc, String category)
        {
            if (!_objs.ContainsKey(category))
            {
                _categories.Add(category);
                _objs[category] = new Category();
            }

            ObjectSelectedEventArgs o = new ObjectSelectedEventArgs();
            o.Object = obj;
            o.Image = im;
            o.Description = desc;
            o.Category = category;
            o.LanguageComponent = this.LanguageComponent;
            _objs[category].Objects.Add(o);
        }

        /// <summary>
        /// Sorts items within each category through ObjectSelectedEventArgs.CompareTo; header order
        /// stays the order in which categories were first added.
        /// </summary>
        public void Sort()
        {
            foreach (Category cat in _objs.Values)
            {
                cat.Objects.Sort();
            }
        }
        public void Clear()
        {
            _objs.Clear();
            _categories.Clear();
        }


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            this.SuspendLayout();
            // 
            // CategoryViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "CategoryViewer";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.CategoryViewer_Paint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.CategoryViewer_MouseMove);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
