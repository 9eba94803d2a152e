/*
 * Contract for an image that draws itself at a position and reports its size.
 */
using System.Drawing;

namespace Sumo.Support.DataManipulation
{
    internal interface IImageWrapper
    {
        void DrawImage(Graphics gr, float x, float y);
        int Height { get; }
        int Width { get; }
    }
}
