using Sumo.Logic.Plants;
using Sumo.Support.Logging;
using Sumo.Support.Undomanager;
using System;

namespace Sumo.SumoExport
{
    /// <summary>
    /// This manager allows command execution.  The commands can be arbitrary Commands, but some classes can act on some specific parameters.
    /// 
    /// It is possible to execute a single command or a group of commands.  Commands can be classified by level. 
    /// </summary>
    public class CommandManager
    {
        SumoAPI _api;

        internal CommandManager(SumoAPI parent)
        {
            this._api = parent;
        }
        /// <summary>
        /// Executes a command.
        /// </summary>
        /// <param name="command">The command to execute.</param>
        /// <param name="level">The level of the command.  If not Global, some commands may not react to the methods</param>
        public void ExecuteCommand(SumoExport.ICommand command, CommandLevel level)
        { 
            // Global commands go directly to the undo manager. Any other level is wrapped together
            // with the current project and level, so the wrapper decides how the command acts.
            switch (level)
            {
                case CommandLevel.Global:
                    UndoManager.Instance.Execute(command);
                    return;
                default:
                    UndoManager.Instance.Execute(new Hidden.CommandWrapper(this._api.Environment.Project, level, command));
                    break;
            }
        }

        /// <summary>
        /// Executing a series of commands at once, use this before execution of the whole series of command combine all the individual commands into a single group command.
        /// The group command can be undone at once, instead of one at the time
        /// 
        /// You should always call FinishCommandGroup
        /// </summary>
        public void StartCommandGroup()
        {
            UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());
        }
        /// <summary>
        /// Use this at the end of the execution of a series of commands, indicated by use of StartCommandGroup
        /// </summary>
        public void FinishCommandGroup()
        {
            UndoManager.Instance.FinishGroupCommandExecution();
        }


    }
}
