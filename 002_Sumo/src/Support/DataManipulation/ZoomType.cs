/*
 * The anchor point for zooming: the top-left corner or the mouse position.
 */
namespace Sumo.Support.DataManipulation
{
    internal enum ZoomType
    {
        TopLeftCorner,
        MousePosition
    }
}
