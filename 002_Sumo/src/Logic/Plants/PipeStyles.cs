/*
 * Draws pipes as polylines on a System.Drawing Graphics surface, in several visual styles. A
 * caller starts a pass with DrawPipeStart, which clears the buffered segments and records the
 * zoom. It then feeds segments through DrawPipeAdd, which stores them already scaled, and ends
 * with DrawPipeFinish, which strokes them with the style's own pen. DrawPipeID redraws the same
 * buffered segments in a color derived from the pipe's identifier. RedPipeStyle wraps another
 * style and forwards the start, add, finish and grab-point calls to it, so both styles buffer the
 * same segments.
 */
using System.Drawing;
using Sumo.Support.DataManipulation;
using Sumo.Support.Conversion;
using Sumo.Engine.Interfaces;
using Sumo.Logic;
using System;

namespace Sumo.Logic.Plants
{
    /// <summary>
    /// Base for the pipe styles. Each instance keeps one pen whose width, caps and color the
    /// drawing methods overwrite on every call, so any pen setting a caller needs must be set again
    /// before each draw.
    /// </summary>
    internal abstract class PipeStyle
    {
        protected Pen _pn = new Pen(Color.Black);

        /// <summary>
        /// Set by DrawPipeStart and used by DrawPipeAdd and the grab-point drawing, so it must be
        /// set before segments are added.
        /// </summary>
        protected float _zoom = 1;
        /// <summary>
        /// Segments are stored already multiplied by the zoom, so the drawing methods pass them
        /// straight to DrawLine without scaling them again.
        /// </summary>
        protected System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<PointF, PointF>> _pipelines = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<PointF, PointF>>();
        /// <summary>
        /// Static, so every instance of every style shares this one brush; each DrawGrabPoint sets
        /// its color right before filling.
        /// </summary>
        protected static SolidBrush _br = new SolidBrush(Color.Black);

        public float Width { get; set; }
        public string Name { get; set; }
        public Color DefaultColor { get; set; }

        public PipeStyle(string name)
        {
            Name = name;
            DefaultColor = Color.Blue;
        }
      

        /// <summary>
        /// Clearing here keeps segments from the previous pipe from being drawn again with the next
        /// one.
        /// </summary>
        public virtual void DrawPipeStart(float zoom)
        {
            _pipelines.Clear();

            _zoom = zoom;
        }

        public virtual void DrawPipeAdd(Vector2D p1, Vector2D p2)
        {
            _pipelines.Add(new System.Collections.Generic.KeyValuePair<PointF, PointF>(p1 * _zoom, p2 * _zoom));
        }

        public virtual void DrawAllowedNow()
        {

        }
        
        public abstract void DrawPipeFinish(Graphics gr, Pipe pipe);

        /// <summary>
        /// Width uses the zoomlevel argument rather than the stored zoom. For example, zoomlevel 2,
        /// Width 5 and pipemulti 1.5 give 15. Only the pen color is restored afterwards; the width
        /// and caps keep the values set here.
        /// </summary>
        public virtual void DrawPipeID(Graphics gr, float zoomlevel, Pipe pipe, float pipemulti)
        {
            var color = _pn.Color;
            _pn.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            _pn.Width = zoomlevel * Width * pipemulti;
            _pn.Color = DConv.ColorFromID(pipe.Identifier);
            var i = 0;
            foreach (var p in _pipelines)
            {                
                // Only the first buffered segment ends in an arrow, so segment order decides where
                // the arrow appears.
                _pn.EndCap = i == 0 ? System.Drawing.Drawing2D.LineCap.ArrowAnchor : System.Drawing.Drawing2D.LineCap.Round;
                gr.DrawLine(_pn, p.Key, p.Value);
                ++i;
            }
            _pn.Color = color;
        }

        public abstract void DrawGrabPoint(Graphics gr, PointF p, float multi);
    }

    /// <summary>
    /// Pen color follows incoming numeric values through the palette. DrawPipeFinish never sets the
    /// color, so the last value received stays in effect for every later draw until Empty resets
    /// it.
    /// </summary>
    internal class LiquidPipeStyle : PipeStyle, IVariablesListener
    {
        public LiquidPipeStyle(string name) : base(name)
        {
            Width = 5;
            DefaultColor = PipeColorPalette.DefaultColor;
            _pn.Color = PipeColorPalette.DefaultColor;
        }
       
        public override void DrawPipeFinish(Graphics gr, Pipe pipe)
        {
            _pn.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            // With zoom 1.5 and Width 5 the stroke is 7.5 wide.
            _pn.Width = _zoom * Width;
            var i = 0;
            foreach (var p in _pipelines)
            {
                _pn.EndCap = i == 0 ? System.Drawing.Drawing2D.LineCap.ArrowAnchor : System.Drawing.Drawing2D.LineCap.Round;
                gr.DrawLine(_pn, p.Key, p.Value);
                ++i;
            }
        }

        public override void DrawGrabPoint(Graphics gr, PointF p, float multi)
        {
            _br.Color = Color.White;

            // The point arrives unscaled, unlike the buffered segments, so it is multiplied by the
            // zoom here. The ellipse is centered on the scaled point with diameter
            // multi*_zoom*Width. For example, p (10,20), zoom 2, multi 1 and Width 5 give a
            // diameter of 10 and a bounding box starting at (15,35).
            gr.FillEllipse(_br, p.X * _zoom - multi * _zoom * Width / 2, p.Y * _zoom - multi * _zoom * Width / 2, multi * _zoom * Width, multi * _zoom * Width);
        }


        public void LoadSystemStateValue(double value)
        {
            _pn.Color = PipeColorPalette.GetColorFromXTSS(value);
        }

        public void SetVariable(double time, double value)
        {
            _pn.Color = PipeColorPalette.GetColorFromXTSS(value);
        }

        /// <summary>
        /// String values leave the color unchanged.
        /// </summary>
        public void SetVariable(double time, string value)
        {

        }

        public void Empty()
        {
            _pn.Color = DefaultColor;
        }

        public bool GetAlways()
        {
            return false;
        }
    }

    internal class GasPipeStyle : PipeStyle
    {
        public GasPipeStyle(string name) : base(name)
        {
            Width = 5;
        }
        /// <summary>
        /// Draws two passes: black at full width, then white narrowed by 2*_zoom. This leaves a
        /// black rim of _zoom on each side; with zoom 1 and Width 5 the black stroke is 5 wide and
        /// the white one 3.
        /// </summary>
        public override void DrawPipeFinish(Graphics gr, Pipe pipe)
        {
            _pn.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            _pn.Width = _zoom * Width;
            _pn.Color = Color.Black;
            int i = 0;
            foreach (var p in _pipelines)
            {
                var p2 = p.Value;
                if (i == 0)
                {
                    _pn.EndCap = System.Drawing.Drawing2D.LineCap.ArrowAnchor;
                    // Stretches the first segment by 2 * _zoom along its direction so the black
                    // arrow head extends past the white one drawn later and shows as an outline. A
                    // zero-length first segment is left unstretched.
                    var p3 = new PointF(p2.X - p.Key.X, p2.Y - p.Key.Y);
                    var lent = (float)Math.Sqrt(p3.X * p3.X + p3.Y * p3.Y);
                    if (lent > 0)
                    {
                        // For a first segment from (0,0) to (10,0) at zoom 1, p3 becomes (10,0),
                        // lent becomes 10, p3 scales to (2,0), and the end moves to (12,0).
                        p3.X *= 2 * _zoom / lent;
                        p3.Y *= 2 * _zoom / lent;
                        p2.X += p3.X;
                        p2.Y += p3.Y;
                    }
                }
                else _pn.EndCap = System.Drawing.Drawing2D.LineCap.Round;

                gr.DrawLine(_pn, p.Key, p2);
                ++i;
            }
            _pn.EndCap = System.Drawing.Drawing2D.LineCap.Round;
            _pn.Width -= 2 * _zoom;
            _pn.Color = Color.White;
            i = 0;
            foreach (var p in _pipelines)
            {
                _pn.EndCap = i == 0 ? System.Drawing.Drawing2D.LineCap.ArrowAnchor : System.Drawing.Drawing2D.LineCap.Round;
                gr.DrawLine(_pn, p.Key, p.Value);
                ++i;
            }
        }

        public override void DrawGrabPoint(Graphics gr, PointF p, float multi)
        {
            _br.Color = Color.Black;

            gr.FillEllipse(_br, p.X * _zoom - multi * _zoom* Width / 2, p.Y * _zoom -multi* _zoom* Width / 2, multi * _zoom * Width, multi * _zoom * Width);

        }
    }

    /// <summary>
    /// Draws a single black pass, with the pen color forced to black on every call.
    /// </summary>
    internal class SolidPipeStyle : PipeStyle
    {
        public SolidPipeStyle(string name) : base(name)
        {
            Width = 5;
        }
        public override void DrawPipeFinish(Graphics gr, Pipe pipe)
        {
            _pn.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            _pn.Width = _zoom * Width;
            _pn.Color = Color.Black;
            int i = 0;
            foreach (var p in _pipelines)
            {
                _pn.EndCap = i == 0 ? System.Drawing.Drawing2D.LineCap.ArrowAnchor : System.Drawing.Drawing2D.LineCap.Round;
                gr.DrawLine(_pn, p.Key, p.Value);
                ++i;
            }
        }

        public override void DrawGrabPoint(Graphics gr, PointF p, float multi)
        {
            _br.Color = Color.White;

            gr.FillEllipse(_br, p.X * _zoom - multi * _zoom * Width / 2, p.Y * _zoom - multi * _zoom * Width / 2, multi * _zoom * Width, multi * _zoom * Width);
        }
    }


	internal class SankeyPipeStyle : PipeStyle
	{
        /// <summary>
        /// Together with _maxwidth, these set the stroke width as Value/MaxValue*_maxwidth before
        /// zoom.
        /// </summary>
        public float MaxValue { get; set; }
        public float Value { get; set; }

        public Color BorderColor { get; set; }

        public bool Selected { get; set; }

        /// <summary>
        /// Public and static, so changing it rescales every Sankey pipe at once.
        /// </summary>
        public static float _maxwidth = 20;

        public SankeyPipeStyle(string name) : base(name)
        {
            Width = 5;            
            _pn.Color = DefaultColor = Color.FromArgb(246, 230, 154);
            BorderColor = Color.FromArgb(222, 217, 139);
        }
       
        /// <summary>
        /// Draws a border pass and then a fill pass 2 units narrower. For example, zoom 1, Value
        /// 50, MaxValue 100 and _maxwidth 20 give a border of width 10 and a fill of width 8. A NaN
        /// or infinite Value draws at half _maxwidth with a red fill. Selected turns the fill red
        /// and the border dark red.
        /// </summary>
        public override void DrawPipeFinish(Graphics gr, Pipe pipe)
        {
            var oc = _pn.Color;
            var c = oc;
            _pn.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            if (Selected)
            {
                c = Color.Red;
            }
            if (float.IsNaN(Value) || float.IsInfinity(Value))
            {
                _pn.Width = _maxwidth * 0.5f * _zoom;
                c = Color.Red;
            }
            else _pn.Width = _zoom * Value * _maxwidth /MaxValue;
          
            
            _pn.EndCap = System.Drawing.Drawing2D.LineCap.Round;
            _pn.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            _pn.Color = Selected ? Color.DarkRed : BorderColor;
            foreach (var p in _pipelines)
            {
                gr.DrawLine(_pn, p.Key, p.Value);
            }
            // At width 2 or less, only the border is drawn, because the fill would have no width
            // left.
            if (_pn.Width > 2)
            {
                _pn.Color = c;
                // The 2 units are not multiplied by zoom, unlike the gas style's rim.
                _pn.Width -= 2;
                foreach (var p in _pipelines)
                {
                    gr.DrawLine(_pn, p.Key, p.Value);
                }
            }
            // Restoring the color keeps the fill color from carrying over to the next draw.
            _pn.Color = oc;
        }

        /// <summary>
        /// Uses the same width formula as DrawPipeFinish, scaled by zoomlevel*pipemulti instead of
        /// the stored zoom. The first segment gets a triangle end cap and the second a flat start
        /// cap.
        /// </summary>
        public override void DrawPipeID(Graphics gr, float zoomlevel, Pipe pipe, float pipemulti)
        {
            var color = _pn.Color;
            _pn.StartCap = System.Drawing.Drawing2D.LineCap.Round;


            if (float.IsNaN(Value) || float.IsInfinity(Value))
            {
                _pn.Width = _maxwidth * 0.5f * zoomlevel* pipemulti;
            }
            else _pn.Width = zoomlevel*Value*_maxwidth/MaxValue*pipemulti;
            _pn.Color = DConv.ColorFromID(pipe.Identifier);
            var i = 0;
            foreach (var p in _pipelines)
            {
                _pn.EndCap = i == 0 ? System.Drawing.Drawing2D.LineCap.Triangle :  System.Drawing.Drawing2D.LineCap.Round;
                _pn.StartCap = i == 1 ? System.Drawing.Drawing2D.LineCap.Flat : System.Drawing.Drawing2D.LineCap.Round;

                gr.DrawLine(_pn, p.Key, p.Value);
                ++i;
            }
            _pn.Color = color;
        }

        /// <summary>
        /// Sankey pipes show no grab points.
        /// </summary>
        public override void DrawGrabPoint(Graphics gr, PointF p, float multi)
        {
        }
    }

    /// <summary>
    /// Draws a wide colored band under an optional inner style, which is then drawn on top through
    /// its own pen.
    /// </summary>
    internal class RedPipeStyle : PipeStyle
    {
        public Color Color { get; set; }

        public PipeStyle Inner { get; set; }

        public RedPipeStyle(string name) : base(name)
        {
            Width = 5;
            Color = Color.Red;
        }
        public override void DrawGrabPoint(Graphics gr, PointF p, float multi)
        {
            if (Inner != null) Inner.DrawGrabPoint(gr, p, multi);
        }

        public override void DrawPipeFinish(Graphics gr, Pipe pipe)
        {
            _pn.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            // With an inner style of Width 5 at zoom 1, the band is 15 wide. The next line keeps
            // it at least 3 wide at low zoom.
            _pn.Width = Inner==null ? _zoom * Width : _zoom*Inner.Width*3;
            if (_pn.Width < 3) _pn.Width = 3;
            _pn.Color = Color;
            int i = 0;
            foreach (var p in _pipelines)
            {
                _pn.EndCap = i == 0 ? System.Drawing.Drawing2D.LineCap.Triangle : System.Drawing.Drawing2D.LineCap.Round;
                _pn.StartCap = i == 1 ? System.Drawing.Drawing2D.LineCap.Flat :  System.Drawing.Drawing2D.LineCap.Round;
                gr.DrawLine(_pn, p.Key, p.Value);
                ++i;
            }
            // The inner style is drawn after the band, so it sits on top of it.
            if (Inner != null) Inner.DrawPipeFinish(gr, pipe);
        }

        /// <summary>
        /// Forwarding keeps the inner style's zoom and segment buffer in step with this one.
        /// Without it, the inner DrawPipeFinish would draw stale or empty segments.
        /// </summary>
        public override void DrawPipeStart(float zoom)
        {
            base.DrawPipeStart(zoom);
            if (Inner != null) Inner.DrawPipeStart(zoom);
        }

        public override void DrawPipeAdd(Vector2D p1, Vector2D p2)
        {
            base.DrawPipeAdd(p1, p2);
            if (Inner != null) Inner.DrawPipeAdd(p1, p2);
        }
    }

}
