/*
 * Represents a fraction in an equation, holding an Upper and a Lower element. It passes code
 * generation, units, dependency removal, drop registration, hit testing and parameters on to both
 * children. Layout adds a 20-pixel margin on each side of the wider child. GetElementSize and
 * Paint share that 40-pixel padding, so a change to one must be matched in the other. XML output
 * nests each child inside an upper or lower tag. FromXml loads into the existing Upper and Lower
 * objects, so both must be assigned first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Sumo.SumoExport;
using Sumo.Support.DataManipulation;
using System.Xml;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Basic.EquationDefinitions.Generalized
{
	class EqDivision : IEqElement
	{
		public IEqElement Parent
		{
			get;
			set;
		}

		/// <summary>
		/// Upper and Lower must both be set before any other member is used; none of the methods
		/// check them for null.
		/// </summary>
		public IEqElement Upper
		{
			get;
			set;
		}
		public IEqElement Lower
		{
			get;
			set;
		}
		GeneralEquation _tab;

		public GeneralEquation Tab
		{
			get { return _tab; }
		}
		public string Name { get; set; }

		/// <summary>
		/// A shared 3-pixel black pen with round caps draws the fraction bar for every instance.
		/// </summary>
		static Pen _pn;

		static EqDivision()
		{
			_pn = new Pen(Color.Black, 3);
			_pn.StartCap = System.Drawing.Drawing2D.LineCap.Round;
			_pn.EndCap = System.Drawing.Drawing2D.LineCap.Round;
		}

		public EqDivision(GeneralEquation tab, IEqElement parent)
		{
			_tab = tab;
			Parent = parent;
			Name = "Division";
		}

		public string GetElementCode(List<string> ignoreMarks)
		{
			// Upper "a" and lower "b" give "(a/b)"; the parentheses keep precedence correct when
			// divisions are nested.
			return string.Format("({0}/{1})", Upper.GetElementCode(ignoreMarks),
				Lower.GetElementCode(ignoreMarks));
		}

		public SizeF GetElementSize()
		{
			SizeF up = Upper.GetElementSize();
			SizeF lo = Lower.GetElementSize();
			//division line overlapps the upper an lower element
			//so we have to add 20 pixels to each side of the 
			//eqation.
			return new SizeF((up.Width > lo.Width ? (up.Width) : (lo.Width)) + 40,
				up.Height + lo.Height + 40);
		}

		public string GetMeasurementUnit()
		{
			string updim = Upper.GetMeasurementUnit();
			string lodim = Lower.GetMeasurementUnit();
			Support.Conversion.UnitCalculator upc = new Support.Conversion.UnitCalculator(updim);
			Support.Conversion.UnitCalculator loc = new Support.Conversion.UnitCalculator(lodim);
			// The result is the upper unit divided by the lower unit, as computed by
			// UnitCalculator.
			upc.Divide(loc);

			return upc.ToString();
		}

		public int GetParameterCount()
		{
			// Matches SetParameters, which needs two entries in args; passing fewer throws
			// IndexOutOfRangeException.
			return 2;
		}

		public void RemoveDependents(object o, List<ICommand> lst)
		{
			Upper.RemoveDependents(o, lst);
			Lower.RemoveDependents(o, lst);
		}

		public bool IsDependent(object o)
		{
			// The division never depends on an object itself; dependencies live in the children,
			// which RemoveDependents reaches.
			return false;
		}

		public bool IsWorking()
		{
			return Upper.IsWorking() && Lower.IsWorking();
		}

		public void ObjectDropped(object o, List<ICommand> lst)
		{
		}

		/// <summary>
		/// cy is the bar's vertical position, and each child is painted with its own centre line.
		/// Example: with an upper height of 30 and cy of 100, the upper centre is at 65, so it
		/// spans 50 to 80 and ends 20 pixels above the bar.
		/// </summary>
		public void Paint(Graphics gr, float left, float cy)
		{
			SizeF up = Upper.GetElementSize();
			SizeF lo = Lower.GetElementSize();
			float width = (up.Width > lo.Width ? (up.Width) : (lo.Width));

			gr.DrawLine(_pn, left, cy, left + width + 40, cy);
			Upper.Paint(gr, left + 20, cy - up.Height / 2 - 20);
			Lower.Paint(gr, left + 20, cy + lo.Height / 2 + 20);
		}

		public void RegisterDropAreas(GeneralEquation equation)
		{
			Upper.RegisterDropAreas(equation);
			Lower.RegisterDropAreas(equation);
		}

		public void SetParameters(params string[] args)
		{
			Upper.SetParameters(args[0]);
			Lower.SetParameters(args[1]);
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
			// Upper is tested first; null is returned when neither child has a leaf at the point.
			IEqElement rv = Upper.GetLeafElementAtPosition(x, y);
			if (rv != null) return rv;
			rv = Lower.GetLeafElementAtPosition(x, y);
			return rv;
		}

		public void ObjectXml(IStringBuilder sbuilder, string tab)
		{
			sbuilder.Append(tab);
			ProjectXmlHelper.StartXmlTag(sbuilder, "eqdivision");
			ProjectXmlHelper.AddXmlParam(sbuilder, "name", Name);
			sbuilder.Append(">\n");
			sbuilder.Append(tab + "  ");
			ProjectXmlHelper.StartXmlTag(sbuilder, "upper");
			sbuilder.Append(">\n");
			Upper.ObjectXml(sbuilder, tab + "    ");
			sbuilder.Append(tab + "  ");
			ProjectXmlHelper.CloseXmlTag(sbuilder, "upper");

			sbuilder.Append(tab + "  ");
			ProjectXmlHelper.StartXmlTag(sbuilder, "lower");
			sbuilder.Append(">\n");
			Lower.ObjectXml(sbuilder, tab + "    ");
			sbuilder.Append(tab + "  ");
			ProjectXmlHelper.CloseXmlTag(sbuilder, "lower");

			sbuilder.Append(tab);
			ProjectXmlHelper.CloseXmlTag(sbuilder, "eqdivision");
		}

		/// <summary>
		/// Each upper or lower tag is expected to wrap exactly one element, read from its first
		/// child node; any other tag name throws.
		/// </summary>
		public void FromXml(XmlNode node, GeneralEquation tab)
		{
			Name = ProjectXmlHelper.ReadParamString(node, "name", Name);
			foreach (XmlNode n in node.ChildNodes)
			{
				switch (n.Name)
				{
					case "upper":
						Upper.FromXml(n.ChildNodes[0], tab);
						break;
					case "lower":
						Lower.FromXml(n.ChildNodes[0], tab);
						break;
					default:
						throw new InvalidOperationException("Unexpected node in division: " + n.Name);
				}
			}
		}
	}
}
