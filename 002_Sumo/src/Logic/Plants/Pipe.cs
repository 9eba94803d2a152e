/*
 * Draws and persists one connection between an input and an output connector, routed as
 * axis-aligned segments. Paint derives each end's outward unit direction from where the connector
 * sits on its owner's bounds. Opposite directions go to PaintNormal, equal directions go to
 * PaintUWay, and any other pair goes to PaintCorner; a reversed variant is used when a port faces
 * away from the other. Each routing stores the bend points, the midpoint and the start lengths in
 * fields that the drag, hit and name methods read afterwards, so Paint must run before those.
 * ObjectXML and FromXML save and restore the name, width, start lengths and label.
 */
using System;
using System.Drawing;
using System.Xml;

using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;

namespace Sumo.Logic.Plants
{
	internal class Pipe
	{
		private int _id;
		
		private Connector _inp;
		
		private Connector _outp;
		
		private string _name;

		private string _calcsumoname;
		
		/// <summary>
		/// Midpoint of the route, set by each routing method and used as the anchor for the name
		/// text.
		/// </summary>
		private PointF _point;
		
		/// <summary>
		/// Size of the name text, measured on every visible Paint.
		/// </summary>
		private SizeF _midsize;
		
		private WorkingTable _parent;
		
		/// <summary>
		/// Outward unit direction at the input connector; after Paint with calcDir it is horizontal
		/// or vertical.
		/// </summary>
		private Vector2D _dInp;
		
		private Vector2D _dOut;

		/// <summary>
		/// First bend after the input connector, which is also the input drag handle.
		/// </summary>
		private Vector2D _pInp;

		private Vector2D _pOut;
		
		private PipeStyle _pipestyle;

		public int Identifier
		{
			get { return _id; }
			set { _id = value; }
		}		

		public Connector Input
		{
			get { return _inp; }
			set { _inp = value; }
		}
		
		public Connector Output
		{
			get { return _outp; }
			set { _outp = value; }
		}

		public bool Visible
		{
			get;
			set;
		}

		public PipeStyle PipeStyle
		{
			get { return _pipestyle; }
			set { _pipestyle = value; }
		}

		/// <summary>
		/// When either end belongs to a unit in category "EXTERNALPORTS", that unit's name is the
		/// pipe name, with the input checked first. The setter writes through to that unit and also
		/// resets CalculatedSumoName. Both connectors and their owners must be set.
		/// </summary>
		public string Name
		{
			get
			{
				// External ports networks have always same name as their connected external ports.
				if (_inp.Owner.Shared.Category == "EXTERNALPORTS")
				{
					return _inp.Owner.Name;
				}
				if (_outp.Owner.Shared.Category == "EXTERNALPORTS")
				{
					return _outp.Owner.Name;
				}
				return _name;
			}
			set
			{
				if (_inp.Owner.Shared.Category == "EXTERNALPORTS")
				{
					_inp.Owner.Name = value;
				}
				else
				{
					if (_outp.Owner.Shared.Category == "EXTERNALPORTS")
					{
						_outp.Owner.Name = value;
					}
				}
				_name = value;
				_calcsumoname = _name;
			}
		}

		/// <summary>
		/// Only the Name setter updates this value, and it copies the raw name into it.
		/// </summary>
		public string CalculatedSumoName
		{
			get { return _calcsumoname; }
		}

		public Vector2D InputDir
		{
			get { return _dInp; }
			set { _dInp = value; }
		}

		public PointF InputPoint
		{
			get { return _pInp; }
		}

		public Vector2D OutputDir
		{
			get { return _dOut; }
			set { _dOut = value; }
		}

		public PointF OutputPoint
		{
			get { return _pOut; }
		}

		public PointF MidPoint
		{
			get { return _point; }
		}

		public SizeF MidSize
		{
			get { return _midsize; }
		}

		public WorkingTable Parent
		{
			get { return _parent; }
			set { _parent = value; }
		}

		/// <summary>
		/// Radius of the grab handles, shared by all pipes.
		/// </summary>
		public static float DragPointRadius
		{
			get;
			set;
		}

		public DBoardLabel Label
		{
			get;
			set;
		}

		public bool ShowName
		{
			get;
			set;
		}

		/// <summary>
		/// Label text when the label is visible and not blank, otherwise Name.
		/// </summary>
		public string VisibleName
		{
			get
			{
				if (!Label.Visible || string.IsNullOrWhiteSpace(Label.Text))
				{
					return Name;
				}
				return Label.Text;
			}
		}

		/// <summary>
		/// Distance from a connector to the first bend along its direction. Routing rescales and
		/// clamps it, and dragging adjusts it.
		/// </summary>
		private float _inputstart = 20;
		public float InputStart { get { return _inputstart; } set { _inputstart = value; } }
		private float _outputstart = 20;
		public float OutputStart { get { return _outputstart; } set { _outputstart = value; } }

		/// <summary>
		/// The label starts hidden. Connectors, PipeStyle and Parent must be assigned before
		/// painting, naming or loading.
		/// </summary>
		public Pipe()
		{
			Visible = true;

			Label = new DBoardLabel();
			Label.Visible = false;
		}

		/// <summary>
		/// Removes this pipe from the Pipes lists of both connectors.
		/// </summary>
		public void Dispose()
		{
			_inp.Pipes.Remove(this);
			_outp.Pipes.Remove(this);
		}

		// This returns the SumoSymbol, dealing with spaces 
		// and the like
		public string GetParameterSumoName(string symbol)
		{
			return HumanToAsciiConversion.SumoName(this, symbol); 
		}

		/// <summary>
		/// Loop-back route for opposite-facing ports when the output is not ahead of the input.
		/// Example: input at (0,0) facing right, output at (-10,30) facing left, both starts 20
		/// give pInp (20,0), pOut (-30,30), a (20,15) and b (-30,15).
		/// </summary>
		private void PaintNormalReversed(Graphics gr, float zoom, float dis)
		{
			_pInp = Input.AbsPos + _inputstart * _dInp;
			_pOut = Output.AbsPos + _outputstart * _dOut;

			// With a horizontal input, a keeps pInp's X and takes the average Y of both ends; b
			// does the same for pOut. The route crosses over at half height.
			Vector2D a = new Vector2D(Math.Abs(_dInp.X) * _pInp.X + Math.Abs(_dInp.Y) * (_pInp.X + _pOut.X) * 0.5f, Math.Abs(_dInp.Y) * _pInp.Y + Math.Abs(_dInp.X) * (_pInp.Y + _pOut.Y) * 0.5f);
			Vector2D b = new Vector2D(Math.Abs(_dOut.X) * _pOut.X + Math.Abs(_dOut.Y) * (_pOut.X + _pInp.X) * 0.5f, Math.Abs(_dOut.Y) * _pOut.Y + Math.Abs(_dOut.X) * (_pOut.Y + _pInp.Y) * 0.5f);

			this.PipeStyle.DrawPipeStart(zoom);
			this.PipeStyle.DrawPipeAdd(_pInp, Input.AbsPos);
			this.PipeStyle.DrawPipeAdd(a, _pInp);
			this.PipeStyle.DrawPipeAdd(b, a);
			this.PipeStyle.DrawPipeAdd(_pOut, b);
			this.PipeStyle.DrawPipeAdd(Output.AbsPos, _pOut);
			this.PipeStyle.DrawPipeFinish(gr, this);

			this.PipeStyle.DrawGrabPoint(gr, _pInp, DragPointRadius);
			this.PipeStyle.DrawGrabPoint(gr, _pOut, DragPointRadius);

			_point = 0.5f * (b + a);
		}

		/// <summary>
		/// Z-shaped route for ports facing each other. The start lengths are scaled so that
		/// together they span the gap between the ports, which puts both bends on one line; for
		/// example starts 20 and 20 with a gap of 100 become 50 and 50.
		/// </summary>
		private void PaintNormal(Graphics gr, float zoom)
		{
			// lengthen s4 it fits the two ports exactly
			float maxlength;

			// The axis is taken from the input direction, and the gap is measured along the output
			// direction, so it is positive when the output lies ahead of the input.
			if (_dInp.X != 0) 
			{
				maxlength = (Input.AbsPos.X - Output.AbsPos.X) * _dOut.X;
			} 
			else 
			{
				maxlength = (Input.AbsPos.Y - Output.AbsPos.Y) * _dOut.Y;
			}

			// A gap under 4 leaves no room for a forward Z, so the loop-back route is drawn
			// instead.
			if (maxlength < 4)
			{
				PaintNormalReversed(gr, zoom, maxlength);
				return;
			}

			float maxlength2;
			maxlength2 = _inputstart + _outputstart;

			_inputstart = _inputstart / maxlength2 * maxlength;
			_outputstart = _outputstart / maxlength2 * maxlength;

			// Each start is clamped to at least 2, which can break the even split of the gap.
			if(_inputstart < 2)
			{
				_inputstart = 2;
			}
			if(_outputstart < 2)
			{
				_outputstart = 2;
			}

			_pInp = Input.AbsPos + _inputstart * _dInp;
			_pOut = Output.AbsPos + _outputstart * _dOut;

			_point = 0.5f * (_pInp + _pOut);

			this.PipeStyle.DrawPipeStart(zoom);
			this.PipeStyle.DrawPipeAdd(_pInp, Input.AbsPos);
			this.PipeStyle.DrawPipeAdd(_pOut, _pInp);
			this.PipeStyle.DrawPipeAdd(Output.AbsPos, _pOut);
			this.PipeStyle.DrawPipeFinish(gr, this);

			this.PipeStyle.DrawGrabPoint(gr, _pInp, DragPointRadius);
			this.PipeStyle.DrawGrabPoint(gr, _pOut, DragPointRadius);

			maxlength2 = _inputstart + _outputstart;
		}

		/// <summary>
		/// Five-segment route for perpendicular ports whose direct corner lies behind a port. The
		/// corner takes the X of whichever extended end runs horizontally and the Y of the one that
		/// runs vertically.
		/// </summary>
		private void PaintCornerReversed(Graphics gr, float zoom)
		{
			_pInp = Input.AbsPos + _inputstart * _dInp;
			_pOut = Output.AbsPos + _outputstart * _dOut;

            _point = new Vector2D
                (Math.Abs(_dInp.X) * _pInp.X + Math.Abs(_dOut.X) * _pOut.X,
				 Math.Abs(_dInp.Y) * _pInp.Y + Math.Abs(_dOut.Y) * _pOut.Y);

            this.PipeStyle.DrawPipeStart(zoom);
			this.PipeStyle.DrawPipeAdd(_pInp, Input.AbsPos);
			this.PipeStyle.DrawPipeAdd(_point, _pInp);
			this.PipeStyle.DrawPipeAdd(_pOut, _point);
			this.PipeStyle.DrawPipeAdd(Output.AbsPos, _pOut);
			this.PipeStyle.DrawPipeFinish(gr, this);

			this.PipeStyle.DrawGrabPoint(gr, _pInp, DragPointRadius);
			this.PipeStyle.DrawGrabPoint(gr, _pOut, DragPointRadius);
		}

		/// <summary>
		/// Single-bend route for perpendicular ports. With a horizontal input and a vertical
		/// output, the corner is at the output's X and the input's Y.
		/// </summary>
		private void PaintCorner(Graphics gr, float zoom)
		{
			const float dlen = 1;

			Vector2D v;

			_pInp = new Vector2D (
			Math.Abs(_dInp.Y) * Input.AbsPos.X + Math.Abs(_dOut.Y) * Output.AbsPos.X,
			Math.Abs(_dInp.X) * Input.AbsPos.Y + Math.Abs(_dOut.X) * Output.AbsPos.Y);

			_pOut = _point = _pInp;

			v = _pOut - Output.AbsPos;
			v.SetLength(dlen);
			// A unit vector from the port to the corner that is opposite to the port's direction
			// means the corner lies behind the port, so the reversed route is used.
			if(v + _dOut == Vector2D.Null)
			{
				PaintCornerReversed(gr, zoom);
				return;
			}
			v = _pInp - Input.AbsPos;
			v.SetLength(dlen);
			if(v + _dInp == Vector2D.Null)
			{
				PaintCornerReversed(gr, zoom);
				return;
			}

			// The start lengths are fixed at 4 here, and only the corner handle is drawn.
			_inputstart = 4;
			_outputstart = 4;
			this.PipeStyle.DrawPipeStart(zoom);
			this.PipeStyle.DrawPipeAdd(_pInp, Input.AbsPos);
			this.PipeStyle.DrawPipeAdd(Output.AbsPos, _pOut);
			this.PipeStyle.DrawPipeFinish(gr, this);

			this.PipeStyle.DrawGrabPoint(gr, _pOut, DragPointRadius);			
		}

		/// <summary>
		/// Route for ports facing the same way. Both ends meet a shared crossing line placed midway
		/// between their extended ends. Example: input at X 0 and output at X 30, both facing
		/// right, with starts 20 give pos 35, input start 35 and output start 5.
		/// </summary>
		private void PaintUWay(Graphics gr, float zoom)
		{
			if(_dInp.X != 0)
			{
				float pos = 0.5f * (Input.AbsPos.X + _inputstart * _dInp.X + Output.AbsPos.X + _outputstart * _dOut.X);

				_inputstart = _dInp.X * (pos - Input.AbsPos.X);
				_outputstart = _dInp.X * (pos - Output.AbsPos.X);

				// When one start drops under 2, it is set to 2, the crossing line moves to that
				// end, and the other start takes up the rest.
				if (_inputstart < 2)
				{
					_inputstart = 2;
					pos = Input.AbsPos.X + _inputstart * _dInp.X;
					_outputstart = _dInp.X * (pos - Output.AbsPos.X);
				}
				else if (_outputstart < 2)
				{
					_outputstart = 2;
					pos = Output.AbsPos.X + _outputstart * _dOut.X;
					_inputstart = _dInp.X * (pos - Input.AbsPos.X);
				}

				_pInp = new Vector2D(pos, Input.AbsPos.Y);
				_pOut = new Vector2D(pos, Output.AbsPos.Y);
			}
			else
			{
				float pos = 0.5f * (Input.AbsPos.Y + _inputstart * _dInp.Y + Output.AbsPos.Y + _outputstart * _dOut.Y);
				_pInp = new Vector2D(Input.AbsPos.X, pos);
				_pOut = new Vector2D(Output.AbsPos.X, pos);

				_inputstart = _dInp.Y * (pos - Input.AbsPos.Y);
				_outputstart = _dInp.Y * (pos - Output.AbsPos.Y);

				if (_inputstart < 2)
				{
					_inputstart = 2;
					pos = Input.AbsPos.Y + _inputstart * _dInp.Y;
					_outputstart = _dInp.Y * (pos - Output.AbsPos.Y);
				}
				else if (_outputstart < 2)
				{
					_outputstart = 2;
					pos = Output.AbsPos.Y + _outputstart * _dOut.Y;
					_inputstart = _dInp.Y * (pos - Input.AbsPos.Y);
				}
			}

            _point = 0.5f * (_pInp + _pOut);

			this.PipeStyle.DrawPipeStart(zoom);
			this.PipeStyle.DrawPipeAdd(_pInp, Input.AbsPos);
			this.PipeStyle.DrawPipeAdd(_pOut, _pInp);
			this.PipeStyle.DrawPipeAdd(Output.AbsPos, _pOut);
			this.PipeStyle.DrawPipeFinish(gr, this);

			this.PipeStyle.DrawGrabPoint(gr, _pInp, DragPointRadius);
			this.PipeStyle.DrawGrabPoint(gr, _pOut, DragPointRadius);
		}

		/// <summary>
		/// Does nothing when the pipe is hidden. When calcDir is false, the directions from the
		/// last call are reused.
		/// </summary>
		public void Paint(Graphics gr, float zoom, bool calcDir = true)
		{
			if (!Visible)
			{
				return;
			}

			// The raw stored name is measured, not Name.
			_midsize = gr.MeasureString(_name, SystemFonts.DefaultFont);
			if (calcDir)
			{
				// Offset of the connector from its owner's centre, divided by the owner's size.
				// Example: owner Left 0 Width 40 Top 0 Height 20 with the connector at (40,10)
				// gives (0.5,0), which later becomes (1,0).
				_dInp = new PointF(
					(Input.AbsPos.X - (Input.Owner.Left + Input.Owner.Width / 2f)) / Input.Owner.Width,
					(Input.AbsPos.Y - (Input.Owner.Top + Input.Owner.Height / 2f)) / Input.Owner.Height);
				_dOut = new PointF(
					(Output.AbsPos.X - (Output.Owner.Left + Output.Owner.Width / 2f)) / Output.Owner.Width,
					(Output.AbsPos.Y - (Output.Owner.Top + Output.Owner.Height / 2f)) / Output.Owner.Height);

				// The larger component wins and the other is zeroed; on a tie the direction
				// becomes vertical.
				bool hor = Math.Abs(_dInp.X) > Math.Abs(_dInp.Y);
				bool ver= Math.Abs(_dOut.X) > Math.Abs(_dOut.Y);
				if(hor) 
					_dInp.Y = 0; 
				else
					_dInp.X = 0;

				if(ver) 
					_dOut.Y = 0; 
				else
					_dOut.X = 0;

				_dInp.SetLength(1);
				_dOut.SetLength(1);
			}

			// Opposite directions add up to zero and equal directions subtract to zero; every
			// other pair is treated as a corner.
			if (_dInp + _dOut == Vector2D.Null)
			{
				this.PaintNormal(gr, zoom);
				return;
			}
			if (_dInp - _dOut == Vector2D.Null)
			{
				PaintUWay(gr, zoom);
				return;
			}
			PaintCorner(gr, zoom);
		}

		/// <summary>
		/// Pipes with an "EXTERNALPORTS" end never draw a name. Otherwise the order is override
		/// text, then a visible label, both in black, then the stored name in the configured
		/// colour. The anchor is scaled by zoom.
		/// </summary>
		public void PaintName(Graphics gr, float zoom, string nameOverride = null)
		{
			// External ports networks are always unnamed.
			if (_inp.Owner.Shared.Category == "EXTERNALPORTS")
			{
				return;
			}
			if (_outp.Owner.Shared.Category == "EXTERNALPORTS")
			{
				return;
			}
			if (nameOverride != null)
			{
				gr.DrawString(nameOverride, SystemFonts.DefaultFont, new SolidBrush(Color.Black), _point.X * zoom, _point.Y * zoom);
				return;
			}
			if(Label.Visible)
			{
				gr.DrawString(Label.Text, SystemFonts.DefaultFont, new SolidBrush(Color.Black), _point.X * zoom, _point.Y * zoom);
				return;
			}

			gr.DrawString(_name, SystemFonts.DefaultFont, new SolidBrush(SumoSettings.GUISettings.SumoNameColor), _point.X * zoom, _point.Y * zoom);
		}
		public override string ToString ()
		{
			return Name;
		}

		/// <summary>
		/// The drag movement is projected onto the input direction and added to the start length,
		/// which never goes below 0. Example: direction (1,0), pInp.X 20 and a drag to X 35 add 15.
		/// </summary>
		public void MoveInputPoint(PointF pos)
		{
			_inputstart += (pos.Y - _pInp.Y) * _dInp.Y + (pos.X - _pInp.X) * _dInp.X;
			if(_inputstart < 0)
				_inputstart = 0;
		}
		
		public void MoveOutputPoint(PointF pos)
		{
			_outputstart += (pos.Y - _pOut.Y) * _dOut.Y + (pos.X - _pOut.X) * _dOut.X;
			if(_outputstart < 0)
				_outputstart = 0;
		}

		/// <summary>
		/// Passing Input returns Output; any other connector returns Input.
		/// </summary>
		public Connector OtherConnector (Connector mine)
		{
			if (Input != mine)
			{ 
                return Input;
			}
			return Output;
		}

		/// <summary>
		/// Input gets the input handle, and any other connector gets the output handle.
		/// </summary>
		public PointF GetDragPoint (Connector con)
		{
			if (Input != con)
			{
				return OutputPoint;
			}
			return InputPoint;
		}

		/// <summary>
		/// Writes one self-closing pipe element. Ends are stored as owner identifier and connector
		/// original name, and the raw name is written rather than Name.
		/// </summary>
		public void ObjectXML(IStringBuilder sbuilder, string tab)
		{
			sbuilder.Append(tab + "<pipe");
			ProjectXmlHelper.AddXmlParam(sbuilder, "id", Identifier.ToString());
			ProjectXmlHelper.AddXmlParam(sbuilder, "name", _name);
			ProjectXmlHelper.AddXmlParam(sbuilder, "inputunit", Input.Owner.Identifier.ToString());
			ProjectXmlHelper.AddXmlParam(sbuilder, "inputconn", Input.OriginalName);
			ProjectXmlHelper.AddXmlParam(sbuilder, "outputunit", Output.Owner.Identifier.ToString());
			ProjectXmlHelper.AddXmlParam(sbuilder, "outputconn", Output.OriginalName);
			ProjectXmlHelper.AddXmlParam(sbuilder, "width", SumoConverter.ToString(PipeStyle.Width));
			ProjectXmlHelper.AddXmlParam(sbuilder, "inputstart", SumoConverter.ToString(_inputstart));
			ProjectXmlHelper.AddXmlParam(sbuilder, "outputstart", SumoConverter.ToString(_outputstart));
			// Version "1" tells FromXML that inputstart and outputstart are present.
			ProjectXmlHelper.AddXmlParam(sbuilder, "pipeversion", "1");
			ProjectXmlHelper.AddXmlParam(sbuilder, "label", Label.Text);
			ProjectXmlHelper.AddXmlParam(sbuilder, "labelvisible", Label.Visible.ToString());
			ProjectXmlHelper.AddXmlParam(sbuilder, "showname", ShowName.ToString());
			sbuilder.Append("/>\n");
		}
		
		/// <summary>
		/// Assigning Name also renames a connected external-port unit. Input, Output, PipeStyle and
		/// Parent must be set before this is called.
		/// </summary>
		public void FromXML(XmlNode node)
		{
			Name = node.Attributes["name"].Value;
			// Start lengths are read only when pipeversion is present and is not "0"; a value that
			// cannot be parsed becomes 100.
			if (ProjectXmlHelper.ReadParamString(node, "pipeversion", "0") != "0")
			{
				_inputstart = (float) SumoConverter.ToDouble(node.Attributes["inputstart"].Value, 100.0);
				_outputstart = (float) SumoConverter.ToDouble(node.Attributes["outputstart"].Value, 100.0);
			}
			// The current width is the fallback when the attribute is missing or cannot be parsed.
			PipeStyle.Width = (float) SumoConverter.ToDouble(ProjectXmlHelper.ReadParamString(node, "width", SumoConverter.ToString(PipeStyle.Width)), PipeStyle.Width);
			

			// File handling settings for saving and loading project file
			ShowName = ProjectXmlHelper.ReadParamBool(node, "showname", false);

			// Label text (as shown to user)
			Label.Visible = SumoSettings.WorkingTableSettings.PipeLabelVisible;
			// Label visibility comes from the global setting, not from the saved labelvisible
			// flag.
			string currentValue = ProjectXmlHelper.ReadParamString(node, "label", "");
			Label.Text = Parent.FirstAllowedLabel(currentValue, this);

            // If the parent replaced the saved label with another allowed one, a warning naming
            // both texts is added to the project's error list.
            if (currentValue != Label.Text)
            {
                _parent.Project.ErrorManager.AddError(BasicErrorTypes.Warning, LanguageSupport.Instance().Translate("@PROJECTISSUE_NAMEUSEDRENAMED",
                                                                currentValue, Label.Text),
                                                                LanguageSupport.Instance().Translate("@PROJECTISSUE_NAMEUSEDRENAMED_SUGGESTION"), 5);
            }
        }
	}
}
