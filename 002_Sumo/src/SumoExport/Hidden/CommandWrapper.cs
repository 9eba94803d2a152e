/*
 * Wraps a plugin's ICommand so that the undo system sees it in the contexts implied by its level
 * and so that the project hears of plant changes. Execute, Undo and Redo call the wrapped command
 * first and only then call Modified, so OnPlantModified always runs after the change has been
 * applied. Undoable and Message pass straight through.
 */
using Sumo.Logic.Projects.V1;
using Constants = Sumo.Support.DataManipulation.Constants;

namespace Sumo.SumoExport.Hidden
{
    /// <summary>
    /// Gives a plugin command the undo contexts of its level: a model-modifying command is also
    /// plant- and project-modifying, a plant-modifying one also project-modifying. Plant and
    /// model levels tell the project that the plant changed after each execute, undo and redo.
    /// </summary>
    internal class CommandWrapper : ICommand
    {
        private BasicProject _project;
        private CommandLevel _level;
        private ICommand _command;

        public CommandWrapper(BasicProject project, CommandLevel level, ICommand command)
        {
            this._project = project;
            this._level = level;
            this._command = command;
        }

        public bool Undoable()
        {
            return this._command.Undoable();
        }

        public bool InContext(object context)
        {
            switch (this._level)
            {
                case CommandLevel.ModelModifying:
                    // This is a reference comparison: context must be the very object held in the
                    // constant.
                    if (context == Constants.UndoManager.ModelModifyingCommand)
                        return true;
                    // The level cases fall through downward, so a model-level wrapper answers true
                    // for the model, plant and project contexts. A plant-level wrapper answers for
                    // plant and project, and a project-level one only for project.
                    goto case CommandLevel.PlantModifying;
                case CommandLevel.PlantModifying:
                    if (context == Constants.UndoManager.PlantModifyingCommand)
                        return true;
                    goto case CommandLevel.ProjectModifying;
                case CommandLevel.ProjectModifying:
                    if (context == Constants.UndoManager.ProjectModifyingCommand)
                        return true;
                    break;
            }
            // Contexts not matched above, and levels not listed, are decided by the wrapped
            // command.
            return this._command.InContext(context);
        }

        public void Execute()
        {
            this._command.Execute();
            this.Modified();
        }

        public void Undo()
        {
            this._command.Undo();
            this.Modified();
        }

        public void Redo()
        {
            this._command.Redo();
            this.Modified();
        }

        public string Message()
        {
            return this._command.Message();
        }

        private void Modified()
        {
            // ProjectModifying and any other level leave the project unnotified.
            if (this._level == CommandLevel.PlantModifying || this._level == CommandLevel.ModelModifying)
                this._project.OnPlantModified();
        }
    }
}
