/*
 * Hosts a Histogram bar chart whose columns stand for units, connectors or variable values (one
 * per array element) and whose rows are variables identified by their SumoSymbol. The Rows and
 * Columns dictionaries mirror Chart.Rows and Chart.Columns, and most edits to them run under
 * _modifyLock. Cell values arrive through one BarChartVariableListener per row/column pair; these
 * are registered, polled once and unregistered whenever the engine loads a system state.
 * Undo-manager events, unit-system changes and visibility changes trigger repaints. Mouse handlers
 * run a small state machine (None, ColumnSelected, ColumnDrag) for tooltips, context menus and
 * drag-reordering of columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Sumo.GUI.Basic.ToolTips;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.Interfaces;
using Sumo.Engine.Interfaces;
using Sumo.Support.Conversion;
using Sumo.Support.Logging;
using Sumo.GUI.Charts.Barcharts.CustomCharts;

using Drawing = System.Drawing;
using Sumo.Support.EventArguments;
using Sumo.GUI.Charts.Interfaces;
using Sumo.Support.DataManipulation;

namespace Sumo.GUI.Charts.Barcharts
{
    using Barcharts.Commands;
    using Basic;
    using Engine;
    using Styles;
    using Support.Undomanager;
    using System.Xml;

	/// <summary>
	/// Besides being the visible control, it saves and loads its layout as XML and owns the
	/// listener pool that feeds cell values.
	/// </summary>
	internal class BarChartContainer : UserControl, BasicProjectElement, IVariablesListenersContainer
    {
		public Histogram Chart { get; set; }
		/// <summary>
		/// Read by PleaseRefresh: set on a visibility change and cleared after one Refresh, so
		/// repeated PleaseRefresh calls paint only once.
		/// </summary>
		public bool Redraw { get; set; }

		/// <summary>
		/// Reused for the drag markers in Paint; its width is set to 3 while drawing them and put
		/// back to 1 afterwards.
		/// </summary>
		private Pen _pn = new Pen(Color.Black);
		/// <summary>
		/// Monitor locks are reentrant, which lets addCell call AddColumn and CreateRow while it
		/// already holds this lock.
		/// </summary>
		public object _modifyLock = new object();

		/// <summary>
		/// Two-way maps between each row and its legend checkbox. Entries are added only in
		/// CreateRow and are not removed here, so a row taken off the chart keeps its checkbox,
		/// which Instance_Executed then hides.
		/// </summary>
		protected Dictionary<CheckBox, HistoRow> _boxtoline = new Dictionary<CheckBox, HistoRow>();
		protected Dictionary<HistoRow, CheckBox> _linetobox = new Dictionary<HistoRow, CheckBox>();
        
		/// <summary>
		/// Keys are the variable's SumoSymbol for rows made by CreateRow, but row.Name for rows
		/// added through AddRow.
		/// </summary>
		public Dictionary<string, HistoRow> Rows = new Dictionary<string, HistoRow>();
		/// <summary>
		/// Kept in step with Chart.Columns; AddColumn(HistoColumn) uses Dictionary.Add and throws
		/// on a duplicate name.
		/// </summary>
		public Dictionary<string, HistoColumn> Columns = new Dictionary<string, HistoColumn>();
		/// <summary>
		/// Emptied and rebuilt from scratch by each RegisterListeners call.
		/// </summary>
		private IVariablesListenersCollection _listeners = new ListenersPool();

		public BarChartContainer(ProtoEngine engine, global::Sumo.Logic.Plants.WorkingTable table)
		{
			_engine = engine;
			_table = table;
			InitializeComponent();

			this.VisibleChanged += TableContainer_VisibleChanged;
			_engine.SystemStateLoaded += Engine_SystemStateLoaded;
			DoubleBuffered = true;

			Chart = new Histogram();
			Chart.AutoScale = true;
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			// The styler must exist before any row is created, because CreateRow takes each new
			// row's colour from it.
			_styler = CreateStyler();
			Redraw = true;
			_boxtoline.Clear();
			_linetobox.Clear();
			UndoManager.Instance.Executed += Instance_Executed;
			UndoManager.Instance.Undone += Instance_Executed;
			UndoManager.Instance.Redone += Instance_Executed;
			UnitConverter.MasterInstance.CurrentUnitSystemChanged += MasterInstance_CurrentUnitSystemChanged;
		}

		/// <summary>
		/// Clears Chart.Fast before a full Refresh, as other repaints in this class do, so values
		/// are redrawn in the new unit system.
		/// </summary>
		void MasterInstance_CurrentUnitSystemChanged(object sender, EventArgs e)
		{
			Chart.Fast = false;
			Refresh();
		}
        
		/// <summary>
		/// Runs after any undoable command is executed, undone or redone. For row, column, colour,
		/// parameter and group commands, it sets each legend checkbox visible only while its row is
		/// still in Chart.Rows. It repaints when a checkbox's visibility changed or the command is
		/// one of the three force-refresh types. Example: undoing a row removal returns the row to
		/// Chart.Rows, its checkbox goes from hidden to visible, refreshHisto becomes true and the
		/// chart repaints.
		/// </summary>
		void Instance_Executed(object sender, UndoableCommandEventArgs e)
		{
			var forceRefresh = e.Command is CommandAddBarChartUnits || e.Command is CommandRemoveBarChartColumn || e.Command is CommandChangeColorBCRow;
			if (forceRefresh || e.Command is CommandRemoveBarChartRow ||  
				e.Command is CommandAddBarChartParameters || e.Command is GroupCommand)
			{// synchronize checkboxes
				bool refreshHisto = forceRefresh;
				foreach (var kvp in _boxtoline)
				{
					refreshHisto |= (kvp.Key.Visible != Chart.Rows.Contains(kvp.Value));
					kvp.Key.Visible = Chart.Rows.Contains(kvp.Value);
				}
				if (refreshHisto)
				{
					Chart.Fast = false;
					Refresh();
				}
			}
		}

		/// <summary>
		/// Registers seven colour styles with a SimpleDataStyleMgr; CreateRow later asks this
		/// manager for one colour per new row through GetDataStyle.
		/// </summary>
		private static IDataStyleMgr CreateStyler()
		{
			var red = new DataStyle()
			{
				Color = Drawing.Color.Red,
			};
            
			var green = new DataStyle()
			{
				Color = Drawing.Color.Blue,
			};

			var black = new DataStyle()
			{
				Color = Drawing.Color.Green,
			};

			var none = new DataStyle()
			{
				Color = Drawing.Color.Black,
			};

			var yellow = new DataStyle()
			{
				Color = Drawing.Color.DarkOrange,
			};

			var blue = new DataStyle()
			{
				Color = Drawing.Color.Purple,
			};

			var other = new DataStyle()
			{
				Color = Drawing.Color.Gray,
			};

			IDataStyleMgr mgr = new global::Sumo.GUI.Charts.Styles.SimpleDataStyleMgr();
			mgr.RegisterDataStyleStyle(green);
			mgr.RegisterDataStyleStyle(red);
			mgr.RegisterDataStyleStyle(black);
			mgr.RegisterDataStyleStyle(none);
			mgr.RegisterDataStyleStyle(yellow);
			mgr.RegisterDataStyleStyle(blue);
			mgr.RegisterDataStyleStyle(other);
			return mgr;
		}

		private void TableContainer_VisibleChanged(object sender, EventArgs e)
		{
			Redraw = true;
			PleaseRefresh();
		}

		/// <summary>
		/// Callers may request a refresh freely; only the first request after Redraw was set
		/// actually paints.
		/// </summary>
		public void PleaseRefresh()
		{
			if (Redraw)
			{
				Refresh();
				Redraw = false;
			}
		}

        public object Clone()
        {
            return null;
        }

		#region hauptprogramm

        public bool ContainsUnit(ProcUnit unit)
        {
            return ContainsColumn(unit.Name);
        }

		public bool ContainsColumn(string name)
		{
			return Columns.ContainsKey(name);
		}


		/// <summary>
		/// Adds one cell per value of the variable. A variable with no referred engine variable, or
		/// one that is not a REALARRAY, gets a single column with array index -1. A REALARRAY gets
		/// one column per element, counted by GetCurrentSize(0) at call time. Example: a REALARRAY
		/// of current size 3 yields columns ComputeColumnName(0), (1) and (2) with ArrayIndex 0, 1
		/// and 2, all filled by the one row keyed by SumoSymbol.
		/// </summary>
		public void AddParameter(VariableItem v)
		{
			lock (_modifyLock)
			{
				var name = v.FullName.Substring(0, v.FullName.Length - v.Symbol.Length);
				if ((v.ReferredVariable == null) ||
				    (v.ReferredVariable.Type != Engine.CType_e.REALARRAY))
				{
					var columnname = v.ComputeColumnName(-1);

					addCell(columnname, v, v.SumoSymbol, -1);
				}
				else
				{
					for (var i = 0; i < v.ReferredVariable.GetCurrentSize(0); i++)
					{
						var columnname = v.ComputeColumnName(i);

						addCell(columnname, v, v.SumoSymbol, i);
					}
				}
			}
		}

		/// <summary>
		/// With AutoScale on, MinY is set to +infinity and MaxY to -infinity, so the next paint
		/// rebuilds the Y range from scratch instead of keeping the hidden row's extremes.
		/// </summary>
		private void cb_CheckedChanged(object sender, EventArgs e)
		{
			var cb = sender as CheckBox;
			if (cb == null) return;
			if (!_boxtoline.ContainsKey(cb)) return;
			_boxtoline[cb].Visible = cb.Checked;
			Chart.Fast = false;
			if (Chart.AutoScale)
			{
				Chart.MinY = double.PositiveInfinity;
				Chart.MaxY = Double.NegativeInfinity;
			}
			Refresh();
		}

		/// <summary>
		/// Creates a VariableItem named after the unit (when con is null) or the connector (with
		/// the "__dummy" suffix). It then adds one column named by that item's
		/// ComputeColumnName(-1). Returns false when a column of that name already exists. At least
		/// one argument must be non-null; when unit is null, the connector's owner supplies the
		/// parent.
		/// </summary>
		public bool AddUnit(ProcUnit unit, Connector con)
		{
			lock (_modifyLock)
			{
				//unit could be null only if con is not null
				VariableItem reference = null;
				if (con == null)
				{
					reference = VariableItem.Create(null, unit.Parent,
					                                HumanToAsciiConversion.SumoName(unit) + "__dummyvariable", null, 0, null);
				}

				else if (unit == null)
				{
					unit = con.Owner; //we are dealing with a dummy variable so this just serves to uniquely identify
					reference = VariableItem.Create(null, unit.Parent, HumanToAsciiConversion.SumoName(con) + "__dummy", null,0,null);
				}
				else
				{
					reference = VariableItem.Create(null, unit.Parent,
					                               HumanToAsciiConversion.SumoName(con) + "__dummy", null, 0,con);
				}

				//add column for given prefix
				return AddColumn(reference.ComputeColumnName(-1), reference, -1) != null;
			}

		}

		/// <summary>
		/// Appends an existing column object to the end of the chart. Unlike the overload below, it
		/// throws on a duplicate name and gives rows no cells for the column.
		/// </summary>
		public void AddColumn(HistoColumn column)
		{
			lock (_modifyLock)
			{
				Columns.Add(column.Name, column);
				Chart.Columns.Add(column);
			}
		}

		/// <summary>
		/// Returns null and changes nothing when the name exists. A new column gets a zero cell in
		/// every row currently in Chart.Rows, so painting and saving find a value for each
		/// row/column pair.
		/// </summary>
		public HistoColumn AddColumn(string columnName, VariableItem reference, int arrayindex)
		{
			lock (_modifyLock)
			{
				var columnname = columnName;
				if (!ContainsColumn(columnname))
				{
					HistoColumn column = new HistoColumn();
					column.Name = columnname;
					column.Reference = reference;
					column.ArrayIndex = arrayindex;
					Columns.Add(column.Name, column);
					Chart.Columns.Add(column);
					foreach (HistoRow row in Chart.Rows)
					{
						row.Cells[column] = 0;
					}
					return column;
				}

				return null;
			}
		}


		/// <summary>
		/// Keeps the given position in Chart.Rows. Unlike CreateRow, it creates no checkbox and
		/// seeds no cells, so the row must already have both from an earlier CreateRow.
		/// </summary>
		public void AddRow(HistoRow row, int id)
		{
			lock (_modifyLock)
			{
				Rows.Add(row.Name, row);
				Chart.Rows.Insert(id, row);
			}
		}

		// used with commands
		public void RemoveParameter(VariableItem v)
		{
			// Enumerates the same column names as AddParameter, but removeCell acts only on the
			// row: the first call takes the row keyed by SumoSymbol out of Chart.Rows and Rows,
			// and later iterations find nothing. Columns are left in place.
			if ((v.ReferredVariable == null) ||
				(v.ReferredVariable.Type != Engine.CType_e.REALARRAY))
			{
				var columnname = v.ComputeColumnName(-1);
				removeCell(columnname, v.SumoSymbol);
			}
			else
			{
				for (var i = 0; i < v.ReferredVariable.GetCurrentSize(0); i++)
				{
					var columnname = v.ComputeColumnName(i);
					removeCell(columnname, v.SumoSymbol);
				}
			}
		}

		public void RemoveUnit(ProcUnit unit)
		{
			RemoveColumn(unit.Name);
		}

		/// <summary>
		/// Returns the removed column, or null when the name is unknown; rows keep their cells for
		/// it.
		/// </summary>
		public HistoColumn RemoveColumn(string columnName)
		{
			lock (_modifyLock)
			{
				HistoColumn column = null;
				if (Columns.ContainsKey(columnName))
				{
					column = Columns[columnName];
					Columns.Remove(columnName);
					Chart.Columns.Remove(column);
				}
				return column;
			}	
		}

		/// <summary>
		/// Matches by prefix, so "Pump1" also removes "Pump10". The matches are collected first
		/// because removing from Columns while enumerating Columns.Values would throw
		/// InvalidOperationException.
		/// </summary>
		public List<HistoColumn> RemoveColumns(string columnPrefix)
		{
			lock (_modifyLock)
			{
				var removals = new List<HistoColumn>();
				foreach (var column in Columns.Values)
				{
					if (column.Name.StartsWith(columnPrefix))
					{
						removals.Add(column);
					}
				}
                
				foreach (var column in removals)
				{
					Columns.Remove(column.Name);
					Chart.Columns.Remove(column);
				}
				return removals;
			}
		}

		/// <summary>
		/// Appends the row to the chart and stores it in Rows under its SumoSymbol, replacing any
		/// earlier entry with that key. It gives the row a zero cell for every column and the next
		/// styler colour. It also adds a checked legend checkbox as a child control, which Paint
		/// positions beside the row's legend entry.
		/// </summary>
		private HistoRow CreateRow(VariableItem var)
		{
			lock (_modifyLock)
			{
				var row = new HistoRow();
				row.Name = var.FullName;
				row.UnifiedName = var.SumoSymbol;
				row.Reference = var;
				Chart.Rows.Add(row);
				row.Color = _styler.GetDataStyle().Color;
				Rows[var.SumoSymbol] = row;
				foreach (var column in Chart.Columns)
				{
					row.Cells[column] = 0;
				}
				var checkbox = new CheckBox();
				_linetobox[row] = checkbox;
				_boxtoline[checkbox] = row;
				checkbox.Checked = true;
				checkbox.Width = checkbox.Height;
				checkbox.Text = "";
				// Subscribed only after Checked is set, so the initial state does not run
				// cb_CheckedChanged.
				checkbox.CheckedChanged += cb_CheckedChanged;
				Controls.Add(checkbox);

				return row;


			}
			

		}

		/// <summary>
		/// AddColumn does nothing for an existing column name. A row not yet known is created. A
		/// known row that was taken off the chart is appended again, and it gets zero cells only
		/// for columns it lacks, so its earlier values survive.
		/// </summary>
		private void addCell(string columnName, VariableItem reference, string rowName, int arrayindex)
		{
			lock (_modifyLock)
			{
				AddColumn(columnName, reference, arrayindex);

				if (!Rows.ContainsKey(rowName))
				{
					CreateRow(reference);
				}
				else if (!Chart.Rows.Contains(Rows[rowName]))
				{
					Chart.Rows.Add(Rows[rowName]);
					foreach (var column in Columns.Values)
					{
						if (!Rows[rowName].Cells.ContainsKey(column))
						{
							Rows[rowName].Cells[column] = 0;
						}
					}
				}
				// update
				this.Refresh();
			}
		}

		/// <summary>
		/// Takes the row out of both the chart and Rows and repaints; an unknown row name does
		/// nothing.
		/// </summary>
		private void removeCell(string columnName, string rowName)
		{
			lock (_modifyLock)
			{
				if (Rows.ContainsKey(rowName))
				{
					Chart.Rows.Remove(Rows[rowName]);
					Rows.Remove(rowName);
					// update
					this.Refresh();
				}
			}
		}

		#endregion

		#region listeners

		/// <summary>
		/// For every column with a reference and every row, joins the column's NameSpace to the
		/// row's UnifiedName and looks the result up in VariablesBySumoSymbols. A hit is turned
		/// into the engine full name, with "(i)" appended for array columns. A row with no unit
		/// conversion, or one with "?" units, receives the engine variable's unit converted to the
		/// system default. Example: NameSpace "A." with ArrayIndex 2 and UnifiedName "T" looks up
		/// "A.T"; if its FullName is F, the listener watches "F(2)".
		/// </summary>
		public void RegisterListeners()
		{
			_listeners.Clear();
			foreach (var column in Chart.Columns)
			{
				if (column.Reference != null)
				{
					var prefix = column.Reference.NameSpace;
					foreach (var row in Chart.Rows)
					{
						var name = prefix + row.UnifiedName;
						if (_table.Project.Engine.Core.VariablesBySumoSymbols.ContainsKey(name))
						{
							name = _table.Project.Engine.Core.VariablesBySumoSymbols[name].FullName;
							if (column.ArrayIndex >= 0)
							{
								name += "(" + column.ArrayIndex + ")";
							}
							if (row.UnitConversion == null ||
								row.UnitConversion.NativeUnit == "?" ||
								row.UnitConversion.UnitName == "?")
							{
								if (_engine.Core.Variables.ContainsKey(name))
								{
									row.UnitConversion = UnitConverter.MasterInstance.GetConversion(
										_engine.Core.Variables[name].Unit, "!!SystemDefault!!");
								}
							}
							_listeners.AddListener(name, new BarChartVariableListener(row, column, this));
						}
					}
				}
			}

			// The whole pool is registered in one step after it is built.
			_listeners.RegisterListeners();
		}

		public void UnregisterListeners()
		{
			_listeners.UnregisterListeners();
		}
		#endregion

		#region xml

		/// <summary>
		/// Writes the columns in chart order with their position as index, then the rows. Columns
		/// with a reference are self-closed, since their values come through listeners. Columns
		/// without one embed one data element per row holding the stored cell value. Every row must
		/// have a non-null Reference, because its Symbol, SumoSymbol and FullName are read
		/// unconditionally.
		/// </summary>
		public void ObjectXML(IStringBuilder sbuilder, string tab)
		{
			sbuilder.Append(tab + "<barchart>\n");
			var id = 0;
			foreach (var column in Chart.Columns)
			{
				sbuilder.Append(tab + "  <column");
				ProjectXmlHelper.AddXmlParam(sbuilder, "name", column.Name);
				ProjectXmlHelper.AddXmlParam(sbuilder, "index", id.ToString());
				ProjectXmlHelper.AddXmlParam(sbuilder, "path", column.Reference == null ? "(null)" : column.Reference.FullName);
				ProjectXmlHelper.AddXmlParam(sbuilder, "arrayindex", column.ArrayIndex.ToString());
				if (column.Reference != null)
				{
					sbuilder.Append("/>\n");
				}
				else
				{
					sbuilder.Append(">\n");
					//row name or whatever, data value
					foreach (var row in Chart.Rows)
					{
						sbuilder.Append(tab + "    ");
						ProjectXmlHelper.StartXmlTag(sbuilder, "data");
						ProjectXmlHelper.AddXmlParam(sbuilder, "row", row.Reference == null ? "(null)" : row.Reference.SumoSymbol);
						// The Cells indexer throws if a row lacks a cell for this column;
						// AddColumn and CreateRow seed these cells.
						ProjectXmlHelper.AddXmlParam(sbuilder, "value", SumoConverter.ToString(row.Cells[column]));
						sbuilder.Append("/>\n");
					}
					ProjectXmlHelper.CloseXmlTag(sbuilder, "column");
				}
				++id;
			}

			foreach (var row in Chart.Rows)
			{
				sbuilder.Append(tab + "  <row");
				ProjectXmlHelper.AddXmlParam(sbuilder, "name", row.FormattedName);
				ProjectXmlHelper.AddXmlParam(sbuilder, "symbol", row.Reference.Symbol);
				ProjectXmlHelper.AddXmlParam(sbuilder, "sumosymbol", row.Reference.SumoSymbol);
				ProjectXmlHelper.AddXmlParam(sbuilder, "path", row.Reference.FullName);
				ProjectXmlHelper.AddXmlParam(sbuilder, "unit", row.UnitConversion == null ? "?" : row.UnitConversion.NativeUnit);
				sbuilder.Append("/>\n");
			}
			sbuilder.Append(tab + "</barchart>\n");
		}

		/// <summary>
		/// Works in two phases. The single pass over child nodes creates columns and rows and
		/// remembers each column's XML node. Data values are filled only afterwards, because data
		/// elements name rows that may appear after their column. Child nodes without a name
		/// attribute are skipped, and a column whose path resolves to an Undefined variable is
		/// reported to the error manager and skipped.
		/// </summary>
		public void FromXML(XmlNode node)
		{
			lock (_modifyLock)
			{
				//first read columns
				var cnodes = new Dictionary<HistoColumn, XmlNode>();
				var rows = new Dictionary<string, HistoRow>();
				foreach (XmlNode pnode in node.ChildNodes)
				{
					if(pnode.Attributes["name"] == null)
					{
						continue;
					}
					switch (pnode.Name)
					{
						case "column":
							if (pnode.Attributes["name"] != null && pnode.Attributes["path"] != null && pnode.Attributes["arrayindex"] != null)
							{
								var name = ProjectXmlHelper.ReadParamString(pnode, "name", String.Empty);
								var path = ProjectXmlHelper.ReadParamString(pnode, "path", String.Empty);
								// A missing sumopath falls back to the plain path.
								var sumopath = ProjectXmlHelper.ReadParamString(pnode, "sumopath", path);
								var arrayindex = ProjectXmlHelper.ReadParamInt(pnode, "arrayindex", 0);
								VariableItem reference = null;
								if ((path != "(none)") && (path != "(null)"))
								{
									reference = VariableItem.Create(null, _table, path, sumopath, 0, null);
                    
									if (reference.Type == VariableType.Undefined)
									{
										_table.Project.ErrorManager.AddError(
											BasicErrorTypes.Error,
											LanguageSupport.Instance().Translate("@PROJECTISSUES_BARCHARTCOLUMNMISSING",
                                                                                 (node.ParentNode.Attributes["name"] != null) ? node.ParentNode.Attributes["name"].Value : "(null)",
											                                     pnode.Attributes["name"].Value),
											LanguageSupport.Instance().Translate("@PROJECTISSUES_BARCHARTCOLUMNMISSING_SUGGESTION"), 0);
										continue;
									}

								}
								// AddColumn returns null for a name that is already present, and a
								// null dictionary key throws ArgumentNullException, so column
								// names in the XML must be unique.
								cnodes[AddColumn(name, reference, arrayindex)] = pnode;
							}
							break;
						case "row":
							var text = ProjectXmlHelper.ReadParamString(pnode, "symbol", string.Empty);
							var sumotext = ProjectXmlHelper.ReadParamString(pnode, "sumosymbol", text);
							// Row paths are rebuilt by prefixing "Sumo__Plant__" to the symbol.
							// FullNameWithSumoSymbol replaces the trailing Symbol with the
							// SumoSymbol; for example, FullName "Sumo__Plant__X" with Symbol "X"
							// and SumoSymbol "Y" gives "Sumo__Plant__Y".
							var fullnameText = "Sumo__Plant__" + text;
							var var = VariableItem.Create(null, _table, fullnameText, null, 0, null);
							var.SumoSymbol = sumotext;
							var.FullNameWithSumoSymbol = var.FullName.Substring(0, var.FullName.Length - var.Symbol.Length) + var.SumoSymbol;
							var hr = CreateRow(var);
							// The unit is read from "unit", then "nativeunit", and defaults to
							// "?", which RegisterListeners later replaces from the engine.
							hr.UnitConversion = UnitConverter.MasterInstance.GetConversion(ProjectXmlHelper.ReadParamString(pnode, "unit", ProjectXmlHelper.ReadParamString(pnode, "nativeunit", "?")), "!!SystemDefault!!");
							rows[sumotext] = hr;
							break;
					}

				}
				//fill values
				foreach (var columnentry in cnodes)
				{
					foreach (XmlNode innerNode in columnentry.Value.ChildNodes)
					{
						var rowid = ProjectXmlHelper.ReadParamString(innerNode, "row", "");
						var val = ProjectXmlHelper.ReadParamDouble(innerNode, "value", double.NaN);
						// The data element's row attribute is the SumoSymbol that ObjectXML wrote,
						// which matches the keys of rows. A missing value becomes NaN, and a row
						// name that was never read throws KeyNotFoundException.
						rows[rowid].Cells[columnentry.Key] = val;
					}
				}
			}

		}

		#endregion
		/// <summary>
		/// Listeners are registered, polled once so they receive the loaded state's current values,
		/// and then unregistered, so the chart keeps that snapshot without staying subscribed.
		/// </summary>
		public void Engine_SystemStateLoaded(object sender, StringEventArgs e)
		{
			RegisterListeners();
			_engine.PollListenerValues();
			UnregisterListeners();
		}

		#region gui handling
		/// <summary>
		/// Paints the chart at the origin and the legend flush with the right edge, then moves each
		/// checkbox so that it sits just left of its row's legend entry, centred vertically.
		/// Example: an entry with Top 40 and Height 20 and a checkbox of Height 16 gives Top = 40 +
		/// 10 - 8 = 42.
		/// </summary>
		private void BarChartContainer_Paint(object sender, PaintEventArgs e)
		{
			var g = e.Graphics;
			g.SmoothingMode = Drawing.Drawing2D.SmoothingMode.AntiAlias;

			Chart.Paint(g, 0, 0);
			var legendsize = Chart.LegendSize(e.Graphics);
			Chart.Legend(g, Width - legendsize.Width, 0);
			foreach (var line in Chart.Rows)
			{
				var legendarea = line.LegendPosition;
				// Every row in Chart.Rows must have a checkbox in _linetobox, or this lookup
				// throws during painting.
				_linetobox[line].Left = (int)(legendarea.Left - _linetobox[line].Width);
				_linetobox[line].Top = (int) (legendarea.Top + legendarea.Height/2 - _linetobox[line].Height/2);
			}

			// Draws the dragged column's left and right edges shifted with the mouse, plus a
			// double marker around the snap edge _dragMid. Example: a column from 100 to 140
			// pressed at 110 gives _dragStart -10; at mouse x 200 the lines are drawn at 190 and
			// 230.
			if (_state == BarChartState_e.ColumnDrag && _selectedColumn != null)
			{// draw column start, end and middle of next columns
				_pn.Width = 3.0f;
				_pn.Color = Color.Black;
				g.DrawLine(_pn, _dragX + _dragStart, 0, _dragX + _dragStart, Height);
				g.DrawLine(_pn, _dragX + _dragStart + _selectedColumn.endX - _selectedColumn.startX, 0, _dragX + _dragStart + _selectedColumn.endX - _selectedColumn.startX, Height);
				if (_dragMid >= 0)
				{
					g.DrawLine(_pn, _dragMid - 3, 0, _dragMid - 3, Height);
					g.DrawLine(_pn, _dragMid + 3, 0, _dragMid + 3, Height);
				}
				_pn.Width = 1.0f;
			}
		}
        
		/// <summary>
		/// Reserves 100 pixels to the right of the chart. Exceptions are logged and shown in a
		/// message box rather than escaping the resize event.
		/// </summary>
		private void BarChartContainer_Resize(object sender, EventArgs e)
		{
			try
			{
			if (Chart != null)
			{
				
					Chart.Width = Width - 100;
				Chart.Height = Height;

				// render
				Refresh();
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
		/// Shows the text Chart.Pointing returns for the cursor in a tooltip anchored to a 10-pixel
		/// box around it, and hides the tooltip when that text is empty.
		/// </summary>
		private void MsMove_None(MouseEventArgs e)
		{
			var value = Chart.Pointing(e.X, e.Y);
			if (!String.IsNullOrEmpty(value))
			{
				if (ToolTipWindow.IsVisible)
				{
					ToolTipWindow.UpdateToolTip("", value);
					ToolTipWindow.UpdateToolTipPosition(e.X - 5, e.Y - 5, e.X + 5, e.Y + 5, e.X, e.Y);
				}
				else
				{
					ToolTipWindow.ShowToolTip("", value, e.X - 5, e.Y - 5, e.X + 5, e.Y + 5, e.X, e.Y);
				}
			}
			else
			{
				if (ToolTipWindow.IsVisible)
				{
					ToolTipWindow.HideToolTip();
				}
			}
		}

		/// <summary>
		/// Any move after a press on a column switches to ColumnDrag. The first column whose right
		/// edge lies right of the cursor supplies the snap edge, whichever edge is nearer. Example:
		/// for a column from 100 to 140 with the cursor at 130, 10 &lt; 30, so _dragMid becomes
		/// 140. Past the last column it stays -1 and Paint draws no marker.
		/// </summary>
		private void MsMove_ColumnDrag(MouseEventArgs e)
		{
			_state = BarChartState_e.ColumnDrag;
			_dragX = e.X;

			_dragMid = -1;
			foreach (var histoColumn in Chart.Columns)
			{
				if (histoColumn.endX > e.X)
				{ // this column is big enough lengthwise
					if (histoColumn.endX - e.X < e.X - histoColumn.startX)
					{// if this is the closer column to drag
						_dragMid = histoColumn.endX;
					}
                    else
                    {
                        _dragMid = histoColumn.startX;
                    }
					break;
				}
			}
            //if _dragMid = -1, then this is the row end
			Refresh();
		}

		/// <summary>
		/// ColumnSelected falls through to the drag handler, so the first movement after a press
		/// turns a selection into a drag.
		/// </summary>
		void MouseMoveHandler(object sender, MouseEventArgs e)
		{
			switch (_state)
			{
				case BarChartState_e.None:
					MsMove_None(e);
					break;
				case BarChartState_e.ColumnSelected: //it is the same
				case BarChartState_e.ColumnDrag:
					MsMove_ColumnDrag(e);
					break;
			}
		}

		// returns true if found
		private bool SelectCell(float x, float y)
		{
			// Hit-tests on x only; y is ignored. The first visible column whose span contains x is
			// chosen, and then the first visible row whose bar area in that column contains x.
			// When no bar matches, the column alone is selected. The comparisons are strict, so an
			// x exactly on an edge selects nothing.
			_selectedColumn = null;
			_selectedRow = null;
			foreach (var histoColumn in Chart.Columns)
			{
				if (histoColumn.Visible)
				{
					if ((x > histoColumn.startX) && (x < histoColumn.endX))
					{
						foreach (var histoRow in Chart.Rows)
						{
							if (histoRow.Visible)
							{
								if (histoColumn.Areas[histoRow].Left < x &&
									histoColumn.Areas[histoRow].Right > x)
								{
									_selectedColumn = histoColumn;
									_selectedRow = histoRow;
									return true;
								}
							}
						}
						_selectedRow = null;
						_selectedColumn = histoColumn;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Only right clicks act. Over a column, the menu shows the column items, plus the row
		/// items when a bar was hit. Otherwise the legend entries are searched, and a hit shows a
		/// row-only menu. Item texts are translated afresh with the selected names on each showing.
		/// </summary>
		void MouseClickHandler(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				if (SelectCell(e.X, e.Y))
				{
					mi_delcol.Text = LanguageSupport.Instance().Translate("@TR_BARCHART_CONTEXT_DELETECOLUMN", _selectedColumn.Name);
					mi_delcol.Visible = true;

					mi_jumptounit.Text = LanguageSupport.Instance().Translate("@TR_BARCHART_CONTEXT_JUMPTOUNIT");
					mi_jumptounit.Visible = true;

					if (_selectedRow != null)
					{
						mi_delrow.Text = LanguageSupport.Instance().Translate("@TR_BARCHART_CONTEXT_DELETEROW", _selectedRow.FormattedName);
						mi_colorrow.Text = LanguageSupport.Instance().Translate("@TR_BARCHART_CONTEXT_COLORROW", _selectedRow.FormattedName);
						mi_delrow.Visible = true;
                        mi_colorrow.Visible = true;
					}
					else
					{
						mi_delrow.Visible = false;
						mi_colorrow.Visible = false;
					}
					cm_barchart.Show(Cursor.Position);
				}
				else
				{ // check whether legend was clicked
					foreach (var histoRow in Chart.Rows)
					{
						if (histoRow.LegendPosition.Contains(e.Location))
						{
							_selectedRow = histoRow;
							mi_delrow.Text = LanguageSupport.Instance().Translate("@TR_BARCHART_CONTEXT_DELETEROW", _selectedRow.FormattedName);
							mi_colorrow.Text = LanguageSupport.Instance().Translate("@TR_BARCHART_CONTEXT_COLORROW", _selectedRow.FormattedName);
							mi_delrow.Visible = true;
							mi_delcol.Visible = false;
                            mi_jumptounit.Visible = false;
							mi_colorrow.Visible = true;
							cm_barchart.Show(Cursor.Position);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// The removal goes through UndoManager so it can be undone; Instance_Executed then hides
		/// the row's checkbox and repaints.
		/// </summary>
		private void mi_delrow_Click(object sender, EventArgs e)
		{
			var toremove = new List<HistoRow>();
			toremove.Add(_selectedRow);
			UndoManager.Instance.Execute(new Sumo.GUI.Charts.Barcharts.Commands.CommandRemoveBarChartRow(_table.Project, this, toremove));
		}

		private void mi_delcol_Click(object sender, EventArgs e)
		{
			var toremove = new List<HistoColumn>();
			toremove.Add(_selectedColumn);
			UndoManager.Instance.Execute(new Sumo.GUI.Charts.Barcharts.Commands.CommandRemoveBarChartColumn(_table.Project, this, toremove));
		}

        /// <summary>
        /// Needs a column whose reference has an owner unit. Selected is set first because the
        /// following calls read it back to build the selection and scroll the drawing board to the
        /// unit.
        /// </summary>
        private void mi_jumptounit_Click(object sender, EventArgs e)
        {
            if(_selectedColumn == null || _selectedColumn.Reference == null || _selectedColumn.Reference.OwnerUnit == null)
            {
                SumoMessageBox.Show( LanguageSupport.Instance().Translate("@TR_BARCHART_NOUNITASSOCIATEDWITHCOLUMN"),
                    LanguageSupport.Instance().Translate("@TR_GUI_INFO_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Information );
                return;
            }

            _table.Project.Environment.DrawingBoard.PlantView.Selected = _selectedColumn.Reference.OwnerUnit;
            _table.Project.Environment.DrawingBoard.PlantView.ClearUnitSelection();
            _table.Project.Environment.DrawingBoard.PlantView.AddUnitToSelection(_table.Project.Environment.DrawingBoard.PlantView.Selected);
            _table.Project.Environment.DrawingBoard.PlantView.Ev_SelectionChanged();
            _table.Project.Environment.DrawingBoard.JumpToUnit(_table.Project.Environment.DrawingBoard.PlantView.Selected);
        }

        /// <summary>
        /// The dialog opens on the row's current colour; cancelling leaves the row unchanged, and
        /// accepting applies the colour through an undoable command.
        /// </summary>
        private void mi_colorrow_Click(object sender, EventArgs e)
        {
            cd_row.Color = _selectedRow.Color;
            if (cd_row.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            UndoManager.Instance.Execute(new CommandChangeColorBCRow(_table.Project, this, _selectedRow, cd_row.Color));
        }

		/// <summary>
		/// A left press below the X axis line on a column selects it. _dragStart stores the
		/// column's left edge minus the press x, so the column can be drawn following the cursor
		/// with the same offset.
		/// </summary>
		private void BarChartContainer_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && e.Y > Chart.XAxleY && SelectCell(e.X, e.Y))
			{
				_state = BarChartState_e.ColumnSelected;
				_dragStart = _selectedColumn.startX - e.X;
				_dragX = e.X;
			}
		}

		/// <summary>
		/// Finds the drop index the same way MsMove_ColumnDrag finds the snap edge: nearer the
		/// right edge gives index + 1, otherwise index; oldid is the selected column's index.
		/// Moving right subtracts one because taking the column out first shifts later columns
		/// left. Example: with four columns, dragging column 0 to the right edge of column 2 gives
		/// newid 3, reduced to 2. A drop past the last column, or onto the column's own place,
		/// issues no command.
		/// </summary>
		private void MsUp_DragColumn(MouseEventArgs e)
		{
			_state = BarChartState_e.None;
			var index = 0;
			var newid = -1;
			var oldid = -1;
			foreach (var histoColumn in Chart.Columns)
			{
				if ((histoColumn.endX > e.X) && (newid < 0))
				{
					if (histoColumn.endX - e.X < e.X - histoColumn.startX)
					{
						newid = index + 1;
					}
                    else
                    {
                        newid = index;
                    }
					if (oldid >= 0) break;
				}
				if (histoColumn == _selectedColumn)
				{
					oldid = index;
					if (newid >= 0) break;
				}
				++index;
			}
			if (oldid >= 0 && newid >= 0 && newid != oldid)
			{
				if (newid > oldid)
				{// this has to be done first as it takes off one element... 
					--newid;
				}
				UndoManager.Instance.Execute(new CommandReorderBarchartColumns(_table.Project, this, oldid, newid));
			}

			Refresh();
		}


		/// <summary>
		/// A press released without movement is still in ColumnSelected and only returns to None.
		/// </summary>
		private void BarChartContainer_MouseUp(object sender, MouseEventArgs e)
		{
			switch (_state)
			{
				case BarChartState_e.ColumnDrag:
					MsUp_DragColumn(e);
					break;
				case BarChartState_e.ColumnSelected:
					_state = BarChartState_e.None;
					break;
			}
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Vom Designer generierter Code

		#region Windows-Formular-Designer generierter Code

		/// <summary>
		/// Wires the four context-menu items and the control's Paint, mouse and Resize handlers;
		/// the menu texts set here are replaced by translated text in MouseClickHandler.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.cm_barchart = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.mi_colorrow = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_delrow = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_delcol = new System.Windows.Forms.ToolStripMenuItem();
			this.cd_row = new System.Windows.Forms.ColorDialog();
			this.mi_jumptounit = new System.Windows.Forms.ToolStripMenuItem();
			this.cm_barchart.SuspendLayout();
			this.SuspendLayout();
			// 
			// cm_barchart
			// 
			this.cm_barchart.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_colorrow,
            this.mi_delrow,
            this.mi_delcol,
            this.mi_jumptounit});
			this.cm_barchart.Name = "cm_barchart";
			this.cm_barchart.Size = new System.Drawing.Size(182, 128);
			// 
			// mi_colorrow
			// 
			this.mi_colorrow.Name = "mi_colorrow";
			this.mi_colorrow.Size = new System.Drawing.Size(181, 24);
			this.mi_colorrow.Text = "choose color";
			this.mi_colorrow.Click += new System.EventHandler(this.mi_colorrow_Click);
			// 
			// mi_delrow
			// 
			this.mi_delrow.Name = "mi_delrow";
			this.mi_delrow.Size = new System.Drawing.Size(181, 24);
			this.mi_delrow.Text = "remove row";
			this.mi_delrow.Click += new System.EventHandler(this.mi_delrow_Click);
			// 
			// mi_delcol
			// 
			this.mi_delcol.Name = "mi_delcol";
			this.mi_delcol.Size = new System.Drawing.Size(181, 24);
			this.mi_delcol.Text = "remove column";
			this.mi_delcol.Click += new System.EventHandler(this.mi_delcol_Click);
			// 
			// mi_jumptounit
			// 
			this.mi_jumptounit.Name = "mi_jumptounit";
			this.mi_jumptounit.Size = new System.Drawing.Size(181, 24);
			this.mi_jumptounit.Text = "jump to unit";
			this.mi_jumptounit.Click += new System.EventHandler(this.mi_jumptounit_Click);
			// 
			// BarChartContainer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Margin = new System.Windows.Forms.Padding(4);
			this.Name = "BarChartContainer";
			this.Size = new System.Drawing.Size(200, 185);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.BarChartContainer_Paint);
			this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.MouseClickHandler);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.BarChartContainer_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMoveHandler);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.BarChartContainer_MouseUp);
			this.Resize += new System.EventHandler(this.BarChartContainer_Resize);
			this.cm_barchart.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private WorkingTable _table;
		private ProtoEngine _engine;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Set by SelectCell or by a legend click, and read by the context-menu and drag handlers.
		/// </summary>
		private HistoRow _selectedRow;
		private HistoColumn _selectedColumn;
		private BarChartState_e _state;
		/// <summary>
		/// Paint draws the dragged column's left edge at _dragX + _dragStart; _dragMid holds the
		/// snap edge x, or -1 when there is none.
		/// </summary>
		private float _dragStart;
		private float _dragX;
		private float _dragMid;
        private IDataStyleMgr _styler;
		private System.Windows.Forms.ContextMenuStrip cm_barchart;
		private System.Windows.Forms.ToolStripMenuItem mi_delrow;
		private System.Windows.Forms.ToolStripMenuItem mi_delcol;
        private System.Windows.Forms.ToolStripMenuItem mi_colorrow;
        private ColorDialog cd_row;
        private System.Windows.Forms.ToolStripMenuItem mi_jumptounit;

		#endregion
	}
}
