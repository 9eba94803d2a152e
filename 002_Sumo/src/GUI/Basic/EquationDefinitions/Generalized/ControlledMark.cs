/*
 * Flags an equation unit-or-port as controlled. A prototype instance, built with the equation,
 * uses Markable to decide whether an element can take the mark. The element needs a connector and
 * a parameter named "Q<connector>_target". CloneToAttached makes a per-element copy that adds
 * itself to the element's Marks list and points back to the prototype; Detach takes it out again.
 * When an element joins the equation, UnitOrPortAddedToEq queues an AddMarkCommand only while
 * `_tab.Marks[this]` is still empty.
 */
using System.Collections.Generic;
using Sumo.Logic.Plants;
using System.Drawing;
using Sumo.SumoExport;
using Sumo.GUI.Basic.EquationDefinitions.Commands;
using Sumo.Properties;
using Sumo.Support;

namespace Sumo.GUI.Basic.EquationDefinitions.Generalized
{
	class ControlledMark : IEqMark
	{
		private EqUnitOrPort _elem;
		private GeneralEquation _tab;

		public EqUnitOrPort AttachedTo
		{
			get { return _elem; }

		}
		public IEqMark Prototype { get; private set; }

		public string Name
		{
			get { return "Controlled"; }
		}

		public ControlledMark(GeneralEquation tab)
		{
			_tab = tab;
		}


		/// <summary>
		/// An element already carrying a mark with this Name reports Marked before the parameter
		/// lookup runs. Example: connector "3" looks up "Q3_target"; if that parameter is missing
		/// the result is Disabled, otherwise Enabled.
		/// </summary>
		public Markable_e Markable(EqUnitOrPort element)
		{
			if (element == null) return Markable_e.Hidden;

			if (string.IsNullOrEmpty(element.Connector)) return Markable_e.Hidden;
			foreach (var m in element.Marks)
			{
				if (m.Name == this.Name) return Markable_e.Marked;
			}

			string unused;
			string paramName = string.Format("Q{0}_target", element.Connector);
			if (!element.HasParameter(paramName, out unused))
				return Markable_e.Disabled;
			else
				return Markable_e.Enabled;
		}

		/// <summary>
		/// With no connector, the badge goes in the bottom-right corner of rec. Otherwise it is
		/// centred on the connector's position, worked out from the rectangle's midpoint and the
		/// owning unit's size, rotation and mirroring.
		/// </summary>
		public void Paint(Graphics gr, RectangleF rec)
		{
			if (_elem == null || string.IsNullOrEmpty(_elem.Connector))
			{
				gr.DrawImage(Resources.controlledbadge,
					rec.Right - Resources.controlledbadge.Width,
					rec.Bottom - Resources.controlledbadge.Height);
			}
			else
			{
				Connector c = _elem.GetConnector();
				ProcUnit owner = c.Owner;
				float midx = rec.Left + rec.Width * 0.5f;
				float midy = rec.Top + rec.Height * 0.5f;
				PointF pt = c.GetAbsolutePosition(midx, midy,
					owner.Size.Width, owner.Size.Height,
					owner.Rotates, owner.HorizontalMirror, owner.VerticalMirror);
				gr.DrawImage(Resources.controlledbadge,
					pt.X - Resources.controlledbadge.Width * 0.5f,
					pt.Y - Resources.controlledbadge.Height * 0.5f);
			}
		}

		/// <summary>
		/// The clone shares the equation and is already in `element.Marks` when it is returned.
		/// </summary>
		public IEqMark CloneToAttached(EqUnitOrPort element)
		{
			ControlledMark mark = new ControlledMark(_tab);
			mark._elem = element;
			element.Marks.Add(mark);
			mark.Prototype = this;
			return mark;
		}

		/// <summary>
		/// Only clones from CloneToAttached have `_elem` set, so this is meant for attached clones.
		/// </summary>
		public void Detach()
		{
			_elem.Marks.Remove(this);
		}

		public void UnitOrPortAddedToEq(EqUnitOrPort element, List<ICommand> lst)
		{
			// Every eligible element is flagged as markable, but the add command is queued only
			// while no mark of this kind exists yet.
			if (this.Markable(element) == Markable_e.Enabled)
			{
				element.MarkableWithSomething = true;

				//add only once
				if (_tab.Marks[this].Count == 0)
					lst.Add(new AddMarkCommand(_tab.Project, element, this, _tab));
			}
		}
	}
}
