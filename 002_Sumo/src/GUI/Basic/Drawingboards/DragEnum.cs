/*
 * Drag operations a drawing board tells apart, such as pipe, unit, popup and board moves.
 */
namespace Sumo.GUI.Basic.Drawingboards
{
    enum DragEnum
    {
        None, Pipe, PipeReconnectInput, PipeReconnectOutput, UnitRename, PipeRename,
        PipePointDrag, PopupMove, UnitMove, PrepareUnitMove, CreateUnit, DragBoard,
        UnitRotate, PreparePopupMove
    }
}
