/*
 * Models a sum of plant quantities that users build by dropping process units and connectors onto
 * an equation drawing. EqSum keeps a list of EqUnitOrPort children and shares one parameter name
 * with all of them. Drops and removals do not change the list in place: they append
 * ModifyEqSumCommand or RemoveMarkCommand entries to a caller-supplied command list, and the tab's
 * marks are told about each new child. Code generation joins the children's code with "+", and
 * units of measure come from looking the variable up in the unit's parameters or code. Paint
 * records the drop rectangle that RegisterDropAreas reports, so painting must come first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Xml;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects.V1;
using Sumo.Support.EventArguments;
using Sumo.Support.DataManipulation;
using Sumo.SumoExport;
using Sumo.Support.Conversion;
using Sumo.GUI.Basic.EquationDefinitions.Commands;

namespace Sumo.GUI.Basic.EquationDefinitions.Generalized
{
    internal class EqSum : IEqElement
    {
        /// <summary>
        /// Project reference handed to every ModifyEqSumCommand this sum creates.
        /// </summary>
        private BasicProject _project;
        private GeneralEquation _tab;

        public bool AllowEmpty { get; set; }
        public bool Active { get; set; }

        public bool AllowPorts { get; set; }
        public bool AllowUnits { get; set; }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public List<IEqElement> Elements { get { return _elements; } }
        public IEqElement Parent { get; set; }

        public string Name { get; set; }

        public GeneralEquation Tab { get { return _tab; } }

        private List<IEqElement> _elements = new List<IEqElement>();
        /// <summary>
        /// Zero-sized until the first Paint, which recomputes it on every call.
        /// </summary>
        private Rectangle _droparea = new Rectangle(0, 0, 0, 0);
        /// <summary>
        /// The pens and brush are static and shared by all sums; Paint sets their colors on each
        /// call, so the color left by one sum never carries over to another.
        /// </summary>
        private static Pen _pn;
        private static Pen _recpn;
        private static SolidBrush _textbr;
        private const int innermargin = 20;
        /// <summary>
        /// Parameter name given to every child on SetParameters and to each child created by a
        /// drop.
        /// </summary>
        private string _param = "";
        /// <summary>
        /// Result of the last WillAcceptDrop call; DropReset sets it back to true. Paint draws the
        /// drop area red when true and gray when false.
        /// </summary>
        private bool _activedrop = true;

        static EqSum()
        {
            _pn = new Pen(Color.Black, 3);
            _recpn = new Pen(Color.Red);
            _textbr = new SolidBrush(Color.Red);
            _recpn.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            // Dashes and gaps of 5 units each for the drop rectangle outline.
            _recpn.DashPattern = new float[] { 5, 5 };
        }

        /// <summary>
        /// A new sum starts active, non-empty only, and accepts both units and ports.
        /// </summary>
        public EqSum(GeneralEquation tab, IEqElement parent)
        {
            Parent = parent;
            _project = tab.Project;
            _tab = tab;
            AllowEmpty = false;
            Active = true;
            AllowPorts = true;
            AllowUnits = true;
            Name = "Sum";
        }

        /// <summary>
        /// Example: children yielding "A", "" and "B" build "+A+B", which becomes "(A+B)". An empty
        /// list, or children that all yield empty code, give "0". Each child's code is computed
        /// twice, once for the test and once to append it.
        /// </summary>
        public string GetElementCode(List<string> ignoreMarks)
        {
            StringBuilder sb = new StringBuilder();
            if (_elements.Count == 0) return "0";

            foreach (IEqElement el in _elements)
            {
                if (!string.IsNullOrEmpty(el.GetElementCode(ignoreMarks)))
                {
                    sb.Append("+");
                    sb.Append(el.GetElementCode(ignoreMarks));
                }
            }
            string s = sb.ToString();
            if (string.IsNullOrEmpty(s))
                return "0";
            return string.Format("({0})", s.Substring(1));
        }

        /// <summary>
        /// The width counts the active drop area (220) plus a 40 gap, and each child's width plus
        /// 40, then removes the final gap. Example: an active sum with children 100 and 120 wide
        /// gives 260 + 140 + 160 - 40 = 520. This matches Paint, where the drop area runs from 300
        /// to 520. Height is never below the drop area's 80.
        /// </summary>
        public SizeF GetElementSize()
        {
            float maxheight = 80;
            float width = (Active ? 260 : 0); //add 40 for each

            foreach (IEqElement el in _elements)
            {
                SizeF sz = el.GetElementSize();
                if (sz.Height > maxheight)
                    maxheight = sz.Height;
                width += sz.Width + 40;
            }

            // The guard keeps an inactive empty sum at width 0 instead of -40.
            if (width >= 40)
                width -= 40;

            return new SizeF(width, maxheight);
        }

        /// <summary>
        /// Uses the unit of the first working child and ignores the rest. Returns "" when no child
        /// works.
        /// </summary>
        public string GetMeasurementUnit()
        {
            foreach (IEqElement el in _elements)
            {
                if (el.IsWorking())
                    return el.GetMeasurementUnit();
            }

            return "";
        }

        public int GetParameterCount()
        {
            return 1;
        }

        /// <summary>
        /// An empty list fails unless AllowEmpty is set, and one failing child makes the whole sum
        /// fail.
        /// </summary>
        public bool IsWorking()
        {
            if (!AllowEmpty && _elements.Count == 0)
                return false;

            foreach (IEqElement el in _elements)
            {
                if (!el.IsWorking())
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Matches through each child's IsDependent, so a unit, a connector or a child element all
        /// count as already present.
        /// </summary>
        private bool Contains(object o)
        {
            foreach (IEqElement el in _elements)
            {
                if (el.IsDependent(o))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the new list on a copy of the current one and leaves _elements untouched. The
        /// change is made by the command appended to lst.
        /// </summary>
        public void ObjectDropped(object o, List<ICommand> lst)
        {
            DropDrawingboardObjectArgs args = o as DropDrawingboardObjectArgs;
            List<IEqElement> add_list = new List<IEqElement>();
            add_list.AddRange(_elements);

            if (args != null)
            {
                //process all units
                foreach (ProcUnit pu in args.ProcUnits)
                {
                    //check if the plain unit is already added
                    if (!Contains(pu))
                    {
                        // Skips a unit whose display port is already in the sum.
                        if (pu.DisplayPort != null && Contains(pu.DisplayPort))
                            continue;
                        // When units are not allowed, a single-connector unit counts as present if
                        // its connector is.
                        if (!AllowUnits && pu.Connectors.Count == 1 && Contains(pu.Connectors[0]))
                            continue;
                        //add as new
                        Connector shown = pu.DisplayPort;
                        //add port
                        if (!AllowUnits && pu.Connectors.Count == 1)
                            shown = pu.Connectors[0];
                        // Wraps the display port if there is one. Otherwise it wraps the only
                        // connector when units are not allowed, or else the unit itself.
                        EqUnitOrPort el = shown == null ? new EqUnitOrPort(pu, (IEqElement)this, _tab) : new EqUnitOrPort(shown, (IEqElement)this, _tab);
                        el.SetParameters(new string[] { _param });
                        add_list.Add(el);
                        //notify all marks
                        foreach (IEqMark m in _tab.Marks.Keys)
                        {
                            // Every mark registered on the tab may add its own commands for the
                            // new child.
                            m.UnitOrPortAddedToEq(el, lst);
                        }
                    }
                }

                //process all connectors
                foreach (Connector con in args.Connectors)
                {
                    //check if the connector is already added
                    if (!Contains(con))
                    {
                        //add as new
                        EqUnitOrPort el = new EqUnitOrPort(con, (IEqElement)this, _tab);
                        el.SetParameters(new string[] { _param });
                        add_list.Add(el);
                        //notify all marks
                        foreach (IEqMark m in _tab.Marks.Keys)
                        {
                            m.UnitOrPortAddedToEq(el, lst);
                        }
                    }
                }
            }

            // Counts differ only if something was added. A drop that adds nothing produces no
            // command.
            if (add_list.Count != _elements.Count)
            {
                lst.Add(new ModifyEqSumCommand(_project, this, add_list, _elements));
            }
        }

        /// <summary>
        /// Draws a 20-pixel cross centered on the given point.
        /// </summary>
        private void Paint_Plus(Graphics gr, float cx, float cy)
        {
            gr.DrawLine(_pn, cx - 10, cy, cx + 10, cy);
            gr.DrawLine(_pn, cx, cy - 10, cx, cy + 10);
        }

        /// <summary>
        /// Lays children out left to right. Each one gets a 20 margin after it, then a plus sign,
        /// then another 20. The drop area follows the last plus sign, or starts at left when the
        /// list is empty.
        /// </summary>
        public void Paint(Graphics gr, float left, float cy)
        {
            float p = left + 0;

            foreach (IEqElement el in _elements)
            {
                SizeF sz = el.GetElementSize();

                el.Paint(gr, p, cy);

                p += 20 + sz.Width;

                Paint_Plus(gr, p, cy);

                p += 20;
            }

            // 220 by 80 and vertically centered on cy. RegisterDropAreas reports this rectangle.
            _droparea = new Rectangle((int)p, (int)cy - 40, 220, 80);
            _recpn.Color = _activedrop ? Color.Red : Color.Gray;
            gr.DrawRectangle(_recpn, _droparea);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            string param = "";
            // The prompt text depends on what the sum accepts. If it accepts neither units nor
            // ports, the dashed rectangle is still drawn but without text.
            if (AllowUnits && AllowPorts)
                param = "@TR_PLANTWIDE_GENERALEQUATION_DRAGUNITORPORT";
            else if (AllowUnits)
                param = "@TR_PLANTWIDE_GENERALEQUATION_DRAGUNIT";
            else if (AllowPorts)
                param = "@TR_PLANTWIDE_GENERALEQUATION_DRAGPORT";
            else
                return;
            _textbr.Color = _activedrop ? Color.Black : Color.Gray;
            gr.DrawString(LanguageSupport.Instance().Translate(param), SystemFonts.DefaultFont, _textbr, _droparea, sf);
        }

        public void RegisterDropAreas(GeneralEquation equation)
        {
            // Inactive sums register nothing, even though Paint still drew their rectangle.
            if (Active) equation.RegisterDropArea(this, _droparea);
        }

        /// <summary>
        /// delete_list collects the children that stay. Each dependent child is asked to queue its
        /// own mark removals and is left out of the new list.
        /// </summary>
        public void RemoveDependents(object o, List<ICommand> lst)
        {
            List<IEqElement> delete_list = new List<IEqElement>();

            foreach (IEqElement el in _elements)
            {
                if (el.IsDependent(o))
                {
                    el.RemoveDependents(o, lst);
                }
                else
                    delete_list.Add(el);
            }

            //delete items
            if (delete_list.Count != _elements.Count)
            {
                // A command is queued only when at least one child was dependent.
                lst.Add(new ModifyEqSumCommand(_project, this, delete_list, _elements));
            }
        }

        /// <summary>
        /// The sum itself never counts as a dependency, so a parent never removes it through this
        /// check.
        /// </summary>
        public bool IsDependent(object o)
        {
            return false;
        }


        /// <summary>
        /// Only args[0] is used, so at least one argument is required. The value goes to each
        /// existing child and is stored for children added later.
        /// </summary>
        public void SetParameters(params string[] args)
        {
            foreach (IEqElement el in _elements)
            {
                el.SetParameters(new string[] { args[0] });
            }
            _param = args[0];
        }

        public bool WillAcceptDrop(object o)
        {
            // Caches the answer so the next Paint shows the drop area as accepting or not.
            _activedrop = WillAcceptDrop_inner(o);
            return _activedrop;
        }

        public void DropReset()
        {
            _activedrop = true;
        }

        /// <summary>
        /// Rejects inactive sums and anything that is not DropDrawingboardObjectArgs. After that,
        /// it accepts when at least one dropped item is not yet in the sum.
        /// </summary>
        private bool WillAcceptDrop_inner(object o)
        {
            if (!Active) return false;
            DropDrawingboardObjectArgs args = o as DropDrawingboardObjectArgs;
            if (args == null) return false;
            bool unit = false;
            foreach (ProcUnit pu in args.ProcUnits)
            {
                // A unit with no display port and more than one connector can only be added as a
                // whole unit, so it needs AllowUnits.
                if (pu.DisplayPort == null && pu.Connectors.Count > 1)
                {
                    unit = true;
                    break;
                }
            }

            //return false if we cannot accept something we have in list
            if (unit && !AllowUnits)
                return false;

            // Any dropped connector requires AllowPorts, even when the rest of the drop is
            // acceptable.
            if (args.Connectors.Count > 0 && !AllowPorts)
                return false;

            //process all units
            foreach (ProcUnit pu in args.ProcUnits)
            {
                //check if the plain unit is already added
                if (!Contains(pu))
                    return true;
                else if (pu.DisplayPort != null && !Contains(pu.DisplayPort))
                    return true;
                else if (pu.Connectors.Count == 1 && !AllowUnits && !Contains(pu.Connectors[0]))
                    return true;
            }

            //process all connectors
            foreach (Connector con in args.Connectors)
            {
                //check if the connector is already added
                if (!Contains(con))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first child hit in list order. The sum itself is never returned.
        /// </summary>
        public IEqElement GetLeafElementAtPosition(int x, int y)
        {
            foreach (IEqElement el in _elements)
            {
                IEqElement le = el.GetLeafElementAtPosition(x, y);
                if (le != null)
                    return le;
            }
            return null;
        }

        public void ObjectXml(IStringBuilder sbuilder, string tab)
        {
            sbuilder.Append(tab);
            // Writes the name and parameter as attributes, and each child nested two spaces
            // deeper.
            ProjectXmlHelper.StartXmlTag(sbuilder, "eqsum");
            ProjectXmlHelper.AddXmlParam(sbuilder, "name", Name);
            ProjectXmlHelper.AddXmlParam(sbuilder, "param", _param);
            sbuilder.Append(">\n");

            foreach (IEqElement el in _elements)
            {
                el.ObjectXml(sbuilder, tab + "  ");
            }

            sbuilder.Append(tab);
            ProjectXmlHelper.CloseXmlTag(sbuilder, "eqsum");
        }

        /// <summary>
        /// Treats every child node as an equnitorport whatever its name. Children are added
        /// straight to the list, without commands.
        /// </summary>
        public void FromXml(XmlNode node, GeneralEquation tab)
        {
            Name = ProjectXmlHelper.ReadParamString(node, "name", Name);

            _param = ProjectXmlHelper.ReadParamString(node, "param", "");

            foreach (XmlNode n in node.ChildNodes)
            {
                EqUnitOrPort el = new EqUnitOrPort(_project, (IEqElement)this, _tab);
                el.FromXml(n, tab);
                _elements.Add(el);
            }
        }

    }

    /// <summary>
    /// Refers to its unit by integer identifier and looks it up in the working table on each use.
    /// If the unit has been deleted, most members fall back to empty or default results.
    /// </summary>
    internal class EqUnitOrPort : IEqElement
    {
        /// <summary>
        /// Set to -1 by FromXml when the attribute is missing.
        /// </summary>
        private int _unit;
        private WorkingTable _table;
        private GeneralEquation _tab;
        private string _param = "";
        /// <summary>
        /// Original connector name. Empty means the element stands for the whole unit.
        /// </summary>
        private string _connector = "";
        /// <summary>
        /// Bounds from the last Paint, used for hit testing.
        /// </summary>
        private RectangleF _rect = new RectangleF(0, 0, 0, 0);
        /// <summary>
        /// Set only as a side effect of CheckUnit. GetElementCode wraps the variable in Sum(...)
        /// only after IsWorking, GetMeasurementUnit or HasParameter has found an array variable.
        /// </summary>
        private bool _array = false;
        static Pen _conpn;
        static EqUnitOrPort()
        {
            _conpn = new Pen(Color.Black, 2);
            _conpn.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            _conpn.DashPattern = new float[] { 4, 2 };
        }

        public IEqElement Parent { get; set; }
        public string Connector { get { return _connector; } }
        public ProcUnit Unit { get { return _table.GetUnitByID(_unit); } }

        public List<IEqMark> Marks { get; private set; }

        public bool MarkableWithSomething { get; set; }
        /// <summary>
        /// Unit visible name plus the translated connector name. Only the unit name when there is
        /// no matching connector, and empty when the unit is gone.
        /// </summary>
        public string Name
        {
            get
            {
                ProcUnit el = _table.GetUnitByID(_unit);
                if (el == null)
                    return "";
                Connector con = el.GetConnector(_connector);
                if (con == null)
                    return el.VisibleName;
                return string.Format("{0} {1}", el.VisibleName, con.TranslatedName);
            }
        }
        public GeneralEquation Tab { get { return _tab; } }

        /// <summary>
        /// Used when loading. The unit and connector are filled in later by FromXml.
        /// </summary>
        public EqUnitOrPort(Sumo.Logic.Projects.V1.BasicProject project, IEqElement parent, GeneralEquation tab)
        {
            _table = project.PlantSetup.Plant;
            Marks = new List<IEqMark>();
            MarkableWithSomething = false;
            _tab = tab;
        }

        public EqUnitOrPort(ProcUnit pu, IEqElement parent, GeneralEquation tab)
        {
            Parent = parent;
            _unit = pu.Identifier;
            _table = pu.Parent;
            Marks = new List<IEqMark>();
            MarkableWithSomething = false;
            _tab = tab;
        }

        /// <summary>
        /// Stores the owning unit's identifier and the connector's original name, not the connector
        /// object.
        /// </summary>
        public EqUnitOrPort(Connector con, IEqElement parent, GeneralEquation tab)
        {
            Parent = parent;
            _unit = con.Owner.Identifier;
            _connector = con.OriginalName;
            _table = con.Owner.Parent;
            Marks = new List<IEqMark>();
            _tab = tab;
        }

        public Connector GetConnector()
        {
            if (string.IsNullOrEmpty(_connector))
                return null;
            ProcUnit el = _table.GetUnitByID(_unit);
            if (el == null)
                return null;
            return el.GetConnector(_connector);
        }

        /// <summary>
        /// Returns empty when any attached mark's name is in ignoreMarks, or when the unit is gone.
        /// A whole unit yields its CalculatedSumoName, then "..", then the parameter, for example
        /// "u1..x". A connector delegates naming to HumanToAsciiConversion.SumoName.
        /// </summary>
        public string GetElementCode(List<string> ignoreMarks)
        {
            foreach (IEqMark m in this.Marks)
            {
                if (ignoreMarks.Contains(m.Name))
                    return "";
            }

            ProcUnit el = _table.GetUnitByID(_unit);
            if (el == null) return "";
            string var = "";
            if (string.IsNullOrEmpty(_connector))
                var = string.Format("{0}{1}{2}", el.CalculatedSumoName, "..", _param);
            else
                var = Sumo.Support.Conversion.HumanToAsciiConversion.SumoName(el.GetConnector(_connector), _param);

            return _array ? "Sum(" + var + ")" : var;
        }

        /// <summary>
        /// Falls back to 80 by 80 when the unit no longer exists.
        /// </summary>
        public SizeF GetElementSize()
        {
            ProcUnit pu = _table.GetUnitByID(_unit);
            if (pu == null)
                return new SizeF(80, 80);
            return new SizeF(pu.Width, pu.Height);
        }

        public string GetMeasurementUnit()
        {
            string unit = "";
            GetWorkingUnit(out unit);
            return unit;
        }

        public int GetParameterCount()
        {
            return 1;
        }

        public bool IsWorking()
        {
            string unit = "";
            return GetWorkingUnit(out unit);
        }

        public void ObjectDropped(object o, List<ICommand> lst)
        {
        }

        public void DropReset()
        {
            //not supported
        }

        public void Paint(Graphics gr, float left, float cy)
        {
            // The unit object is shared with the plant drawing. Its angle and NotWorking flag are
            // changed only for this paint and restored below.
            ProcUnit el = _table.GetUnitByID(_unit);
            if (el == null) return;
            // PaintRec gets the horizontal center of the unit, while left is its edge.
            float x = left + el.Size.Width * 0.5f;

            float a = el.SpecAngles;
            bool nw = el.NotWorking;

            //disable working color
            el.NotWorking |= !IsWorking();

            //fix unit angles
            el.SpecAngles = 0;

            //paint the unit
            el.PaintRec(gr, x, cy, el.Width, el.Height, el.Rotates, true, false, 1);

            RectangleF mrf = new RectangleF(left, cy - el.Height * 0.5f, el.Width, el.Height);
            //paint marks
            foreach (IEqMark m in this.Marks)
            {
                m.Paint(gr, mrf);
            }

            // Restoring after the marks are painted keeps the plant's own rendering unchanged.
            el.SpecAngles = a;
            el.NotWorking = nw;

            // Stores the painted bounds so GetLeafElementAtPosition can hit-test them.
            _rect = new RectangleF(left, cy - el.Height * 0.5f, el.Width, el.Height);

            // Rings the chosen connector with a dashed circle of radius 10, scaled by DPI. The
            // ring is blue when MarkableWithSomething is set.
            if (!string.IsNullOrEmpty(_connector))
            {
                _conpn.Width = Sumo.Support.DataManipulation.Constants.DPI.DPIScale * 3;
                _conpn.Color = MarkableWithSomething ? Color.Blue : Color.Black;

                float r = 10 * Sumo.Support.DataManipulation.Constants.DPI.DPIScale;
                PointF pf = el.GetConnector(_connector).GetAbsolutePosition(x, cy,
                    el.Size.Width, el.Size.Height, el.Rotates, el.HorizontalMirror, el.VerticalMirror);
                gr.DrawEllipse(_conpn, pf.X - r, pf.Y - r, 2 * r, 2 * r);
            }
        }

        public void RegisterDropAreas(GeneralEquation equation)
        {
            //nothing to do
        }

        /// <summary>
        /// Only queues mark removals, one per mark, using the mark's prototype. Removing the
        /// element itself is left to the parent sum.
        /// </summary>
        public void RemoveDependents(object o, List<ICommand> lst)
        {
            if (IsDependent(o))
            {
                //remove marks
                foreach (IEqMark m in this.Marks)
                {
                    lst.Add(new RemoveMarkCommand(_table.Project, this, (IEqMark)m.Prototype, _tab));
                }
            }
        }

        /// <summary>
        /// Matches its connector object, its unit object, or the element itself.
        /// </summary>
        public bool IsDependent(object o)
        {
            ProcUnit el = _table.GetUnitByID(_unit);
            if (el != null && !string.IsNullOrEmpty(_connector) && ((object)el.GetConnector(_connector)) == o)
                return true;
            return ((object)el) == o || o == ((object)this);
        }

        public void SetParameters(params string[] args)
        {
            // Only args[0] is used. It is converted with HumanToAsciiConversion.Translate, using
            // "_" as the replacement string.
            _param = HumanToAsciiConversion.Translate(args[0], "_").ToString();
        }

        public bool WillAcceptDrop(object o)
        {
            return false;
        }

        public IEqElement GetLeafElementAtPosition(int x, int y)
        {
            if (_rect.Contains(x, y))
                return this;
            return null;
        }

        /// <summary>
        /// Searches the unit's parameters only, not its code.
        /// </summary>
        public bool HasParameter(string param, out string unit)
        {
            ProcUnit pu = _table.GetUnitByID(_unit);
            unit = "";
            if (pu == null) return false;
            else
                return CheckUnit(pu, param, out unit, true, false);
        }

        /// <summary>
        /// A connector variable is named connector, "__", parameter; for example, connector "in"
        /// and parameter "Q" give "in__Q". If this unit lacks it, the lookup moves to the connector
        /// at the other end of the first pipe.
        /// </summary>
        private bool GetWorkingUnit(out string unit)
        {
            ProcUnit pu = _table.GetUnitByID(_unit);
            unit = "";
            if (pu == null)
                return false;
            if (!string.IsNullOrEmpty(_connector))
            {
                if (!CheckUnit(pu, string.Format("{0}{1}{2}", _connector, "__", _param), out unit))
                {
                    Connector con = pu.GetConnector(_connector);
                    if (con != null && con.Pipes.Count > 0)
                    {
                        Connector pp = con.Pipes[0].OtherConnector(con);
                        //pipe variable could not be found, look for opposite connector
                        return CheckUnit(pp.Owner, string.Format("{0}{1}{2}", pp.OriginalName, "__", _param), out unit);
                    }
                    return false;
                }
                else
                    return true;
            }
            else
                return CheckUnit(pu, _param, out unit);
        }

        /// <summary>
        /// Refreshes the unit's parameters and code through the UnitExpander before each lookup.
        /// The search order is SUMO parameter symbols, C++ parameter symbols, SUMO code symbols,
        /// then plain code symbols. The first match sets both the unit and _array.
        /// </summary>
        private bool CheckUnit(ProcUnit pu, string forVar, out string unit, bool checkParams = true, bool checkCode = true)
        {
            if (checkParams)
            {
                _table.Project.Environment.UnitExpander.UpdateUnitParameters(_table, pu);
                if (pu.Parameters.ParameterByCppSumoSymbol.ContainsKey(forVar))
                {
                    unit = pu.Parameters.ParameterByCppSumoSymbol[forVar].Unit;
                    _array = pu.Parameters.ParameterByCppSumoSymbol[forVar].Rule_Array.Count > 0;
                    return true;
                }
                else if (pu.Parameters.ParameterByCppSymbol.ContainsKey(forVar))
                {
                    unit = pu.Parameters.ParameterByCppSymbol[forVar].Unit;
                    _array = pu.Parameters.ParameterByCppSymbol[forVar].Rule_Array.Count > 0;
                    return true;
                }
            }

            if (checkCode)
            {
                _table.Project.Environment.UnitExpander.UpdateUnitCode(_table, pu);
                if (pu.Code.CodeByCppSumoSymbol.ContainsKey(forVar))
                {
                    unit = pu.Code.CodeByCppSumoSymbol[forVar].Unit;
                    _array = pu.Code.CodeByCppSumoSymbol[forVar].IsArray;
                    return true;
                }
                else if (pu.Code.CodeBySymbol.ContainsKey(forVar))
                {
                    unit = pu.Code.CodeBySymbol[forVar].Unit;
                    _array = pu.Code.CodeBySymbol[forVar].IsArray;
                    return true;
                }
            }

            unit = "";
            return false;
        }

        /// <summary>
        /// Writes a self-closing tag when there are no marks. Otherwise it writes one mark child
        /// per mark, recorded by name.
        /// </summary>
        public void ObjectXml(IStringBuilder sbuilder, string tab)
        {
            sbuilder.Append(tab);
            ProjectXmlHelper.StartXmlTag(sbuilder, "equnitorport");
            ProjectXmlHelper.AddXmlParam(sbuilder, "param", _param);
            ProjectXmlHelper.AddXmlParam(sbuilder, "unit", _unit.ToString());
            ProjectXmlHelper.AddXmlParam(sbuilder, "port", DConv.ToSafeString(_connector, ""));
            if (Marks.Count > 0)
            {
                sbuilder.Append(">\n");
                foreach (IEqMark m in Marks)
                {
                    sbuilder.Append(tab + "  ");
                    ProjectXmlHelper.StartXmlTag(sbuilder, "mark");
                    ProjectXmlHelper.AddXmlParam(sbuilder, "name", m.Name);
                    sbuilder.Append("/>\n");
                }
                ProjectXmlHelper.CloseXmlTag(sbuilder, "equnitorport");
            }
            else
            {
                sbuilder.Append("/>\n");
            }
        }

        /// <summary>
        /// Marks are resolved by name through the tab's prototypes. A clone is registered in the
        /// tab's list for that prototype, and only while this element's Marks is still empty.
        /// </summary>
        public void FromXml(XmlNode node, GeneralEquation tab)
        {
            _param = ProjectXmlHelper.ReadParamString(node, "param", "");
            _unit = ProjectXmlHelper.ReadParamInt(node, "unit", -1);
            _connector = ProjectXmlHelper.ReadParamString(node, "port", "");

            foreach (XmlNode n in node.ChildNodes)
            {
                string nname = n.Name;
                if (nname == "mark")
                {
                    IEqMark m = tab.GetMarkPrototype(ProjectXmlHelper.ReadParamString(n, "name", ""));
                    if (m != null && Marks.Count == 0)
                        tab.Marks[m].Add(m.CloneToAttached(this));
                }
            }
        }

    }
}
