/*
 * Fills a tabbed settings dialog from a clone of a time chart and writes the edited values back
 * into that clone. ApplyChart must run before the form is shown: it clones the chart, copies every
 * setting into the controls, and selects a line and a tab. General and axis settings stay in the
 * controls until OK, when bt_ok_Click copies them all into the clone. Line settings and the export
 * act on the clone at once. _filling stops the line controls' handlers from writing back while a
 * line's values are loaded into them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Sumo.GUI.Charts.Timecharts.CustomCharts;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Charts.Timecharts
{
    /// <summary>
    /// Dialog editing a time chart's general look, axes, lines and export. It edits a clone, which
    /// the caller takes from ModifiedChart after OK and applies with CommandCopyTimechartSettings.
    /// </summary>
    partial class AxesConfiguration : Form
    {
        /// <summary>
        /// Null until ApplyChart runs, and every handler and ModifiedChart read it, so the dialog
        /// must not be shown before that call.
        /// </summary>
        private CustomCharts.TimeChart _modified;
        /// <summary>
        /// The chosen font is held apart from the clone until OK copies it in.
        /// </summary>
        private Font _font;
        /// <summary>
        /// Set while the line controls are filled from a line, so their change handlers do not
        /// write the values back.
        /// </summary>
        private bool _filling = false;

        public CustomCharts.TimeChart ModifiedChart
        {
            get { return _modified; }
        }

        public AxesConfiguration()
        {
            InitializeComponent();

            // Indexed by the AutoMode value; Fixed is the same value as Off.
            foreach (ComboBox cb in new ComboBox[] { cb_autoxmin, cb_autoxmax })
            {
                cb.Items.AddRange(new object[] { "Off", "Growing", "Window" });
            }

            // Items are added from None up to but not including Max, so an item's index equals its
            // PointStyle value; both line handlers rely on that.
            for (PointStyle ps = PointStyle.None; ps < PointStyle.Max; ps++)
            {
                cb_pointstyle.Items.Add(ps.ToString());
            }
        }

        /// <summary>
        /// Shows a clone of chart on the given page; on the lines page the given line is selected.
        /// </summary>
        public void ApplyChart(CustomCharts.TimeChart chart, InitialPage page, TimeLine line)
        {
            _modified = chart.Clone();

            _font = _modified.Font;
            lb_font.Text = _font.Name + ", " + _font.SizeInPoints.ToString() + " pt";
            bt_forecolor.BackColor = _modified.ForeColor;
            bt_backcolor.BackColor = _modified.BackColor;
            // NumericUpDown.Value throws on a value outside Minimum..Maximum, so the stored value
            // is clamped first. With the 1 to 100 range, a SplitX of 0 shows as 1 and 150 as 100,
            // and OK then stores the clamped number.
            nud_splitx.Value = Math.Max(nud_splitx.Minimum, Math.Min(nud_splitx.Maximum, _modified.SplitX));
            nud_splity.Value = Math.Max(nud_splity.Minimum, Math.Min(nud_splity.Maximum, _modified.SplitY));

            tb_xaxle.Text = _modified.XAxle;
            tb_yaxle.Text = _modified.YAxle;
            nud_decx.Value = Math.Max(nud_decx.Minimum, Math.Min(nud_decx.Maximum, _modified.XFormat.Decimals));
            nud_decy.Value = Math.Max(nud_decy.Minimum, Math.Min(nud_decy.Maximum, _modified.YFormat.Decimals));
            // The AutoMode value is used as an index into the three items, so it must lie between
            // 0 and 2.
            cb_autoxmin.SelectedIndex = (int)_modified.AutoXMin;
            cb_autoxmax.SelectedIndex = (int)_modified.AutoXMax;
            tb_window.Text = SumoConverter.ToString(_modified.AutoXWindow);
            chk_autoymin.Checked = _modified.AutoYMin;
            chk_autoymax.Checked = _modified.AutoYMax;
            tb_minx.Text = SumoConverter.ToString(_modified.MinX);
            tb_maxx.Text = SumoConverter.ToString(_modified.MaxX);
            tb_miny.Text = SumoConverter.ToString(_modified.MinY);
            tb_maxy.Text = SumoConverter.ToString(_modified.MaxY);
            chk_autoscale.Checked = _modified.AutoScale;

            lb_lines.Items.Clear();
            foreach (TimeLine tl in _modified.TimeLines)
            {
                lb_lines.Items.Add(String.IsNullOrEmpty(tl.FormattedName) ? tl.Name : tl.FormattedName);
            }

            // The clone keeps the order of the lines, so the index finds the clone of line.
            int index = line == null ? -1 : chart.TimeLines.IndexOf(line);
            // If no line is given or it is not found, the first line is selected; with no lines
            // the index stays -1 and the group box is disabled.
            if (index < 0 && lb_lines.Items.Count > 0)
            {
                index = 0;
            }
            lb_lines.SelectedIndex = index;
            // Called directly because after Items.Clear the index is already -1, and setting -1
            // again raises no event. The call still sets the group box's enabled state and fills
            // the line controls.
            lb_lines_SelectedIndexChanged(lb_lines, EventArgs.Empty);

            // The page value is used as a tab index: 0 General, 1 Axes, 2 Lines, 3 Export, in the
            // order the tabs were added.
            tc_pages.SelectedIndex = (int)page;
        }

        private TimeLine SelectedLine
        {
            get
            {
                // The list box was filled in TimeLines order, so its index maps directly to the
                // clone's line.
                return lb_lines.SelectedIndex < 0 ? null : _modified.TimeLines[lb_lines.SelectedIndex];
            }
        }

        private void lb_lines_SelectedIndexChanged(object sender, EventArgs e)
        {
            TimeLine tl = SelectedLine;
            gb_line.Enabled = tl != null;
            if (tl == null)
            {
                return;
            }

            // Each assignment below raises line_ValueChanged. Without the flag, the first one
            // would write the new width together with the previous line's radius and point style
            // into this line.
            _filling = true;
            bt_linecolor.BackColor = tl.Color;
            // Clamped to 0..20 because NumericUpDown rejects values out of range; for example, a
            // width of 25.5 shows as 20.
            nud_linewidth.Value = (decimal)Math.Max(0.0f, Math.Min((float)nud_linewidth.Maximum, tl.Line));
            cb_pointstyle.SelectedIndex = (int)tl.PointStyle;
            nud_pradius.Value = (decimal)Math.Max(0.0f, Math.Min((float)nud_pradius.Maximum, tl.PRadius));
            _filling = false;
        }

        private void line_ValueChanged(object sender, EventArgs e)
        {
            TimeLine tl = SelectedLine;
            if (_filling || tl == null)
            {
                return;
            }

            // All three values are written whichever control changed, and they go straight into
            // the clone's line rather than waiting for OK.
            tl.Line = (float)nud_linewidth.Value;
            tl.PRadius = (float)nud_pradius.Value;
            // Skipped while the drop-down list has no item selected, since -1 is not a point
            // style.
            if (cb_pointstyle.SelectedIndex >= 0)
            {
                tl.PointStyle = (PointStyle)cb_pointstyle.SelectedIndex;
            }
        }

        private void bt_linecolor_Click(object sender, EventArgs e)
        {
            TimeLine tl = SelectedLine;
            if (tl == null)
            {
                return;
            }

            cd_color.Color = tl.Color;
            if (cd_color.ShowDialog(this) == DialogResult.OK)
            {
                // The line colour goes into the clone at once; the button only mirrors it.
                tl.Color = cd_color.Color;
                bt_linecolor.BackColor = cd_color.Color;
            }
        }

        private void bt_color_Click(object sender, EventArgs e)
        {
            // Shared by the fore and back colour buttons; the button's BackColor holds the choice
            // until bt_ok_Click reads it.
            Button bt = (Button)sender;
            cd_color.Color = bt.BackColor;
            if (cd_color.ShowDialog(this) == DialogResult.OK)
            {
                bt.BackColor = cd_color.Color;
            }
        }

        private void bt_font_Click(object sender, EventArgs e)
        {
            fd_font.Font = _font;
            if (fd_font.ShowDialog(this) == DialogResult.OK)
            {
                _font = fd_font.Font;
                lb_font.Text = _font.Name + ", " + _font.SizeInPoints.ToString() + " pt";
            }
        }

        /// <summary>
        /// Writes the chart with its points as an R script (the chart's own RCode).
        /// </summary>
        private void bt_export_Click(object sender, EventArgs e)
        {
            // Saves the clone as it stands: line edits are already in it, but general and axis
            // edits are not copied until OK.
            if (sd_export.ShowDialog(this) == DialogResult.OK)
            {
                _modified.SaveToFile(sd_export.FileName);
            }
        }

        private void bt_ok_Click(object sender, EventArgs e)
        {
            // Copies every control into the clone in one pass; before this, only line settings had
            // reached it.
            _modified.Font = _font;
            _modified.ForeColor = bt_forecolor.BackColor;
            _modified.BackColor = bt_backcolor.BackColor;
            _modified.SplitX = (int)nud_splitx.Value;
            _modified.SplitY = (int)nud_splity.Value;

            _modified.XAxle = tb_xaxle.Text;
            _modified.YAxle = tb_yaxle.Text;
            _modified.XFormat.Decimals = (int)nud_decx.Value;
            _modified.YFormat.Decimals = (int)nud_decy.Value;
            _modified.AutoXMin = (AutoMode)cb_autoxmin.SelectedIndex;
            _modified.AutoXMax = (AutoMode)cb_autoxmax.SelectedIndex;
            _modified.AutoXWindow = (float)SumoConverter.ToDouble(tb_window.Text, _modified.AutoXWindow);
            _modified.AutoYMin = chk_autoymin.Checked;
            _modified.AutoYMax = chk_autoymax.Checked;
            _modified.MinX = SumoConverter.ToDouble(tb_minx.Text, _modified.MinX);
            _modified.MaxX = SumoConverter.ToDouble(tb_maxx.Text, _modified.MaxX);
            _modified.MinY = SumoConverter.ToDouble(tb_miny.Text, _modified.MinY);
            _modified.MaxY = SumoConverter.ToDouble(tb_maxy.Text, _modified.MaxY);
            _modified.AutoScale = chk_autoscale.Checked;

            // Setting DialogResult before Close lets the caller of ShowDialog see OK; Cancel
            // relies on the button's own DialogResult.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
