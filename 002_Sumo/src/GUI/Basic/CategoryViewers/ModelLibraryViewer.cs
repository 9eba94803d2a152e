/*
 * Lists objects as single text rows grouped under collapsible category headers. It supports single
 * and multiple selection, plus a context menu that opens a model's file in Excel. AddObject keeps
 * category order in _categories; Paint records each category's first row position in YPos, and
 * MouseClick maps a click back through those positions, so clicks rely on a prior paint. Selection
 * is either one item in Selected or, after AddSelectObject, a set in MultipleSelected. Paint
 * highlights both kinds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using Sumo.Support.Conversion;
using Sumo.GUI.Basic.ToolTips;
using System.ComponentModel;
using System.Drawing;
using Sumo.Support.Logging;
using Sumo.Logic.Models;
using Constants = Sumo.Support.DataManipulation.Constants;

namespace Sumo.GUI.Basic.CategoryViewers
{
    internal class ModelLibraryViewer : UserControl
    {
        public float ItemHeight { get; set; }
        public float CategorySpace { get; set; }
        public float ScrollUp { get; set; }
        
        public ObjectSelectedEventArgs Selected { get; set; }
        /// <summary>
        /// Extra highlighted items. Each click that gets past the right-click menu clears this
        /// list, as do SelectObject and SelectDescription.
        /// </summary>
        public List<ObjectSelectedEventArgs> MultipleSelected { get; private set; }
        public string LanguageComponent { get; set; }

        public event EventHandler<ObjectSelectedEventArgs> ObjectClick;

        public Color SelectedColor { get; set; }
        public Color MultipleSelectedColor { get; set; }

        private List<String> _categories = new List<string>();
        private Dictionary<string, Category> _objs = new Dictionary<string, Category>();
        private SolidBrush _br = new SolidBrush(Color.Black);
        private Pen _pn = new Pen(Color.FromArgb(153, 153, 153));
        private IContainer components;
        private ContextMenuStrip cm_model;
        private ToolStripMenuItem openModelFileReadOnlyModeToolStripMenuItem;

        public ModelLibraryViewer()
        {
            this.ItemHeight = 20;
            this.CategorySpace = 24;
            InitializeComponent();
            this.DoubleBuffered = true;
            this.SelectedColor = Color.LightBlue;
            this.MultipleSelected = new List<ObjectSelectedEventArgs>();
            this.MultipleSelectedColor = Color.LightGray;
            this.LanguageComponent = "";
        }

        /// <summary>
        /// Each open item takes one ItemHeight row, plus one spare row and one CategorySpace per
        /// category. With ItemHeight 20, CategorySpace 24 and two open categories of 3 and 5 items,
        /// the result is 9 × 20 + 48 = 228.
        /// </summary>
        public float EstimatedHeight
        {
            get
            {
                int cnt = 0;
                foreach (KeyValuePair<string, Category> kp in _objs)
                {
                    if (!kp.Value.Closed)
                    {
                        cnt += kp.Value.Objects.Count;
                    }
                }
                return ((cnt + 1) * ItemHeight) + (_categories.Count * CategorySpace);
            }
        }
        public event EventHandler EstimatedHeightChanged;
        public Dictionary<string, Category> Categories
        {
            get { return _objs; }
        }


        public bool ShowModelOpen { get; set; }

        private void ModelLibraryViewer_Paint(object sender, PaintEventArgs e)
        {
            float pos = -ScrollUp;
            float hlpOffset = Constants.DPI.DefaultFontHeight;
            // Headers are indented by one font height and item text by two.
            float x = 2 * hlpOffset;

            Graphics g = e.Graphics; 
            for (int i = 0; i < _categories.Count; ++i)
            { 
                _br.Color = ForeColor; 
                
                g.DrawString(ObjectSelectedEventArgs.CategoryTranslate(LanguageComponent, _categories[i]), Font, _br, hlpOffset, pos + CategorySpace - Constants.DPI.DefaultFontHeight);
                pos += CategorySpace;
                // YPos marks the top of the category's first row; MouseClick uses it to find the
                // category under the pointer.
                _objs[_categories[i]].YPos = pos;

                if (_objs[_categories[i]].Closed)
                {
                    g.DrawLine(_pn, 0, pos, this.Width, pos);
                }
                else
                {
                    for (int j = 0; j < _objs[_categories[i]].Objects.Count; ++j)
                    {
                        // Selected is checked before MultipleSelected, so an item that is in both
                        // is drawn in SelectedColor.
                        if (_objs[_categories[i]].Objects[j] == Selected)
                        {
                            _br.Color = SelectedColor;
                            g.FillRectangle(_br, 0, pos, this.Width, ItemHeight);
                            _br.Color = ForeColor; 
                        } else if (MultipleSelected.Contains(_objs[_categories[i]].Objects[j]))
                        {
                            _br.Color = MultipleSelectedColor;
                            g.FillRectangle(_br, 0, pos, this.Width, ItemHeight);
                            _br.Color = ForeColor; 
                        }

                        // Text is centred vertically in its row using the default font height.
                        g.DrawString(_objs[_categories[i]].Objects[j].Description, Font, _br, x, pos + (ItemHeight - Constants.DPI.DefaultFontHeight) / 2.0f);
                        pos += ItemHeight;
                    }
                }

                
            }
        }

        /// <summary>
        /// Matches by reference on the wrapped object and returns the first hit in dictionary
        /// enumeration order, or null if none matches.
        /// </summary>
        private ObjectSelectedEventArgs LookForObject(Object o)
        {
            foreach (Category cat in _objs.Values)
            {
                foreach (ObjectSelectedEventArgs it in cat.Objects)
                {
                    if (it.Object == o)
                    {
                        return it;
                    }
                }
            }
            return null;
        }

        private void ModelLibraryViewer_MouseClick(object sender, MouseEventArgs e)
        {
            int i;
            Category cat = null;
            int index;

            for (i = 0; i < _categories.Count; ++i)
            {
                if (_objs[_categories[i]].YPos > e.Y)
                {
                    // If the pointer is inside the header band above this category's YPos, a left
                    // click toggles the category and any other button is ignored. A pointer above
                    // the band means the click belongs to the previous category.
                    if (_objs[_categories[i]].YPos - CategorySpace >= e.Y)
                    {
                        break;
                    }
                    if (e.Button == MouseButtons.Left)
                    {
                        _objs[_categories[i]].Closed = !_objs[_categories[i]].Closed;
                        if (EstimatedHeightChanged != null)
                        {
                            EstimatedHeightChanged(this, EventArgs.Empty);
                        }
                        Refresh();
                    }
                    return;
                }

                cat = _objs[_categories[i]];
            }

            if (cat == null)
            {
                return;
            }
            
            // Example: with YPos 24 and ItemHeight 20, a click at y = 70 gives row 2, the third
            // item.
            index = (int)((e.Y - cat.YPos) / ItemHeight);
            if (!cat.Closed && cat.Objects.Count > index)
            {
                Selected = cat.Objects[index];
                // A right click on an item selects it and opens the menu, without clearing
                // MultipleSelected or raising ObjectClick.
                if (e.Button == MouseButtons.Right && ShowModelOpen)
                {
                    cm_model.Show(Cursor.Position);
                    Refresh();
                    return;
                }
            } else
            {
                // Clicking past the last item, or anywhere in a closed category, deselects.
                Selected = null;
            }

            MultipleSelected.Clear();

            // Only a left click on an item raises ObjectClick and repaints; other clicks change
            // the selection without a repaint here.
            if (e.Button == MouseButtons.Left && Selected != null)
            {
                if (ObjectClick != null)
                {
                    ObjectClick(this, Selected); 
                }
                Refresh();
            }
        }

        /// <summary>
        /// Items carry no image here. The current LanguageComponent is copied in, so it must be set
        /// before items are added.
        /// </summary>
        public void AddObject(IComparable obj, String desc, String category)
        {
            if (!_objs.ContainsKey(category))
            {
                _categories.Add(category);
                _objs[category] = new Category();
            }

            ObjectSelectedEventArgs o = new ObjectSelectedEventArgs();
            o.Object = obj;
            o.Image = null; 
            o.Description = desc;
            o.Category = category;
            o.LanguageComponent = this.LanguageComponent;
            _objs[category].Objects.Add(o);
        }

        public void Clear()
        {
            _objs.Clear();
            _categories.Clear();
        }

        /// <summary>
        /// Builds a multiple selection. The first object goes into Selected; the next one moves the
        /// current Selected into MultipleSelected, adds the new object and clears Selected. Objects
        /// that are already selected are ignored, and the method returns true in every case.
        /// </summary>
        public bool AddSelectObject(object o)
        {
            if (o == null)
            {
                return true; 
            }

            ObjectSelectedEventArgs oo = LookForObject(o);

            if (!MultipleSelected.Contains(oo) && Selected != oo)
            {
                if (Selected != null || MultipleSelected.Count > 0)
                {
                    if (MultipleSelected.Count == 0)
                    {
                        MultipleSelected.Add(Selected); 
                    }

                    MultipleSelected.Add(oo);
                    Selected = null;
                } else
                {
                    Selected = oo;
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces any selection with the item that wraps o. Returns false when o is not listed,
        /// which leaves Selected null; null clears the selection and returns true.
        /// </summary>
        public bool SelectObject(Object o)
        {
            MultipleSelected.Clear();
            if (o == null)
            {
                Selected = null;
                return true;
            }

            Selected = LookForObject(o);
            return Selected != null; 
        }

        /// <summary>
        /// Selects the first item whose Description equals text exactly, with case mattering; null
        /// or empty text clears the selection.
        /// </summary>
        public bool SelectDescription(String text)
        {
            MultipleSelected.Clear();
            if (text == null || text.Length == 0)
            {
                Selected = null;
                return true; 
            }

            foreach (Category cat in _objs.Values)
            {
                foreach (ObjectSelectedEventArgs it in cat.Objects)
                {
                    if (it.Description == text)
                    {
                        Selected = it;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike AddSelectObject, this sets Selected and also adds the item to MultipleSelected.
        /// Paint therefore shows it in SelectedColor, while earlier entries keep
        /// MultipleSelectedColor.
        /// </summary>
        public bool AddSelectDescription(string text)
        {
            foreach (Category cat in _objs.Values)
            {
                foreach (ObjectSelectedEventArgs it in cat.Objects)
                {
                    if (it.Description == text)
                    {
                        Selected = it;
                        MultipleSelected.Add(it);
                        return true;
                    }
                }
            }

            return false;
        }

        private void openModelFileReadOnlyModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Selected != null)
            {
                // Selected.Object is treated as a Model here; the menu is reachable only through a
                // right click on an item when ShowModelOpen is set.
                Model model = (Model)Selected.Object;

                if (model != null)
                {
                    // A missing path or a missing file is logged with the model name and reported
                    // to the user instead of launching Excel.
                    if (String.IsNullOrEmpty(model.ProxyForFile))
                    {
                        SumoLogger.LogError(LogCategory.GUI_OPERATION, "Model open with Excel: Model file is not specified (" + model.Name + ")");
                        SumoMessageBox.Show("Can't open that model, sorry. See log for details.");
                        return;
                    }

                    if (!SumoFileHandler.Exists(model.ProxyForFile))
                    {
                        SumoLogger.LogError(LogCategory.GUI_OPERATION, "Model open with Excel: Model file is missing: " + model.ProxyForFile + " (" + model.Name + ")");
                        SumoMessageBox.Show("Can't open that model, sorry. See log for details.");
                        return;
                    }

                    openExcelFile(model.ProxyForFile);
                } 
            }
        }

        private void openExcelFile(string path)
        {
            try
            {
                // Starts Excel by executable name with the /r switch and the quoted path, matching
                // the menu's read-only wording. The quotes keep a path with spaces as one
                // argument.
                Process.Start(new ProcessStartInfo()
                {
                    FileName = "EXCEL.EXE",
                    Arguments = "/r \"" + path + "\""
                });
            }
            catch (Exception e)
            {
                // Any failure to start the process, such as Excel not being found, is logged and
                // reported rather than thrown.
                SumoLogger.LogException(e);
                SumoMessageBox.Show("Can't open that model, sorry. See log for details");
            }
        }

        private void ModelLibraryViewer_MouseMove(object sender, MouseEventArgs e)
        {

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
            this.components = new System.ComponentModel.Container();
            this.cm_model = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.openModelFileReadOnlyModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cm_model.SuspendLayout();
            this.SuspendLayout();
            // 
            // cm_model
            // 
            this.cm_model.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openModelFileReadOnlyModeToolStripMenuItem});
            this.cm_model.Name = "cm_model";
            this.cm_model.Size = new System.Drawing.Size(310, 28);
            // 
            // openModelFileReadOnlyModeToolStripMenuItem
            // 
            this.openModelFileReadOnlyModeToolStripMenuItem.Name = "openModelFileReadOnlyModeToolStripMenuItem";
            this.openModelFileReadOnlyModeToolStripMenuItem.Size = new System.Drawing.Size(309, 24);
            this.openModelFileReadOnlyModeToolStripMenuItem.Text = "Open model file (Read only mode)";
            this.openModelFileReadOnlyModeToolStripMenuItem.Click += new System.EventHandler(this.openModelFileReadOnlyModeToolStripMenuItem_Click);
            // 
            // ModelLibraryViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "ModelLibraryViewer";
            this.Size = new System.Drawing.Size(200, 185);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ModelLibraryViewer_Paint);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ModelLibraryViewer_MouseClick);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ModelLibraryViewer_MouseMove);
            this.cm_model.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
