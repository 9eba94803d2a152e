using System.Drawing;

namespace Sumo.Support.DataManipulation
{
    /// <summary>
    /// Drawing helpers for images that several controls share (ImageCache, resources).
    /// </summary>
    static class GraphicsExpander
    {
        /// <summary>
        /// Draws a shared image scaled into the rectangle. GDI+ refuses an image that another
        /// thread draws at the same moment, so the drawing holds the image's lock; no image draws
        /// nothing.
        /// </summary>
        public static void DrawImageSafe(Graphics g, Image image, float x, float y, float width, float height)
        {
            if (image == null) return;
            lock (image)
            {
                g.DrawImage(image, x, y, width, height);
            }
        }
    }
}
