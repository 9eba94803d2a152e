/*
 * Records a popup drag so it can be undone and redone: the board's popup order and the dragged
 * popup's X and Y, both before and after. The constructor takes the "before" values and doExecute
 * takes the "after" values when it runs, so the popup must be moved between those two calls. Undo
 * and redo restore the list order and the popup's position together, because a drag can also
 * change the popup's place in the list.
 */
namespace Sumo.GUI.Charts.Popups.Commands {
    using Sumo.GUI.Basic.Drawingboards;
    using Sumo.Logic.Projects;
    using Sumo.Logic.Projects.V1;
    using Sumo.Support.Conversion;
    using System.Collections.Generic;

    internal class DraggedPopupCommand : ProjectModifyingCommand
    {
        private BasicDrawingBoard _bdboard;
        private Popup _draggedpopup;
        private float _newx;
        private float _newy;
        private List<Popup> _newpopups = new List<Popup>();
        private List<Popup> _oldpopups = new List<Popup>();
        private float _oldx;
        private float _oldy;

        public DraggedPopupCommand(BasicProject project, BasicDrawingBoard bdboard, Popup draggedpopup) : base(project)
        {
            this._bdboard = bdboard;
            this._draggedpopup = draggedpopup;
            // The order is captured as well as the position, so undo also restores the popup's
            // place in the list.
            this._oldpopups.AddRange(bdboard.Popups);
            this._oldx = draggedpopup.X;
            this._oldy = draggedpopup.Y;
        }

        protected override void doExecute()
        {
            this._newpopups.Clear();
            this._newpopups.AddRange(this._bdboard.Popups);
            this._newx = this._draggedpopup.X;
            this._newy = this._draggedpopup.Y;
        }

        protected override void doRedo()
        {
            this._bdboard.Popups.Clear();
            this._bdboard.Popups.AddRange(this._newpopups);
            // The popup object itself is moved, not a copy, so any other list that holds this
            // popup sees the change too.
            this._draggedpopup.X = this._newx;
            this._draggedpopup.Y = this._newy;
        }

        protected override void doUndo()
        {
            this._bdboard.Popups.Clear();
            this._bdboard.Popups.AddRange(this._oldpopups);
            this._draggedpopup.X = this._oldx;
            this._draggedpopup.Y = this._oldy;
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_DRAGPOPUP", new string[0]);
        }
    }
}
