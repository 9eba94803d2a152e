/*
 * Lays out and draws a scrollable grid of output rows, with a fixed name column on the left, a
 * unit column on the right and a header row on top, and maps mouse points back to grid positions.
 * CalculateSizes must run before Paint, because it sets the calculated name, unit and title sizes
 * that Paint and HitTest read. Paint records screen positions on each column and row, including
 * the unit column bounds that HitTest depends on. It draws the data cells first and then paints
 * the header, name and unit areas over them, so content scrolled beneath them is hidden.
 * Selection, hit results and GetCellContent share one index scheme: -1 is the name column or
 * header row, and Columns.Count is the unit column.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Sumo.GUI.Basic.TableViews.OutputDescriptors;
using Sumo.Support.Conversion;
using Sumo.Logic.Projects.V1;
using Sumo.Support.DataManipulation;

namespace Sumo.GUI.Charts.Tables.CustomCharts
{
    internal class TableChart
    {
        /// <summary>
        /// Static, so every instance shares this brush and pen; Paint sets their colours before
        /// each use rather than relying on an earlier value.
        /// </summary>
        static SolidBrush _br = new SolidBrush(Color.White);
        static Pen _pn = new Pen(Color.Black);

        BasicProject _project;

        public List<OutputRow> DataSource { get; set; }
        public List<ColumnDescriptor> Columns { get; set; }
        public float ItemHeight { get; set; }

        /// <summary>
        /// A positive override wins, and zero or a negative value falls back to the value from
        /// CalculateSizes. NameWidth and UnitWidth below follow the same rule.
        /// </summary>
        public float TitleHeight
        {
            get 
            {
                if (TitleHeightOverride > 0)
                    return TitleHeightOverride;

                return CalculatedTitleHeight; 
            }
        }

        public float TitleHeightOverride { get; set; }

        public float CalculatedTitleHeight { get; private set; }

        public float MinContentWidth { get; set; }

        public int Width { get; set; }
        public int Height { get; set; }

        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public Color HeaderColor { get; set; }

        public float CalculatedNameWidth { get; private set; }

        public float NameWidthOverride { get; set; }
        public float NameWidth
        {
            get
            {
                if (NameWidthOverride > 0)
                    return NameWidthOverride;
                else return CalculatedNameWidth;
            }
        }

        public float CalculatedUnitWidth { get; private set; }

        public float UnitWidthOverride { get; set; }
        public float UnitWidth {
            get
            {
                if (UnitWidthOverride > 0)
                    return UnitWidthOverride;
                else return CalculatedUnitWidth;
            }
        }

        public float ContentWidth { get; private set; }

        public float ContentHeight { get; private set; }

        public float ContentHSpace { get; private set; }

        public float ContentVSpace { get; private set; }

        /// <summary>
        /// Set by Paint, not by CalculateSizes, and read by HitTest, so hit testing before the
        /// first paint sees zero for both.
        /// </summary>
        public float UnitColumnXStart { get; private set; }
        public float UnitColumnXEnd { get; private set; }

        public Font Font { get; set; }

        public int HorizontalOffset { get; set; }

        public int VerticalOffset { get; set; }

        /// <summary>
        /// Selection holds grid indices, not pixels: X spans columns and Y spans rows, with -1 for
        /// the name column or header row and Columns.Count for the unit column. The constructor and
        /// ClearSelection use (-2,-2,0,0), which no index can fall inside.
        /// </summary>
        public Rectangle Selection { get; set; }
        public Color SelectionColor { get; set; }

        string _unit;
        string _name;

        SymbolDescriptor _namecol = SymbolDescriptor.Instance;
        UnitDescriptor _unitcol = UnitDescriptor.Instance;

        public TableChart(BasicProject project)
        {
            _project = project;
            // Row height scales with the DPI ratio and is truncated to whole pixels; for example,
            // a ratio of 1.5 gives 30.
            ItemHeight = (int)(20 * SumoSettings.GUISettings.DPIHandler.DPIRatio);

            MinContentWidth = 100;
            Width = 300;
            Height = 300;

            BackColor = Color.White;
            ForeColor = Color.Black;
            HeaderColor = Color.FromArgb(240, 240, 255);

            SelectionColor = Color.LightBlue;

            _unit = "Unit";
            _name = "Name";

            Font = SystemFonts.DefaultFont;

            Columns = new List<ColumnDescriptor>();
            DataSource = new List<OutputRow>();

            Selection = new Rectangle(-2, -2, 0, 0);
        }

        /// <summary>
        /// Measures with the given Graphics the widest name and the widest unit. The name width is
        /// the larger of the header label and any row's symbol text plus one pixel. The unit width
        /// is the larger of the header label and the converter's widest unit. It then sums the
        /// column widths and finds the tallest wrapped column title.
        /// </summary>
        public void CalculateSizes(Graphics gr)
        {
            float nsize = gr.MeasureString(_name, Font).Width;
            float usize = gr.MeasureString(_unit, Font).Width;
            float tmp = UnitConverter.MasterInstance.GetWidestUnit(Font);
            if (tmp > usize) usize = tmp;

            ContentHeight = DataSource.Count * ItemHeight;
            foreach (OutputRow row in DataSource)
            {
                tmp = (int)gr.MeasureString(_namecol.GetStringValue(row, null, UnitConverter.MasterInstance), Font).Width + 1;
                if (tmp > nsize) nsize = tmp;
            }

            float titleheight = 0;
            ContentWidth = 0;
            foreach (ColumnDescriptor column in Columns)
            {
                ContentWidth += column.ColumnWidth;

                // Each title is measured wrapped to its column's width with a large height limit,
                // so a long title counts as several lines.
                tmp = gr.MeasureString(column.Title, Font, new SizeF(column.ColumnWidth, 1000)).Height;
                if (tmp > titleheight) titleheight = tmp;
            }

            // When the name and unit columns plus the minimum content width exceed the control
            // width, both columns are shrunk by the shortfall, split in proportion to their
            // widths.
            if (nsize + usize + MinContentWidth > Width)
            {
                // Example: Width 300, nsize 150, usize 100 and MinContentWidth 100 give a
                // shortfall of 50. nsize loses 50*150/250 = 30 and usize loses 20, leaving 120 +
                // 80 + 100 = 300.
                tmp = nsize + usize + MinContentWidth - Width;
                float total = nsize + usize;

                nsize -= tmp * nsize / total;
                usize -= tmp * usize / total;

                // Both widths are floored at zero.
                if (nsize <= 0) nsize = 0;
                if (usize <= 0) usize = 0;
            }

            CalculatedNameWidth = nsize;
            CalculatedUnitWidth = usize;
            // Uses NameWidth and UnitWidth, so the overrides, not only the widths just calculated,
            // decide the free space.
            ContentHSpace = Width - NameWidth - UnitWidth;
            ContentVSpace = Height - ItemHeight;
            // Title height is rounded up to whole rows and gains a row even on an exact multiple.
            // With ItemHeight 20, a title 30 high gives 40, one 20 high also gives 40, and no
            // columns give 20.
            CalculatedTitleHeight = ((int)(titleheight / ItemHeight) + 1) * ItemHeight;
        }

        /// <summary>
        /// Draws in layers: background, data cells, column titles and grid lines, then the name and
        /// unit strips and the header corners over them. Content starts at NameWidth -
        /// HorizontalOffset and TitleHeight - VerticalOffset, so the scroll offsets move only the
        /// data area.
        /// </summary>
        public void Paint(Graphics gr)
        {
            float x = NameWidth - HorizontalOffset;
            float y = TitleHeight - VerticalOffset;


            _br.Color = BackColor;
            _pn.Color = ForeColor;
            gr.FillRectangle(_br, 0, 0, Width, Height);

            float x1 = x;
            float y1 = y;
            int col = 0;
            int row = 0;
            float xseparator = 0;
            float usizex = 0;
            float botline = 0;

            _br.Color = ForeColor;

            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            //calculate column starts and end first
            
            xseparator = NameWidth;
            x1 = x;
            int j = 0;
            // Stores each column's index and its on-screen span, scroll offset included, before
            // anything is drawn.
            foreach (ColumnDescriptor column in Columns)
            {
                column.ColumnIndex = j;
                column.StartX = x1;
                column.EndX = x1 + column.ColumnWidth;
                x1 += column.ColumnWidth;
                j++;
            }
            xseparator = x1;
            // The unit column follows the last data column but is pinned to the right edge once
            // the columns run past Width - UnitWidth, so it stays in view while scrolling.
            if (xseparator > Width - UnitWidth)
            {
                xseparator = Width - UnitWidth;
            }
            usizex = xseparator + UnitWidth;
            UnitColumnXStart = xseparator;
            UnitColumnXEnd = usizex;
            y1 = y;

            //calculate row starts and end first
            foreach (OutputRow r in DataSource)
            {
                // Spans are recorded for every row, visible or not; afterwards botline is the
                // bottom of the last row.
                r.StartY = y1;
                r.EndY = y1 + ItemHeight;

                y1 += ItemHeight;
            }

            botline = y1;

            //Draw data
            col = 0;
            row = 0;
            y1 = y;
            x1 = x;
            format.FormatFlags |= StringFormatFlags.NoWrap;

            
            // Rows above the top edge are skipped but still counted, so row keeps matching the
            // data index that Selection uses. The loop stops at the first row starting below the
            // bottom edge. Rows partly under the header are drawn here and covered later by the
            // header fill.
            foreach (OutputRow r in DataSource)
            {
                if (y1 > Height) break;

                if (y1 < 0)
                {
                    row++;
                    y1 += ItemHeight;
                    continue;
                }

                x1 = x;
                col = 0;

                foreach (ColumnDescriptor column in Columns)
                {
                    if (x1 > Width) break;

                    // Columns lying wholly left of the view are skipped the same way, still
                    // advancing col and x1.
                    if (x1 + column.ColumnWidth < 0)
                    {
                        col++;
                        x1 += column.ColumnWidth;
                        continue;
                    }

                    _br.Color = ForeColor;

                    RectangleF rect = new RectangleF(x1, y1, column.ColumnWidth, ItemHeight);
                    // A cell is highlighted when both its column and row fall in Selection's
                    // half-open ranges; for example, Selection (1,0,2,3) covers columns 1 to 2 and
                    // rows 0 to 2.
                    if (Selection.Left <= col && Selection.Right > col)
                        if (Selection.Top <= row && Selection.Bottom > row)
                        {
                            _br.Color = SelectionColor;
                            gr.FillRectangle(_br, rect);
                            _br.Color = ForeColor;
                        }
                    // This text is shown when the row has no cell for this column. Error cells are
                    // drawn in red, and the brush returns to ForeColor at the next cell.
                    string ptext = "BUG";
                    if (r.Cells.ContainsKey(column))
                    {
                        if (r.Cells[column].IsError())
                            _br.Color = System.Drawing.Color.Red;

                        ptext = column.GetStringValue(r, r.Formatter, UnitConverter.MasterInstance);
                    }
                    gr.DrawString(ptext, Font, _br, rect, format);
                    x1 += column.ColumnWidth;
                    col++;
                }
                y1 += ItemHeight;
                row ++;
            }




           
            //Draw head

            _br.Color = HeaderColor;
            // Paints the header band across the name, data and unit areas, hiding data rows
            // scrolled up beneath it before the titles are drawn.
            gr.FillRectangle(_br, 0, 0, usizex, TitleHeight); 
            _br.Color = ForeColor;


            x1 = x;
            col = 0;
            // Header cells use row -1, so they are highlighted only when Selection's top reaches
            // -1.
            row = -1;

            // Titles may wrap, unlike the cell text, which is drawn with NoWrap.
            format.FormatFlags &= ~StringFormatFlags.NoWrap;

            foreach (ColumnDescriptor column in Columns)
            {
                if (x1 > Width) break;

                if (x1 + column.ColumnWidth < 0)
                {
                    x1 += column.ColumnWidth;
                    col++;
                    continue;
                }

                RectangleF rect = new RectangleF(x1, 0, column.ColumnWidth, TitleHeight);
                if (Selection.Left <= col && Selection.Right > col)
                    if (Selection.Top <= row && Selection.Bottom > row)
                    {
                        _br.Color = SelectionColor;
                        gr.FillRectangle(_br, rect);
                        _br.Color = ForeColor;
                    }
                format.Alignment = StringAlignment.Center;
                gr.DrawString(column.Title, Font, _br, rect, format);
                x1 += column.ColumnWidth;
                col++;
            }

            x1 = x;
            foreach (ColumnDescriptor column in Columns)
            {
                if (x1 > Width) break;

                if (x1 + column.ColumnWidth < 0)
                {
                    x1 += column.ColumnWidth;
                    continue;
                }

                // Only lines strictly between the name and unit columns are drawn here; the
                // boundary lines are drawn later.
                if(x1 > NameWidth && x1 < xseparator)
                    gr.DrawLine(_pn, x1, 0, x1, botline);
                x1 += column.ColumnWidth;
            }



            //Erase the edges again


            _br.Color = BackColor;
            // Erases whatever data or titles scrolled under the fixed name and unit strips before
            // those strips are redrawn.
            gr.FillRectangle(_br, 0, 0, NameWidth, Height);
            gr.FillRectangle(_br, xseparator, 0, UnitWidth, Height);

            //Drawrows

            y1 = y;
            _br.Color = ForeColor;

            col = -1;
            row = 0;
            format.FormatFlags |= StringFormatFlags.NoWrap;
            foreach (OutputRow r in DataSource)
            {
                if (y1 > Height) break;

                if (y1 < 0)
                { 
                    y1 += ItemHeight;
                    row ++;
                    continue;
                }

                RectangleF rect = new RectangleF(0, y1, NameWidth, ItemHeight);
                col = -1;
                // The name cell uses column -1 and the unit cell uses Columns.Count, matching the
                // Selection and GetCellContent index scheme.
                if (Selection.Left <= col && Selection.Right > col)
                    if (Selection.Top <= row && Selection.Bottom > row)
                    {
                        _br.Color = SelectionColor;
                        gr.FillRectangle(_br, rect);
                        _br.Color = ForeColor;
                    }
                format.Alignment = StringAlignment.Near;
                gr.DrawString(_namecol.GetStringValue(r, null, UnitConverter.MasterInstance), Font, _br, rect, format);

                rect = new RectangleF(xseparator, y1, UnitWidth, ItemHeight);
                col = Columns.Count;

                if (Selection.Left <= col && Selection.Right > col)
                    if (Selection.Top <= row && Selection.Bottom > row)
                    {
                        _br.Color = SelectionColor;
                        gr.FillRectangle(_br, rect);
                        _br.Color = ForeColor;
                    }
    
                format.Alignment = StringAlignment.Center;
                gr.DrawString(_unitcol.GetStringValue(r, null, UnitConverter.MasterInstance), Font, _br, rect, format);
                
                

                // A row's top line is skipped while the row still begins inside the header, so the
                // line never crosses the column titles.
                if (y1 > TitleHeight)
                {
                    gr.DrawLine(_pn, 0, y1, usizex, y1);
                }
                y1 += ItemHeight;
                row ++;
            }

            //Last line
            gr.DrawLine(_pn, 0, y1, usizex, y1);

            //Draw head again
            
            _br.Color = (Selection.Top == -1 && Selection.Left == -1) 
                    ? SelectionColor : HeaderColor;
            // The header corner cells are highlighted when the selection includes the header row
            // (-1) together with the name column (-1), or with the unit column (Right past
            // Columns.Count).
            gr.FillRectangle(_br, 0, 0, NameWidth, TitleHeight);

            _br.Color = (Selection.Top == -1 && Selection.Right > Columns.Count)
                    ? SelectionColor : HeaderColor;
            gr.FillRectangle(_br, xseparator, 0, usizex - xseparator, TitleHeight);     

            
            _br.Color = ForeColor;

            gr.DrawLine(_pn, NameWidth, 0, NameWidth, botline);
            gr.DrawLine(_pn, xseparator, 0, xseparator, botline);
            gr.DrawLine(_pn, 0, TitleHeight, usizex, TitleHeight);


            RectangleF remrect = new RectangleF(0, 0, NameWidth, TitleHeight);
            format.Alignment = StringAlignment.Near;
            gr.DrawString(_name, Font, _br, remrect, format);

            remrect = new RectangleF(xseparator, 0, UnitWidth, TitleHeight);
            format.Alignment = StringAlignment.Center;
            gr.DrawString(_unit, Font, _br, remrect, format);


            //Bounding box
            gr.DrawRectangle(_pn, 0, 0, usizex, Math.Min(botline, (float)Height));
        }

        /// <summary>
        /// Classifies a point. A 5-pixel band at a column border reports ColumnLine with the index
        /// of the column left of the border: -1 for the name column, Columns.Count for the unit
        /// column's right edge. Points more than 5 pixels right of the unit column, rows outside
        /// the data, and space beyond the last data column return None.
        /// </summary>
        public TableChartHitTestResult HitTest(Point p)
        {
            if (p.X > UnitColumnXEnd + 5)
                return new TableChartHitTestResult(TableChartHitEnum.None, -1, -1);
            if (p.Y < TitleHeight)
            {
                if (p.X <= NameWidth)
                {
                    if (p.X >= NameWidth - 5)
                        return new TableChartHitTestResult(TableChartHitEnum.ColumnLine, -1, -1); //Resize Name Column
                    if (p.Y >= TitleHeight - 5)
                        return new TableChartHitTestResult(TableChartHitEnum.HeaderRowLine, -1, -1);
                    return new TableChartHitTestResult(TableChartHitEnum.NameHeader, -1, -1);
                }
                else if (p.X >= UnitColumnXStart)
                {
                    if (p.X < UnitColumnXStart + 5)
                        return new TableChartHitTestResult(TableChartHitEnum.ColumnLine, Columns.Count - 1, -1);
                    if(p.X > UnitColumnXEnd - 5)
                        return new TableChartHitTestResult(TableChartHitEnum.ColumnLine, Columns.Count, -1);
                    return new TableChartHitTestResult(TableChartHitEnum.UnitHeader, Columns.Count, -1);
                }
                else
                {
                    float x = NameWidth - HorizontalOffset;
                    int col = 0;
                    foreach (ColumnDescriptor column in Columns)
                    {
                        // Ranges are inclusive at both ends, so on a shared border the left column
                        // matches first. Within a column, a point near its left edge means the
                        // previous column's border (col - 1), and a point near its right edge
                        // means its own border.
                        if (x <= p.X && x + column.ColumnWidth >= p.X)
                        {
                            if (x >= p.X - 5)
                                return new TableChartHitTestResult(TableChartHitEnum.ColumnLine, col - 1, -1);
                            else if (x + column.ColumnWidth - 5 <= p.X)
                                return new TableChartHitTestResult(TableChartHitEnum.ColumnLine, col, -1);

                            return new TableChartHitTestResult(TableChartHitEnum.ColumnHeader, col, -1);
                        }

                        x += column.ColumnWidth;
                        col++;
                    }
                }
            }
            else
            {
                // The row index is the offset below the header plus the scroll, truncated. For
                // example, TitleHeight 40, ItemHeight 20, VerticalOffset 10 and p.Y 75 give (75 +
                // 10 - 40) / 20 = 2.25, so row 2.
                int row = (int)((p.Y + VerticalOffset - TitleHeight) / ItemHeight);
                if (row < 0 || row >= DataSource.Count) return new TableChartHitTestResult(TableChartHitEnum.None, -1, -1);
                if (p.X <= NameWidth)
                {
                    // Within the name column, the top 5 pixels of the body also count as the
                    // header's bottom border.
                    if (p.Y <= TitleHeight + 5)
                        return new TableChartHitTestResult(TableChartHitEnum.HeaderRowLine, -1, -1);
                    return new TableChartHitTestResult(TableChartHitEnum.NameColumn, -1, row);
                }
                else if (p.X >= UnitColumnXStart)
                    return new TableChartHitTestResult(TableChartHitEnum.UnitColumn, Columns.Count, row);
                else
                {
                    float x = NameWidth - HorizontalOffset;
                    int col = 0;
                    foreach (ColumnDescriptor column in Columns)
                    {
                        if (x <= p.X && x + column.ColumnWidth >= p.X)
                        {
                            return new TableChartHitTestResult(TableChartHitEnum.Cell, col, row);
                        }

                        x += column.ColumnWidth;
                        col++;
                    }
                }
            }

            return new TableChartHitTestResult(TableChartHitEnum.None, -1, -1); 
        }

        public void ClearSelection()
        {
            Selection = new Rectangle(-2, -2, 0, 0);
        }

        /// <summary>
        /// True only when both corners are at -1 or above and the rectangle is not empty, so the
        /// cleared (-2,-2,0,0) state reports nothing selected.
        /// </summary>
        public bool SomethingSelected()
        {
            return Selection.Left >= -1
                && Selection.Top >= -1
                && Selection.Width > 0
                && Selection.Height > 0;
        }

        public string GetCellContent(int x, int y)
        {
            // x may run from -1 to Columns.Count and y from -1 to DataSource.Count - 1; anything
            // else yields an empty string.
            if (x < -1 || y < -1 || x >= Columns.Count + 1 || y >= DataSource.Count)
            {
                return "";
            }

            // Row -1 is the header: the name and unit labels sit at the two ends, with the column
            // titles between them.
            if(y == -1)
            {
                if(x == -1)
                {
                    return _name;
                }

                if(x == Columns.Count)
                {
                    return _unit;
                }

                return Columns[x].Title;
            }

            if(x == -1)
            {
                return _namecol.GetStringValue(DataSource[y], DataSource[y].Formatter, UnitConverter.MasterInstance);
            }

            if(x == Columns.Count)
            {
                return _unitcol.GetStringValue(DataSource[y], DataSource[y].Formatter, UnitConverter.MasterInstance);
            }

            return Columns[x].GetStringValue(DataSource[y], DataSource[y].Formatter, UnitConverter.MasterInstance); 
        }

    }

    /// <summary>
    /// Holds the kind of hit plus column and row indices. HitTest passes -1 for an index that does
    /// not apply, and uses -1 and Columns.Count for the name and unit columns.
    /// </summary>
    internal class TableChartHitTestResult
    {
        public TableChartHitEnum Type { get; protected set; }
        public int ColumnIndex { get; protected set; }
        public int RowIndex { get; protected set; }

        public TableChartHitTestResult(TableChartHitEnum type, int col, int row)
        {
            Type = type;
            ColumnIndex = col;
            RowIndex = row;
        }
    }
}
