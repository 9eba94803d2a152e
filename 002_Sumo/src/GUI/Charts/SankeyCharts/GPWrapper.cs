using System.Drawing.Drawing2D;
using Sumo.Support.DataManipulation;

namespace Sumo.GUI.Charts.SankeyCharts
{
    /// <summary>
    /// Builds a closed polygon path from vectors: Start, LineTo..., Close. Each Start begins a new
    /// path, so the path returned by Close stays as it was.
    /// </summary>
    internal class GPWrapper
    {
        private GraphicsPath _path = new GraphicsPath();
        private Vector2D _last;

        public void Start(Vector2D p)
        {
            _path = new GraphicsPath();
            _last = p;
        }

        public void LineTo(Vector2D p)
        {
            _path.AddLine(_last, p);
            _last = p;
        }

        public GraphicsPath Close()
        {
            _path.CloseFigure();
            return _path;
        }
    }
}
