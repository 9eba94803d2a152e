/*
 * Relates a calculated unit to the flow at a base port. It owns two drop areas, Calculated (units
 * only) and Base (ports only), painted side by side with translated text between them. It produces
 * no code and no unit of its own. IsWorking, drop registration, dependency removal, hit testing
 * and parameters all go to the two areas. The text width is measured only in Paint, so
 * GetElementSize leaves it out until the first paint. ObjectXml writes Calculated then Base, and
 * FromXml reads them back by position in that order.
 */
using System.Collections.Generic;
using System.Drawing;
using Sumo.Logic.Projects.V1;
using Sumo.Logic.Plants;
using Sumo.SumoExport;
using System.Xml;
using Sumo.Support.DataManipulation;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Basic.EquationDefinitions.Generalized
{
	class EqFlowDependence : IEqElement
	{
		public IEqElement Parent
		{
			get;
			set;
		}

		public EqDropArea Calculated
		{
			get;
			set;
		}

		public EqDropArea Base
		{
			get;
			set;
		}

		private BasicProject _project;
		private GeneralEquation _tab;

		public GeneralEquation Tab { get { return _tab; } }

		public string Name { get; set; }

		/// <summary>
		/// Set by Paint and read by GetElementSize; it is zero before the first paint.
		/// </summary>
		private float _textwidth;

		static Pen _pn;
		static Pen _recpn;
		static SolidBrush _textbr;
		private const int innermargin = 20;

		static EqFlowDependence()
		{
			_pn = new Pen(Color.Black, 3);
			_recpn = new Pen(Color.Red);
			_textbr = new SolidBrush(Color.Black);
			_recpn.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
			_recpn.DashPattern = new float[] { 5, 5 };
		}

		/// <summary>
		/// Both drop areas receive this element's parent, not this element, as their Parent.
		/// </summary>
		public EqFlowDependence(GeneralEquation tab, IEqElement parent)
		{
			Parent = parent;
			_project = tab.Project;
			_tab = tab;
			this.Name = "FlowDependence";

			Base = new EqDropArea(tab, parent);
			Base.TextEntry = "@TR_PLANTWIDE_GENERALEQUATION_BASE";
			Base.Name = "Base";
			Calculated = new EqDropArea(tab, parent);
			Calculated.TextEntry = "@TR_PLANTWIDE_GENERALEQUATION_CALCULATED";
			Calculated.Name = "Calculated";
			Calculated.AllowUnit = true;
			Calculated.AllowPort = false;
			Base.AllowPort = true;
			Base.AllowUnit = false;
		}

		public string GetElementCode(List<string> ignoreMarks)
		{
			return "";
		}

		public SizeF GetElementSize()
		{
			// The height is fixed at the 220 pixels of an empty drop box, whatever the targets
			// are. Example: two empty areas of width 220 and text 80 wide give 220+220+40+80 = 540
			// after a paint.
			float height = 220;
			return new SizeF(0 + Calculated.GetElementSize().Width + 
				Base.GetElementSize().Width + 
				40 + _textwidth, height);
		}

		public string GetMeasurementUnit()
		{
			return "";
		}

		public int GetParameterCount()
		{
			return 2;
		}

		public bool IsWorking()
		{
			return Calculated.IsWorking() && Base.IsWorking();
		}

		public void ObjectDropped(object o, List<ICommand> lst)
		{
		}

		public void Paint(Graphics gr, float left, float cy)
		{
			float cur = left;
			SizeF size = Calculated.GetElementSize();
			Calculated.Paint(gr, cur, cy);
			// The two 20-pixel gaps here make up the 40 added in GetElementSize.
			cur += size.Width + 20;
			string txt = LanguageSupport.Instance().Translate("@TR_PLANTWIDE_GENERALEQUATION_FLOWDEPENDECETEXT");
			SizeF tsize = gr.MeasureString(txt, _tab.TitleFont);
			gr.DrawString(txt, _tab.TitleFont, _textbr, cur, cy - tsize.Height * 0.5f);
			_textwidth = tsize.Width;
			cur += _textwidth + 20;
			Base.Paint(gr, cur, cy);
		}

		public void RegisterDropAreas(GeneralEquation equation)
		{
			Calculated.RegisterDropAreas(equation);
			Base.RegisterDropAreas(equation);
		}

		public void RemoveDependents(object o, List<ICommand> lst)
		{
			Base.RemoveDependents(o, lst);
			Calculated.RemoveDependents(o, lst);
		}

		public bool IsDependent(object o)
		{
			return false;
		}

		public void SetParameters(params string[] args)
		{
			// args[0] goes to Calculated and args[1] to Base, matching the count of 2.
			Calculated.SetParameters(args[0]);
			Base.SetParameters(args[1]);
		}

		public bool WillAcceptDrop(object o)
		{
			return false;
		}

		public void DropReset()
		{
		}

		public IEqElement GetLeafElementAtPosition(int x, int y)
		{
			// Base is tested before Calculated.
			IEqElement rv = Base.GetLeafElementAtPosition(x, y);
			if (rv == null) rv = Calculated.GetLeafElementAtPosition(x, y);
			return rv;
		}
		public void ObjectXml(IStringBuilder sbuilder, string tab)
		{
			sbuilder.Append(tab);
			ProjectXmlHelper.StartXmlTag(sbuilder, "eqflowdependence");
			ProjectXmlHelper.AddXmlParam(sbuilder, "name", Name);
			sbuilder.Append(">\n");
			Calculated.ObjectXml(sbuilder, tab + "  ");
			Base.ObjectXml(sbuilder, tab + "  ");
			sbuilder.Append(tab);
			ProjectXmlHelper.CloseXmlTag(sbuilder, "eqflowdependence");
		}
		public void FromXml(XmlNode node, GeneralEquation tab)
		{
			Name = ProjectXmlHelper.ReadParamString(node, "name", Name);
			// Expects the child order written by ObjectXml: the first child is Calculated and the
			// second is Base.
			Calculated.FromXml(node.ChildNodes[0], tab);
			Base.FromXml(node.ChildNodes[1], tab);
		}
	}
}
