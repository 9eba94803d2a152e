/*
 * Hosts one equation as a tree of IEqElement nodes: it paints the tree after an optional title,
 * lets the user build it by drag and drop, marks or deletes elements from a right-click menu, and
 * edits variable choices and numeric parameters through generated controls. Every edit of the tree
 * goes through the UndoManager singleton as commands, and the control re-raises CommandDone for
 * commands whose InContext accepts it. Each paint clears the drop areas and has the root element
 * register them again through RegisterDropArea, and the drag handlers then hit-test those areas.
 * VariableChoices and Parameters must be filled before Init builds their controls;
 * PlaceVariableChoices, Reinit and FromXml then depend on the entry lists matching those lists by
 * position. CreatePlantWideCode turns the finished tree into SumoCode entries.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Sumo.Logic.Plants;
using Sumo.Support.Undomanager;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using System.Drawing.Drawing2D;
using Sumo.GUI.Basic.EquationDefinitions.Generalized;
using Sumo.GUI.Basic.ScrollBars;
using Sumo.GUI.Basic.Panels;
using System.Xml;
using Sumo.GUI.Basic.EquationDefinitions.Commands;
using Sumo.GUI.Basic.ToolTips;
using ProcessCodeReader;
using Sumo.Logic.Projects.V1;
using Sumo.SumoExport;
using System.Linq;
using Sumo.Engine;
#endregion

namespace Sumo.GUI.Basic
{
    namespace EquationDefinitions
    {
        
        class GeneralEquation : UserControl
        {
            #region Protected/private attributes
            /// <summary>
            /// Leaf element found under the cursor at the last right-click; the mark and delete
            /// menu handlers act on it.
            /// </summary>
            private IEqElement _menuElement;
            private Font _titleFont;
            private Size _titleSpace;
            /// <summary>
            /// X position, before scrolling, where the root element is painted; every paint
            /// recomputes it, so the initial 100 only holds until the first paint.
            /// </summary>
            private float _startx = 100;
            private string _title;
            /// <summary>
            /// Drop targets as pairs of rectangle and element, rebuilt on every paint; the drag
            /// handlers test them in registration order.
            /// </summary>
            private List<KeyValuePair<Rectangle, IEqElement>> _registeredAreas = new List<KeyValuePair<Rectangle, IEqElement>>();
            /// <summary>
            /// Brush for the title text, released in Dispose.
            /// </summary>
            private SolidBrush _br = new SolidBrush(Color.Black);
            /// <summary>
            /// One entry per VariableChoices item, created by Init in the same order; Reinit
            /// indexes it with the VariableChoices position.
            /// </summary>
            private List<GUIChoiceEntry> GUIChoiceEntries { get; set; }
            /// <summary>
            /// One entry per item of Parameters, created by Init in the same order.
            /// </summary>
            private List<GUIEqParameterEntry> GUIParameterEntries { get; set; }
            private BasicProject _project;
            private IEqElement _rootElement;
            /// <summary>
            /// Caches one menu item per mark prototype so each item is created, and its Click
            /// handler attached, only once.
            /// </summary>
            private Dictionary<IEqMark, ToolStripMenuItem> MarkMenu { get; set; }
            #endregion

            #region Public attributes
            /// <summary>
            /// The sentinel "!!SystemDefault!!" means CreatePlantWideCode takes the unit from the
            /// root element instead of this value.
            /// </summary>
            public string ForcedUnit { get; set; }
            public string Scheme { get; set; }
            public List<VariableChoices> VariableChoices { get; private set; }
            /// <summary>
            /// Maps each mark prototype to the marks set for it; mi_mark_Click clears the list when
            /// it has reached its MaxCount before adding a new mark.
            /// </summary>
            public Dictionary<IEqMark, MaxedList<IEqMark>> Marks { get; private set; }
            public List<EqParameter> Parameters { get; private set; }
            /// <summary>
            /// Callbacks run after the main expression in CreatePlantWideCode, each receiving the
            /// same parameter and code lists so it can append its own entries.
            /// </summary>
            public List<Action<List<SumoCode>, List<SumoCode>>> ExtraEquations { get; private set; }
            /// <summary>
            /// Set by OnSuccessfulModelLoad before ModelSuccessfullyLoaded is raised.
            /// </summary>
            public ProtoEngine Engine { get; set; }
            #endregion

            public BasicProject Project
            {
                get 
                {
                    return _project; 
                }
            }
            public bool ShowTitle { get; set; }
            /// <summary>
            /// Setting the title also measures "title =" with the current title font.
            /// </summary>
            public string Title
            {
                set
                {
                    _title = value;
                    _titleSpace = TextRenderer.MeasureText(_title + " =", _titleFont);
                }
                get { return _title; }
            }
            /// <summary>
            /// The constructor sets this before any title exists; in C# null + " =" gives " =", so
            /// the first measurement covers only the equals sign.
            /// </summary>
            public Font TitleFont
            {
                set
                {
                    _titleFont = value;
                    _titleSpace = TextRenderer.MeasureText(_title + " =", _titleFont);
                }
                get
                {
                    return _titleFont;
                }
            }
            public string SumoName { get; set; }
            public IEqElement RootElement
            {
                get { return _rootElement; }
                set { _rootElement = value; }
            }
            /// <summary>
            /// Horizontal padding in pixels; the constructor sets it to 20 times the project's DPI
            /// ratio, so at ratio 1.5 it is 30.
            /// </summary>
            public float InnerMargin { get; set; }

            public List<Sumo.Support.DataManipulation.Parameter> DynamicParameters { get; private set; }

            private System.ComponentModel.IContainer components;
            private ContextMenuStrip cm;
            private ToolStripMenuItem mi_delete;
            private Sumo.GUI.Basic.ScrollBars.DyScrollBar hscroll;
            public event EventHandler<UndoableCommandEventArgs> CommandDone;
            public event EventHandler ModelSuccessfullyLoaded;
            
            /// <summary>
            /// Subscribes to the plant's unit deletion and to the UndoManager singleton's events;
            /// Dispose removes these subscriptions, and until then the publishers keep this control
            /// referenced.
            /// </summary>
            public GeneralEquation(BasicProject project)
            {
                InitializeComponent();
                DoubleBuffered = true;
                // The title font is set before the title, so the title measurement is redone when
                // Title is assigned later.
                TitleFont = new Font(SystemFonts.DefaultFont.FontFamily, 24);
                AllowDrop = true;
                _project = project;
                HoverFocusHelper.RegisterControl(this);
                hscroll.AttachedToControl = this;
                InnerMargin = project.Environment.DPIHandler.DPIRatio * 20;
                VariableChoices = new List<VariableChoices>();
                ExtraEquations = new List<Action<List<SumoCode>, List<SumoCode>>>();
                GUIChoiceEntries = new List<GUIChoiceEntry>();
                GUIParameterEntries = new List<GUIEqParameterEntry>();
                Marks = new Dictionary<IEqMark, MaxedList<IEqMark>>();
                MarkMenu = new Dictionary<IEqMark, ToolStripMenuItem>();
                LanguageSupport.Instance().AddControl(
                    mi_delete,
                    LanguageSupport.MenuItemText, 
                    "@TR_PLANTWIDE_GENERALEQUATION_DELETEELEMENT");
                // Default to the root element's own unit in CreatePlantWideCode.
                ForcedUnit = "!!SystemDefault!!";
                Parameters = new List<EqParameter>();
                DynamicParameters = new List<Support.DataManipulation.Parameter>();

                _project.PlantSetup.Plant.UnitBeingDeleted += Plant_UnitBeingDeleted;
                UndoManager.Instance.Undone += Instance_Executed;
                UndoManager.Instance.Redone += Instance_Executed;
                UndoManager.Instance.Executed += Instance_Executed;
                ShowTitle = true;
            }
            /// <summary>
            /// Performed when a unit is deleted
            /// </summary>
            private void Plant_UnitBeingDeleted(object sender, ProcUnitArgs e)
            {
                //ask root element to produce commands to clean itself
                List<ICommand> cmds = new List<ICommand>();
                _rootElement.RemoveDependents(e.Unit, cmds);
                foreach (ICommand cmd in cmds)
                {
                    UndoManager.Instance.Execute(cmd);
                }
            }
            /// <summary>
            /// UndoManager events fire for all commands in the application; InContext filters out
            /// those that do not belong to this equation.
            /// </summary>
            private void Instance_Executed(object sender, UndoableCommandEventArgs e)
            {
                if(e.Command.InContext(this)) if (CommandDone != null) CommandDone.Invoke(this, e);
            }

            #region Drag and drop operations

            /// <summary>
            /// Draws the title and the tree at half the control height, then re-registers the drop
            /// areas and sizes the scrollbar; both the title and the tree are shifted left by the
            /// scroll value.
            /// </summary>
            private void GeneralEquation_Paint(object sender, PaintEventArgs e)
            {
                if (_rootElement == null) return;
                
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                float y = Height / 2f;
                if (ShowTitle)
                {
                    SizeF size = e.Graphics.MeasureString(Title + " =", TitleFont);
                    // The tree starts right after the measured title plus the inner margin;
                    // without a title it starts at the margin alone.
                    _startx = InnerMargin + size.Width;
                    e.Graphics.DrawString(_title + " =", TitleFont, _br, InnerMargin * 0.25f - hscroll.Value, y - size.Height / 2);
                }
                else _startx = InnerMargin;
                _rootElement.Paint(e.Graphics, _startx - hscroll.Value, y);
                // Drop areas are rebuilt after painting so they match the scrolled positions just
                // drawn; before the first paint the list is empty and every drop is refused.
                _registeredAreas.Clear();
                _rootElement.RegisterDropAreas(this);
                SizeF rszize = _rootElement.GetElementSize();
                // Scroll range is how far the tree plus margins and title overhang the control.
                // For example, a tree 500 wide in a control 361 wide with margin 20 and start 120
                // gives 500-361+40+120 = 299; a negative result, as for a short tree, becomes 0.
                float m = rszize.Width - Width + 2 * InnerMargin + _startx;
                hscroll.PreferredMaximum = (m > 0) ? m : 0;
                hscroll.ViewArea = Width;
            }

            private void GeneralEquation_DragEnter(object sender, DragEventArgs e)
            {
            }

            /// <summary>
            /// Resets the drop highlight of every registered element once the drag leaves the
            /// control.
            /// </summary>
            private void GeneralEquation_DragLeave(object sender, EventArgs e)
            {
                foreach (var rz in _registeredAreas)
                {
                    rz.Value.DropReset();
                }
                Refresh();
            }

            /// <summary>
            /// Shows Move when any registered area contains the cursor and accepts the dragged
            /// object; the object is read from the first format the data offers.
            /// </summary>
            private void GeneralEquation_DragOver(object sender, DragEventArgs e)
            {
                Point p = PointToClient(new Point(e.X, e.Y));
                e.Effect = DragDropEffects.None;
                foreach (var rz in _registeredAreas)
                {
                    // WillAcceptDrop is called for every area, including those not under the
                    // cursor, and the loop does not stop at the first match.
                    var will = rz.Value.WillAcceptDrop(e.Data.GetData(e.Data.GetFormats(false)[0]));
                    if (rz.Key.Contains(p) & will)
                    {
                        e.Effect = DragDropEffects.Move;
                    }
                }
                // Repainting on every drag-over event also rebuilds the drop areas.
                Refresh();
            }

            /// <summary>
            /// Hands the dropped object to the first area that contains the point and accepts it,
            /// and runs the commands it produces as one group carrying the equation title; if none
            /// are produced, nothing is executed.
            /// </summary>
            private void GeneralEquation_DragDrop(object sender, DragEventArgs e)
            {
                Point p = PointToClient(new Point(e.X, e.Y));
                foreach (var rz in _registeredAreas)
                {
                    object o = e.Data.GetData(e.Data.GetFormats(false)[0]);
                    if (rz.Key.Contains(p) && rz.Value.WillAcceptDrop(o))
                    {
                        List<ICommand> cmds = new List<ICommand>();
                        rz.Value.ObjectDropped(o, cmds);
                        GroupCommand cmd = new GroupCommand();
                        cmd.SetMessage(
                            "@TR_PLANTWIDE_GENERALEQUATION_ELEMENTADDED", 
                            new string[] { _title }); 
                        if (cmds.Count > 0)
                        {
                            UndoManager.Instance.BeginGroupCommandExecution(cmd);
                            foreach (var cmd1 in cmds)
                                UndoManager.Instance.Execute(cmd1);
                            UndoManager.Instance.FinishGroupCommandExecution();
                        }
                        // Only one area receives the drop, even if several overlap at the point.
                        break;
                    }
                }
                // Highlights are cleared whether or not any area took the drop.
                foreach (var rz in _registeredAreas)
                {
                    rz.Value.DropReset();
                }
                Refresh();
            }
            #endregion

            #region Code preparation
            /// <summary>
            /// Turns a human-readable variable name into its ASCII symbol and looks it up first
            /// among the unit's parameters, then among its code entries, refreshing each collection
            /// through the unit expander just before its lookup. A match among the parameters wins.
            /// With no match, unit is set to an empty string and false is returned.
            /// </summary>
            public bool CheckUnit(ProcUnit pu, string variable, out string unit)
            {
                string var = HumanToAsciiConversion.Translate(variable, "_");
                _project.Environment.UnitExpander.UpdateUnitParameters(pu.Parent, pu);
                if (pu.Parameters.ParameterByCppSymbol.ContainsKey(var))
                {
                    unit = pu.Parameters.ParameterByCppSymbol[var].Unit;
                    return true;
                }
                _project.Environment.UnitExpander.UpdateUnitCode(pu.Parent, pu);
                if (pu.Code.CodeByCppSymbol.ContainsKey(var))
                {
                    unit = pu.Code.CodeByCppSymbol[var].Unit;
                    return true;
                }
                unit = "";
                return false;
            }

            /// <summary>
            /// Emits nothing unless a root element exists and reports IsWorking. In that case it
            /// adds one SumoCode entry for a non-empty expression, with unit, $info location,
            /// expression and SumoName as symbol, and then runs every extra equation callback, even
            /// when the expression was empty.
            /// </summary>
            public void CreatePlantWideCode(List<SumoCode> param,
                List<SumoCode> code)
            {
                if (_rootElement != null && _rootElement.IsWorking())
                {
                    string property = "$info";
                    string pvalue = "Codelocation(DataComm)";
                    List<string> extraText = new List<string>();
                    string c = _rootElement.GetElementCode(extraText);
                    if (!String.IsNullOrEmpty(c))
                    {
                        SumoCode sc = new SumoCode();
                        string unit = ForcedUnit;
                        // With the sentinel still in place, the unit comes from the tree itself.
                        if (ForcedUnit == "!!SystemDefault!!") unit = _rootElement.GetMeasurementUnit();
                        sc.SetProperty("Unit", unit);
                        sc.SetProperty(property, pvalue);
                        sc.SetProperty("Expression", c);
                        sc.SetProperty("Symbol", SumoName);
                        code.Add(sc);
                    }
                    foreach (var extraFunction in ExtraEquations)
                    {
                        extraFunction(param, code);
                    }
                }
            }
            #endregion
            private void GeneralEquation_Resize(object sender, EventArgs e)
            {
                Refresh();
            } 

            #region Mouse event handling
            /// <summary>
            /// Shows a tooltip for unit or port leaves under the cursor, with the element name as
            /// the first line and its marks as the second.
            /// </summary>
            private void GeneralEquation_MouseMove(object sender, MouseEventArgs e)
            {
                Point p = e.Location;

				IEqElement re = _rootElement.GetLeafElementAtPosition(p.X, p.Y);
                EqUnitOrPort rez = re as EqUnitOrPort;
                if (rez != null)
                {
                    string item1 = rez.Name;
                    string item2 = "";
                    if (rez.Marks.Count > 0)
                    {
                        // Each mark name is prefixed with ", ", and Substring(2) removes the
                        // leading separator; for marks A and B, ", A, B" becomes "A, B".
                        foreach (var m in rez.Marks) item2 = item2 + ", " + m.Name;
                        item2 = item2.Substring(2);
                    }
                    ToolTipWindow.ShowToolTip(item1, item2, -5, -5, 5, 5, 0, 0);
                }
            }

            /// <summary>
            /// On a right-click over a leaf, rebuilds the context menu from scratch. It adds one
            /// item per mark prototype, with text and enabled state taken from Markable, leaves out
            /// items whose state is Hidden, and always puts delete last.
            /// </summary>
            private void GeneralEquation_MouseClick(object sender, MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Right)
                {
                    Point p = e.Location;
                    IEqElement eqe = _rootElement.GetLeafElementAtPosition(p.X, p.Y);
                    if (eqe != null)
                    {
                        _menuElement = eqe;
                        cm.Items.Clear();
                        foreach (KeyValuePair<IEqMark, MaxedList<IEqMark>> item in Marks)
                        {
                            ToolStripMenuItem mi;
                            if (MarkMenu.ContainsKey(item.Key))
                            {
                                mi = MarkMenu[item.Key];
                            }
                            else
                            {
                                mi = MarkMenu[item.Key] = new ToolStripMenuItem();
                                mi.Click += mi_mark_Click;
                                mi.Tag = item.Key;
                            }
                            // This default text remains only for a Markable result that none of
                            // the cases below handle.
                            mi.Text = LanguageSupport.Instance().Translate(
                                "@TR_PLANTWIDE_GENERALEQUATION_MARKELEMENT", 
                                new string[] { item.Key.Name });
                            // A leaf that is not an EqUnitOrPort is passed as null by the as-cast.
                            Markable_e rez = item.Key.Markable(_menuElement as EqUnitOrPort);
                            switch (rez)
                            {
                                case Markable_e.Marked:
                                    mi.Text = LanguageSupport.Instance().
                                        Translate(
                                        "@TR_PLANTWIDE_GENERALEQUATION_MARK_REMOVE", 
                                        new string[] { item.Key.Name });
                                    break;
                                case Markable_e.Enabled:
                                    mi.Text = LanguageSupport.Instance().
                                        Translate(
                                        "@TR_PLANTWIDE_GENERALEQUATION_MARK_ADD", 
                                        new string[] { item.Key.Name });
                                    break;
                                case Markable_e.Disabled:
                                    mi.Text = LanguageSupport.Instance().
                                        Translate(
                                        "@TR_PLANTWIDE_GENERALEQUATION_MARK_DISABLED", 
                                        new string[] { item.Key.Name });
                                    break;
                            }
                            // Items whose state is Disabled stay visible but greyed out.
                            mi.Enabled = rez == Markable_e.Enabled || rez == Markable_e.Marked;
                            if (rez != Markable_e.Hidden)
                                cm.Items.Add(mi);
                        }
                        cm.Items.Add(mi_delete);
                        cm.Show(this, e.Location);
                    }
                }
            }
            /// <summary>
            /// Checks Markable again at click time and toggles the mark. For Marked it removes the
            /// mark; for Enabled it adds the mark, and any other state does nothing.
            /// </summary>
            void mi_mark_Click(object sender, EventArgs e)
            {
                IEqMark mark = (sender as ToolStripMenuItem).Tag as IEqMark;
                Markable_e action = mark.Markable(_menuElement as EqUnitOrPort); 
                if (action == Markable_e.Marked)
                    UndoManager.Instance.Execute(
                        new RemoveMarkCommand(
                            _project, 
                            _menuElement as EqUnitOrPort, 
                            mark, 
                            this));
                else if (action == Markable_e.Enabled)
                {
                    UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());
                    // A full mark list is cleared before adding, inside the same group, so one
                    // undo restores both. With MaxCount 1, marking a second element moves the mark
                    // from the first.
                    if (Marks[mark].Count >= Marks[mark].MaxCount)
                        UndoManager.Instance.Execute(new ClearMarksCommand(_project, mark, this));
                    UndoManager.Instance.Execute(
                        new AddMarkCommand(
                        _project, 
                        _menuElement as EqUnitOrPort, 
                        mark, 
                        this));
                    UndoManager.Instance.FinishGroupCommandExecution(); 
                }
                Refresh();
            }
            /// <summary>
            /// Collects the commands that remove the clicked element and anything depending on it,
            /// and runs them as one undoable group whose message names the element and the equation
            /// title.
            /// </summary>
            private void mi_delete_Click(object sender, EventArgs e)
            {
                if (_menuElement == null) return;
                List<ICommand> cmds = new List<ICommand>();
                _rootElement.RemoveDependents(_menuElement, cmds);
                GroupCommand cmd = new GroupCommand();
                cmd.SetMessage(
                    "@TR_PLANTWIDE_GENERALEQUATION_ELEMENTDELETED", 
                    new string[] { _menuElement.Name, _title }); 
                UndoManager.Instance.BeginGroupCommandExecution(cmd);
                foreach (var cmd1 in cmds)
                {
                    UndoManager.Instance.Execute(cmd1);
                }
                UndoManager.Instance.FinishGroupCommandExecution();
                Refresh();
            }

            #endregion

            #region XML Management

            /// <summary>
            /// Writes a generalequation element with scheme, sumoname and title attributes, then
            /// the variable choices, the parameters and the root tree as children, each indented by
            /// two more spaces.
            /// </summary>
            public void ObjectXML(IStringBuilder sbuilder, string tab)
            {
                sbuilder.Append(tab);
                ProjectXmlHelper.StartXmlTag(sbuilder, "generalequation");
                ProjectXmlHelper.AddXmlParam(sbuilder, "scheme", Scheme);
                ProjectXmlHelper.AddXmlParam(sbuilder, "sumoname", SumoName);
                ProjectXmlHelper.AddXmlParam(sbuilder, "title", Title);
                sbuilder.Append(">\n");
                foreach (VariableChoices ch in VariableChoices) ch.ObjectXml(sbuilder, tab + "  ");
                foreach (EqParameter eqp in Parameters) eqp.ObjectXml(sbuilder, tab + "  ");
                _rootElement.ObjectXml(sbuilder, tab + "  ");
                sbuilder.Append(tab);
                ProjectXmlHelper.CloseXmlTag(sbuilder, "generalequation");
            }
            /// <summary>
            /// Restores SumoName and Title, then matches child nodes by position. The n-th
            /// variablechoices node goes to VariableChoices[n], the n-th eqparam node to
            /// Parameters[n], and any other child to the root element. The lists must already hold
            /// at least as many entries as the XML has nodes of each kind. The scheme attribute is
            /// not read here.
            /// </summary>
            public void FromXml(XmlNode node, WorkingTable table)
            {
                SumoName = ProjectXmlHelper.ReadParamString(node, "sumoname", "");
                Title = ProjectXmlHelper.ReadParamString(node, "title", "");
                int ixc = 0, ixp = 0;
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    switch (childNode.Name)
                    {
                        case "variablechoices":
                            VariableChoices[ixc].FromXml(childNode);
                            ixc++;
                            break;
                        case "eqparam":
                            Parameters[ixp].Parent = this;
                            Parameters[ixp].FromXml(childNode);
                            ixp++;
                            break;
                        default:
                            _rootElement.FromXml(childNode, this);
                            break;
                    }
                }
                // Copies the loaded selections into the controls Init created; the secondary combo
                // is set only for a real choice that has secondary options, so a custom index
                // equal to Choices.Count skips it.
                foreach (GUIChoiceEntry g in GUIChoiceEntries)
                {
                    // Changing SelectedIndex raises SelectedIndexChanged, so
                    // cb_SelectedIndexChanged runs and applies the choice.
                    g.ComboBox.SelectedIndex = g.Choices.SelectedIndex;
                    if (g.Choices.SelectedIndex < g.Choices.Choices.Count &&
                        g.Choices.Choices[g.Choices.SelectedIndex].SecondaryChoices.Count>0)
                    {
                        g.ComboBox2.SelectedIndex = g.Choices.Choices[g.Choices.SelectedIndex].SecondaryIndex;
                    }
                    g.TextBox.Text = g.Choices.CustomChoice;
                }
                foreach (GUIEqParameterEntry g in GUIParameterEntries)
                {
                    g.TextBox.Text = SumoConverter.ToString(g.Parameter.Value);
                }
                // Raised with null event arguments, so CommandDone handlers must accept a null e.
                if (CommandDone != null) CommandDone.Invoke(this, null);
            }
            #endregion 

            /// <summary>
            /// Registers an area on which an element may be dropped
            /// </summary>
            public void RegisterDropArea(IEqElement element, Rectangle rect)
            {
                // Called by elements from RegisterDropAreas during each paint; areas are never
                // removed here, only cleared wholesale in Paint.
                _registeredAreas.Add(new KeyValuePair<Rectangle, IEqElement>(rect, element));
            }
            
            /// <summary>
            /// Linear search of the mark prototypes by name; the first match is returned, or null
            /// if none matches.
            /// </summary>
            public IEqMark GetMarkPrototype(string name)
            {
                foreach (IEqMark em in Marks.Keys)
                {
                    if (em.Name == name) return em;
                }
                return null;
            }

            /// <summary>
            /// Adds this equation as a variable node with three decimals under the first child of
            /// the first child of the tree root; those two levels must already exist.
            /// </summary>
            public void AddToTree(DisplayParameterTree dpt)
            {
                DisplayTreeNode dt = new DisplayTreeNode();
                dt.Alive = true;
                dt.Category = DisplayNodeType.Variable;
                dt.Decimals = 3;
                dt.FormattedName = Title;
                // The internal name is "Sumo__Plant__" plus SumoName, passed through the ASCII
                // translation with "_".
                dt.SumoName = HumanToAsciiConversion.Translate("Sumo__Plant__" + SumoName, "_");
                dt.Symbol = SumoName;
                dt.Rule = "";
                DisplayTreeNode parent = dpt.Root.Children[0].Children[0];
                dt.Parent = parent;
                parent.Children.Add(dt);
            }

            /// <summary>
            /// Stores the engine before raising the event, so handlers can read Engine.
            /// </summary>
            public void OnSuccessfulModelLoad(ProtoEngine engine)
            {
                this.Engine = engine;
                if (ModelSuccessfullyLoaded != null)
                {
                    ModelSuccessfullyLoaded.Invoke(this, EventArgs.Empty);
                }
            }

            #region Initialization
            private void hscroll_ValueChanged(object sender, EventArgs e)
            {
                Refresh();
            }

            

            private void GeneralEquation_Load(object sender, EventArgs e)
            {
            }
            /// <summary>
            /// Refills each entry's label and combo items from the current VariableChoices, keeping
            /// the positional pairing that Init set up. A custom entry is appended last, so its
            /// index equals Choices.Count. The selection handler is then called directly, so the
            /// matching action runs and the visibility of the secondary combo and text box is
            /// reset.
            /// </summary>
            public void Reinit()
            {
                int ix = 0;
                foreach (var vc in VariableChoices)
                {
                    GUIChoiceEntry g = GUIChoiceEntries[ix];
                    g.Label.Text = vc.TranslatedName;
                    g.ComboBox.Items.Clear();
                    foreach (var cc in vc.Choices)
                    {
                        g.ComboBox.Items.Add(cc.Name);
                    }
                    if (vc.AllowCustom) g.ComboBox.Items.Add("custom");
                    g.ComboBox.SelectedIndex = vc.SelectedIndex;
                    g.TextBox.Text = vc.CustomChoice;
                    cb_SelectedIndexChanged(g.ComboBox, EventArgs.Empty);
                    ix++;
                }
                
            }
            /// <summary>
            /// Creates a label, primary combo, secondary combo and custom text box for each
            /// variable choice, and a checkbox and text box for each parameter. Calling it again
            /// appends a second set of entries.
            /// </summary>
            public void Init()
            {
                foreach (var vc in VariableChoices)
                {
                    Label l = new Label();
                    l.Text = vc.TranslatedName;
                    l.AutoSize = true;
                    ComboBox c = new ComboBox();
                    c.DropDownStyle = ComboBoxStyle.DropDownList;
                    foreach (var cc in vc.Choices)
                    {
                        c.Items.Add(cc.Name);
                    }
                    if (vc.AllowCustom) c.Items.Add("custom");
                    // The first item is selected before the change handler is attached, so no
                    // action runs here; the saved selection is applied later by Reinit, FromXml or
                    // PlaceVariableChoices.
                    c.SelectedIndex = 0;
                    TextBox tb = new TextBox();
                    tb.Text = vc.CustomChoice;
                    ComboBox c2 = new ComboBox();
                    GUIChoiceEntry g = new GUIChoiceEntry(vc, l, c, c2, tb);
                    GUIChoiceEntries.Add(g);
                    HoverFocusHelper.RegisterBreaker(tb);
                    // All four controls carry the entry in Tag, which the event handlers cast back
                    // to find the choice they belong to.
                    c.Tag = c2.Tag = tb.Tag = l.Tag = g;
                    c.SelectedIndexChanged += cb_SelectedIndexChanged;
                    c2.SelectedIndexChanged += cb2_SelectedIndexChanged;
                    tb.TextChanged += tb_TextChanged;
                }
                foreach (var ep in Parameters)
                {
                    ep.Parent = this;
                    GUIEqParameterEntry g = new GUIEqParameterEntry(ep);
                    g.TextBox.Tag = g;
                    g.TextBox.Text = SumoConverter.ToString(ep.Value);
                    g.TextBox.TextChanged += guip_TextBox_TextChanged;
                    g.TextBox.Leave += guip_TextBox_Leave;
                    g.CheckBox.Tag = g;
                    g.CheckBox.AutoSize = true;
                    g.CheckBox.Checked = ep.Checked;
                    g.CheckBox.CheckedChanged += guip_CheckBox_CheckedChanged;
                    HoverFocusHelper.RegisterBreaker(g.TextBox);
                    GUIParameterEntries.Add(g);
                }
            }
            /// <summary>
            /// Marks the box red while its text does not parse as a number (NaN); the parameter is
            /// not updated until the box loses focus.
            /// </summary>
            private void guip_TextBox_TextChanged(object sender, EventArgs e)
            {
                TextBox tb = sender as TextBox;
                double d = SumoConverter.ToDouble(tb.Text);
                tb.BackColor = (Double.IsNaN(d))? Color.Red : Color.White;
            }
            /// <summary>
            /// On leaving the box, text that does not parse is replaced by the stored value;
            /// otherwise the parsed number is written to the parameter.
            /// </summary>
            private void guip_TextBox_Leave(object sender, EventArgs e)
            {
                TextBox tb = sender as TextBox;
                double d = SumoConverter.ToDouble(tb.Text);
                GUIEqParameterEntry g = tb.Tag as GUIEqParameterEntry;
                if(Double.IsNaN(d))
                {
                    tb.Text = SumoConverter.ToString(g.Parameter.Value);
                    return;
                }
                g.Parameter.Value = d;
            }
            /// <summary>
            /// Pushes the checkbox state to the parameter.
            /// </summary>
            private void guip_CheckBox_CheckedChanged(object sender, EventArgs e)
            {
                CheckBox cb = sender as CheckBox;
                GUIEqParameterEntry g = cb.Tag as GUIEqParameterEntry;
                g.Parameter.Checked = cb.Checked;
            }
            #endregion

            #region GUI Event Handling – the settings of the drop downs and other things
            /// <summary>
            /// Always keeps the typed text as the custom choice, but runs the action only while the
            /// box is visible. Text set while the box is hidden, as in Init or FromXml, only
            /// updates the stored value.
            /// </summary>
            private void tb_TextChanged(object sender, EventArgs e)
            {
                TextBox tb = (TextBox)sender;
                GUIChoiceEntry gce = (GUIChoiceEntry)tb.Tag;
                gce.Choices.CustomChoice = tb.Text;
                if (tb.Visible)
                {
                    gce.Choices.Action(tb.Text);
                    Refresh();
                }
            }

            /// <summary>
            /// Ignores changes while the secondary combo is hidden. An index of -1, as after
            /// Items.Clear, or one beyond the list is also skipped, so no secondary action runs for
            /// it.
            /// </summary>
            private void cb2_SelectedIndexChanged(object sender, EventArgs e)
            {
                ComboBox cap = (ComboBox)sender;
                if (!cap.Visible) return;
                GUIChoiceEntry gce = (GUIChoiceEntry)cap.Tag;
                VariableChoice vc = gce.Choices.Choices[gce.ComboBox.SelectedIndex];
                gce.TextBox.Hide();
                if (vc.SecondaryChoices.Count > cap.SelectedIndex && cap.SelectedIndex >= 0)
                {
                    vc.SecondaryIndex = cap.SelectedIndex;
                    gce.Choices.Action(vc.SecondaryChoices[cap.SelectedIndex].CppSumoSymbol);
                    Refresh();
                }
            }

            /// <summary>
            /// Applies a primary selection. Any index at or past Choices.Count is the appended
            /// custom item: for 3 choices plus custom, index 3 shows the text box and uses its
            /// text. A choice with secondary options fills and shows the second combo and waits for
            /// a pick there. Any other choice hides both extra controls and passes its symbol to
            /// the action.
            /// </summary>
            private void cb_SelectedIndexChanged(object sender, EventArgs e)
            {
                ComboBox cb = (ComboBox)sender;
                GUIChoiceEntry gce = (GUIChoiceEntry)cb.Tag;
                bool temp = false;

                if (cb.SelectedIndex >= gce.Choices.Choices.Count)
                {
                    temp = true;
                }

                gce.Choices.SelectedIndex = cb.SelectedIndex;
                if (temp)
                {
                    gce.ComboBox2.Hide();
                    gce.TextBox.Show();
                    gce.Choices.Action(gce.TextBox.Text);
                    return;
                }
                VariableChoice vc = gce.Choices.Choices[cb.SelectedIndex];
                gce.TextBox.Hide();
                if (vc.SecondaryChoices.Count > 0)
                {
                    gce.ComboBox2.Items.Clear();
                    foreach (var scc in vc.SecondaryChoices)
                    {
                        gce.ComboBox2.Items.Add(scc);
                    }
                    gce.ComboBox2.Show();
                    // No action runs until a secondary item is picked in cb2_SelectedIndexChanged.
                    return;
                }
                gce.ComboBox2.Hide();
                gce.Choices.Action(vc.CppSumoSymbol);
                Refresh();
            } 
#endregion

            /// <summary>
            /// Clears the tab and stacks the generated controls from the top, scaling the indent
            /// and spacing by the DPI ratio. Choice blocks come first, then parameter rows. Each
            /// call adds another subscription to each parameter's CheckableChanged and
            /// CheckedChanged events.
            /// </summary>
            public void PlaceVariableChoices(DyScrollArea tab)
            {
                int left = (int)(_project.Environment.DPIHandler.DPIRatio * 30);
                int vspace = (int)(_project.Environment.DPIHandler.DPIRatio * 5);

                tab.Controls.Clear();
                int newTop = 10;
                // Controls fill the width left after indent, margin and scrollbar, with a minimum
                // of 50. At DPI ratio 1 with client width 300 and a 17-pixel scrollbar, the width
                // is 300-30-10-17 = 243.
                int width = tab.ClientSize.Width - left-10 - tab.VerticalScrollBar.Width;
                AnchorStyles style = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                if (width < 50)
                    width = 50;
                
                foreach (GUIChoiceEntry g in GUIChoiceEntries)
                {
                    tab.Controls.Add(g.Label);
                    tab.Controls.Add(g.ComboBox);
                    tab.Controls.Add(g.ComboBox2);
                    tab.Controls.Add(g.TextBox);
                    g.Label.Top = newTop; 
                    g.Label.Left = 10;
                    newTop += vspace + g.Label.Height;
                    g.ComboBox.Top = newTop; 
                    g.ComboBox.Left = left;
                    g.ComboBox.Width = width;
                    g.ComboBox.Anchor = style;
                    newTop += vspace + g.ComboBox.Height;
                    // The secondary combo and the custom text box share one row, since at most one
                    // of them is shown at a time.
                    g.ComboBox2.Top = newTop; 
                    g.ComboBox2.Left = left;
                    g.ComboBox2.Width = width;
                    g.ComboBox2.Anchor = style;
                    g.TextBox.Left = left; 
                    g.TextBox.Top = newTop;
                    g.TextBox.Width = width;
                    g.TextBox.Anchor = style;
                    newTop += vspace + g.ComboBox.Height;
                    // An extra gap of one and a half label heights separates choice blocks.
                    newTop += g.Label.Height * 3 / 2;
                    // Applies the current selection so the right one of the combo and text box is
                    // visible after placement.
                    cb_SelectedIndexChanged(g.ComboBox, EventArgs.Empty);
                }
                foreach (GUIEqParameterEntry g in GUIParameterEntries)
                {
                    tab.Controls.Add(g.CheckBox);
                    tab.Controls.Add(g.TextBox);
                    g.CheckBox.Top = newTop;
                    g.CheckBox.Left = 10;
                    // The text box starts 10 pixels right of the checkbox and takes the remaining
                    // width, again at least 50.
                    g.TextBox.Left = g.CheckBox.Right + 10;
                    width = tab.ClientSize.Width - 10 - tab.VerticalScrollBar.Width - g.TextBox.Left;
                    if (width < 50)
                        width = 50;
                    g.TextBox.Width = width;
                    g.TextBox.Anchor = style;
                    // Centers the text box vertically against the checkbox.
                    g.TextBox.Top = newTop + (g.CheckBox.Height - g.TextBox.Height) / 2;
                    newTop += g.CheckBox.Height * 3 / 2;
                    g.CheckBox.Enabled = g.TextBox.Enabled = g.Parameter.Checkable;
                    g.Parameter.CheckableChanged += Parameter_CheckableChanged;
                    g.Parameter.CheckedChanged += Parameter_CheckedChanged;
                }
            }

            /// <summary>
            /// Finds the entry whose parameter is the same object, comparing references; returns
            /// null if none matches.
            /// </summary>
            private GUIEqParameterEntry GetParameterForGUI(EqParameter param)
            {
                foreach (GUIEqParameterEntry g in GUIParameterEntries)
                {
                    if (g.Parameter == param) return g;
                }
                return null;
            }

            /// <summary>
            /// Enables or disables both of the parameter's controls together when its Checkable
            /// flag changes.
            /// </summary>
            private void Parameter_CheckableChanged(object sender, EventArgs e)
            {
                GUIEqParameterEntry g = GetParameterForGUI(sender as EqParameter);
                g.TextBox.Enabled = g.CheckBox.Enabled = g.Parameter.Checkable;
            }
            /// <summary>
            /// Copies the parameter's state to the checkbox only when they differ. The checkbox
            /// handler then writes the same value back to the parameter, which ends the exchange.
            /// </summary>
            private void Parameter_CheckedChanged(object sender, EventArgs e)
            {
                GUIEqParameterEntry g = GetParameterForGUI(sender as EqParameter);
                if (g.CheckBox.Checked != g.Parameter.Checked)
                    g.CheckBox.Checked = g.Parameter.Checked;
            }

            /// <summary>
            /// Removes the subscriptions made in the constructor from the plant and the UndoManager
            /// singleton, and releases the title brush, before the usual designer cleanup.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    _project.PlantSetup.Plant.UnitBeingDeleted -= Plant_UnitBeingDeleted;
                    UndoManager.Instance.Undone -= Instance_Executed;
                    UndoManager.Instance.Redone -= Instance_Executed;
                    UndoManager.Instance.Executed -= Instance_Executed;
                    _br.Dispose();
                }
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            /// <summary>
            /// Builds the context menu holding only the delete item and a horizontal scrollbar
            /// docked at the bottom, and wires the paint, drag, mouse and resize handlers. The
            /// scrollbar's AttachedToControl is set to this control in the constructor.
            /// </summary>
            private void InitializeComponent()
            {
                this.components = new System.ComponentModel.Container();
                this.cm = new System.Windows.Forms.ContextMenuStrip(this.components);
                this.mi_delete = new System.Windows.Forms.ToolStripMenuItem();
                this.hscroll = new Sumo.GUI.Basic.ScrollBars.DyScrollBar();
                this.cm.SuspendLayout();
                this.SuspendLayout();
                // 
                // cm
                // 
                this.cm.ImageScalingSize = new System.Drawing.Size(20, 20);
                this.cm.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_delete});
                this.cm.Name = "cm";
                this.cm.Size = new System.Drawing.Size(127, 30);
                // 
                // mi_delete
                // 
                this.mi_delete.Name = "mi_delete";
                this.mi_delete.Size = new System.Drawing.Size(126, 26);
                this.mi_delete.Text = "delete";
                this.mi_delete.Click += new System.EventHandler(this.mi_delete_Click);
                // 
                // hscroll
                // 
                this.hscroll.AttachedToControl = null;
                this.hscroll.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
                this.hscroll.Bounded = true;
                this.hscroll.ButtonArea = 20F;
                this.hscroll.Dock = System.Windows.Forms.DockStyle.Bottom;
                this.hscroll.LargeViewProportion = 0.5F;
                this.hscroll.Location = new System.Drawing.Point(0, 324);
                this.hscroll.Name = "hscroll";
                this.hscroll.PreferredMaximum = 100F;
                this.hscroll.PreferredMinimum = 0F;
                this.hscroll.Size = new System.Drawing.Size(361, 20);
                this.hscroll.SmallChange = 10F;
                this.hscroll.TabIndex = 1;
                this.hscroll.Value = 0F;
                this.hscroll.Vertical = false;
                this.hscroll.ViewArea = 20F;
                this.hscroll.WheelShift = true;
                this.hscroll.WheelViewProportion = 0.000833F;
                this.hscroll.ValueChanged += new System.EventHandler(this.hscroll_ValueChanged);
                // 
                // GeneralEquation
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.BackColor = System.Drawing.Color.White;
                this.Controls.Add(this.hscroll);
                this.Margin = new System.Windows.Forms.Padding(4);
                this.Name = "GeneralEquation";
                this.Size = new System.Drawing.Size(361, 344);
                this.Load += new System.EventHandler(this.GeneralEquation_Load);
                this.DragDrop += new System.Windows.Forms.DragEventHandler(this.GeneralEquation_DragDrop);
                this.DragEnter += new System.Windows.Forms.DragEventHandler(this.GeneralEquation_DragEnter);
                this.DragOver += new System.Windows.Forms.DragEventHandler(this.GeneralEquation_DragOver);
                this.DragLeave += new System.EventHandler(this.GeneralEquation_DragLeave);
                this.Paint += new System.Windows.Forms.PaintEventHandler(this.GeneralEquation_Paint);
                this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.GeneralEquation_MouseClick);
                this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.GeneralEquation_MouseMove);
                this.Resize += new System.EventHandler(this.GeneralEquation_Resize);
                this.cm.ResumeLayout(false);
                this.ResumeLayout(false);

            }

            /// <summary>
            /// Pairs one equation parameter with its checkbox and value text box; the checkbox
            /// caption is registered with LanguageSupport from the parameter's RawText.
            /// </summary>
            class GUIEqParameterEntry:IDisposable
            {
                public EqParameter Parameter { get; set; }
                public CheckBox CheckBox { get; set; }
                public TextBox TextBox { get; set; }
                public GUIEqParameterEntry(EqParameter parent)
                {
                    Parameter = parent;
                    CheckBox = new CheckBox();
                    TextBox = new TextBox();
                    LanguageSupport.Instance().AddControl(CheckBox, LanguageSupport.ControlText,parent.RawText);
                }

                public void Dispose()
                {
                    CheckBox.Dispose();
                    TextBox.Dispose();
                }
            }

            /// <summary>
            /// Groups the controls for one variable choice: a label, a primary combo, a secondary
            /// combo for sub-options and a text box for a custom value.
            /// </summary>
            class GUIChoiceEntry : IDisposable
            {
                public VariableChoices Choices { get; set; }
                public Label Label { get; set; }
                public ComboBox ComboBox { get; set; }
                public ComboBox ComboBox2 { get; set; }
                public TextBox TextBox { get; set; }
                public GUIChoiceEntry(VariableChoices choices, Label label, ComboBox combobox, ComboBox combobox2, TextBox textbox)
                {
                    Choices = choices;
                    Label = label;
                    ComboBox = combobox;
                    ComboBox2 = combobox2;
                    TextBox = textbox;
                }

                public void Dispose()
                {
                    TextBox.Dispose();
                    ComboBox.Dispose();
                    Label.Dispose();
                }
            }
        }
    }
}
