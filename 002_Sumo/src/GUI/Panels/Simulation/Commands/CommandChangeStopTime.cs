/*
 * Keeps a stop-time value and its unit from before and after an edit, and writes either pair back
 * into the given text box and unit combo box. Undo writes the old unit index and then the old
 * text. Redo does the same with the new pair. The message is the translated form of the key passed
 * in.
 */
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using System.Windows.Forms;

namespace Sumo.GUI.Panels.Simulation.Commands
{
    class CommandChangeStopTime : ProjectModifyingCommand
    {
        string _oldvalue;
        int _oldunit;
        string _newvalue;
        int _newunit;
        TextBox tb_parent;
        ComboBox cb_parent;
        string _msg;
        
        public CommandChangeStopTime(BasicProject project, string oldvalue, int oldunit, string newvalue, int newunit, TextBox tb, ComboBox cb, string msg )
            : base(project)
        {
            _newvalue = newvalue;
            _newunit = newunit;

            _oldvalue = oldvalue;
            _oldunit = oldunit;

            tb_parent = tb;
            cb_parent = cb;

            _msg = msg;
        }

        /// <summary>
        /// Nothing is applied on first execution. The controls only change through undo and redo.
        /// </summary>
        protected override void doExecute()
        {
        }
        protected override void doUndo()
        {
            cb_parent.SelectedIndex = _oldunit;
            tb_parent.Text = _oldvalue;
        }

        protected override void doRedo()
        {
            cb_parent.SelectedIndex = _newunit;
            tb_parent.Text = _newvalue;
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate(_msg);
        }
    }
}
