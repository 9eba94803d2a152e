/*
 * Builds a multi-sheet Excel report of a plant project from an Excel template. The sheets cover
 * the plant drawing, the parameter tables, each unit with its input data, and every chart tab of
 * the output setup. A caller constructs it with the template path, calls Begin to open a
 * ReportMaker for the target file, calls Write with the project, then calls Close to finish the
 * workbook. Each writer fills a SheetFillingInfo with labels, images and FillingTables and hands
 * it, with a template block name such as "chart" or "procunit", to ReportMaker.AddDataToSheet.
 * Images are drawn with GDI+ into PNG files in the project data folder and deleted once their
 * sheet has been filled.
 */
using System;
using System.Linq;
using Sumo.Support.Reporting;
using Sumo.Support.Conversion;
using Sumo.Logic.Plants;
using Sumo.Logic.SystemCodes;
using Sumo.GUI.Basic.TableViews;
using Sumo.Support.Logging;
using Sumo.GUI.Charts;
using DocumentFormat.OpenXml.Spreadsheet;
using Sumo.GUI.Charts.Timecharts;
using Sumo.GUI.Charts.Barcharts;
using Sumo.Support.DataManipulation;
using Sumo.Logic.Projects.V1;
using Sumo.GUI.Charts.Piecharts;
using Sumo.Support.Initialization;
using Sumo.GUI.Charts.SankeyCharts;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using Color = System.Drawing.Color;
using Parameter = Sumo.Support.DataManipulation.Parameter;
using ParameterDescriptors = Sumo.GUI.Basic.TableViews.ParameterDescriptors;

namespace Sumo.Logic.Projects {
    /// <summary>
    /// Holds one loaded template and, between Begin and Close, one ReportMaker. Calling Begin again
    /// replaces the ReportMaker and resets the sheet-name counters, so one instance can produce
    /// several workbooks in turn.
    /// </summary>
    class ReportProject {
        /// <summary>
        /// Loaded once in the constructor and handed to every ReportMaker that Begin creates.
        /// </summary>
        ExcelTemplate _template;
        /// <summary>
        /// Report chart size in pixels, set only by Write from the INI settings and read by the
        /// chart writers; before Write runs both hold 0.
        /// </summary>
        int _chartwidth;
        int _chartheight;

        /// <summary>
        /// Created by Begin and set back to null by Close; every writer below calls into it, so
        /// Begin has to come first.
        /// </summary>
        public ReportMaker ReportMaker {
            get;
            set;
        }

        /// <summary>
        /// Draws the whole plant into a bitmap and saves it to path, in the order units, pipes,
        /// then pipe names. With maxdimension 0 the plant is drawn at one pixel per plant unit;
        /// otherwise unitscale only shrinks it so that neither side exceeds maxdimension, and it
        /// never enlarges.
        /// </summary>
        public static void ExportPlantImage(BasicProject project, string path, bool shownames = true, int maxdimension = 0, bool box = false) {
            RectangleF plantboundaries = project.PlantSetup.Plant.GetPlantBoundaries();
            float unitscale = 1.0f;
            float width = plantboundaries.Width;
            float height = plantboundaries.Height;
            // Example: bounds of 2000 by 1000 with maxdimension 500 give unitscale 500/2000 = 0.25
            // at the width test; the height then comes to 250, so the second test leaves it alone
            // and the bitmap is 500 by 250.
            if (maxdimension > 0) {
                if (width * unitscale > maxdimension) {
                    unitscale = maxdimension / width;
                }
                // This test uses the already reduced scale, so the smaller of the two ratios wins:
                // bounds of 1000 by 4000 with maxdimension 500 give 0.5 from the width, then
                // 4000*0.5 = 2000 > 500 lowers it to 0.125.
                if (height * unitscale > maxdimension) {
                    unitscale = maxdimension / height;
                }
            }
            Bitmap bitmap = null;
            // With box the canvas is a maxdimension square with the plant centred in it; otherwise
            // it is the scaled plant size, truncated to whole pixels.
            if(box) {
                bitmap = new Bitmap(maxdimension, maxdimension);
            } else {
                bitmap = new Bitmap((int)(width * unitscale), (int)(height * unitscale));
            }
            SolidBrush sb = new SolidBrush(Color.White);
            Graphics g = Graphics.FromImage(bitmap);
            if(box) {
                // GDI+ prepends each transform, so points pass through these calls in reverse:
                // shift by -Left,-Top, shift by half the size, scale, then move to the canvas
                // centre. With Left 100, Top 50, size 2000 by 1000 and maxdimension 500, the plant
                // centre (1100, 550) becomes (0, 0), stays at (0, 0) after scaling by 0.25 and
                // lands at (250, 250).
                g.TranslateTransform(maxdimension * 0.5f, maxdimension * 0.5f);
                g.ScaleTransform(unitscale, unitscale);
                g.TranslateTransform(-width * 0.5f, -height * 0.5f);
                g.TranslateTransform(-plantboundaries.Left, -plantboundaries.Top);
            } else {
                // Maps the top-left corner of the plant bounds to pixel (0, 0) and scales from
                // there.
                g.ScaleTransform(unitscale, unitscale);
                g.TranslateTransform(-plantboundaries.Left, -plantboundaries.Top);
            }
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // The transform already carries unitscale, so the units and pipes paint themselves at
            // scale 1.
            float scale = 1f;
            foreach (ProcUnit u in project.PlantSetup.Plant.Units.Values) {
                // SpecAngles is set to 0 on every unit before painting and is not restored, so
                // this export changes the units' state.
                u.SpecAngles = 0;
                // A unit's name is drawn only if both the unit's own ShowName and the shownames
                // argument are set.
                u.Paint(g, scale, u.ShowName & shownames);
            }
            // Pipes are painted after all units, so they cover unit drawings where they overlap.
            foreach (Pipe p in project.PlantSetup.Plant.Pipes.Values) {
                p.Paint(g, scale, true);
            }
            // Names are drawn in a separate pass after every pipe, so no later pipe line is
            // painted over a label.
            foreach (Pipe p in project.PlantSetup.Plant.Pipes.Values) {
                if (p.ShowName && shownames) {
                    p.PaintName(g, scale, null);
                }
            }
            bitmap.Save(path);
            bitmap.Dispose();
            g.Dispose();
        }

        /// <summary>
        /// Saves a picture of one unit at twice its size on a canvas of 2*width+1 by 2*height+1
        /// pixels, with the unit centred. A 40 by 30 unit gives an 81 by 61 bitmap centred at (40,
        /// 30), painted with scale 2.
        /// </summary>
        void ExportPUImage(ProcUnit pu, string path) {
            bool v = pu.VerticalMirror;
            bool h = pu.HorizontalMirror;
            Bitmap bitmap = new Bitmap((int)pu.Size.Width * 2 + 1, (int)pu.Size.Height * 2 + 1);
            Graphics g = Graphics.FromImage(bitmap);
            // Mirroring is switched off for the drawing so the picture shows the unmirrored shape;
            // the saved flags are put back after the file is written.
            pu.HorizontalMirror = false;
            pu.VerticalMirror = false;
            pu.PaintRec(g, pu.Size.Width * 2 * 0.5f, pu.Size.Height * 2 * 0.5f, pu.Size.Width * 2, pu.Size.Height * 2, 0, false, true, 2.0f);
            bitmap.Save(path);
            bitmap.Dispose();
            g.Dispose();
            pu.HorizontalMirror = h;
            pu.VerticalMirror = v;
        }

        /// <summary>
        /// Counts how often each cleaned, truncated title has been requested in the current report;
        /// Begin clears it.
        /// </summary>
        Dictionary<string, int> _tabnumbers = new Dictionary<string, int>();
        /// <summary>
        /// Turns a title into a sheet name: the characters \ / [ ] ! ? * : become spaces, the
        /// result is cut to 25 characters, and repeats get a counter. "Flow/Rate" gives "Flow Rate"
        /// the first time and "Flow Rate (2)" the second. Excel sheet names are limited to 31
        /// characters, and 25 plus a suffix such as " (99)" stays within that.
        /// </summary>
        public string GetTabNameForString(string title) {
            char[] chars = title.ToCharArray();
            for (int c = 0; c < chars.Length; c++) {
                if("\\/[]!?*:".Contains(chars[c])) {
                    chars[c] = ' ';
                }
            }
            title = new string(chars);
            if(title.Length > 25) {
                title = title.Substring(0, 25);
            }
            // The counter is keyed by the trimmed title, so two long titles that share their first
            // 25 characters count as the same name.
            if(_tabnumbers.ContainsKey(title)) {
                _tabnumbers[title]++;
                return string.Format("{0} ({1})", title, _tabnumbers[title]);
            }
            // The first use returns the title unchanged and starts its counter at 1, so the first
            // duplicate is numbered 2.
            _tabnumbers[title] = 1;
            return title;
        }

        /// <summary>
        /// Loads the template once; any number of reports can then be made from it with Begin and
        /// Close.
        /// </summary>
        public ReportProject(string templatefile) {
            _template = new ExcelTemplate(templatefile);
        }

        /// <summary>
        /// Must precede Write; clearing the counters lets sheet names start over for each new
        /// workbook.
        /// </summary>
        public void Begin(string filename) {
            ReportMaker = new ReportMaker(filename, _template);
            _tabnumbers.Clear();
        }

        /// <summary>
        /// Copies a table tab into a sheet whose columns run Symbol, one column per chart column
        /// under the keys col0, col1 and so on, and Unit last. Each output row takes its cells from
        /// the descriptors' string values, using an EmptyFormatter and the master unit converter.
        /// </summary>
        void WriteOutputSetupTable(GUI.Charts.Tables.TableTab tab) {
            if (tab == null) {
                return;
            }
            SheetFillingInfo filling = new SheetFillingInfo();
            FillingTable filltab = new FillingTable(tab.Text);
            filling.Tables["Dynamic"] = filltab;
            FillingColumn fillSymbol = new FillingColumn("Symbol", "Symbol");
            filltab.Columns.Add("Symbol", fillSymbol);
            filltab.OrderedColumns.Add(fillSymbol);
            int count = 0;
            // count gives each chart column a unique key in the same order as OrderedColumns.
            foreach(GUI.Basic.TableViews.OutputDescriptors.ColumnDescriptor cd in tab.Chart.Columns) {
                FillingColumn col = new FillingColumn(cd.Title, "col" + count);
                filltab.Columns.Add("col" + count, col);
                filltab.OrderedColumns.Add(col);
                count++;
            }
            FillingColumn colunit = new FillingColumn("Unit", "Unit");
            filltab.Columns.Add("Unit", colunit);
            filltab.OrderedColumns.Add(colunit);
            EmptyFormatter formatter = new EmptyFormatter();
            foreach (GUI.Basic.TableViews.OutputDescriptors.OutputRow or in tab.Chart.Rows) {
                FillingRow fr = new FillingRow();
                fr.Cells[fillSymbol] = GUI.Basic.TableViews.OutputDescriptors.SymbolDescriptor.Instance.GetStringValue(or, formatter, UnitConverter.MasterInstance);
                fr.Cells[colunit] = GUI.Basic.TableViews.OutputDescriptors.UnitDescriptor.Instance.GetStringValue(or, formatter, UnitConverter.MasterInstance);
                // OrderedColumns[0] is Symbol, so chart column k sits at index k+1; count restarts
                // at 1 for each row to walk those positions in the order the columns were added.
                count = 1;
                foreach (GUI.Basic.TableViews.OutputDescriptors.ColumnDescriptor cd in tab.Chart.Columns) {
                    fr.Cells[filltab.OrderedColumns[count]] = cd.GetStringValue(or, formatter, UnitConverter.MasterInstance);
                    count++;
                }
                filltab.Rows.Add(fr);
            }
            // The sheet name is computed once per tab, so the duplicate counter advances a single
            // time.
            Sheet sheet = ReportMaker.CreateSheet(GetTabNameForString(tab.Text));
            ReportMaker.AddDataToSheet(sheet, 1, "table", filling);
        }

        /// <summary>
        /// Writes a pie chart tab as an image plus a Symbol/Value/Unit table with one row per
        /// slice.
        /// </summary>
        void WriteOutputSetupPieChart(BasicProject project, PieChartTab tab) {
            if (tab == null) {
                return;
            }
            // Every chart writer uses this same file name in the project data folder, so each one
            // deletes the file as soon as its sheet is filled.
            string chartimg = System.IO.Path.Combine(project.ProjectDataPath, "chart.png");
            // A throwaway 800 by 600 surface is used only to measure the legend, and the legend
            // width sets the final bitmap width: a chart width of 600 and a legend 150.4 wide give
            // 600 + 150 + 1 = 751 pixels.
            Bitmap bm = new Bitmap(800, 600);
            Graphics g = Graphics.FromImage(bm);
            System.Drawing.SizeF legendsize = tab.Chart.Chart.LegendSize(g);
            g.Dispose();
            bm.Dispose();
            bm = new Bitmap(_chartwidth + (int)legendsize.Width + 1, _chartheight);
            g = Graphics.FromImage(bm);
            // The background is filled white first, so areas the chart leaves undrawn are not
            // transparent in the PNG.
            g.FillRectangle(new System.Drawing.SolidBrush(Color.White), 0, 0, bm.Width, bm.Height);
            // The live chart is resized to the report size and drawn in full rather than fast
            // mode, then its own size is put back so the on-screen view keeps its dimensions.
            float width = tab.Chart.Chart.Width;
            float height = tab.Chart.Chart.Height;
            tab.Chart.Chart.Width = _chartwidth;
            tab.Chart.Chart.Height = _chartheight;
            tab.Chart.Chart.Fast = false;
            tab.Chart.Chart.Paint(g, 0, 0);
            // The legend is drawn to the right of the plot area, starting at x = _chartwidth.
            tab.Chart.Chart.Legend(g, _chartwidth, 0);
            tab.Chart.Chart.Width = width;
            tab.Chart.Chart.Height = height;
            tab.Chart.Chart.Fast = false;
            bm.Save(chartimg);
            bm.Dispose();
            g.Dispose();
            SheetFillingInfo info = new SheetFillingInfo();
            FillingTable table = new FillingTable(tab.Text);
            FillingImage fi = new FillingImage(chartimg, tab.Text, tab.Text);
            info.Images["Chart"] = fi;
            info.Tables["Data"] = table;

            FillingColumn col1 = new FillingColumn("Symbol", "Symbol");
            table.Columns.Add(col1.Key, col1);
            FillingColumn col2 = new FillingColumn("Value", "Value");
            table.Columns.Add(col2.Key, col2);
            FillingColumn col3 = new FillingColumn("Unit", "Unit");
            table.Columns.Add(col3.Key, col3);

            // Each slice is stored in native units; the row shows it converted for display when
            // the slice has a conversion.
            foreach (Sumo.GUI.Charts.Piecharts.CustomCharts.PieData pd in tab.Chart.Chart.Data) {
                FillingRow row = new FillingRow();
                row.Cells[col1] = pd.FormattedName;
                row.Cells[col2] = SumoConverter.ToString(pd.UnitConversion == null ? pd.Value : pd.UnitConversion.ConvertFromNative(pd.Value));
                // A missing conversion and a unit name of "?" both give an empty unit cell.
                row.Cells[col3] = pd.UnitConversion == null || pd.UnitConversion.UnitName == "?" ? "" : pd.UnitConversion.UnitName;
                table.Rows.Add(row);
            }
            Sheet sheet = ReportMaker.CreateSheet(GetTabNameForString(tab.Text));
            ReportMaker.AddDataToSheet(sheet, 1, "piechart", info);
            SumoFileHandler.Delete(chartimg);
        }

        /// <summary>
        /// Writes a Sankey tab as an image of its units and pipes at the chart's own size, plus one
        /// row per pipe giving its native value and the chart's MUnit.
        /// </summary>
        void WriteOutputSetupSankey(BasicProject project, SankeyTab tab) {
            if (tab == null) {
                return;
            }
            string chartimg = System.IO.Path.Combine(project.ProjectDataPath, "chart.png");
            Bitmap bm = new Bitmap(800, 600);
            Graphics g = Graphics.FromImage(bm);
            g.Dispose();
            bm.Dispose();
            // Unlike the other charts, the bitmap takes the Sankey chart's current size, and no
            // legend is added.
            bm = new Bitmap(tab.Chart.Width, tab.Chart.Height);
            g = Graphics.FromImage(bm);
            g.FillRectangle(new System.Drawing.SolidBrush(Color.White), 0, 0, bm.Width, bm.Height);
            tab.Chart.paintUnitsAndPipes(g);
            bm.Save(chartimg);
            bm.Dispose();
            g.Dispose();
            SheetFillingInfo info = new SheetFillingInfo();
            FillingTable table = new FillingTable(tab.Text);
            FillingImage fi = new FillingImage(chartimg, tab.Text, tab.Text);
            info.Images["Chart"] = fi;
            info.Tables["Data"] = table;

            FillingColumn col1 = new FillingColumn("Symbol", "Symbol");
            table.Columns.Add(col1.Key, col1);
            FillingColumn col2 = new FillingColumn("Value", "Value");
            table.Columns.Add(col2.Key, col2);
            FillingColumn col3 = new FillingColumn("Unit", "Unit");
            table.Columns.Add(col3.Key, col3);

            // The rows are read while holding DataLock, so no other code that takes the same lock
            // can change PipeData during the loop.
            lock (tab.Chart.DataLock) {
                foreach (KeyValuePair<Pipe, SankeyPipeData> pd in tab.Chart.PipeData) {
                    FillingRow row = new FillingRow();
                    row.Cells[col1] = pd.Key.VisibleName;
                    row.Cells[col2] = SumoConverter.ToString(pd.Value.NativeValue);
                    row.Cells[col3] = tab.Chart.MUnit;
                    table.Rows.Add(row);
                }
            }

            Sheet sheet = ReportMaker.CreateSheet(GetTabNameForString(tab.Text));
            // Shares the "piechart" template block with pie charts; both supply a Chart image and
            // a Data table.
            ReportMaker.AddDataToSheet(sheet, 1, "piechart", info);
            SumoFileHandler.Delete(chartimg);
        }

        /// <summary>
        /// Merges the chart's lines into one table ordered by X. Each line's points form a linked
        /// list walked by a cursor in values. Each pass finds the smallest X among the cursors,
        /// writes one row at that X, fills in and advances every line whose cursor sits exactly
        /// there, and leaves the others blank. Lines A at 0, 1, 2 and B at 0, 2 give rows 0 (A, B),
        /// 1 (A, blank) and 2 (A, B).
        /// </summary>
        void FillingData(GUI.Charts.Timecharts.CustomCharts.TimeChart chart, SheetFillingInfo info, string tabletitle) {
            GUI.Charts.Timecharts.CustomCharts.PointDListNode[] values = new GUI.Charts.Timecharts.CustomCharts.PointDListNode[chart.TimeLines.Count];
            bool notfinished = true;
            double currenttime;
            FillingTable data = new FillingTable(tabletitle);
            // Stored under Dynamic, where the heavy-load branch of the time chart writers finds
            // and replaces it.
            info.Tables["Dynamic"] = data;

            int count = 0;
            string currentname = chart.XAxle;
            FillingColumn timecol = new FillingColumn(currentname, "time");
            data.Columns.Add("time", timecol);
            data.OrderedColumns.Add(timecol);
            // The first data row holds unit names instead of values, one per column, with blanks
            // where no real unit is known.
            FillingRow colnames = new FillingRow();
            if (chart.XAxleConversion != null && chart.XAxleConversion.UnitName != "?") {
                colnames.Cells[timecol] = chart.XAxleConversion.UnitName;
            } else {
                colnames.Cells[timecol] = "";
            }
            foreach (GUI.Charts.Timecharts.CustomCharts.TimeLine timeline in chart.TimeLines) {
                // Each cursor starts at its line's first node; a line without points starts as
                // null and yields only blank cells.
                values[count] = timeline.Points.start;
                currentname = timeline.FormattedName;
                currentname = string.Format("{0}", currentname);
                FillingColumn fcol = new FillingColumn(currentname, "col" + count);
                if (timeline.UnitConversion != null && timeline.UnitConversion.UnitName != "?") {
                    colnames.Cells[fcol] = timeline.UnitConversion.UnitName;
                } else {
                    colnames.Cells[fcol] = "";
                }
                data.Columns.Add("col" + count, fcol);
                data.OrderedColumns.Add(fcol);
                count++;
            }
            data.Rows.Add(colnames);
            // The loop ends once every cursor has run past its last node; with no lines at all
            // only the unit row is written.
            while(notfinished) {
                notfinished = false;
                currenttime = double.PositiveInfinity;
                for (int c = 0; c < values.Length; c++) {
                    if(values[c] != null) {
                        notfinished = true;
                        // currenttime becomes the minimum X over all live cursors, starting from
                        // positive infinity.
                        if(currenttime > values[c].value.X) {
                            currenttime = values[c].value.X;
                        }
                    }
                }
                if(!notfinished) {
                    break;
                }
                FillingRow row = new FillingRow();
                // Time is converted with the X axis conversion when one is set; otherwise the
                // native value is written.
                double convertedtime = chart.XAxleConversion == null ? currenttime : chart.XAxleConversion.ConvertFromNative(currenttime);
                row.Cells[timecol] = SumoConverter.ToString(convertedtime);
                for (int c = 0; c < values.Length; c++) {
                    // Column c+1 belongs to line c because column 0 is time. A cursor ahead of
                    // currenttime waits for a later row, while one at currenttime is written and
                    // advanced, so a line with two points at the same X yields two rows with that
                    // X.
                    if(values[c] == null || values[c].value.X > currenttime) {
                        row.Cells[data.OrderedColumns[c + 1]] = "";
                    } else {
                        // Y values are converted from native units with the line's own conversion
                        // when there is one.
                        double finalval = chart.TimeLines[c] != null && chart.TimeLines[c].UnitConversion != null ? chart.TimeLines[c].UnitConversion.ConvertFromNative(values[c].value.Y) : values[c].value.Y;
                        row.Cells[data.OrderedColumns[c + 1]] = SumoConverter.ToString(finalval);
                        values[c] = values[c].next;
                    }
                }
                data.Rows.Add(row);
            }
        }

        /// <summary>
        /// Writes a table as tab-separated text: a header line from the column headers, then one
        /// line per row. Only columns in OrderedColumns are written, in that order. Cell text is
        /// written as is, without quoting or escaping.
        /// </summary>
        void WriteFillingTableToTSV(string path, FillingTable table) {
            System.IO.StreamWriter w = new System.IO.StreamWriter(path);
            bool first = true;
            foreach (FillingColumn col in table.OrderedColumns) {
                if (first) {
                    first = false;
                } else {
                    w.Write("\t");
                }
                w.Write(col.Header);
            }
            w.WriteLine();
            foreach (FillingRow row in table.Rows) {
                first = true;
                foreach (FillingColumn col in table.OrderedColumns) {
                    if (first) {
                        first = false;
                    } else {
                        w.Write("\t");
                    }
                    w.Write(row.Cells[col]);
                }
                w.WriteLine();
            }
            w.Close();
        }

        /// <summary>
        /// Writes a time chart tab as an image plus its merged data table; the image steps are the
        /// same as in WriteOutputSetupPieChart.
        /// </summary>
        void WriteOutputSetupTimechart(BasicProject project, TimeChartTab tab, bool heavyload) {
            if (tab == null) {
                return;
            }
            string chartimg = System.IO.Path.Combine(project.ProjectDataPath, "chart.png");
            Bitmap bm = new Bitmap(800, 600);
            Graphics g = Graphics.FromImage(bm);
            System.Drawing.SizeF legendsize = tab.Chart.Chart.LegendSize(g);
            g.Dispose();
            bm.Dispose();
            bm = new Bitmap(_chartwidth + (int)legendsize.Width + 1, _chartheight);
            g = Graphics.FromImage(bm);
            g.FillRectangle(new System.Drawing.SolidBrush(Color.White), 0, 0, bm.Width, bm.Height);
            float width = tab.Chart.Chart.Width;
            float height = tab.Chart.Chart.Height;
            tab.Chart.Chart.Width = _chartwidth;
            tab.Chart.Chart.Height = _chartheight;
            tab.Chart.Chart.Fast = false;
            tab.Chart.Chart.Paint(g, 0, 0);
            tab.Chart.Chart.Legend(g, _chartwidth, 0);
            tab.Chart.Chart.Width = width;
            tab.Chart.Chart.Height = height;
            tab.Chart.Chart.Fast = false;
            bm.Save(chartimg);
            bm.Dispose();
            g.Dispose();
            SheetFillingInfo info = new SheetFillingInfo();
            // FillingData puts the merged table under Dynamic, which the heavy-load branch below
            // may replace.
            FillingData(tab.Chart.Chart, info, tab.Text);
            FillingImage fi = new FillingImage(chartimg, tab.Text, tab.Text);
            info.Images["Chart"] = fi;

            // Computed before the heavy-load branch because both the sheet and the TSV file name
            // use it; a second call to GetTabNameForString would advance the counter.
            string sheetname = GetTabNameForString(tab.Text);
            // Under heavy load the full table goes to a TSV file beside the workbook, and the
            // sheet gets a table with no rows whose two headers are File and the TSV path. For
            // report.xlsx and sheet name Effluent the file is report_Effluent.tsv.
            if (heavyload) {
                FillingTable data = info.Tables["Dynamic"];
                FillingTable newinfo = new FillingTable(tab.Text);
                info.Tables["Dynamic"] = newinfo;
                FillingColumn timecol = new FillingColumn("File", "time");
                newinfo.Columns.Add("time", timecol);
                newinfo.OrderedColumns.Add(timecol);
                // Replace swaps every ".xlsx" in the full path, not only the one at the end.
                string path = ReportMaker.FileName.Replace(".xlsx", string.Format("_{0}.tsv", sheetname));
                FillingColumn timecol0 = new FillingColumn(path, "col0");
                newinfo.Columns.Add("col0", timecol0);
                newinfo.OrderedColumns.Add(timecol0);
                WriteFillingTableToTSV(path, data);
            }

            Sheet sheet = ReportMaker.CreateSheet(sheetname);
            ReportMaker.AddDataToSheet(sheet, 1, "chart", info);
            SumoFileHandler.Delete(chartimg);
        }

        /// <summary>
        /// Same steps as the TimeChartTab overload, for XY chart tabs, whose chart also holds
        /// TimeLines and so goes through the same FillingData merge.
        /// </summary>
        void WriteOutputSetupTimechart(BasicProject project, XYChartTab tab, bool heavyload) {
            if (tab == null) {
                return;
            }
            string chartimg = System.IO.Path.Combine(project.ProjectDataPath, "chart.png");
            Bitmap bm = new Bitmap(800, 600);
            Graphics g = Graphics.FromImage(bm);
            System.Drawing.SizeF legendsize = tab.Chart.Chart.LegendSize(g);
            g.Dispose();
            bm.Dispose();
            bm = new Bitmap(_chartwidth + (int)legendsize.Width + 1, _chartheight);
            g = Graphics.FromImage(bm);
            g.FillRectangle(new System.Drawing.SolidBrush(Color.White), 0, 0, bm.Width, bm.Height);
            float width = tab.Chart.Chart.Width;
            float height = tab.Chart.Chart.Height;
            tab.Chart.Chart.Width = _chartwidth;
            tab.Chart.Chart.Height = _chartheight;
            tab.Chart.Chart.Fast = false;
            tab.Chart.Chart.Paint(g, 0, 0);
            tab.Chart.Chart.Legend(g, _chartwidth, 0);
            tab.Chart.Chart.Width = width;
            tab.Chart.Chart.Height = height;
            tab.Chart.Chart.Fast = false;
            bm.Save(chartimg);
            bm.Dispose();
            g.Dispose();
            SheetFillingInfo info = new SheetFillingInfo();
            FillingData(tab.Chart.Chart, info, tab.Text);
            FillingImage fi = new FillingImage(chartimg, tab.Text, tab.Text);
            info.Images["Chart"] = fi;

            string sheetname = GetTabNameForString(tab.Text);
            if (heavyload) {
                FillingTable data = info.Tables["Dynamic"];
                FillingTable newinfo = new FillingTable(tab.Text);
                info.Tables["Dynamic"] = newinfo;
                FillingColumn timecol = new FillingColumn("File", "time");
                newinfo.Columns.Add("time", timecol);
                newinfo.OrderedColumns.Add(timecol);
                string path = ReportMaker.FileName.Replace(".xlsx", string.Format("_{0}.tsv", sheetname));
                FillingColumn timecol0 = new FillingColumn(path, "col0");
                newinfo.Columns.Add("col0", timecol0);
                newinfo.OrderedColumns.Add(timecol0);
                WriteFillingTableToTSV(path, data);
            }

            Sheet sheet = ReportMaker.CreateSheet(sheetname);
            ReportMaker.AddDataToSheet(sheet, 1, "chart", info);
            SumoFileHandler.Delete(chartimg);
        }

        /// <summary>
        /// Writes a bar chart tab as an image plus a table with Symbol, one column per bar column
        /// under the keys col0, col1 and so on, and Unit, with one row per chart row.
        /// </summary>
        void WriteOutputSetupBarchart(BasicProject project, BarChartTab tab) {
            if (tab == null) {
                return;
            }
            string chartimg = System.IO.Path.Combine(project.ProjectDataPath, "chart.png");
            Bitmap bm = new Bitmap(800, 600);
            Graphics g = Graphics.FromImage(bm);
            System.Drawing.SizeF legendsize = tab.Chart.Chart.LegendSize(g);
            g.Dispose();
            bm.Dispose();
            bm = new Bitmap(_chartwidth + (int)legendsize.Width + 1, _chartheight);
            g = Graphics.FromImage(bm);
            g.FillRectangle(new System.Drawing.SolidBrush(Color.White), 0, 0, bm.Width, bm.Height);
            float width = tab.Chart.Chart.Width;
            float height = tab.Chart.Chart.Height;
            tab.Chart.Chart.Width = _chartwidth;
            tab.Chart.Chart.Height = _chartheight;
            tab.Chart.Chart.Fast = false;
            tab.Chart.Chart.Paint(g, 0, 0);
            tab.Chart.Chart.Legend(g, _chartwidth, 0);
            tab.Chart.Chart.Width = width;
            tab.Chart.Chart.Height = height;
            tab.Chart.Chart.Fast = false;
            bm.Save(chartimg);
            bm.Dispose();
            g.Dispose();
            SheetFillingInfo info = new SheetFillingInfo();
            FillingTable table = new FillingTable(tab.Text);
            info.Tables["Dynamic"] = table;
            FillingColumn fillSymbol = new FillingColumn("Symbol", "Symbol");
            table.Columns.Add("Symbol", fillSymbol);
            table.OrderedColumns.Add(fillSymbol);
            int count = 0;
            foreach (Sumo.GUI.Charts.Barcharts.CustomCharts.HistoColumn cd in tab.Chart.Chart.Columns) {
                FillingColumn col = new FillingColumn(cd.Name, "col" + count);
                table.Columns.Add("col" + count, col);
                table.OrderedColumns.Add(col);
                count++;
            }
            FillingColumn colunit = new FillingColumn("Unit", "Unit");
            table.Columns.Add("Unit", colunit);
            table.OrderedColumns.Add(colunit);
            EmptyFormatter formatter = new EmptyFormatter();
            foreach (Sumo.GUI.Charts.Barcharts.CustomCharts.HistoRow cr in tab.Chart.Chart.Rows) {
                FillingRow fr = new FillingRow();
                fr.Cells[fillSymbol] = cr.FormattedName;
                fr.Cells[colunit] = cr.UnitConversion == null || cr.UnitConversion.UnitName == "?" ? "" : cr.UnitConversion.UnitName;
                // Restarts at 1 to skip Symbol at OrderedColumns[0]; each cell is the row's value
                // for that column, converted from native units when the row has a conversion.
                count = 1;
                foreach (Sumo.GUI.Charts.Barcharts.CustomCharts.HistoColumn cd in tab.Chart.Chart.Columns) {
                    fr.Cells[table.OrderedColumns[count]] = cr.UnitConversion == null ? SumoConverter.ToString(cr.Cells[cd]) : SumoConverter.ToString(cr.UnitConversion.ConvertFromNative(cr.Cells[cd]));
                    count++;
                }
                table.Rows.Add(fr);
            }
            FillingImage fi = new FillingImage(chartimg, tab.Name, tab.Name);
            info.Images["Chart"] = fi;

            Sheet sheet = ReportMaker.CreateSheet(GetTabNameForString(tab.Text));
            ReportMaker.AddDataToSheet(sheet, 1, "chart", info);
            SumoFileHandler.Delete(chartimg);
        }

        /// <summary>
        /// Chooses the writer from the tab's runtime type. A null tab, or a tab of any other type,
        /// writes nothing.
        /// </summary>
        public void WriteChart(BasicProject project, OutputTab tab, bool heavyload) {
            if (tab == null) {
                return;
            }
            if (tab is GUI.Charts.Tables.TableTab) {
                WriteOutputSetupTable(tab as GUI.Charts.Tables.TableTab);
            } else if (tab is GUI.Charts.Barcharts.BarChartTab) {
                WriteOutputSetupBarchart(project, tab as GUI.Charts.Barcharts.BarChartTab);
            } else if (tab is GUI.Charts.Timecharts.TimeChartTab) {
                WriteOutputSetupTimechart(project, tab as GUI.Charts.Timecharts.TimeChartTab, heavyload);
            } else if (tab is GUI.Charts.Timecharts.XYChartTab) {
                WriteOutputSetupTimechart(project, tab as GUI.Charts.Timecharts.XYChartTab, heavyload);
            } else if (tab is GUI.Charts.Piecharts.PieChartTab) {
                WriteOutputSetupPieChart(project, tab as GUI.Charts.Piecharts.PieChartTab);
            } else if (tab is GUI.Charts.SankeyCharts.SankeyTab) {
                WriteOutputSetupSankey(project, tab as GUI.Charts.SankeyCharts.SankeyTab);
            }
        }

        /// <summary>
        /// Builds the Modified Parameters sheet from three sources: global model parameters whose
        /// value differs from the default, unit parameters whose value or comment differs, and each
        /// unit's overrides of global model parameters held in CustomParameters. Tables without
        /// rows are left out, and each table that is kept is listed in the Parameters group in the
        /// order it was found.
        /// </summary>
        void WriteChanged(BasicProject project) {
            Sumo.Logic.Models.Model m = project.PlantSetup.Plant.GlobalModel;
            SheetFillingInfo info = new SheetFillingInfo();
            info.Labels["Name"] = m.Name;
            info.TableGroups["Parameters"] = new List<string>();
            EmptyFormatter formatter = new EmptyFormatter();
            foreach (ParameterTable pt in m.Parameters.Tables) {
                // The model name prefixes the title, so these tables stay apart from unit tables
                // that have the same table name.
                FillingTable filltab = new FillingTable(m.Name + " - " + pt.Name);

                FillingColumn fillsymbol = new FillingColumn("Symbol", "Symbol");
                filltab.Columns.Add("Symbol", fillsymbol);

                FillingColumn fillname = new FillingColumn("Name", "Name");
                filltab.Columns.Add("Name", fillname);

                FillingColumn fillvalue = new FillingColumn("Value", "Value");
                filltab.Columns.Add("Value", fillvalue);

                FillingColumn fillunit = new FillingColumn("Unit", "Unit");
                filltab.Columns.Add("Unit", fillunit);

                FillingColumn fillcomment = new FillingColumn("Comment", "Comment");
                filltab.Columns.Add("Comment", fillcomment);

                foreach (Parameter p in pt.Rows) {
                    // Only the value is compared here; for unit parameters below, a changed
                    // comment counts as well.
                    if (p.DefaultValue != p.Value) {
                        // View is detached while FromParameter builds the display row and restored
                        // afterwards, so the parameter ends the call with the View it had.
                        TableViewParameter tview = p.View;
                        p.View = null;
                        TableViewParameter parameter = TableViewParameter.FromParameter(p);
                        p.View = tview;
                        FillingRow fillrow = new FillingRow();
                        // The shared formatter takes each parameter's own decimal count before
                        // that parameter's value is formatted.
                        formatter.Decimals = parameter.Decimals;
                        fillrow.Cells[fillsymbol] = parameter.Symbol;
                        fillrow.Cells[fillname] = parameter.Name;
                        fillrow.Cells[fillvalue] = ParameterDescriptors.ValueDescriptor.Instance.GetStringValue(parameter, formatter, UnitConverter.MasterInstance);
                        fillrow.Cells[fillunit] = ParameterDescriptors.UnitDescriptor.Instance.GetStringValue(parameter, formatter, UnitConverter.MasterInstance);
                        fillrow.Cells[fillcomment] = ParameterDescriptors.CommentDescriptor.Instance.GetStringValue(parameter, formatter, UnitConverter.MasterInstance);
                        filltab.Rows.Add(fillrow);
                    }
                }
                if(filltab.Rows.Count > 0) {
                    info.Tables[filltab.Title] = filltab;
                    info.TableGroups["Parameters"].Add(filltab.Title);
                }
            }

            foreach (ProcUnit pu in project.PlantSetup.Plant.Units.Values) {
                foreach (ParameterTable pt in pu.Parameters.Tables) {
                    // Titled with the unit's visible name, so identical parameter tables of
                    // different units get separate entries.
                    FillingTable filltab = new FillingTable(pu.VisibleName + " - " + pt.Name);

                    FillingColumn fillsymbol = new FillingColumn("Symbol", "Symbol");
                    filltab.Columns.Add("Symbol", fillsymbol);

                    FillingColumn fillname = new FillingColumn("Name", "Name");
                    filltab.Columns.Add("Name", fillname);

                    FillingColumn fillvalue = new FillingColumn("Value", "Value");
                    filltab.Columns.Add("Value", fillvalue);

                    FillingColumn fillunit = new FillingColumn("Unit", "Unit");
                    filltab.Columns.Add("Unit", fillunit);

                    FillingColumn fillcomment = new FillingColumn("Comment", "Comment");
                    filltab.Columns.Add("Comment", fillcomment);

                    foreach (Parameter p in pt.Rows) {
                        // Comments are compared after DConv.ToSafeString with "" as the fallback.
                        if (p.DefaultValue != p.Value || DConv.ToSafeString(p.Comment, "") != DConv.ToSafeString(p.DefaultComment, "") ) {
                            TableViewParameter tview = p.View;
                            p.View = null;
                            TableViewParameter parameter = TableViewParameter.FromParameter(p);
                            p.View = tview;
                            FillingRow fillrow = new FillingRow();
                            formatter.Decimals = parameter.Decimals;
                            fillrow.Cells[fillsymbol] = parameter.Symbol;
                            fillrow.Cells[fillname] = parameter.Name;
                            fillrow.Cells[fillvalue] = ParameterDescriptors.ValueDescriptor.Instance.GetStringValue(parameter, formatter, UnitConverter.MasterInstance);
                            fillrow.Cells[fillunit] = ParameterDescriptors.UnitDescriptor.Instance.GetStringValue(parameter, formatter, UnitConverter.MasterInstance);
                            fillrow.Cells[fillcomment] = ParameterDescriptors.CommentDescriptor.Instance.GetStringValue(parameter, formatter, UnitConverter.MasterInstance);
                            filltab.Rows.Add(fillrow);
                        }
                    }
                    if (filltab.Rows.Count > 0) {
                        info.Tables[filltab.Title] = filltab;
                        info.TableGroups["Parameters"].Add(filltab.Title);
                    }
                }
                // The same global model is scanned once for each unit, and each table is titled
                // with the unit name, the model name and the table name to keep the units apart.
                foreach (ParameterTable pt in pu.Parent.GlobalModel.Parameters.Tables) {
                    FillingTable filltab = new FillingTable(string.Format("{0} - {1} - {2}", pu.VisibleName, pu.Parent.GlobalModel.Name, pt.Name));

                    FillingColumn fillsymbol = new FillingColumn("Symbol", "Symbol");
                    filltab.Columns.Add("Symbol", fillsymbol);

                    FillingColumn fillname = new FillingColumn("Name", "Name");
                    filltab.Columns.Add("Name", fillname);

                    FillingColumn fillvalue = new FillingColumn("Value", "Value");
                    filltab.Columns.Add("Value", fillvalue);

                    FillingColumn fillunit = new FillingColumn("Unit", "Unit");
                    filltab.Columns.Add("Unit", fillunit);

                    FillingColumn fillcomment = new FillingColumn("Comment", "Comment");
                    filltab.Columns.Add("Comment", fillcomment);

                    foreach (Parameter p in pt.Rows) {
                        // CustomParameters maps a model parameter to this unit's override; only
                        // overridden parameters are listed, and the override supplies the values
                        // shown.
                        if (pu.CustomParameters.ContainsKey(p)) {
                            Parameter ovr = pu.CustomParameters[p];
                            TableViewParameter tview = ovr.View;
                            ovr.View = null;
                            TableViewParameter parameter = TableViewParameter.FromParameter(ovr);
                            ovr.View = tview;
                            FillingRow fillrow = new FillingRow();
                            formatter.Decimals = parameter.Decimals;
                            fillrow.Cells[fillsymbol] = parameter.Symbol;
                            fillrow.Cells[fillname] = parameter.Name;
                            fillrow.Cells[fillvalue] = ParameterDescriptors.ValueDescriptor.Instance.GetStringValue(parameter, formatter, UnitConverter.MasterInstance);
                            fillrow.Cells[fillunit] = ParameterDescriptors.UnitDescriptor.Instance.GetStringValue(parameter, formatter, UnitConverter.MasterInstance);
                            fillrow.Cells[fillcomment] = ParameterDescriptors.CommentDescriptor.Instance.GetStringValue(parameter, formatter, UnitConverter.MasterInstance);
                            filltab.Rows.Add(fillrow);
                        }
                    }
                    if (filltab.Rows.Count > 0) {
                        info.Tables[filltab.Title] = filltab;
                        info.TableGroups["Parameters"].Add(filltab.Title);
                    }
                }
            }
            Sheet sheet = ReportMaker.CreateSheet("Modified Parameters");
            ReportMaker.AddDataToSheet(sheet, 1, "modifiedparams", info);
        }

        /// <summary>
        /// Builds the Model sheet with every global model parameter. Each ParameterTable becomes a
        /// table of the parameters at their default value, with a child table under Alternate that
        /// holds those whose value differs.
        /// </summary>
        void WriteModel(BasicProject project) {
            Sumo.Logic.Models.Model m = project.PlantSetup.Plant.GlobalModel;
            SheetFillingInfo info = new SheetFillingInfo();
            info.Labels["Name"] = m.Name;
            info.TableGroups["Parameters"] = new List<string>();
            EmptyFormatter formatter = new EmptyFormatter();
            foreach (ParameterTable pt in m.Parameters.Tables) {
                FillingTable filltab = new FillingTable(pt.Name);

                FillingColumn fillsymbol = new FillingColumn("Symbol", "Symbol");
                filltab.Columns.Add("Symbol", fillsymbol);

                FillingColumn fillname = new FillingColumn("Name", "Name");
                filltab.Columns.Add("Name", fillname);

                FillingColumn fillvalue = new FillingColumn("Value", "Value");
                filltab.Columns.Add("Value", fillvalue);

                FillingColumn fillunit = new FillingColumn("Unit", "Unit");
                filltab.Columns.Add("Unit", fillunit);

                FillingColumn fillcomment = new FillingColumn("Comment", "Comment");
                filltab.Columns.Add("Comment", fillcomment);

                FillingTable filltabalt = new FillingTable(pt.Name);
                // The child table reuses the parent's FillingColumn objects, so a row whose cells
                // are keyed by them fits either table.
                filltab.ChildTables["Alternate"] = filltabalt;
                filltabalt.Columns.Add("Symbol", fillsymbol);
                filltabalt.Columns.Add("Name", fillname);
                filltabalt.Columns.Add("Value", fillvalue);
                filltabalt.Columns.Add("Unit", fillunit);
                filltabalt.Columns.Add("Comment", fillcomment);


                foreach (Parameter p in pt.Rows) {
                    TableViewParameter tview = p.View;
                    p.View = null;
                    TableViewParameter parameter = TableViewParameter.FromParameter(p);
                    p.View = tview;
                    FillingRow fillrow = new FillingRow();
                    formatter.Decimals = parameter.Decimals;
                    fillrow.Cells[fillsymbol] = parameter.Symbol;
                    fillrow.Cells[fillname] = parameter.Name;
                    fillrow.Cells[fillvalue] = ParameterDescriptors.ValueDescriptor.Instance.GetStringValue(parameter, formatter, UnitConverter.MasterInstance);
                    fillrow.Cells[fillunit] = ParameterDescriptors.UnitDescriptor.Instance.GetStringValue(parameter, formatter, UnitConverter.MasterInstance);
                    fillrow.Cells[fillcomment] = ParameterDescriptors.CommentDescriptor.Instance.GetStringValue(parameter, formatter, UnitConverter.MasterInstance);
                    // Each row goes into exactly one of the two tables.
                    if (p.DefaultValue == p.Value) {
                        filltab.Rows.Add(fillrow);
                    } else {
                        filltabalt.Rows.Add(fillrow);
                    }
                }
                // Tables are added even when they are empty, keyed by the parameter table's name.
                info.Tables[filltab.Title] = filltab;
                info.TableGroups["Parameters"].Add(filltab.Title);
            }
            Sheet sheet = ReportMaker.CreateSheet("Model");
            ReportMaker.AddDataToSheet(sheet, 1, "model", info);
        }

        /// <summary>
        /// Builds one unit's sheet with identity labels, a picture, its parameter tables split into
        /// default and changed, its overrides of global model parameters, and each of its input
        /// data tables.
        /// </summary>
        void WriteUnit(BasicProject project, ProcUnit pu) {
            // Runs before any parameter table is read, so the tables show the parameters as this
            // update leaves them.
            project.Environment.UnitExpander.UpdateUnitParameters(pu.Parent, pu);
            SheetFillingInfo info = new SheetFillingInfo();
            info.Labels["VisualName"] = pu.VisibleName;
            info.Labels["CoreName"] = pu.CalculatedSumoName;
            info.Labels["Type"] = pu.Shared.CompName;
            info.Labels["Category"] = pu.Shared.Category;
            info.Labels["MultiPU"] = pu.Shared.MultiPU.CompName;
            // The image file is named after CalculatedSumoName and is deleted after the sheet is
            // filled.
            string path = System.IO.Path.Combine(project.ProjectDataPath, pu.CalculatedSumoName + ".png");
            ExportPUImage(pu, path);
            info.Images["Unit"] = new FillingImage(path, pu.VisibleName, pu.VisibleName);

            info.TableGroups["Parameters"] = new List<string>();
            info.TableGroups["Dynamic"] = new List<string>();
            info.TableGroups["LocalModel"] = new List<string>();

            EmptyFormatter formatter = new EmptyFormatter();
            foreach (ParameterTable pt in pu.Parameters.Tables) {
                FillingTable filltab = new FillingTable(pt.Name);

                FillingColumn fillsymbol = new FillingColumn("Symbol", "Symbol");
                filltab.Columns.Add("Symbol", fillsymbol);

                FillingColumn fillname = new FillingColumn("Name", "Name");
                filltab.Columns.Add("Name", fillname);

                FillingColumn fillvalue = new FillingColumn("Value", "Value");
                filltab.Columns.Add("Value", fillvalue);

                FillingColumn fillcomment = new FillingColumn("Comment", "Comment");
                filltab.Columns.Add("Comment", fillcomment);

                FillingColumn fillunit = new FillingColumn("Unit", "Unit");
                filltab.Columns.Add("Unit", fillunit);

                FillingTable filltabalt = new FillingTable(pt.Name);
                filltab.ChildTables["Alternate"] = filltabalt;
                filltabalt.Columns.Add("Symbol", fillsymbol);
                filltabalt.Columns.Add("Name", fillname);
                filltabalt.Columns.Add("Value", fillvalue);
                filltabalt.Columns.Add("Unit", fillunit);
                filltabalt.Columns.Add("Comment", fillcomment);

                foreach (Parameter p in pt.Rows) {
                    TableViewParameter tview = p.View;
                    p.View = null;
                    TableViewParameter parameter = TableViewParameter.FromParameter(p);
                    p.View = tview;
                    FillingRow fillrow = new FillingRow();
                    formatter.Decimals = parameter.Decimals;
                    fillrow.Cells[fillsymbol] = parameter.Symbol;
                    fillrow.Cells[fillname] = parameter.Name;
                    fillrow.Cells[fillvalue] = ParameterDescriptors.ValueDescriptor.Instance.GetStringValue(parameter, formatter, UnitConverter.MasterInstance);
                    fillrow.Cells[fillunit] = ParameterDescriptors.UnitDescriptor.Instance.GetStringValue(parameter, formatter, UnitConverter.MasterInstance);
                    fillrow.Cells[fillcomment] = ParameterDescriptors.CommentDescriptor.Instance.GetStringValue(parameter, formatter, UnitConverter.MasterInstance);
                    // A parameter counts as unchanged only when both its value and its comment
                    // match their defaults; anything else goes to the Alternate table.
                    if (p.DefaultValue == p.Value && DConv.ToSafeString(p.Comment, "") == DConv.ToSafeString(p.DefaultComment, "")) {
                        filltab.Rows.Add(fillrow);
                    } else {
                        filltabalt.Rows.Add(fillrow);
                    }
                }
                info.Tables[filltab.Title] = filltab;
                info.TableGroups["Parameters"].Add(filltab.Title);
            }
            // Only overridden global parameters appear, and tables left without rows are not
            // added.
            foreach (ParameterTable pt in pu.Parent.GlobalModel.Parameters.Tables) {
                FillingTable filltab = new FillingTable(string.Format("{0} - {1}", pu.Parent.GlobalModel.Name, pt.Name));

                FillingColumn fillsymbol = new FillingColumn("Symbol", "Symbol");
                filltab.Columns.Add("Symbol", fillsymbol);

                FillingColumn fillname = new FillingColumn("Name", "Name");
                filltab.Columns.Add("Name", fillname);

                FillingColumn fillvalue = new FillingColumn("Value", "Value");
                filltab.Columns.Add("Value", fillvalue);

                FillingColumn fillunit = new FillingColumn("Unit", "Unit");
                filltab.Columns.Add("Unit", fillunit);

                FillingColumn fillcomment = new FillingColumn("Comment", "Comment");
                filltab.Columns.Add("Comment", fillcomment);
                
                foreach (Parameter p in pt.Rows) {
                    if (pu.CustomParameters.ContainsKey(p)) {
                        Parameter ovr = pu.CustomParameters[p];
                        TableViewParameter tview = ovr.View;
                        ovr.View = null;
                        TableViewParameter parameter = TableViewParameter.FromParameter(ovr);
                        ovr.View = tview;
                        FillingRow fillrow = new FillingRow();
                        formatter.Decimals = parameter.Decimals;
                        fillrow.Cells[fillsymbol] = parameter.Symbol;
                        fillrow.Cells[fillname] = parameter.Name;
                        fillrow.Cells[fillvalue] = ParameterDescriptors.ValueDescriptor.Instance.GetStringValue(parameter, formatter, UnitConverter.MasterInstance);
                        fillrow.Cells[fillunit] = ParameterDescriptors.UnitDescriptor.Instance.GetStringValue(parameter, formatter, UnitConverter.MasterInstance);
                        fillrow.Cells[fillcomment] = ParameterDescriptors.CommentDescriptor.Instance.GetStringValue(parameter, formatter, UnitConverter.MasterInstance);
                        filltab.Rows.Add(fillrow);
                    }
                }
                if (filltab.Rows.Count > 0) {
                    info.Tables[filltab.Title] = filltab;
                    info.TableGroups["Parameters"].Add(filltab.Title);
                }
            }

            int count = 0;
            // Input tables are stored under the keys dynamic0, dynamic1 and so on, in order, so
            // their names need not be distinct; the Dynamic group lists those keys.
            foreach (InputDataTable input in pu.InputData) {
                FillingTable filltab = new FillingTable(input.Name);
                // Each Info entry is a translated text: the enabled state, the interpolation mode
                // built from the mode name in upper case, and the repeat period.
                filltab.Info["enabled"] = LanguageSupport.Instance().Translate(input.Enabled ? "@TR_REPORT_DYNAMICDATA_ENABLED" : "@TR_REPORT_DYNAMICDATA_DISABLED");
                filltab.Info["interpolation"] = LanguageSupport.Instance().Translate("@TR_DATAINPUT_INTERPOLATION_" + input.Interpolation.ToString().ToUpperInvariant());
                // The cycle time is held in milliseconds and divided by HOURS_TO_MS for the text;
                // tables that do not cycle get an empty entry.
                filltab.Info["repeated"] = input.Cycle ? LanguageSupport.Instance().Translate("@TR_REPORT_DYNAMICDATA_REPEATED", SumoConverter.ToString((double)input.CycleTimeMs/(double)Constants.UnitConversion.HOURS_TO_MS)) : "";

                // As with time charts, the first row holds each column's unit name.
                FillingRow fillunitrows = new FillingRow();
                foreach (InputDataColumn col in input.Columns) {
                    // The header includes the unit's visible name, while the key is the header
                    // built with an empty name.
                    FillingColumn fillcol = new FillingColumn(string.Format("{0}", col.GetTSVHeader(pu.VisibleName)), col.GetTSVHeader(""));
                    filltab.Columns.Add(fillcol.Key, fillcol);
                    filltab.OrderedColumns.Add(fillcol);
                    fillunitrows.Cells[fillcol] = col.UnitConversion.UnitName;
                }
                filltab.Rows.Add(fillunitrows);

                // The row count comes from the first column, so a table needs at least one column
                // and the other columns need at least as many values. NaN values become empty
                // cells, and the rest are converted from native units.
                for (int c = 0; c < input.Columns[0].Data.Count; c++) {
                    FillingRow row = new FillingRow();
                    for (int cc = 0; cc < input.Columns.Count; cc++) {
                        if (double.IsNaN(input.Columns[cc].Data[c]) ) {
                            row.Cells[filltab.OrderedColumns[cc]] = "";
                        } else {
                            row.Cells[filltab.OrderedColumns[cc]] = SumoConverter.ToString(input.Columns[cc].UnitConversion.ConvertFromNative(input.Columns[cc].Data[c]));
                        }
                    }
                    filltab.Rows.Add(row);
                }
                info.Tables["dynamic" + count] = filltab;
                info.TableGroups["Dynamic"].Add("dynamic" + count);

                count++;
            }

            Sheet sheet = ReportMaker.CreateSheet(GetTabNameForString(pu.VisibleName));
            ReportMaker.AddDataToSheet(sheet, 1, "procunit", info);
            SumoFileHandler.Delete(path);
        }

        /// <summary>
        /// Builds the Project Overview sheet: file path, build label, local export time, plant
        /// image, model name, settings of the last simulation, and the selected model options.
        /// </summary>
        void WriteProject(BasicProject project) {
            SheetFillingInfo info = new SheetFillingInfo();
            info.Labels["Path"] = project.SumoFilePath;
            info.Labels["Version"] = "16-build143";
            // Uses the local clock with long date and time formats, so the text follows the
            // current culture.
            info.Labels["Time"] = DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString();
            string path = System.IO.Path.Combine(project.ProjectDataPath, "plant.png");
            // Exported at native plant size: maxdimension 0 and no box.
            ExportPlantImage(project, path, true, 0, false);
            info.Images["Plant"] = new FillingImage(path, "Plant", "Plant");
            info.Labels["Model"] = project.PlantSetup.Plant.GlobalModel.Name;
            info.Labels["Start"] = project.Environment.Simulate.LastSimulation.StartType;
            info.Labels["StopTime"] = project.Environment.Simulate.LastSimulation.StopTime;
            info.Labels["StopTimeUnit"] = project.Environment.Simulate.LastSimulation.StopUnit;
            info.Labels["Datacomm"] = project.Environment.Simulate.LastSimulation.DataComm;
            info.Labels["DatacommUnit"] = project.Environment.Simulate.LastSimulation.DataUnit;
            // Rows hold the option text in Name, and Label stays blank except for a caption in the
            // first row.
            FillingTable modelopts = new FillingTable("ModelOptions");
            info.Tables.Add("ModelOptions", modelopts);
            FillingColumn col1 = new FillingColumn("Name", "Name");
            modelopts.Columns.Add(col1.Key, col1);
            FillingColumn col2 = new FillingColumn("Label", "Label");
            modelopts.Columns.Add(col2.Key, col2);
            foreach (ModelOptionTable opt in project.Environment.SystemCode.ModelOptions.List) {
                // An option is listed only when it has a selected choice with a label and that
                // choice's rule does not contain "hidden".
                if (opt.Selected != null && opt.Selected.Label != null && !opt.Selected.Rule.Contains("hidden")) {
                    FillingRow row = new FillingRow();
                    row.Cells[col1] = opt.Selected.Label.Text;
                    row.Cells[col2] = "";
                    modelopts.Rows.Add(row);
                }
            }
            // Only the first row carries the caption, so it appears once, beside the start of the
            // list.
            if (modelopts.Rows.Count > 0) {
                modelopts.Rows[0].Cells[col2] = "Model Options:";
            }
            Sheet sheet = ReportMaker.CreateSheet(GetTabNameForString("Project Overview"));
            ReportMaker.AddDataToSheet(sheet, 1, "project", info);
            SumoFileHandler.Delete(path);
        }

        /// <summary>
        /// Runs the whole export. Sheets are created in this order: Project Overview, Modified
        /// Parameters, one sheet per chart tab in tab order, Model, then one sheet per unit.
        /// </summary>
        public void Write(BasicProject project) {
            bool heavyload = false;
            _chartheight = INIManager.Instance.GetInteger("Report_ChartHeight");
            // Configured sizes of 100 or less are raised to 100, so a zero setting still gives a
            // chart of usable size.
            if(_chartheight <= 100) {
                _chartheight = 100;
            }
            _chartwidth = INIManager.Instance.GetInteger("Report_ChartWidth");
            if (_chartwidth <= 100) {
                _chartwidth = 100;
            }
            WriteProject(project);
            WriteChanged(project);
            // c totals the points of every line in all time and XY charts; above the configured
            // limit, their data goes to TSV files instead of the sheets. Three lines of 4000
            // points give 12000, which exceeds a limit of 10000.
            double c = 0;
            foreach (System.Windows.Forms.Control c1 in project.Environment.OutputSetup.GetChartTabs().TabPages) {
                if (c1 is GUI.Charts.Timecharts.TimeChartTab) {
                    foreach (GUI.Charts.Timecharts.CustomCharts.TimeLine tl in (c1 as GUI.Charts.Timecharts.TimeChartTab).Chart.Chart.TimeLines) {
                        c += tl.Points.Count;
                    }
                } else if (c1 is GUI.Charts.Timecharts.XYChartTab) {
                    foreach (GUI.Charts.Timecharts.CustomCharts.TimeLine tl in (c1 as GUI.Charts.Timecharts.XYChartTab).Chart.Chart.TimeLines) {
                        c += tl.Points.Count;
                    }
                }
            }
            if(c > INIManager.Instance.GetDouble("Report_HeavyLoadLimit")) {
                heavyload = true;
                // The warning is shown once, before any chart is written, and heavyload then
                // applies to every time and XY chart alike.
                SumoMessageBox.Show(LanguageSupport.Instance().Translate("@WARNING_REPORT_HEAVYLOAD"), LanguageSupport.Instance().Translate("@WARNING_GUI_TITLE"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
            // Tab pages are cast with as, so pages that are not an OutputTab reach WriteChart as
            // null and are skipped.
            foreach (System.Windows.Forms.Control c1 in project.Environment.OutputSetup.GetChartTabs().TabPages) {
                WriteChart(project, c1 as OutputTab, heavyload);
            }
            // Model and unit sheets come after all chart sheets, so they follow the charts in the
            // workbook.
            WriteModel(project);
            foreach (ProcUnit pu in project.PlantSetup.Plant.Units.Values) {
                WriteUnit(project, pu);
            }
        }

        /// <summary>
        /// Finishes the workbook through ReportMaker and drops it, so Begin has to be called again
        /// before another Write.
        /// </summary>
        public void Close() {
            ReportMaker.Finish();
            ReportMaker = null;
        }
    }
}
