using System;
using System.Collections.Generic;
using Sumo.Logic.Projects;

namespace Sumo.SumoExport
{
    /// <summary>
    /// What Sumo offers a plugin: its events, the general functions, the plant and the command
    /// manager.
    /// </summary>
    public class SumoAPI
    {
        internal BasicEnvironment Environment { get; private set; }

        /// <summary>
        /// The loaded plugins with where each was loaded from.
        /// </summary>
        internal Dictionary<ILoadableSumoPlugin, PluginInfo> Plugins { get; private set; }

        public Events Events { get; private set; }
        public General General { get; private set; }
        public Plant Plant { get; private set; }
        public CommandManager CommandManager { get; private set; }

        internal SumoAPI(BasicEnvironment environment)
        {
            this.Environment = environment;
            this.Plugins = new Dictionary<ILoadableSumoPlugin, PluginInfo>();
            this.Events = new Events(this);
            this.General = new General(this);
            this.Plant = new Plant(this);
            this.CommandManager = new CommandManager(this);
        }
    }

    /// <summary>
    /// Minimal interface for a software to use and control Sumo
    /// </summary>
    public interface ILoadableSumoPlugin
    {
        /// <summary>
        /// Entry point for an external plugin.
        /// </summary>
        void Initialize(SumoAPI api);
        void UnhandledException(Exception ex);
    }

    public interface ICommand
    {
        /// <summary>
        /// If false don't save in history, nor call Undo() or Redo(). Default is false and it need not be overrided.
        /// </summary>
        /// <returns></returns>
        bool Undoable();

        /// <summary>
        /// Return true if the command should be undone with a context equal to this, false otherwise.
        /// If the command is not meant to be undone (UndoAble() returns fasle) this need not be overrided.  
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        bool InContext(object context);
        /// <summary>
        /// Execute runs first; Undo and Redo are only called when Undoable() is true.
        /// </summary>
        void Execute();
        void Undo();
        void Redo();
        string Message();
    }

    /// <summary>
    /// Main tabs shown in the window.
    /// </summary>
    public enum MainTabs { Configure, ModelSetup, PlantWide, InputConstants, InputDynamics, OutputSetup, Simulate, Welcome };

    /// <summary>
    /// Detail is the leafs in command tree.
    /// The rest are the branches, which shows message level in status bar in that order. 
    /// Global commands go to the undo manager as they are.
    /// </summary>
    public enum CommandLevel { Detail, ProjectModifying, PlantModifying, ModelModifying, Global };
}
