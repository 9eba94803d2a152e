/*
 * A slot in an equation that stays empty until a unit or port is dropped on it. Once filled, it
 * passes code, size, unit, painting, hit testing and serialization on to its Target. A drop first
 * goes through WillAcceptDrop, which also records whether the slot is drawn as active.
 * ObjectDropped then builds an EqUnitOrPort and queues a SetTargetEqDropAreaCommand rather than
 * assigning Target itself. Paint stores the empty slot's 220x220 dashed box, and RegisterDropAreas
 * passes that stored rectangle to the equation, so its coordinates come from the last paint.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Sumo.Logic.Projects.V1;
using Sumo.Logic.Plants;
using Sumo.Support.EventArguments;
using Sumo.SumoExport;
using Sumo.GUI.Basic.EquationDefinitions.Commands;
using System.Xml;
using Sumo.Support.DataManipulation;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Basic.EquationDefinitions.Generalized
{
	class EqDropArea : IEqElement
	{
		public IEqElement Parent
		{
			get;
			set;
		}
		private BasicProject _project;
		private GeneralEquation _tab;
		/// <summary>
		/// Kept while the slot is empty so that a target dropped later receives it; it is also
		/// written to XML.
		/// </summary>
		private string _param = "";

		private EqUnitOrPort _target;

		public bool AllowPort { get; set; }
		public bool AllowUnit { get; set; }

		public GeneralEquation Tab { get { return _tab; } }
		/// <summary>
		/// TargetChanged fires on every assignment, including null and the same value.
		/// </summary>
		public EqUnitOrPort Target
		{
			get { return _target; }
			set
			{
				_target = value;
				if (TargetChanged != null)
					TargetChanged(this, EventArgs.Empty);
			}
		}
		public string TextEntry { get; set; }

		public event EventHandler TargetChanged;

		public string Name { get; set; }

		/// <summary>
		/// Holds the result of the last WillAcceptDrop; true draws the box red with black text,
		/// false draws both grey; DropReset sets it back to true.
		/// </summary>
		private bool _activedrop = true;
		/// <summary>
		/// Only Paint of an empty slot sets this, so it stays zero-sized until the first such
		/// paint.
		/// </summary>
		private Rectangle _droparea = new Rectangle(0, 0, 0, 0);
		static Pen _pn;
		static Pen _recpn;
		static SolidBrush _textbr;
		private const int innermargin = 20;

		static EqDropArea()
		{
			_pn = new Pen(Color.Black, 3);
			_recpn = new Pen(Color.Red);
			_textbr = new SolidBrush(Color.Red);
			_recpn.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
			_recpn.DashPattern = new float[] { 5, 5 };
		}

		public EqDropArea(GeneralEquation tab, IEqElement parent)
		{
			this.Parent = parent;
			_project = tab.Project;
			_tab = tab;
			this.Name = "DropArea";
			AllowPort = true;
			AllowUnit = true;
		}

		public string GetElementCode(List<string> ignoreMarks)
		{
			if (Target != null)
				return Target.GetElementCode(ignoreMarks);
			return "";
		}

		public SizeF GetElementSize()
		{
			if (Target == null)
				return new SizeF(220, 220);

			return Target.GetElementSize();
		}

		public string GetMeasurementUnit()
		{
			if (Target != null)
				return Target.GetMeasurementUnit();
			return "";
		}

		public int GetParameterCount()
		{
			return 1;
		}

		public bool IsWorking()
		{
			return Target != null && Target.IsWorking();
		}
		
		/// <summary>
		/// Only the first dropped unit is used, and units win over loose connectors. When ports are
		/// allowed, a unit's DisplayPort is preferred, then its single connector. A unit with, for
		/// example, three connectors and no display port falls back to the unit itself, and only if
		/// units are allowed. Arguments that match nothing queue no command.
		/// </summary>
		public void ObjectDropped(object o, List<ICommand> lst)
		{
			var args = o as DropDrawingboardObjectArgs;
			EqUnitOrPort value = null;
			if (args != null)
			{
				if (args.ProcUnits.Count > 0)
				{
					ProcUnit p = args.ProcUnits[0];
					if (AllowPort)
					{
						Connector targetConn = null;
						if (p.DisplayPort != null)
						{
							targetConn = p.DisplayPort;
						}
						else if (p.Connectors.Count == 1)
						{
							targetConn = p.Connectors[0];
						}
						if (targetConn != null)
						{
							value = new EqUnitOrPort(targetConn, this, _tab);
						}
					}
					if (value == null && AllowUnit)
						value = new EqUnitOrPort(p, this, _tab);
				}
				else if (args.Connectors.Count > 0 && AllowPort)
				{
					value = new EqUnitOrPort(args.Connectors[0], this, _tab);
				}
				if (value != null)
				{
					// The stored parameter is applied to the new target before the command that
					// installs it is queued.
					value.SetParameters(_param);
					lst.Add(new SetTargetEqDropAreaCommand(_project, value, this, _tab));
				}
			}
		}

		public void Paint(Graphics gr, float left, float cy)
		{
			if (Target != null)
			{
				Target.Paint(gr, left, cy);
			}
			else
			{
				// The box top is cy-110, so the 220-high box is centred vertically on cy.
				_droparea = new Rectangle((int)left, (int)cy - 110, 220, 220);
				_recpn.Color = _activedrop ? Color.Red : Color.Gray;
				gr.DrawRectangle(_recpn, _droparea);
				StringFormat sf = new StringFormat();
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;
				_textbr.Color = _activedrop ? Color.Black : Color.Gray;
				gr.DrawString(LanguageSupport.Instance().Translate(this.TextEntry),
					SystemFonts.DefaultFont, _textbr, _droparea, sf);
			}
		}

		public void RegisterDropAreas(GeneralEquation equation)
		{
			if (Target == null)
				equation.RegisterDropArea(this, _droparea);
		}

		public void RemoveDependents(object o, List<ICommand> lst)
		{
			// A target that depends on o is cleared by queuing a command that sets it to null.
			if (Target != null && Target.IsDependent(o))
			{
				lst.Add(new SetTargetEqDropAreaCommand(_project, null, this, _tab));
			}
		}

		public bool IsDependent(object o)
		{
			return false;
		}

		/// <summary>
		/// args needs at least one entry; the value is stored even when a target already exists.
		/// </summary>
		public void SetParameters(params string[] args)
		{
			if (Target != null)
				Target.SetParameters(args[0]);
			_param = args[0];
		}

		public bool WillAcceptDrop(object o)
		{
			_activedrop = WillAcceptDrop_inner(o);
			return _activedrop;
		}

		public void DropReset()
		{
			_activedrop = true;
		}

		/// <summary>
		/// Rejects the drop if a target is already set or the object is not drawing-board drop
		/// args. A unit with no display port and more than one connector can only be used whole, so
		/// it fails when units are not allowed. Any dropped connector fails when ports are not
		/// allowed.
		/// </summary>
		private bool WillAcceptDrop_inner(object o)
		{
			//only one target allowed
			if (Target != null) return false;
			var args = o as DropDrawingboardObjectArgs;
			if (args == null) return false;
			bool hasMultipleConnectors = false;
			foreach (ProcUnit p in args.ProcUnits)
			{
				if (p.DisplayPort == null && p.Connectors.Count > 1)
				{
					hasMultipleConnectors = true;
					break;
				}
			}
			if (hasMultipleConnectors && !AllowUnit) return false;
			if (args.Connectors.Count > 0 && !AllowPort) return false;
			return true;
		}


		public IEqElement GetLeafElementAtPosition(int x, int y)
		{
			if (Target != null) return Target.GetLeafElementAtPosition(x, y);
			return null;
		}
		public void ObjectXml(IStringBuilder sbuilder, string tab)
		{
			sbuilder.Append(tab);
			ProjectXmlHelper.StartXmlTag(sbuilder, "eqdroparea");
			ProjectXmlHelper.AddXmlParam(sbuilder, "name", this.Name);
			ProjectXmlHelper.AddXmlParam(sbuilder, "param", this._param);
			sbuilder.Append(">\n");
			if (Target != null) Target.ObjectXml(sbuilder, tab + "  ");
			sbuilder.Append(tab);
			ProjectXmlHelper.CloseXmlTag(sbuilder, "eqdroparea");
		}
		public void FromXml(XmlNode node, GeneralEquation tab)
		{
			Name = ProjectXmlHelper.ReadParamString(node, "name", this.Name);
			_param = ProjectXmlHelper.ReadParamString(node, "param", "");
			// Every child node becomes a new target, so with several children the last one wins;
			// each assignment raises TargetChanged.
			foreach (XmlNode n in node.ChildNodes)
			{
				var d = new EqUnitOrPort(_project, this, this._tab);
				d.FromXml(n, tab);
				Target = d;
			}
		}
	}
}
