using System.Windows.Forms;

using Sumo.Logic.Projects.V1;
using Sumo.Support.Initialization;

namespace Sumo.Plugins.Interfaces
{
    using Sumo.GUI.Main;

    /// <summary>
    /// Hooks a plugin into startup, the GUI and project saving and loading.
    /// </summary>
    interface ISumoPlugin
    {
        /// <summary>
        /// Make plugins default INI file appear in Setting dialog.
        /// </summary>
        /// <param name="inimanager"></param>
        void SetDefaultINI(INIManager inimanager);
        /// <summary>
        /// Called when the main form is ready.
        /// </summary>
        void GUILoaded(MainForm mainform);

        /// <summary>
        /// Initialize the plugin upon Sumo start. Only one project (plant should always be present - i.e. create it separately).
        /// </summary>
        /// <param name="project"></param>
        void Init(BasicProject project);

        /// <summary>
        /// Save plugin data in a directory, in a file
        /// </summary>
        /// <param name="directory"></param>
        void Save(string directory);

        /// <summary>
        /// Load plugin data from a directory, from a file.
        /// </summary>
        /// <param name="directory"></param>
        void Load(string directory);
    }
}
