using System;
using System.IO;
using System.Reflection;
using Sumo.GUI.Main;
using Sumo.Logic.Projects.V1;
using Sumo.Plugins.Interfaces;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;
using Sumo.SumoExport;

namespace Sumo.Plugins
{
    /// <summary>
    /// Loads the external plugins: every public ILoadableSumoPlugin class in the DLLs of the INI
    /// folder Plugin_Directory is created once, registered in the API's Plugins with its file and
    /// initialized with the API. This runs at the first Init, so the plugins can subscribe to the
    /// API events before GUILoaded is raised.
    /// </summary>
    internal class ExternalPlugins : ISumoPlugin
    {
        private SumoAPI _api;

        public void SetDefaultINI(INIManager inimanager)
        {
        }

        public void GUILoaded(MainForm mainform)
        {
        }

        public void Init(BasicProject project)
        {
            // The environment, and so the API, is the same for every project.
            if (_api == project.Environment.API)
            {
                return;
            }
            _api = project.Environment.API;

            string directory = INIManager.Instance.Value("Plugin_Directory");
            if (!Directory.Exists(directory))
            {
                return;
            }

            foreach (string file in Directory.GetFiles(directory, "*.dll"))
            {
                try
                {
                    foreach (Type type in Assembly.LoadFrom(file).GetExportedTypes())
                    {
                        if (type.IsClass && !type.IsAbstract && typeof(ILoadableSumoPlugin).IsAssignableFrom(type))
                        {
                            ILoadableSumoPlugin plugin = (ILoadableSumoPlugin)Activator.CreateInstance(type);
                            _api.Plugins[plugin] = new PluginInfo(file);
                            plugin.Initialize(_api);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A DLL that cannot be loaded or a plugin that fails to start is skipped.
                    SumoLogger.LogError(LogCategory.PLUGIN, "Plugin not loaded: " + file);
                    SumoLogger.LogException(ex);
                }
            }
        }

        public void Save(string directory)
        {
        }

        public void Load(string directory)
        {
        }
    }
}
