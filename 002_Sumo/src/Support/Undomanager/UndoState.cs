/*
 * Whether undo handling is inactive or is running a command, undo or redo.
 */
namespace Sumo.Support.Undomanager
{
    internal enum UndoState
    {
        Inactive,
        Command,
        Undo,
        Redo
    }
}
