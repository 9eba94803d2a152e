using System;
using System.Drawing;
using System.Windows.Forms;

namespace Sumo.GUI.Basic.ToolTips
{
    /// <summary>
    /// The one tooltip of the program: a borderless window beside the cursor with a bold title
    /// and a text. It belongs to an area, given in the same coordinates as the mouse position
    /// passed with it; the window hides itself as soon as the cursor leaves that area.
    /// </summary>
    partial class ToolTipWindow : Form
    {
        private static ToolTipWindow _instance;

        /// <summary>
        /// When set, the tooltip also shows its area, to check the areas the callers compute.
        /// </summary>
        public static bool debugArea = false;

        private string _title = "";
        private string _text = "";

        /// <summary>
        /// The area in screen coordinates.
        /// </summary>
        private Rectangle _area;

        private const int TextMargin = 4;
        private const int CursorOffsetX = 12;
        private const int CursorOffsetY = 18;

        private ToolTipWindow()
        {
            InitializeComponent();
        }

        private static ToolTipWindow Instance
        {
            get
            {
                if (_instance == null || _instance.IsDisposed)
                    _instance = new ToolTipWindow();
                return _instance;
            }
        }

        public static bool IsVisible
        {
            get { return _instance != null && !_instance.IsDisposed && _instance.Visible; }
        }

        /// <summary>
        /// Shows the tooltip for the area (x1,y1)-(x2,y2); (px,py) is the mouse position in the
        /// coordinates of the area, which ties the area to the screen.
        /// </summary>
        public static void ShowToolTip(string title, string text, int x1, int y1, int x2, int y2, int px, int py)
        {
            ToolTipWindow w = Instance;
            w.SetTexts(title, text);
            w.SetArea(x1, y1, x2, y2, px, py);
            w.PlaceAtCursor();
            if (!w.Visible)
                w.Show();
            w.tm_check.Start();
            w.Invalidate();
        }

        /// <summary>
        /// Changes the texts of the visible tooltip; its area stays.
        /// </summary>
        public static void UpdateToolTip(string title, string text)
        {
            if (!IsVisible) return;
            _instance.SetTexts(title, text);
            _instance.PlaceAtCursor();
            _instance.Invalidate();
        }

        /// <summary>
        /// Moves the area of the visible tooltip, as ShowToolTip sets it.
        /// </summary>
        public static void UpdateToolTipPosition(int x1, int y1, int x2, int y2, int px, int py)
        {
            if (!IsVisible) return;
            _instance.SetArea(x1, y1, x2, y2, px, py);
            _instance.PlaceAtCursor();
            _instance.Invalidate();
        }

        public static void HideToolTip()
        {
            if (!IsVisible) return;
            _instance.tm_check.Stop();
            _instance.Hide();
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        private void SetTexts(string title, string text)
        {
            _title = title ?? "";
            _text = text ?? "";
        }

        private void SetArea(int x1, int y1, int x2, int y2, int px, int py)
        {
            // The cursor is at (px,py) in the callers' coordinates, so the difference to its
            // screen position moves the area onto the screen.
            Point cur = Cursor.Position;
            int dx = cur.X - px;
            int dy = cur.Y - py;
            _area = Rectangle.FromLTRB(Math.Min(x1, x2) + dx, Math.Min(y1, y2) + dy, Math.Max(x1, x2) + dx, Math.Max(y1, y2) + dy);
        }

        private string AreaText
        {
            get { return string.Format("area {0},{1} - {2},{3}", _area.Left, _area.Top, _area.Right, _area.Bottom); }
        }

        private void PlaceAtCursor()
        {
            Size title = _title.Length > 0 ? TextRenderer.MeasureText(_title, _boldFont) : Size.Empty;
            Size text = TextRenderer.MeasureText(_text.Length > 0 ? _text : " ", Font);
            Size area = debugArea ? TextRenderer.MeasureText(AreaText, Font) : Size.Empty;
            int width = Math.Max(title.Width, Math.Max(text.Width, area.Width)) + 2 * TextMargin;
            int height = title.Height + text.Height + area.Height + 2 * TextMargin;
            Size = new Size(width, height);

            // Kept on the screen of the cursor: it goes left of or above the cursor where the
            // screen ends.
            Point cur = Cursor.Position;
            Rectangle screen = Screen.FromPoint(cur).WorkingArea;
            int x = cur.X + CursorOffsetX;
            int y = cur.Y + CursorOffsetY;
            if (x + width > screen.Right) x = Math.Max(screen.Left, cur.X - width - 2);
            if (y + height > screen.Bottom) y = Math.Max(screen.Top, cur.Y - height - 2);
            Location = new Point(x, y);
        }

        private void ToolTipWindow_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.DrawRectangle(SystemPens.WindowFrame, 0, 0, Width - 1, Height - 1);
            int y = TextMargin;
            if (_title.Length > 0)
            {
                TextRenderer.DrawText(g, _title, _boldFont, new Point(TextMargin, y), SystemColors.InfoText);
                y += TextRenderer.MeasureText(_title, _boldFont).Height;
            }
            TextRenderer.DrawText(g, _text, Font, new Point(TextMargin, y), SystemColors.InfoText);
            if (debugArea)
            {
                y += TextRenderer.MeasureText(_text.Length > 0 ? _text : " ", Font).Height;
                TextRenderer.DrawText(g, AreaText, Font, new Point(TextMargin, y), Color.Red);
            }
        }

        /// <summary>
        /// Hides the tooltip once the cursor is out of its area.
        /// </summary>
        private void tm_check_Tick(object sender, EventArgs e)
        {
            if (!_area.Contains(Cursor.Position))
                HideToolTip();
        }
    }
}
