/*
 * View rows for state variables, cached on the variable itself: View for table-wide rows and
 * LocalView for rows flagged LocalToPU, so one variable can appear in both kinds of table at once.
 */
using Sumo.Logic.Plants;
using Sumo.Logic.Models;

namespace Sumo.GUI.Basic.TableViews.StateVariableDescriptors
{
    class StateVariableRow
    {
        public StateVariable Owner
        {
            get;
            set;
        }

        public WorkingTable Table
        {
            get;
            set;
        }

        public string ChosenHandling
        {
            get;
            set;
        }

        public bool LocalToPU
        {
            get;
            set;
        }

        public bool NonModifiable
        {
            get;
            set;
        }

        public string LocalCommonHandling
        {
            get;
            set;
        }

        /// <summary>
        /// Reuses the cached row and overwrites its mode, choice and table on every call, so any
        /// earlier holder of the same row sees the latest table. ChosenHandling is copied from the
        /// variable at this moment.
        /// </summary>
        public static StateVariableRow FromStateVariable(StateVariable sv, WorkingTable table)
        {
            if (sv.View == null)
            {
                sv.View = new StateVariableRow();
                sv.View.Owner = sv;
            }

            sv.View.LocalToPU = false;
            sv.View.ChosenHandling = sv.ChosenHandling;

            sv.View.Table = table;
            return sv.View;
        }

        /// <summary>
        /// The local choice comes from commonhandling, not from the variable.
        /// </summary>
        public static StateVariableRow FromStateVariableLocal(StateVariable sv, WorkingTable table, string commonhandling)
        {
            if (sv.LocalView == null)
            {
                sv.LocalView = new StateVariableRow();
                sv.LocalView.Owner = sv;
            }

            sv.LocalView.LocalToPU = true;
            sv.LocalView.ChosenHandling = commonhandling;

            sv.LocalView.Table = table;
            return sv.LocalView;
        }
    }
}
