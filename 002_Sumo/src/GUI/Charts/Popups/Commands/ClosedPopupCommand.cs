/*
 * Keeps snapshots of the drawing board's popup list from before and after a popup is closed or
 * brought to the front, so the change can be undone and redone. The constructor copies the list as
 * it stands, and doExecute copies it again when it runs, so the command has to be built before the
 * list changes and executed after. Undo and redo each replace the board's list with one of the
 * snapshots and then ask the board to repaint.
 */
namespace Sumo.GUI.Charts.Popups.Commands {
    using Sumo.GUI.Basic.Drawingboards;
    using Sumo.Logic.Projects;
    using Sumo.Logic.Projects.V1;
    using Sumo.Support.Conversion;
    using System;
    using System.Collections.Generic;

    internal class ClosedPopupCommand : ProjectModifyingCommand
    {
        private BasicDrawingBoard _bdboard;
        private List<Popup> _newpopups = new List<Popup>();
        private List<Popup> _oldpopups = new List<Popup>();

        public ClosedPopupCommand(BasicProject project, BasicDrawingBoard bdboard) : base(project)
        {
            this._bdboard = bdboard;
            this._oldpopups.AddRange(bdboard.Popups);
        }

        protected override void doExecute()
        {
            this._newpopups.Clear();
            this._newpopups.AddRange(this._bdboard.Popups);
        }

        protected override void doRedo()
        {
            this._bdboard.Popups.Clear();
            this._bdboard.Popups.AddRange(this._newpopups);
            this._bdboard.PleaseRefresh();
        }

        protected override void doUndo()
        {
            this._bdboard.Popups.Clear();
            this._bdboard.Popups.AddRange(this._oldpopups);
            this._bdboard.PleaseRefresh();
        }

        public override string Message()
        {
            // If the two lists are the same size, no popup was removed, so the step is labelled as
            // bringing a popup to the foreground; otherwise it is labelled as closing one.
            return LanguageSupport.Instance().Translate(((this._newpopups.Count == this._oldpopups.Count) ? "@TR_GUI_UNDO_POPUPTOFOREGROUND" : "@TR_GUI_UNDO_CLOSEPOPUP"), new string[0]);
        }
    }
}
