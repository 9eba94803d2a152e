/*
 * Base control for tab pages that tracks whether it is the selected page. PanelSelected calls
 * OnTabPanelEntered or OnTabPanelLeft only when the value actually changes, so setting the same
 * value twice calls neither hook.
 */
using System.Windows.Forms;

namespace Sumo.GUI.Basic.Panels
{
    internal class SumoTabPanel : UserControl
    {
        private bool panelSelected;
        public bool PanelSelected
        {
            get
            {
                return panelSelected;
            }
            set
            {
                if (value && !panelSelected)
                {
                    panelSelected = true;
                    OnTabPanelEntered();
                }
                else if (!value && panelSelected)
                {
                    panelSelected = false;
                    OnTabPanelLeft();
                }
            }
        }
        public int MyTabIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Hook for subclasses that does nothing by default. It runs after panelSelected has
        /// already been updated.
        /// </summary>
        protected virtual void OnTabPanelEntered()
        {

        }

        protected virtual void OnTabPanelLeft()
        {

        }
    }
}
