/*
 * Undoable command that switches a popup to another tab. It records the current tab when
 * constructed, execute and redo select the new tab, and undo restores the old one.
 */
using Sumo.GUI.Basic.Drawingboards;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Charts.Popups.Commands
{
    class SelectPopupTabCommand : ProjectModifyingCommand
    {
        BasicDrawingBoard _bdboard;
        Popup _popup;
        int _oldt;
        int _newt;

        public SelectPopupTabCommand(BasicProject project, BasicDrawingBoard bdboard, Popup popup, int newtab) : base(project)
        {
            _bdboard = bdboard;
            _popup = popup;
            // The old tab is read here, so the command must be built before the popup's selection
            // changes.
            _oldt = popup.SelectedTab;
            _newt = newtab;
        }

        protected override void doExecute()
        {
            // Unlike undo and redo, execute does not ask the drawing board to refresh.
            _popup.SelectedTab = _newt;
        }

        protected override void doUndo()
        {
            _popup.SelectedTab = _oldt;
            _bdboard.PleaseRefresh();
        }

        protected override void doRedo()
        {
            _popup.SelectedTab = _newt;
            _bdboard.PleaseRefresh();
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_SELECTPOPUPTAB");
        }
    }
}
