namespace Sumo.Logic.Projects
{
    using Sumo.Logic.Projects.V1;

    /// <summary>
    /// Base of the commands that change the plant, and so the model to build. Such a command is
    /// also project-modifying; each execute, undo and redo tells the project that the plant
    /// changed.
    /// </summary>
    abstract class PlantModifyingCommand : ProjectModifyingCommand
    {
        protected PlantModifyingCommand(BasicProject project)
            : base(project)
        {
        }

        public override bool InContext(object context)
        {
            if (context == Support.DataManipulation.Constants.UndoManager.PlantModifyingCommand)
                return true;
            return base.InContext(context);
        }

        protected override void doExecuteHook()
        {
            _project.OnPlantModified();
        }

        protected override void doUndoHook()
        {
            _project.OnPlantModified();
        }

        protected override void doRedoHook()
        {
            _project.OnPlantModified();
        }
    }
}
