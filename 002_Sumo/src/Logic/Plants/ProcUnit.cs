using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Sumo.Logic.Models;
using Sumo.Logic.Projects;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;
using Utl;

namespace Sumo.Logic.Plants
{
	/**
	 * @brief Represents a single Process Unit- an instance of one prototype unit -instantiated on the WorkingTable
	 */
	class ProcUnit : IComparable
	{
		#region Members
		// Connectors
		private List<Connector> _connectors = new List<Connector>();

		// Size
		private SizeF _size = new SizeF(100.0f, 50.0f);

		// Position
		private PointF _pos = new PointF(0.0f, 0.0f);

		// Name
		private string _name = "";

		// class of PU
		private string _class = "";

		// Name assigned by Sumo
		private string _calcsumoname = "";

		// Description
		private string _decription;

		// Parent
		private WorkingTable _parent;

		// Parameters
		private ParameterCollection _parameters;

		// Pens
		static private Pen _pn = new Pen(Color.Black);
		static private Pen _pn_notworking = new Pen(Color.Red, 3);

		// Rotation
		private int _rotates;

		// ID
		int _id;

		// Attributes (unit-specific)
		public ProcUnitAttributes Attributes = new ProcUnitAttributes();

		// List of equal units (but different in size etc..)
		private Dictionary<ProcUnit, ProcUnit> _sameunit = new Dictionary<ProcUnit, ProcUnit>();
		private List<IParameterTable> _stateVariables = new List<IParameterTable>(); //Units can have dynamic variables
		#endregion
		public ProcUnit()
		{
			Owner = null;
			CustomModelParameters = new Dictionary<string, Dictionary<Parameter, Parameter>>();
			InputData = new List<InputDataTable>();
			Identifier = -1;
			ShowName = true;
			Label = new DBoardLabel();
			Label.Visible = false;
			SpecAngles = 0.0f;
			Code = new CodeCollection();
			AutoChosenPU = false;
			NotWorking = false;
			Size = new SizeF(50.0f, 50.0f);
			Shared = new SharedPUData();
			Rule_SankeyRole = true;
		}
		#region Properties
		/**
		 * @brief Identifier of unit in working table
		 */
		public int Identifier
		{
			get
			{
				return _id;
			}

			set
			{
				_id = value;
			}
		}

		/**
		 * @brief Parameters of the unit
		 */
		public ParameterCollection Parameters
		{
			get
			{
				return _parameters;
			}
			set
			{
				_parameters = value;
			}
		}

		/**
		 * @brief Image of the unit icon
		 */
		public Image Image
		{
			get
			{
				return GetCurrentImage();
			}
		}

		/**
		 * @brief Connectors of the process unit_
		 */
		public List<Connector> Connectors
		{
			get
			{
				return _connectors;
			}
		}

		/**
		 * @brief Size of the unit in size units
		 */
		public SizeF Size
		{
			get
			{
				return _size;
			}
			set
			{
				_size = value;
			}
		}

		/**
		 * @brief Priority of PU -> how common it is in palette
		 */
		public double Priority { get; set; }

		/**
		 * @brief Width of the unit in size units
		 * @sa Height, Size
		 */
		public float Width
		{
			get
			{
				// On odd rotations (1 or 3) the unit lies on its side, so the visible width is the
				// stored height. With size 100x50 and Rotates 1, Width returns 50.
				if(!HorizontalVerticalSwapped())
					return _size.Width;
				else
					return _size.Height;
			}
			set
			{
				// Writes go to the stored field that is visible as width under the current
				// rotation, so changing Rotates afterwards swaps which field was set.
				if(HorizontalVerticalSwapped())
					_size.Height = value;
				else
					_size.Width = value;
			}
		}

		/**
		 * @brief Height of the unit in size units
		 * @sa Width, Size
		 */
		public float Height
		{
			get
			{
				if(!HorizontalVerticalSwapped())
					return _size.Height;
				else
					return _size.Width;
			}
			set
			{
				if(HorizontalVerticalSwapped())
					_size.Width = value;
				else
					_size.Height = value;
			}
		}

		/**
		 * @brief Location of the center of the unit in size units
		 * @sa TopLeftLocation
		 */
		public PointF Location
		{
			get
			{
				return _pos;
			}
			set
			{
				_pos = value;
			}
		}

		/**
		 * @brief Location of the top-left corner of the unit in size units
		 * @sa Location
		 */
		public PointF TopLeftLocation
		{
			get
			{
				// The stored position is the center; the corner is half the visible size away.
				// With center (200,100) and visible size 100x50 this gives (150,75).
				return new PointF(_pos.X - Width / 2.0f, _pos.Y - Height / 2.0f);
			}
			set
			{
				// Inverse of the getter, so the current rotation must be set before the corner is
				// assigned, or the center shifts by the wrong half-size.
				_pos = new PointF(value.X + Width / 2.0f, value.Y + Height / 2.0f);
			}
		}

		/**
		 * @brief Coordinate of top of the unit in size units
		 * @sa Left
		 */
		public float Top
		{
			get
			{
				return _pos.Y - Height / 2.0f;
			}
			set
			{
				_pos.Y = value + Height / 2.0f;
			}
		}

		/**
		 * @brief Coordinate of left of the unit in size units
		 * @sa Top
		 */
		public float Left
		{
			get
			{
				return _pos.X - Width / 2.0f;
			}
			set
			{
				_pos.X = value + Width / 2.0f;
			}
		}

		/**
		 * @brief Name of process unit
		 * @return Name of unit
		 * */
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				if(_name != value)
				{
					_name = value;

					// Any real change to the name resets the calculated name to it; setting the
					// same name again leaves a calculated name untouched.
					_calcsumoname = _name;
				}
			}
		}

		/**
		 * @brief Visible name of process unit
		 * @return Visible name of unit
		 * */
		public string VisibleName
		{
			get
			{
				if(!Label.Visible || string.IsNullOrWhiteSpace(Label.Text))
					return Name;
				else
					return Label.Text;
			}
		}

		/**
		 *
		 * @brief Calculated name that uses names of PUs below it
		 */
		public string CalculatedSumoName
		{
			get
			{
				return _calcsumoname;
			}
		}

		/**
		 * @brief Automatic chosen proc unit
		 */
		public bool AutoChosenPU { get; set; }

		/**
		 * @brief Modelbased version of unit
		 */
		public ModelBasedProcUnit ModelBased { get; set; }

		/**
		 * @brief Show name on working table
		 */
		public bool ShowName { get; set; }

		/**
		 * @brief Label of the unit
		 */
		public DBoardLabel Label { get; set; }

		/**
		 * @brief Class of PU (denoting simulation result types)
		 * @note Class names are defined in xml: (EnvironmentVariables/caseinfo/CategoryInterface/UnitInfo)
		 */
		public string Class
		{
			get
			{
				return _class;
			}
			set
			{
				_class = value;
			}
		}

		/**
		 * @brief Short description of the unit for user
		 */
		public string Description
		{
			get
			{
				return _decription;
			}
			set
			{
				_decription = value;
			}
		}

		/**
		 * @brief Parental working table
		 */
		public WorkingTable Parent
		{
			get
			{
				return _parent;
			}
			set
			{
				_parent = value;
			}
		}

		/**
		 * @brief Custom model specific parameters
		 */
		public Dictionary<Parameter, Parameter> CustomParameters
		{
			get
			{
				// Custom parameters are kept per global model name and created on first access, so
				// reading this property adds an entry. Parent and its GlobalModel must be set
				// before use.
				if(!CustomModelParameters.ContainsKey(Parent.GlobalModel.Name))
					CustomModelParameters[Parent.GlobalModel.Name] = new Dictionary<Parameter, Parameter>();

				return CustomModelParameters[Parent.GlobalModel.Name];
			}
		}

		/**
		 * @brief Custom parameters for each different model
		 */
		public Dictionary<string, Dictionary<Parameter, Parameter>> CustomModelParameters { get; set; }

		/**
		 * @brief Rotation of an instantiated unit
		 */
		public int Rotates
		{
			get
			{
				return _rotates;
			}
			set
			{
				// Wraps any int into 0..3 so each step is a quarter turn; C# % keeps the sign, so
				// -1 % 4 is -1 and adding 4 gives 3, and 5 becomes 1.
				_rotates = value % 4;
				if(_rotates < 0)
					_rotates += 4;
			}
		}

		/**
		 * @brief User defined additional angles in degrees
		 */
		public float SpecAngles { get; set; }


		/**
		 * @brief Horizontal Mirror
		 */
		public bool HorizontalMirror { get; set; }
		/**
		 * @brief Vertical mirror
		 */
		public bool VerticalMirror { get; set; }

		/**
		 * Initial proc unit (in case of loading from file)
		 */
		public ProcUnit Owner { get; set; }

		/**
		 * @brief list of input data
		 */
		public List<InputDataTable> InputData { get; private set; }

		/**
		 * @brief List of same units
		 */
		public Dictionary<ProcUnit, ProcUnit> SameUnit
		{
			get
			{
				return _sameunit;
			}
			set
			{
				_sameunit = value;
			}
		}

		/**
		 * @brief Port for displaying in grid and chart
		 */
		public Connector DisplayPort { get; set; }

		/**
		 * @brief Port for sankey
		 */
		public Connector SankeyPort { get; set; }

		/**
		 * @brief Code collection with expanded process unit codes
		 */
		public CodeCollection Code { get; set; }

		/**
		 * @brief Cache ID for parameter expander for faster computations
		 */
		public GroupedList<ProcessCodeReader.SumoCode> ParameterExpanderCacheID { get; set; }

		/**
		 * @brief Cache ID for code expander for faster computations
		 */
		public GroupedList<ProcessCodeReader.SumoCode> CodeExpanderCacheID { get; set; }
		/**
		 * @brief Code expander cache hit
		 */
		public int CodeExpanderCacheHit { get; set; }
		/**
		 * @brief Parameter expander cache hit
		 */
		public int ParameterExpanderCacheHit { get; set; }
		/**
		 * @brief Process unit is not working and thus there is no code gen
		 */
		public bool NotWorking { get; set; }
		/**
		 * @brief Shared data potentially divided with other PUs
		 */
		public SharedPUData Shared { get; set; }
        /**
		 * @brief Rule_SankeyRole decides whether the connector is directed out of the unit in sankey diagram
		 */
		public bool Rule_SankeyRole { get; set; }
		#endregion

		/**
		 * @brief Image of the proc unit
		 * The image is not chosen simply by priority order.
		 * The PU uses image that is enabled into the list of PUImageEntries and has heighest priority
		 * E.g. Comp.heat exchangers can have many different images depending on the # of shell and tube passes
		 * @return cached image (use carefully)
		 */
		public Image GetCurrentImage()
		{
			// The first entry whose condition holds for this unit wins, so list order decides;
			// null means no entry matched.
			foreach(PUImageEntry unit in Shared.Images)
			{
				if(unit.Condition.GetValue(this))
					return unit.Image;
			}
			return null;
		}

		/**
		 * @brief Returns standard image of icon (i.e. the darkest image)
		 *
		 */
		public Image GetStandardImage()
		{
			if(Shared.Images.Count > 0)
				return Shared.Images[Shared.Images.Count - 1].Image;
			else
				return null;
		}

		public ProcUnitAttributes GetAllAttributes()
		{
			ProcUnitAttributes currentattributes = Attributes.Clone();
			currentattributes = currentattributes.Merge(ModelBased.Instance.Attributes);
			currentattributes = currentattributes.Merge(ModelBased.Model.Attributes);
			if(ModelBased.TypeVariation != null)
				currentattributes = currentattributes.Merge(ModelBased.TypeVariation.Attributes);
			currentattributes = currentattributes.Merge(ModelBased.ModelGroup.Attributes);
			currentattributes = currentattributes.Merge(Shared.CompAttributes);
			currentattributes = currentattributes.Merge(Shared.BaseAttributes);
			return currentattributes;
		}


		/**
		 * Gets full unit name including parents
		 * Example: DistColumn..DistColTray15..AWater
		 *
		 */
		public string GetFullName()
		{
			// Names are joined with ".." up the owner chain, so a unit owned by A owned by B gives
			// "B..A..name".
			if(this.Owner != null)
				return Owner.GetFullName() + ".." + CalculatedSumoName;
			return CalculatedSumoName;
		}

		/**
		 * Paints the unit to the working table
		 *
		 */
		public void Paint(Graphics gr, float zoom, bool showname)
		{
			foreach(Connector conn in _connectors)
			{
				// Connector width is rebuilt as the sum of its attached pipe widths at this zoom,
				// so it is reset to zero first.
				conn.Width = 0;
				foreach(Pipe pipe in conn.Pipes)
					conn.Width += pipe.PipeStyle.Width * zoom;
			}
			// Ports are computed in unzoomed units, before drawing, so connection circles and
			// pipes use positions for this frame.
			CalculateConnectionPorts(_pos.X, _pos.Y, _size.Width, _size.Height, _rotates);

			PaintRec(gr, _pos.X * zoom, _pos.Y * zoom, _size.Width * zoom, _size.Height * zoom, _rotates, showname, false, zoom);
		}

		/**
		 * @brief Determines if horizontal and vertical alignment is swapped
		 * @return true/false
		 *
		 */
		public bool HorizontalVerticalSwapped(int rotates = -999)
		{
			// -999 means "use this unit's own rotation"; any other value is tested as given, which
			// lets drawing code ask about a rotation other than the stored one.
			if(rotates == -999)
				return (_rotates % 2) == 1;
			else
				return (rotates % 2) == 1;
		}

		/**
		 * Mirrors the unit
		 *
		 */
		public void Mirror(bool vertical)
		{
			// On a unit lying on its side the screen vertical axis is the unit's own horizontal
			// axis, so the request flips to the other mirror flag when rotation is odd.
			vertical ^= HorizontalVerticalSwapped();
			if(vertical)
				VerticalMirror = !VerticalMirror;
			else
				HorizontalMirror = !HorizontalMirror;
		}

		/**
		 * Recursive drawing function that draws the given proc unit on the specified location
		 *
		 * @param gr
		 * @param cx - x coordinate of unit center
		 * @param cy - y coordinate of unit center
		 * @param width - width of unit [px]
		 * @param height - height of unit [px]
		 * @param rotates - rotation
		 * @param showname
		 * @param zoom
		 */
		public void PaintRec(Graphics gr, float cx, float cy, float width, float height, int rotates, bool showname, bool nomirror, float zoom)
		{
			// Everything up to Restore draws in the unit's own rotated and mirrored frame,
			// centered on the origin.
			GraphicsState Aha = gr.Save();

			gr.TranslateTransform(cx, cy);
			// Quarter turns come first, then the free extra angle, then mirroring, so mirroring
			// always acts along the unit's own axes.
			gr.RotateTransform(90.0f * rotates);

			gr.RotateTransform(SpecAngles);
			if(!nomirror && HorizontalMirror)
				gr.ScaleTransform(-1.0f, 1.0f);
			if(!nomirror && VerticalMirror)
				gr.ScaleTransform(1.0f, -1.0f);

			Image im = GetCurrentImage();

			if(im == null)
			{
				gr.DrawRectangle(_pn, -width / 2.0f, -height / 2.0f, width, height);
				// Draw class name
				PointF loc = new PointF();
				loc = new PointF(-width / 2 + 0, 20 - height / 2);
				gr.DrawString(Shared.CompName, SystemFonts.DefaultFont,
					new SolidBrush(Color.Black), loc);
			}
			else
			{
				// Bitmaps are cached under the unit name, scaled to the current pixel size.
				gr.DrawImage(ImageCache.GetBitmap("PU: " + Name, im, (int)width, (int)height), -width / 2.0f, -height / 2.0f, width, height);
			}
			if(NotWorking)
			{
				// Pen width follows the zoom so the red cross keeps the same look at any scale.
				_pn_notworking.Width = zoom * 3;
				gr.DrawLine(_pn_notworking, -width / 2.0f, -height / 2.0f, width / 2.0f, height / 2.0f);
				gr.DrawLine(_pn_notworking, -width / 2.0f, height / 2.0f, width / 2.0f, -height / 2.0f);
			}
			// Mark size in pixels; at zoom 1 this is 21.
			int dim = (int)(zoom * 20) + 1;
			// Status marks and the name are drawn after the restore, in unrotated table space, so
			// they stay upright below the unit.
			gr.Restore(Aha);
			// Slot index for status marks; each shown mark moves the next one right by one mark
			// size.
			int exindx = 0;
			if(ShowManualMark)
			{
				gr.DrawImage(ImageCache.GetBitmap("ManualMark", ImageCache.ManualMark, dim, dim), cx - Width / 2.0f * zoom + exindx * dim, cy + Height / 2.0f * zoom, dim, dim);
				exindx++;
			}
			if(InputData.Count > 0)
			{
				// The dynamic mark is shown enabled if at least one table is enabled, and disabled
				// if all are.
				bool anyenabled = false;
				foreach(InputDataTable indata in this.InputData)
				{
					if(indata.Enabled)
					{
						anyenabled = true;
						break;
					}
				}

				gr.DrawImage(ImageCache.GetBitmap("DynamicMark", anyenabled ? ImageCache.DynamicInputMark : ImageCache.DynamicInputMark_disabled, dim, dim), cx - Width / 2.0f * zoom + exindx * dim, cy + Height / 2.0f * zoom, dim, dim);
				exindx++;
			}
			if(CustomParameters.Count > 0)
			{
				gr.DrawImage(ImageCache.GetBitmap("LocalMark", ImageCache.LocalModelMark, dim, dim), cx - Width / 2.0f * zoom + exindx * dim, cy + Height / 2.0f * zoom, dim, dim);
				exindx++;
			}

			if(showname)
				PaintName(gr, cx, cy, width, height, rotates);


			bool scaletext = INIManager.Instance.GetBoolean("ScaleText");

			if(_parent != null && SumoSettings.WorkingTableSettings.ShowConnCircles)
				foreach(Connector con in _connectors)
				{
					// With text scaling on, port circles are drawn at unzoomed coordinates.
					if(scaletext)
						gr.DrawEllipse(_pn, con.AbsPos.X - Shared.ConnectorRadius, con.AbsPos.Y - Shared.ConnectorRadius, 2 * Shared.ConnectorRadius, 2 * Shared.ConnectorRadius);
					else
						gr.DrawEllipse(_pn, (con.AbsPos.X - Shared.ConnectorRadius) * zoom, (con.AbsPos.Y - Shared.ConnectorRadius) * zoom, 2 * Shared.ConnectorRadius * zoom, 2 * Shared.ConnectorRadius * zoom);
				}
		}

		/**
		 * [PRIVATE] Prepares connection ports for drawing and connecting lines (if mirrored; rotated; etc.)
		 *
		 * @param cx
		 * @param cy
		 * @param width
		 * @param height
		 * @param rotates
		 */
		private void CalculateConnectionPorts(float cx, float cy, float width, float height, int rotates)
		{
			// GUIPos is in percent of the unit's size, 0..100 on each axis, and is mapped to
			// absolute positions for the current rotation and mirroring.
			PointF abspos = new PointF();
			float topleftx = cx - width / 2;
			float toplefty = cy - height / 2;

			if(HorizontalVerticalSwapped(rotates))
			{
				topleftx = cx - height / 2;
				toplefty = cy - width / 2;
			}

			// Mirroring moves the origin to the far edge and negates the extent, so the percent
			// offsets then run backwards. With width 100, left 150 and GUIPos.X 20, the port lands
			// at 250 - 20 = 230 instead of 170.
			if(HorizontalMirror)
			{
				// Which screen axis takes the shift depends on whether the unit is lying on its
				// side.
				if(!HorizontalVerticalSwapped())
					topleftx += width;
				else
					toplefty += width;
				width = -width;
			}

			if(VerticalMirror)
			{
				if(!HorizontalVerticalSwapped())
					toplefty += height;
				else
					topleftx += height;
				height = -height;
			}

			foreach(Connector conn in _connectors)
			{
				switch(rotates)
				{
					// Each case rotates the percent offsets by the matching quarter turn. In case
					// 1, X comes from GUIPos.Y measured from the right and Y comes from GUIPos.X.
					case 3:
						abspos.X = topleftx + height * conn.GUIPos.Y / 100;
						abspos.Y = toplefty + width - width * conn.GUIPos.X / 100;
						break;
					case 2:
						abspos.X = topleftx + width - width * conn.GUIPos.X / 100;
						abspos.Y = toplefty + height - height * conn.GUIPos.Y / 100;
						break;
					case 1:
						abspos.X = topleftx + height - height * conn.GUIPos.Y / 100;
						abspos.Y = toplefty + width * conn.GUIPos.X / 100;
						break;
					case 0:
						abspos.X = topleftx + width * conn.GUIPos.X / 100;
						abspos.Y = toplefty + height * conn.GUIPos.Y / 100;
						break;
				}
				conn.AbsPos = abspos;
			}

		}

		/**
		 * Recursive drawing function that draws unit name
		 *
		 * @param gr
		 * @param cx
		 * @param cy
		 * @param width
		 * @param height
		 * @param rotates
		 */
		public void PaintName(Graphics gr, float cx, float cy, float width, float height, int rotates)
		{
			// Name placement uses the rotated bounding box so the text sits just above the unit as
			// seen on screen.
			float topleftx = cx - width / 2;
			float toplefty = cy - height / 2;

			if(HorizontalVerticalSwapped(rotates))
			{
				topleftx = cx - height / 2;
				toplefty = cy - width / 2;
			}

			// The text is raised by one default font height so it sits above the top edge.
			float h = Constants.DPI.DefaultFontHeight;
			//place right above the unit
			if(Label.Visible)
				gr.DrawString(Label.Text, SystemFonts.DefaultFont, new SolidBrush(Color.Black), topleftx, toplefty - h);
			else
				gr.DrawString(_name, SystemFonts.DefaultFont, new SolidBrush(SumoSettings.GUISettings.SumoNameColor), topleftx, toplefty - h);
		}

		/**
		 * Returns copy of this unit in a specified WorkingTable
		 *
		 * @param newparent
		 * @return
		 */
		public ProcUnit Clone(WorkingTable newparent)
		{
			ProcUnit result = new ProcUnit();
			// Parent is set first; the clone starts with Rotates 0, so Width and Height below go
			// straight to the stored size fields.
			result.Parent = newparent;

			result.AutoChosenPU = AutoChosenPU;
			// The model-based part is copied for each clone, while Shared below is the same object
			// for both units.
			result.ModelBased = ModelBased.Clone();

			if(newparent != null)
				result.Identifier = newparent.NextPID;

			foreach(Connector c in _connectors)
			{
				// Connectors are rebuilt for the new owner, and they must exist before the display
				// and sankey ports are looked up by name.
				result.Connectors.Add(new Connector(result, c.OriginalName, c.AType, c.CType, c.GUIPos));

			}

			result.Width = _size.Width;
			result.Height = _size.Height;
			result.Name = _name;

			if(this.DisplayPort != null)
				result.DisplayPort = result.GetConnector(this.DisplayPort.OriginalName);

			if(this.SankeyPort != null)
				result.SankeyPort = result.GetConnector(this.SankeyPort.OriginalName);

			// Left and Top are read from this unit and written through the clone's current visible
			// size.
			result.Left = Left;
			result.Top = Top;
			result.Rule_SankeyRole = Rule_SankeyRole;
			result.Rotates = _rotates;
			result.HorizontalMirror = HorizontalMirror;
			result.VerticalMirror = VerticalMirror;
			result.ShowName = ShowName;

			if(_parameters != null)
				foreach(IParameterTable pt in _stateVariables)
					result._stateVariables.Add(pt.Clone());
			result.Attributes = Attributes.Clone();

			// The clone gets an empty parameter collection with the same name and language prefix.
			result.Parameters = new ParameterCollection(Parameters.Name, Parameters.LanguagePrefix);

			result.NotWorking = NotWorking;
			result.Shared = Shared;
			return result;
		}

		/**
		 * @brief Name of PU or class
		 *
		 */
		public override string ToString()
		{
			// Unnamed units fall back to the component name.
			if(!string.IsNullOrEmpty(this._name))
				return this._name;
			else
				return Shared.CompName;
		}

		/**
		 * @brief Gets connector by original connector name
		 * NULL if not found
		 */
		public Connector GetConnector(string name)
		{
			foreach(Connector conn in _connectors)
			{
				// Lookup uses the original connector name, and the first match is returned.
				if(conn.OriginalName == name)
					return conn;
			}
			return null;
		}

		/**
		 * Xml saving
		 *
		 */
		public void ObjectXML(IStringBuilder sbuilder, string tab, string datapath)
		{
			sbuilder.Append(tab);
			ProjectXmlHelper.StartXmlTag(sbuilder, "procunit");
			{
				ProjectXmlHelper.AddXmlParam(sbuilder, "id", Identifier.ToString());
				ProjectXmlHelper.AddXmlParam(sbuilder, "md5check", Shared.MD5Check);
				ProjectXmlHelper.AddXmlParam(sbuilder, "name", _name);
				ProjectXmlHelper.AddXmlParam(sbuilder, "label", Label.Text);
				ProjectXmlHelper.AddXmlParam(sbuilder, "labelvisible", Label.Visible.ToString());
				ProjectXmlHelper.AddXmlParam(sbuilder, "class", Shared.CompName);
				ProjectXmlHelper.AddXmlParam(sbuilder, "centerx", SumoConverter.ToString(_pos.X));
				ProjectXmlHelper.AddXmlParam(sbuilder, "centery", SumoConverter.ToString(_pos.Y));
				ProjectXmlHelper.AddXmlParam(sbuilder, "rotates", _rotates.ToString());
				ProjectXmlHelper.AddXmlParam(sbuilder, "horizontalmirror", HorizontalMirror.ToString());
				ProjectXmlHelper.AddXmlParam(sbuilder, "verticalmirror", VerticalMirror.ToString());
				ProjectXmlHelper.AddXmlParam(sbuilder, "showname", ShowName.ToString());
				ProjectXmlHelper.AddXmlParam(sbuilder, "autochosen", AutoChosenPU.ToString());
			}
			sbuilder.Append(">\n");

			// Only custom parameters for the current global model are written.
			foreach(var pair in CustomParameters)
			{
				ProjectXmlHelper.StartXmlTag(sbuilder, "custommodelparameter");
				ProjectXmlHelper.AddXmlParam(sbuilder, "key", pair.Key.SumoSymbol);
				ProjectXmlHelper.AddXmlParam(sbuilder, "value", pair.Value.Value);
				ProjectXmlHelper.AddXmlParam(sbuilder, "comment", pair.Value.Comment);
				sbuilder.Append("/>\n");
			}

			foreach(var pair in Attributes.PULevelAttributes)
			{
				sbuilder.Append(tab + "  ");
				ProjectXmlHelper.StartXmlTag(sbuilder, "attribute");
				ProjectXmlHelper.AddXmlParam(sbuilder, "key", pair.Key);
				ProjectXmlHelper.AddXmlParam(sbuilder, "value", pair.Value.Value.ToString());
				sbuilder.Append("/>\n");
			}

			Parameters.ObjectXml(sbuilder, tab + "  ");

			ModelBased.ObjectXML(sbuilder, tab + "  ");

			foreach(InputDataTable idt in InputData)
			{
				string fileidt = string.Empty;
				{
					// Each input table is written to its own file named from the full unit name
					// and table name; the XML keeps only the path.
					fileidt = System.IO.Path.Combine(datapath, "save_" + GetFullName() + "_" + idt.Name);
					idt.WriteSaveTSV(fileidt);
				}
				sbuilder.Append(tab + "  ");
				ProjectXmlHelper.StartXmlTag(sbuilder, "inputdata");
				ProjectXmlHelper.AddXmlParam(sbuilder, "name", idt.Name);
				ProjectXmlHelper.AddXmlParam(sbuilder, "data", fileidt);
				ProjectXmlHelper.AddXmlParam(sbuilder, "filename", idt.Filename);
				ProjectXmlHelper.AddXmlParam(sbuilder, "interpolation", ((int)idt.Interpolation).ToString());
				ProjectXmlHelper.AddXmlParam(sbuilder, "cyclestartms", idt.CycleStartMs.ToString());
				ProjectXmlHelper.AddXmlParam(sbuilder, "cycletimems", idt.CycleTimeMs.ToString());
				ProjectXmlHelper.AddXmlParam(sbuilder, "cycle", idt.Cycle.ToString());
				ProjectXmlHelper.AddXmlParam(sbuilder, "enabled", idt.Enabled.ToString());
				sbuilder.Append("/>\n");
			}
			sbuilder.Append(tab);
			ProjectXmlHelper.CloseXmlTag(sbuilder, "procunit");
		}

		/**
		 * Xml loading
		 *
		 * @param node
		 * @return
		 */
		public bool FromXML(XmlNode node)
		{
			// Set to false when an attribute is unknown; the remaining data is still loaded.
			bool returnok = true;
			try
			{
				Name = node.Attributes["name"].Value;

				bool optionsok = false;

				string loadedmd5 = ProjectXmlHelper.ReadParamString(node, "md5check", "");
				// A stored checksum that differs from the current component marks the whole table
				// load as incompatible and logs it as information only.
				if(Shared.MD5Check != loadedmd5)
				{
					_parent.IncompatibleLoad = true;
					_parent.Project.ErrorManager.AddError(BasicErrorTypes.Info,
						LanguageSupport.Instance().Translate("@PROJECTISSUES_PROCESSUNIT_CHANGED", new string[] { Shared.CompName + " - " + _name }), LanguageSupport.Instance().Translate("@PROJECTISSUES_PROCESSUNIT_CHANGED_SUGGESTION", new string[] { }), 100);
				}

				if(node.Attributes["left"] != null)
				{
					Left = (float)ProjectXmlHelper.ReadParamDouble(node, "left", 0);
					Top = (float)ProjectXmlHelper.ReadParamDouble(node, "top", 0);
				}
				// When both forms exist, the center read second wins over left/top.
				if(node.Attributes["centerx"] != null)
				{
					_pos.X = (float)ProjectXmlHelper.ReadParamDouble(node, "centerx", 0);
					_pos.Y = (float)ProjectXmlHelper.ReadParamDouble(node, "centery", 0);
				}
				_rotates = ProjectXmlHelper.ReadParamInt(node, "rotates", 0);
				HorizontalMirror = ProjectXmlHelper.ReadParamBool(node, "horizontalmirror", false);
				VerticalMirror = ProjectXmlHelper.ReadParamBool(node, "verticalmirror", false);
				ShowName = ProjectXmlHelper.ReadParamBool(node, "showname", true);

				string prelabel = ProjectXmlHelper.ReadParamString(node, "label", "");

				// The label is renamed if the table already uses it, and a warning records the
				// change.
				Label.Text = this.Parent.FirstAllowedLabel(prelabel, this);
				if(Label.Text != prelabel)
				{
					_parent.Project.ErrorManager.AddError(BasicErrorTypes.Warning,
						LanguageSupport.Instance().Translate("@PROJECTISSUE_NAMEUSEDRENAMED", new String[] { prelabel, Label.Text }), LanguageSupport.Instance().Translate("@PROJECTISSUE_NAMEUSEDRENAMED_SUGGESTION", new string[] { }), 5);

				}

				// Label visibility comes from current settings; the saved labelvisible value is
				// not read.
				Label.Visible = SumoSettings.WorkingTableSettings.UnitLabelVisible;

				AutoChosenPU = ProjectXmlHelper.ReadParamBool(node, "autochosen", false);

				foreach(XmlNode item in node.ChildNodes)
					switch(item.Name)
					{
						case "attribute":
							string key = ProjectXmlHelper.ReadParamString(item, "key", "");
							if(this.Attributes.PULevelAttributes.ContainsKey(key))
								this.Attributes.PULevelAttributes[key].Value = ProjectXmlHelper.ReadParamBool(item, "value", false);
							else
								returnok = false; //some attributes are missing, but we fill data anyway
							break;
						case "parametertable":
							// Parameters are brought up to the current unit definition before
							// saved values are applied on top.
							_parent.Project.Environment.UnitExpander.UpdateUnitParameters(Parent, this);
							_parameters.UpdateParametersFromXMLNode(item, _parent.Project.ErrorManager, VisibleName, false);
							break;
						case "parameterset":
							_parent.Project.Environment.UnitExpander.UpdateUnitParameters(Parent, this);
							_parameters.UpdateParametersFromXMLNode(item, _parent.Project.ErrorManager, VisibleName, true);
							break;
						case "options":
							optionsok = ModelBased.FromXML(item);

							if(!optionsok)
							{
								_parent.Project.ErrorManager.AddError(BasicErrorTypes.Warning,
									LanguageSupport.Instance().Translate("@PROJECTISSUES_PROCESSUNIT_OPTIONS", new string[] { VisibleName }), LanguageSupport.Instance().Translate("@PROJECTISSUES_PROCESSUNIT_OPTIONS_SUGGESTION", new string[] { }), 5);
							}

							break;
						case "custommodelparameter":
							// The global model parameters must be loaded before symbols can be
							// resolved.
							ModelPalette.Instance().EnsureLoad(this.Parent.GlobalModel);
							var pname = ProjectXmlHelper.ReadParamString(item, "key", "");
							var pvalue = ProjectXmlHelper.ReadParamString(item, "value", "");
							if(Parent.GlobalModel.Parameters.ParameterBySumoSymbol.ContainsKey(pname))
							{
								Parameter p = Parent.GlobalModel.Parameters.ParameterBySumoSymbol[pname];
								// Each custom value is held on a clone so the model's shared
								// parameter keeps its own value.
								CustomParameters[p] = p.Clone();
								CustomParameters[p].Value = pvalue;
								CustomParameters[p].Comment = (ProjectXmlHelper.ReadParamString(item, "comment", p.Comment));
							}
							else
							{
								_parent.Project.ErrorManager.AddError(BasicErrorTypes.Warning,
									LanguageSupport.Instance().Translate("@PROJECTISSUE_CUSTOMPARAMETER_SUMOSYMBOLMISSING", new string[] { pname, VisibleName, pvalue }), LanguageSupport.Instance().Translate("@PROJECTISSUE_CUSTOMPARAMETER_SUMOSYMBOLMISSING_SUGGESTION", new string[] { }), 5);
							}
							break;
						case "modelparameter":
							ModelPalette.Instance().EnsureLoad(this.Parent.GlobalModel);
							foreach(XmlNode ch in item.ChildNodes)
							{
								foreach(XmlNode child in ch.ChildNodes)
								{
									var name = ProjectXmlHelper.ReadParamString(child, "key", "");
									var value = ProjectXmlHelper.ReadParamString(child, "value", "");
									if(Parent.GlobalModel.Parameters.ParameterBySumoSymbol.ContainsKey(name))
									{
										Parameter p = Parent.GlobalModel.Parameters.ParameterBySumoSymbol[name];
										CustomParameters[p] = p.Clone();
										CustomParameters[p].Value = value;
										CustomParameters[p].Comment = (ProjectXmlHelper.ReadParamString(child, "comment", p.Comment));
									}
									else
									{
										_parent.Project.ErrorManager.AddError(BasicErrorTypes.Warning,
											LanguageSupport.Instance().Translate("@PROJECTISSUE_CUSTOMPARAMETER_SUMOSYMBOLMISSING", new string[] { name, VisibleName }), LanguageSupport.Instance().Translate("@PROJECTISSUE_CUSTOMPARAMETER_SUMOSYMBOLMISSING_SUGGESTION", new string[] { }), 5);
									}
								}
							}
							// Inherit-flagged attributes are refreshed after custom parameters
							// change.
							RefreshModelAttributes();
							break;
						case "inputdata":
							InputDataTable x = new InputDataTable(_parent.Project);
							// A failed input table is reported and skipped, so the unit itself
							// still loads.
							try
							{
								x.Name = item.Attributes["name"].Value;
								x.Owner = this;
								x.Interpolation = (InterpolationType)ProjectXmlHelper.ReadParamInt(item, "interpolation", 0);
								x.Cycle = ProjectXmlHelper.ReadParamBool(item, "cycle", false);
								x.CycleStartMs = ProjectXmlHelper.ReadParamLong(item, "cyclestartms", 0);
								x.CycleTimeMs = ProjectXmlHelper.ReadParamLong(item, "cycletimems", 0);
								x.Enabled = ProjectXmlHelper.ReadParamBool(item, "enabled", true);
								try
								{
									// Only the file name is kept and joined to the project data
									// path, so saved folders are ignored.
									x.SaveFilename = Path.Combine(_parent.Project.ProjectDataPath, Path.GetFileName(ProjectXmlHelper.ReadParamString(item, "data", "")));
									x.Filename = Path.Combine(_parent.Project.ProjectDataPath, Path.GetFileName(ProjectXmlHelper.ReadParamString(item, "filename", "")));

								}
								catch(ArgumentException ex)
								{
									SumoLogger.LogException(ex);
								}
								string inpdata;
								using(var reader = new StreamReader(x.SaveFilename))
									inpdata = reader.ReadToEnd();
								if(!x.PastedData(inpdata, true, this))
								{
									throw new Exception("failed to parse data");
								}
								InputData.Add(x);
							}
							catch(Exception)
							{
								_parent.Project.ErrorManager.AddError(BasicErrorTypes.Error,
									LanguageSupport.Instance().Translate("@PROJECTISSUE_DYNAMICDATALOADFAILURE", new string[] { _name }), LanguageSupport.Instance().Translate("@PROJECTISSUE_DYNAMICDATALOADFAILURE_SUGGESTION", new string[] { }), 5);
							}
							break;

					}

				// Array values are built only after all parameters have been read.
				foreach(Parameter param in Parameters.ParameterBySymbol.Values)
				{
					if(param.Rule_Array.Count > 0)
						param.CreateArrayValues(true);

				}

				foreach(KeyValuePair<Parameter, Parameter> param in CustomParameters)
				{
					if(param.Value.Rule_Array.Count > 0)
						param.Value.CreateArrayValues(true);
				}

				// A unit that is not working is always treated as auto-chosen for the check below.
				if(NotWorking)
					AutoChosenPU = true;

				if(optionsok && AutoChosenPU)
				{
					Dictionary<string, Attribute<string>> attr;
					var pu = ModelBased.ChoosePrototype(this._parent, out attr);
					string chosencasi = pu.Shared.CompName;

					// If the options would now choose a different component, the unit is kept as
					// it is and marked as manually chosen.
					if(Shared.CompName != chosencasi && !NotWorking)
					{
						AutoChosenPU = false;

						_parent.Project.ErrorManager.AddError(BasicErrorTypes.Warning,
							LanguageSupport.Instance().Translate("@PROJECTISSUES_PROCESSUNIT_OPTIONS_OTHERCHOICE", new string[] { VisibleName }), LanguageSupport.Instance().Translate("@PROJECTISSUES_PROCESSUNIT_OPTIONS_OTHERCHOICE_SUGGESTION", new string[] { }), 5);

					}
				}
				else
				{
					AutoChosenPU = false;
				}

				return returnok;
			}
			catch(Exception exc)
			{//in this case, we don't know what we got and we don't add the pu to working table
				SumoLogger.LogException(exc);
				return false;
			}
		}

		public void RefreshModelAttributes()
		{
			// Inherit-flagged attributes are true only when there are no custom parameters for the
			// current model.
			bool pu_inherit = (CustomParameters.Count == 0);
			foreach(var pair in Attributes.PULevelAttributes.Values)
			{
				if(pair.Rule_Inherit)
					pair.Value = pu_inherit;
			}
		}

		public int CompareTo(object obj)
		{
			// The comparison is reversed so sorting puts higher priority first.
			return (-this.Priority.CompareTo((obj as ProcUnit).Priority));
		}

		public bool ShowManualMark
		{
			get
			{
				//& if not just one option available
				return !AutoChosenPU && Shared.MultiPU.ProcessUnits.Count > 1;
			}
		}
	}
}
