/*
 * Base for the output-tab undo commands: it holds the project, the tab, the tab control that shows
 * it, and the tab index selected when the command is built.
 */
using Sumo.GUI.Charts;
using Sumo.Logic.Projects.V1;
using Sumo.GUI.Basic.Panels;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.Interfaces;

namespace Sumo.GUI.Panels.OutputConfiguration.Commands
{
    abstract internal class AbstractCommandTab : ProjectModifyingCommand
    {
        protected OutputTab tab;
        protected DyPanelTC parent;
        /// <summary>
        /// Read once in the constructor, so undo reselects the tab that was active before the
        /// command ran.
        /// </summary>
        protected int fallbackTab;

        public AbstractCommandTab(BasicProject project , OutputTab tab , DyPanelTC parent)
            : base(project)
        {
            this.tab = tab;
            this.parent = parent;
            this._project = project;
            fallbackTab = parent.SelectedIndex;
        }
    }
}
