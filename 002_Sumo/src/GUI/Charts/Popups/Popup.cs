/*
 * Builds and draws a floating box of values for a process unit, or for one of its connectors.
 * UpdateFromEngine filters the unit's "Popup" sheet codes into a tree of tabs and entries, and
 * then calls CalculateSizes, which measures text to fix the box size, the row height and the
 * layout of the tab buttons. Paint uses those sizes to draw the box at a given position. It reads
 * each entry's current value from the loaded model, converts it to the user's unit, and records
 * the drawn rows in FullValues and the tab button rectangles in LastButtonBoundaries for later hit
 * tests. The brush and pen are static, so all popups share them.
 */
namespace Sumo.GUI.Charts.Popups {
    using Sumo.Engine;
    using Sumo.Logic.Plants;
    using Sumo.Properties;
    using Sumo.Support.Conversion;
    using Sumo.Support.DataManipulation;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using System.Linq;

    internal class Popup
    {
        /// <summary>
        /// Height of one entry row: the tallest entry name measured by CalculateSizes.
        /// </summary>
        private float _contentItemHeight;
        /// <summary>
        /// Y offset of the first entry row: the title height plus 10.
        /// </summary>
        private float _contentYstart;
        /// <summary>
        /// Y offset where the tab button row begins; it is also the height of the content area.
        /// </summary>
        private float _buttonYstart;
        private ProtoEngine _engine;
        /// <summary>
        /// Width left over when the tab buttons are narrower than the box; it is 0 when the buttons
        /// set the width.
        /// </summary>
        private float _extraspace;
        private IFormatter _formatter = new DecimalFormatter();
        /// <summary>
        /// Shared by every popup; Paint sets its color before each use, so a color left by another
        /// popup does not carry over.
        /// </summary>
        private static SolidBrush _br = new SolidBrush(Color.Black);
        private static Pen _pn = new Pen(Color.Black);
        private static RectangleF[] _tmprec = new RectangleF[1];

        public bool Attached { get; set; }

        /// <summary>
        /// Paint overwrites X and Y with the position it draws at; DraggedPopupCommand also sets
        /// them.
        /// </summary>
        public float X { get; set; }

        public float Y { get; set; }

        public ProcUnit OwnerUnit { get; set; }

        public Connector OwnerConn { get; set; }

        /// <summary>
        /// Index into Tabs.Root.Children; if it is out of range, Paint resets it to 0.
        /// </summary>
        public int SelectedTab { get; set; }

        /// <summary>
        /// Content area from the last Paint: the full width, from the top down to the tab button
        /// row.
        /// </summary>
        public RectangleF LastBoundaries { get; set; }

        /// <summary>
        /// Cleared and rebuilt on each Paint; it stays empty when there is only one tab.
        /// </summary>
        public List<RectangleF> LastButtonBoundaries { get; private set; }

        /// <summary>
        /// Measured tab label sizes; when the box is wider than the labels, CalculateSizes
        /// stretches them to fill the width.
        /// </summary>
        public List<SizeF> ButtonSizes { get; private set; }

        public DisplayParameterTree Tabs { get; private set; }

        public SizeF Size { get; private set; }

        public Color BackColor { get; set; }

        public Color ForeColor { get; set; }

        public Color ShadowColor { get; set; }

        public Font Font { get; set; }

        public Font TitleFont { get; set; }

        public string Title { get; private set; }

        /// <summary>
        /// The rows with a non-empty name from the last Paint, with their values and units.
        /// </summary>
        public List<PopupEntry> FullValues { get; private set; }

        /// <summary>
        /// Largest array length found among the entries' rules, at least 1; it sets the number of
        /// value columns.
        /// </summary>
        public int CellCount { get; private set; }

        /// <summary>
        /// Width of the widest entry name; value columns start this far from the left edge.
        /// </summary>
        public float SpaceForNames { get; private set; }

        /// <summary>
        /// Loads the tabs and computes sizes through UpdateFromEngine, then selects the first tab
        /// whose FormattedName equals preferredtabname; if no tab matches, tab 0 stays selected.
        /// </summary>
        public Popup(Sumo.Engine.ProtoEngine engine, ProcUnit pu, Connector con, string preferredtabname)
        {
            this.Attached = false;
            this.OwnerConn = con;
            this.OwnerUnit = pu;
            this._engine = engine;
            this.LastButtonBoundaries = new List<RectangleF>();
            this.ButtonSizes = new List<SizeF>();
            this.Tabs = new DisplayParameterTree();
            this.SelectedTab = 0;
            engine = this._engine;
            this.Font = SystemFonts.DefaultFont;
            this.TitleFont = new Font(this.Font.FontFamily, 13f);
            this.ForeColor = Color.Black;
            this.BackColor = Color.FromArgb(0xe8, 240, 0x94);
            // Alpha 0x80 makes the shadow half transparent black.
            this.ShadowColor = Color.FromArgb(0x80, 0, 0, 0);
            this.FullValues = new List<PopupEntry>();
            this.UpdateFromEngine();
            int num = 0;
            // The early return stops at the first match, so if several tabs share the name, the
            // first one wins.
            using (List<DisplayTreeNode>.Enumerator enumerator = this.Tabs.Root.Children.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current.FormattedName == preferredtabname)
                    {
                        this.SelectedTab = num;
                        return;
                    }
                    num++;
                }
            }
        }

        /// <summary>
        /// Fallback tab named "Info" with one blank entry. It ensures Paint always has a tab to
        /// show; the empty SumoName makes Paint draw nothing and leave the row out of FullValues.
        /// </summary>
        private void AddSorry()
        {
            DisplayTreeNode spacer = new DisplayTreeNode {
                FormattedName = "Info",
                Parent = this.Tabs.Root
            };
            this.Tabs.Root.Children.Add(spacer);
            DisplayTreeNode element = new DisplayTreeNode {
                FormattedName = "",
                SumoName = string.Empty
            };
            element.Parent = spacer;
            spacer.Children.Add(element);
        }

        /// <summary>
        /// Computes the box size from measured text. It finds the widest entry name, the tallest
        /// row and the tallest tab (rows times entries), the number of array cells, the title size
        /// and the tab label widths. It must run again whenever Tabs or Font changes, because Paint
        /// relies on these fields.
        /// </summary>
        public void CalculateSizes()
        {
            float num = 0f;
            float num2 = 0f;
            float num3 = 0f;
            SizeF ef = new SizeF();
            this.ButtonSizes.Clear();
            int num4 = 1;
            foreach (DisplayTreeNode node in this.Tabs.Root.Children)
            {
                foreach (DisplayTreeNode node2 in node.Children)
                {
                    // An entry whose rule matches ArrayRegex, with group 1 naming a parameter of
                    // the owning unit, takes that parameter's value as an array length (0 if it
                    // cannot be converted); the largest length wins.
                    Match match = Constants.ParameterTables.ArrayRegex.Match(node2.Rule);
                    if (((match != null) && match.Success) && this.OwnerUnit.Parameters.ParameterBySumoSymbol.ContainsKey(match.Groups[1].Value))
                    {
                        int num5 =
                            SumoConverter.ToInt(
                                this.OwnerUnit.Parameters.ParameterBySumoSymbol[match.Groups[1].Value].Value, 0);
                        if (num4 < num5)
                        {
                            num4 = num5;
                        }
                    }
                    ef = (SizeF) TextRenderer.MeasureText(node2.FormattedName, this.Font);
                    if (ef.Height > num3)
                    {
                        num3 = ef.Height;
                    }
                    if (ef.Width > num2)
                    {
                        num2 = ef.Width;
                    }
                }
                // num3 holds the tallest row seen so far across all tabs, so each tab's height
                // uses that row height times its own entry count.
                if ((num3*node.Children.Count) > num)
                {
                    num = num3*node.Children.Count;
                }
            }
            this._contentItemHeight = num3;
            float num6 = Constants.Popup.SpaceForNumbers;
            this.CellCount = num4;
            this.SpaceForNames = num2;
            // Width = names + cells × SpaceForNumbers + 5 + widest unit. For example, names 80, 3
            // cells, SpaceForNumbers 60 and unit width 30 give 80 + 180 + 5 + 30 = 295.
            num2 += (num4*num6) + 5f + UnitConverter.MasterInstance.GetWidestUnit(this.Font);
            string identifier = "";
            // The title comes from a VariableItem built on the identifier "<sumo name>__dummy" of
            // the connector, if there is one, or else of the unit.
            if (this.OwnerConn != null)
            {
                identifier = string.Format("{0}{1}dummy", HumanToAsciiConversion.SumoName(this.OwnerConn), "__");
            }
            else
            {
                identifier = string.Format("{0}{1}dummy", HumanToAsciiConversion.SumoName(this.OwnerUnit), "__");
            }
            VariableItem item = VariableItem.Create(null, this.OwnerUnit.Parent, identifier, identifier, 0, this.OwnerConn);
            this.Title = item.ComputeColumnName(-1);
            ef = (SizeF) TextRenderer.MeasureText(this.Title, this.TitleFont);
            // The extra 16 leaves room for the 16×16 close cross that Paint draws at the top
            // right.
            num3 = ef.Width + 16f;
            if (num3 > num2)
            {
                num2 = num3;
            }
            num += ef.Height;
            this._contentYstart = ef.Height + 10f;
            num3 = 0f;
            // num3 is reused here to sum the tab label widths, each with 10 padding.
            foreach (DisplayTreeNode node3 in this.Tabs.Root.Children)
            {
                ef = (SizeF) TextRenderer.MeasureText(node3.FormattedName, this.Font);
                this.ButtonSizes.Add(ef);
                num3 += ef.Width + 10f;
            }
            // ef now holds the last tab label's size; with at least one tab, that height is the
            // button row height.
            num += ef.Height;
            num += 25f;
            // Buttons start 10 above the label height, measured from the bottom of the total
            // height.
            this._buttonYstart = (num - ef.Height) - 10f;
            num2 += 10f;
            if (num3 > num2)
            {
                num2 = num3;
                this._extraspace = 0f;
            }
            else
            {
                this._extraspace = num2 - num3;
                for (int i = 0; i < this.ButtonSizes.Count; i++)
                {
                    // Scales each button so that the padded widths fill the box. With two labels
                    // of width 40, num3 is 100; if num2 is 200, each becomes (50 / 100) × 200 − 10
                    // = 90, and 90 + 10 padding for each gives 200.
                    this.ButtonSizes[i] = new SizeF((((this.ButtonSizes[i].Width + 10f)/num3)*num2) - 10f,
                                                    this.ButtonSizes[i].Height);
                }
            }
            this.Size = new SizeF(num2, num);
        }

        /// <summary>
        /// Returns full if it fits in width. Otherwise it returns the longest prefix with extra
        /// appended that still fits, or extra alone if even one character plus extra overflows;
        /// null or empty full gives "". Measuring uses this.Font, not the font argument.
        /// </summary>
        private string Fit(Graphics gr, string full, string extra, float width, Font font)
        {
            string str = extra;
            if (string.IsNullOrEmpty(full))
            {
                return "";
            }
            if (gr.MeasureString(full, this.Font).Width <= width)
            {
                return full;
            }
            for (int i = 1; i < full.Length; i++)
            {
                string str2 = full.Substring(0, i) + extra;
                if (gr.MeasureString(str2, this.Font).Width > width)
                {
                    return str;
                }
                str = str2;
            }
            return full;
        }

        /// <summary>
        /// Draws the popup at (x, y) and stores that position. It rebuilds FullValues and
        /// LastButtonBoundaries, and it expects CalculateSizes to have run for the current tabs. It
        /// always returns true.
        /// </summary>
        public bool Paint(Graphics gr, float x, float y)
        {
            if ((this.SelectedTab < 0) || (this.SelectedTab >= this.Tabs.Root.Children.Count))
            {
                this.SelectedTab = 0;
            }
            this.FullValues.Clear();
            this.X = x;
            this.Y = y;
            gr.SmoothingMode = SmoothingMode.None;
            _pn.Color = this.ForeColor;
            _br.Color = this.ShadowColor;
            float height;
            // With a single tab, no button row is drawn, so the box ends at _buttonYstart.
            if (this.Tabs.Root.Children.Count > 1)
            {
                height = this.Size.Height;
            }
            else
            {
                height = this._buttonYstart;
            }
            this.LastBoundaries = new RectangleF(x, y, this.Size.Width, this._buttonYstart);
            // The shadow is offset 4 right and 4 down and is drawn first, so the background covers
            // all of it except the offset edges.
            gr.FillRectangle(_br, x + 4f, y + 4f, this.Size.Width, height);
            _br.Color = this.BackColor;
            gr.FillRectangle(_br, x, y, this.Size.Width, height);
            _tmprec[0] = this.LastBoundaries;
            gr.DrawRectangle(_pn, x, y, this.Size.Width, height);
            _br.Color = this.ForeColor;
            gr.SmoothingMode = SmoothingMode.AntiAlias;
            gr.DrawString(this.Title, this.TitleFont, _br, x + 5f, y + 5f);
            int num = 0;
            var StringFormat = new StringFormat {LineAlignment = StringAlignment.Center};
            int widestUnit = UnitConverter.MasterInstance.GetWidestUnit(this.Font);
            // num counts rows, so row k is drawn at _contentYstart + k × _contentItemHeight.
            foreach (var item in this.Tabs.Root.Children[SelectedTab].Children)
            {
                PopupEntry entry = new PopupEntry();
                gr.SmoothingMode = SmoothingMode.None;
                // The row spans the width minus 5 padding on each side and minus the unit column
                // on the right.
                RectangleF layoutRectangle = new RectangleF(x + 5f, (y + (this._contentItemHeight*num)) + this._contentYstart, (this.Size.Width - 10f) - widestUnit, this._contentItemHeight);
                StringFormat.Alignment = StringAlignment.Near;
                gr.SmoothingMode = SmoothingMode.AntiAlias;
                gr.DrawString(item.FormattedName, this.Font, _br, layoutRectangle, StringFormat);
                entry.Name = item.FormattedName;
                entry.Top = layoutRectangle.Top;
                entry.Bottom = layoutRectangle.Bottom;
                entry.SumoName = item.SumoName;
                entry.Decimals = item.Decimals;
                float right = layoutRectangle.Left + gr.MeasureString(item.FormattedName, this.Font).Width;
                StringFormat.Alignment = StringAlignment.Far;
                // The value area starts right after the drawn name and runs to the row's right
                // edge, with right-aligned text.
                layoutRectangle = new RectangleF(right, layoutRectangle.Top, layoutRectangle.Right - right, layoutRectangle.Height);
                // A blank SumoName gives a spacer row; its name is cleared so it does not enter
                // FullValues.
                if (string.IsNullOrEmpty(item.SumoName))
                {
                    entry.Name = "";
                }
                else if (item.SumoName == "#i")
                {
                    for (int i = 0; i < this.CellCount; i++)
                    {
                        layoutRectangle = new RectangleF(x + this.SpaceForNames + (Constants.Popup.SpaceForNumbers*i), layoutRectangle.Top, Constants.Popup.SpaceForNumbers, layoutRectangle.Height);
                        gr.DrawString(string.Format("#{0}", i + 1), this.Font, _br, layoutRectangle, StringFormat);
                    }
                }
                else if (this._engine.IsModelLoaded)
                {
                    Variable variable = this._engine.Core.GetVariable(item.SumoName);
                    if (variable != null)
                    {
                        string rawValue = this._engine.Core.CSumo_Var_Get(variable.FullName);
                        double num4;
                        // A REAL value that parses is converted from its native unit to the user's
                        // current unit and formatted with the entry's decimals; raw text that does
                        // not parse is shown as it is, with the native unit.
                        if (variable.Type == CType_e.REAL)
                        {
                            if (SumoConverter.DoubleTryParse(rawValue, out num4))
                            {
                                string currentUnitForInCodeUnit = UnitConverter.MasterInstance.GetCurrentUnitForInCodeUnit(variable.Unit);
                                num4 = UnitConverter.MasterInstance.FromNative(num4, currentUnitForInCodeUnit, variable.Unit);
                                this._formatter.Decimals = item.Decimals;
                                string str3 = this._formatter.Format(num4);
                                gr.DrawString(str3, this.Font, _br, layoutRectangle, StringFormat);
                                entry.FullValue = str3;
                                StringFormat.Alignment = StringAlignment.Near;
                                gr.DrawString(currentUnitForInCodeUnit, this.Font, _br, new RectangleF((x + this.Size.Width) - widestUnit, y + (this._contentItemHeight*num) + this._contentYstart, widestUnit, this._contentItemHeight), StringFormat);
                                entry.Unit = currentUnitForInCodeUnit;
                            }
                            else
                            {
                                gr.DrawString(rawValue, this.Font, _br, layoutRectangle, StringFormat);
                                entry.FullValue = rawValue;
                                entry.Unit = variable.Unit;
                                StringFormat.Alignment = StringAlignment.Near;
                                gr.DrawString(variable.Unit, this.Font, _br, new RectangleF((x + this.Size.Width) - widestUnit, y + (this._contentItemHeight*num) + this._contentYstart, widestUnit, this._contentItemHeight), StringFormat);
                            }
                        }
                        else if (variable.Type == CType_e.REALARRAY)
                        {
                            string currentUnitForInCodeUnit = UnitConverter.MasterInstance.GetCurrentUnitForInCodeUnit(variable.Unit);
                            this._formatter.Decimals = item.Decimals;
                            string[] strArray = rawValue.Split(new char[] {';'});
                            StringBuilder builder = new StringBuilder();
                            for (int i = 0; i < strArray.Length; i++)
                            {
                                double num6;
                                string str5;
                                if (SumoConverter.DoubleTryParse(strArray[i], out num4))
                                {
                                    num6 = UnitConverter.MasterInstance.FromNative(num4, currentUnitForInCodeUnit, variable.Unit);
                                    str5 = this._formatter.Format(num6);
                                }
                                else
                                {
                                    str5 = "NaN";
                                }
                                builder.Append(str5);
                                if (i < (strArray.Length - 1))
                                {
                                    builder.Append("; ");
                                }
                                layoutRectangle = new RectangleF(x + this.SpaceForNames + (Constants.Popup.SpaceForNumbers*i), layoutRectangle.Top, Constants.Popup.SpaceForNumbers, layoutRectangle.Height);
                                gr.DrawString(str5, this.Font, _br, layoutRectangle, StringFormat);
                            }
                            string str6 = builder.ToString();
                            entry.FullValue = str6;
                            entry.Unit = currentUnitForInCodeUnit;
                            StringFormat.Alignment = StringAlignment.Near;
                            gr.DrawString(currentUnitForInCodeUnit, this.Font, _br, new RectangleF((x + this.Size.Width) - widestUnit, y + (this._contentItemHeight*num) + this._contentYstart, widestUnit, this._contentItemHeight), StringFormat);
                        }
                        else
                        {
                            entry.FullValue = rawValue;
                            entry.Unit = variable.Unit;
                            gr.DrawString(rawValue, this.Font, _br, layoutRectangle, StringFormat);
                            StringFormat.Alignment = StringAlignment.Near;
                            gr.DrawString(variable.Unit, this.Font, _br, new RectangleF((x + this.Size.Width) - widestUnit, y + (this._contentItemHeight*num) + this._contentYstart, widestUnit, this._contentItemHeight), StringFormat);
                        }
                    }
                    else
                    {
                        entry.FullValue = "N/A";
                        entry.Unit = "N/A";
                        gr.DrawString("N/A", this.Font, _br, layoutRectangle, StringFormat);
                    }
                }
                // Only named rows are recorded, so spacer rows are never returned as values.
                if (!string.IsNullOrEmpty(entry.Name))
                {
                    this.FullValues.Add(entry);
                }
                num++;
            }
            gr.DrawImage(Resources.cross1, (x + this.Size.Width) - 16f, y, 16f, 16f);
            int index = 0;
            float num7 = x;
            this.LastButtonBoundaries.Clear();
            // Tab buttons are laid out left to right from x, each ButtonSizes width + 10 wide.
            // Tabs left of the selected one get a line on their right edge and tabs right of it a
            // line on their left edge.
            if (this.Tabs.Root.Children.Count > 1)
            {
                foreach (DisplayTreeNode element in this.Tabs.Root.Children)
                {
                    RectangleF layoutRectangle = new RectangleF(num7, y + this._buttonYstart, this.ButtonSizes[index].Width + 10f, this.Size.Height - this._buttonYstart);
                    gr.SmoothingMode = SmoothingMode.None;
                    if (index == this.SelectedTab)
                    {
                        StringFormat.Alignment = StringAlignment.Center;
                        gr.SmoothingMode = SmoothingMode.AntiAlias;
                        gr.DrawString(element.FormattedName, this.Font, _br, layoutRectangle, StringFormat);
                    }
                    else
                    {
                        StringFormat.Alignment = StringAlignment.Center;
                        gr.SmoothingMode = SmoothingMode.AntiAlias;
                        gr.DrawString(element.FormattedName, this.Font, _br, layoutRectangle, StringFormat);
                        if (index < this.SelectedTab)
                        {
                            gr.DrawLine(_pn, layoutRectangle.Right, layoutRectangle.Top, layoutRectangle.Right, layoutRectangle.Bottom);
                        }
                        else
                        {
                            gr.DrawLine(_pn, layoutRectangle.Left, layoutRectangle.Top, layoutRectangle.Left, layoutRectangle.Bottom);
                        }
                    }
                    this.LastButtonBoundaries.Add(layoutRectangle);
                    index++;
                    num7 += layoutRectangle.Width;
                }
                gr.SmoothingMode = SmoothingMode.None;
                if (this.SelectedTab != 0)
                {
                    _pn.Color = this.ForeColor;
                    gr.DrawLine(_pn, this.LastButtonBoundaries[this.SelectedTab].Left, this.LastButtonBoundaries[this.SelectedTab].Top, x, this.LastButtonBoundaries[this.SelectedTab].Top);
                    _pn.Color = this.ShadowColor;
                    gr.DrawLine(_pn, this.LastButtonBoundaries[this.SelectedTab].Left - 2f, this.LastButtonBoundaries[this.SelectedTab].Top + 2f, this.LastButtonBoundaries[this.SelectedTab].Left - 2f, this.LastButtonBoundaries[this.SelectedTab].Bottom);
                    gr.DrawLine(_pn, this.LastButtonBoundaries[this.SelectedTab].Left - 2f, this.LastButtonBoundaries[this.SelectedTab].Top + 2f, x, this.LastButtonBoundaries[this.SelectedTab].Top + 2f);
                }
                if (this.SelectedTab < (this.Tabs.Root.Children.Count - 1))
                {
                    _pn.Color = this.ForeColor;
                    gr.DrawLine(_pn, this.LastButtonBoundaries[this.SelectedTab].Right, this.LastButtonBoundaries[this.SelectedTab].Top, this.LastBoundaries.Right, this.LastButtonBoundaries[this.SelectedTab].Top);
                    _pn.Color = this.ShadowColor;
                    gr.DrawLine(_pn, this.LastButtonBoundaries[this.SelectedTab].Right + 2f, this.LastButtonBoundaries[this.SelectedTab].Top + 2f, this.LastButtonBoundaries[this.SelectedTab].Right + 2f, this.LastButtonBoundaries[this.SelectedTab].Bottom);
                    gr.DrawLine(_pn, this.LastButtonBoundaries[this.SelectedTab].Right + 2f, this.LastButtonBoundaries[this.SelectedTab].Top + 2f, this.LastBoundaries.Right, this.LastButtonBoundaries[this.SelectedTab].Top + 2f);
                }
                _pn.Color = this.ForeColor;
                // Redraws the content area's side borders over the text drawn inside it.
                gr.DrawLine(_pn, this.LastBoundaries.Left, this.LastBoundaries.Top, this.LastBoundaries.Left, this.LastBoundaries.Bottom);
                gr.DrawLine(_pn, this.LastBoundaries.Right, this.LastBoundaries.Top, this.LastBoundaries.Right, this.LastBoundaries.Bottom);
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the tab tree from the owner unit's "Popup" sheet, then recalculates sizes. The
        /// old tabs are discarded, so SelectedTab may end up out of range until Paint resets it.
        /// </summary>
        public void UpdateFromEngine()
        {
            this.Tabs.Root.Children.Clear();
            if (this._engine.IsModelLoaded)
            {
                IList<ProcessCodeReader.SumoCode> sheet =
                    this.OwnerUnit.Parent.Project.Environment.UnitExpander.GetSheet(this.OwnerUnit.Parent,
                                                                                    this.OwnerUnit, "Popup");
                List<ProcessCodeReader.SumoCode> source = new List<ProcessCodeReader.SumoCode>();
                const string propertyName = "$info";
                foreach (ProcessCodeReader.SumoCode code in sheet)
                {
                    string property = code.GetProperty(propertyName);
                    // A connector popup keeps only codes whose $info is exactly
                    // "Location(<connector original name>)". The continue below keeps unit-level
                    // codes out of it.
                    if (this.OwnerConn != null)
                    {
                        if (string.Format("Location({0})", this.OwnerConn.OriginalName) == property)
                        {
                            source.Add(code);
                        }
                        continue;
                    }
                    // A unit popup keeps codes with a blank $info or "Location(Unit)".
                    if (string.IsNullOrWhiteSpace(property) || (property == "Location(Unit)"))
                    {
                        source.Add(code);
                    }
                }
                this.Tabs.AddDisplayTables(this.Tabs.Root, source.ToList<ProcessCodeReader.SumoCode>(), this.OwnerUnit, null);
                this.Tabs.Finalize(this._engine);
            }
            // This also covers the case where no model is loaded, since the tree was cleared
            // above.
            if (this.Tabs.Root.Children.Count == 0)
            {
                this.AddSorry();
            }
            this.CalculateSizes();
        }
    }
}
