using System;
using System.IO;

namespace Sumo.Logic.Projects
{
    using Sumo.Logic.Projects.Interfaces;
    using Sumo.Logic.Projects.V1;
    using Sumo.Support.Initialization;
    using Sumo.Support.Logging;
    using Sumo.Support.Undomanager;
    using Loading = Sumo.Support.DataManipulation.Constants.Loading;

    /// <summary>
    /// Creates, opens, saves and closes projects in one environment; the environment's Project is
    /// the last project created or opened.
    /// </summary>
    internal class BasicProjectFactory : IProjectFactory
    {
        private BasicEnvironment _env;

        public BasicProjectFactory(BasicEnvironment env)
        {
            this._env = env;
        }

        /// <summary>
        /// A new project with a fresh data folder.
        /// </summary>
        public BasicProject Create(string name)
        {
            BasicProject project = new BasicProject(this._env);
            project.Create(name, null, new ErrorManager());
            this._env.UnitExpander.RefreshExpander(project);
            this._env.Project = project;
            return project;
        }

        /// <summary>
        /// An empty project for Open to fill, so that callers can follow its loading events first.
        /// </summary>
        public BasicProject CreateProjectForLoading()
        {
            return new BasicProject(this._env);
        }

        /// <summary>
        /// Unpacks the archive into a fresh data folder and loads the project from there. Returns
        /// null when the archive cannot be read or the project cannot be loaded.
        /// </summary>
        public BasicProject Open(string path, BasicProject projectforloading = null)
        {
            BasicProject project = projectforloading ?? this.CreateProjectForLoading();
            try
            {
                project.Ev_LoadingEvent("Creating project directory", Loading.CreateProjectDirectory);
                project.ProjectDataPath = GlobalSumo.GenerateProjectDataDirectory();
                this.CreateFolderStructure(project.ProjectDataPath);
                this._env.UnitExpander.RefreshExpander(project);

                project.Ev_LoadingEvent("Extracting data", Loading.ExtractDataStart);
                project.ExtractArchive(path, project.ProjectDataPath);

                project.Ev_LoadingEvent("Setting data path", Loading.SetDataPath);
                this._env.UnitExpander.RefreshExpander(project);
                if (!project.Open(path, this._env, new ErrorManager()))
                {
                    project.Close();
                    return null;
                }
            }
            catch (Exception e)
            {
                SumoLogger.LogError(LogCategory.PROJECT, "Unable to open project " + path + ": " + e.Message);
                SumoLogger.LogException(e);
                project.Close();
                return null;
            }
            this._env.Project = project;
            return project;
        }

        public void Save(BasicProject project, SaveType savetype, bool onSameThread, bool autosave)
        {
            project.Save(this._env, savetype, onSameThread, autosave);
        }

        /// <summary>
        /// An autosave only sets the autosave file; any other save renames the project after the
        /// new file.
        /// </summary>
        public void SaveAs(BasicProject project, string name, SaveType savetype, bool onSameThread, bool autosave)
        {
            if (autosave)
                project.AutoSaveFilePath = name;
            else
                project.SumoFilePath = name;
            this.Save(project, savetype, onSameThread, autosave);
        }

        public void Close(BasicProject project)
        {
            project.Close();
            if (this._env.Project == project)
                this._env.Project = null;
        }

        /// <summary>
        /// Forgets the current project and the undo history that refers to it.
        /// </summary>
        public void Clear()
        {
            UndoManager.Instance.Clear();
            this._env.Project = null;
        }

        /// <summary>
        /// Makes an empty folder at path, deleting whatever was there.
        /// </summary>
        public void CreateFolderStructure(string path)
        {
            if (Directory.Exists(path))
                BasicProject.ClearFolder(path);
            Directory.CreateDirectory(path);
        }
    }
}
