namespace Sumo.Logic.Projects
{
    using Sumo.Logic.Projects.V1;
    using Sumo.Support.Undomanager;

    /// <summary>
    /// Base of every command that changes the project. It belongs to the project-modifying
    /// context, which BasicProject.IsProjectModified compares with the last save.
    /// </summary>
    abstract class ProjectModifyingCommand : UndoableCommandBase
    {
        protected BasicProject _project;

        protected ProjectModifyingCommand(BasicProject project)
        {
            _project = project;
            Context = Support.DataManipulation.Constants.UndoManager.ProjectModifyingCommand;
        }
    }
}
