/*
 * Two implementations of IImageWrapper. One draws a stored Image scaled by the current DPI ratio;
 * the other paints a ProcUnit shrunk into a square of fixed side.
 */
namespace Sumo.Support.DataManipulation
{
    using Logic.Plants;

    internal class ImageWrapper : IImageWrapper
    {
        private System.Drawing.Image _image;

        public ImageWrapper(System.Drawing.Image image)
        {
            _image = image;
        }

        #region IImageWrapper Members

        public void DrawImage(System.Drawing.Graphics gr, float x, float y)
        {
            gr.DrawImage(_image, x, y, Width, Height);
        }

        public int Width
        {
            get 
            {
                // The size is scaled and truncated each time it is read, so a DPI change takes
                // effect at once. A 32-pixel image at ratio 1.5 reports 48.
                return (int)(_image.Width * SumoSettings.GUISettings.DPIHandler.DPIRatio);
            }
        }

        public int Height
        {
            get
            {
                return (int)(_image.Height * SumoSettings.GUISettings.DPIHandler.DPIRatio);
            }
        }

        #endregion
    }

    internal class ProcUnitSmallImageWrapper : IImageWrapper
    {
        private int _size;
        private ProcUnit _pu;
        public ProcUnitSmallImageWrapper(ProcUnit pu, int size)
        {
            _pu = pu;
            _size = size;
        }

        #region IImageWrapper Members

        public void DrawImage(System.Drawing.Graphics gr, float x, float y)
        {
            // SpecAngles is set to zero for the paint and restored afterwards, so the unit's own
            // value is unchanged once DrawImage returns.
            float oldsa = _pu.SpecAngles; _pu.SpecAngles = 0;
            if (_pu.Width >= _pu.Height)
            {
                // The longer side is fitted to _size and the other side kept in proportion. A
                // 40x20 unit at size 16 is painted 16 by 8, centred at (x+8, y+8).
                float height = _size * _pu.Height / _pu.Width;
                _pu.PaintRec(gr, x + _size/2, y + _size/2, _size, height, 0, false, true, 1);
            }
            else
            {
                float width = _size * _pu.Width / _pu.Height;
                _pu.PaintRec(gr, x + _size / 2, y + _size / 2, width, _size, 0, false, true, 1);
            }
            _pu.SpecAngles = oldsa;
        }

        public int Width
        {
            get 
            {
                return _size;
            }
        }

        public int Height
        {
            get 
            {
                return _size;
            }
        }

        #endregion
    }
}
