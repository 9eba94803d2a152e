/*
 * Collects the program's paths and settings from three sources in a fixed order. The registry
 * gives the installation and build folders, built-in defaults are added next, and then the user's
 * INI file in the roaming application data folder overrides those defaults. The constructor also
 * pushes two INI-derived values into shared state, the chart refresh time and the logger's level
 * flags, and builds the list of process code folders. The getters then derive folder and file
 * paths from that list and the build path, or read INI values through the shared INIManager.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;

namespace Sumo.Support.Initialization
{
    class MixedSettingsMgr
    {
        /// <summary>
        /// Set only by the constructor; _buildPath is never empty after construction succeeds,
        /// because the constructor throws first, and _processCodePath is derived from it.
        /// </summary>
        private string _installationPath;
        private string _buildPath;
        private string _processCodePath;

        public string InstallPath { get { return _installationPath; } }

        /// <summary>
        /// Names the hive where the installation path was found; RegistryPrefixHKCU keeps the
        /// current-user prefix even when this one falls back to the local machine.
        /// </summary>
        public string RegistryPrefix { get; private set; }

        public string RegistryPrefixHKCU { get; private set; }

        /// <summary>
        /// The constructor adds the built-in process code folder under the build path first, so it
        /// sits at index 0; further entries come from consecutive ProcessCodeN INI keys.
        /// </summary>
        public List<string> ProcessCodes { get; private set; }

        /// <summary>
        /// Both folders lie under the local, non-roaming application data folder; they are
        /// recomputed on every read and are not created here.
        /// </summary>
        public string LogDirectory { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zenlania", "Sumo16", "Logs"); } }

        public string TempDirectory { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zenlania", "Sumo16", ".tmp"); } }

        public MixedSettingsMgr()
        {
            // The current-user hive is tried first, so a per-user installation path takes
            // precedence over a machine-wide one.
            RegistryPrefixHKCU = RegistryPrefix = String.Format(@"HKEY_CURRENT_USER\SOFTWARE\Zenlania\{0}\", "Sumo16");

            _installationPath = (string) Registry.GetValue(RegistryPrefix + "PATHS", "INST", null);
            if (String.IsNullOrEmpty(_installationPath))
            {
                RegistryPrefix = String.Format(@"HKEY_LOCAL_MACHINE\SOFTWARE\Zenlania\{0}\", "Sumo16");

                _installationPath = (string) Registry.GetValue(RegistryPrefix + "PATHS", "INST", null);
                if (String.IsNullOrEmpty(_installationPath))
                    throw new Exception(@"Unable to load installation directory from registry.");
            }

            // The build path is read from the same hive that supplied the installation path, and
            // its absence is fatal.
            _buildPath = (string) Registry.GetValue(RegistryPrefix + "Core", "buildPath", null);
            if (String.IsNullOrEmpty(_buildPath))
                throw new Exception(@"Unable to load build directory from registry.");

            _processCodePath = Path.Combine(_buildPath, "Process code");

            //Process Code directories (see INI manager for the additional ones)
            ProcessCodes = new List<string>();
            ProcessCodes.Add(_processCodePath);

            // Defaults must go in before the file is loaded, so that file values overwrite them
            // while the defaults fill in any key the file lacks.
            IniDefaults();
            INIManager.Instance.LoadINI(
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "Zenlania", "Sumo16", "sumo.ini"));

            try
            {
                // The indexer throws on a missing key, and the default set above prevents that;
                // any conversion failure is swallowed and leaves RefreshTime unchanged.
                Engine.RunTimeVariablesPool.RefreshTime = Convert.ToInt32(INIManager.Instance["ChartRefreshTimeMs"]);
            }
            catch (Exception) { }

            try
            {
                // The flags start empty and each enabled Log* key ORs in its level, so with all
                // five set to false SetLogFlags receives 0. Only an exception falls back to AUTO.
                Logging.LogLevel level = 0;
                if (INIManager.Instance.GetBoolean("LogTrace"))
                    level |= Logging.LogLevel.TRACE;
                if (INIManager.Instance.GetBoolean("LogDebug"))
                    level |= Logging.LogLevel.DEBUG;
                if (INIManager.Instance.GetBoolean("LogInfo"))
                    level |= Logging.LogLevel.INFO;
                if (INIManager.Instance.GetBoolean("LogError"))
                    level |= Logging.LogLevel.ERROR;
                if (INIManager.Instance.GetBoolean("LogFatal"))
                    level |= Logging.LogLevel.FATAL;

                Logging.SumoLogger.SetLogFlags(level);
            }
            catch (Exception)
            {
                Logging.SumoLogger.SetLogFlags(Logging.LogLevel.AUTO);
            }
            // Keys are read as ProcessCode1, ProcessCode2 and so on, and the loop stops at the
            // first gap: with ProcessCode1 and ProcessCode3, only the first is added. ProcessCode1
            // has a default, so normally at least one extra folder is listed.
            for (int i = 1; INIManager.Instance.ContainsKey("ProcessCode" + i); i++)
            {
                ProcessCodes.Add(INIManager.Instance["ProcessCode" + i]);
            }
        }

        /// <summary>
        /// Writes default values and their comments into the shared INIManager, overwriting
        /// whatever is stored for those keys, so calling it after a load would reset them. It also
        /// creates the roaming folder that holds the INI file.
        /// </summary>
        public void IniDefaults()
        {
            string iniDirectory = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Zenlania", "Sumo16");

            if (!Directory.Exists(iniDirectory))
                Directory.CreateDirectory(iniDirectory);

            INIManager.Instance.AddCommentedValue("Default_Model", "Sumo1",
                                                  "Model selected by default (default: Sumo1)");

            INIManager.Instance.AddCommentedValue("Default_Language", "English",
                                                  "Startup language - choose from LangGUI.tsv");

            INIManager.Instance.AddCommentedValue("Default_ShowUnitNames", "true",
                                                  "Indicates if the name of process units shown by default or not");

            INIManager.Instance.AddCommentedValue("Default_ShowPipeNames", "false",
                                                  "Indicates if the name of pipes shown by default or not");

            INIManager.Instance.AddCommentedValue("Default_ShowConnectorCircles", "false",
                                                  "Indicates if the sensitive circle for process unit connectors are shown by default or not");

            INIManager.Instance.AddCommentedValue("Default_VSplitter", "0.5",
                                                  "Vertical layout design for the panels (default: 0.5)");

            INIManager.Instance.AddCommentedValue("Default_HSplitter", "0.2",
                                                  "Horizontal layout design for the panels (default: 0.2)");

            INIManager.Instance.AddCommentedValue("Default_PipeDragPointRadius", "0.8",
                                                  "Size of the draggable point on pipes (default 0.8)");

            INIManager.Instance.AddCommentedValue("Default_UnitSystem", "SI",
                                                  "Default unit system");

            INIManager.Instance.AddCommentedValue("Default_Advanced_ShowCoreNames", "false", "false");

            INIManager.Instance.AddCommentedValue("LanguagePath", "langGUI.tsv",
                                                  "Path to the language file");

            INIManager.Instance.AddCommentedValue("OpenProjectInNewWindow", "true",
                                                  "New projects open in a new window, or keep the old one");

            INIManager.Instance.AddCommentedValue("ChartRefreshTimeMs", "200",
                                                  "Minimum delay between chart refreshes during simulation in ms.");

            INIManager.Instance.AddCommentedValue("LogTrace", "true",
                                                  "Log Trace-Level information (requires Debug build)");

            INIManager.Instance.AddCommentedValue("LogDebug", "true",
                                                  "Log Debug-Level information");

            INIManager.Instance.AddCommentedValue("LogInfo", "true",
                                                  "Log Info-Level information");

            INIManager.Instance.AddCommentedValue("LogError", "true",
                                                  "Log Error-Level information");

            INIManager.Instance.AddCommentedValue("LogFatal", "true",
                                                  "Log Fatal-Level information");

            INIManager.Instance.AddCommentedValue("ZoomStyle", "Mouse",
                                                  "Determinates what kind of zoom is used by default. Possible values: TopLeft, Mouse");

            INIManager.Instance.AddCommentedValue("ScaleText", "True",
                                                  "If true, the texts on the drawingboard scales with zooming. Otherwise the texts always remain the same size");

            INIManager.Instance.AddCommentedValue("SnapDistance", "10",
                                                  "The distance where moving units are snapped to each other");

            INIManager.Instance.AddCommentedValue("DrawingBoardMoveSpeed", "30",
                                                  "How fast the drawing board should move, when the cursor is out of bounds");

            INIManager.Instance.AddCommentedValue("DrawingBoardMoveMargin", "20",
                                                  "How big should be the margin where the drawingboard starts to move");

            INIManager.Instance.AddCommentedValue("VariableIdentifier", "Name", "Should be either 'Name' or 'Symbol'");
            INIManager.Instance.AddCommentedValue("LoadTranslations", "false", "if Sumo should load text translations for process code");
            // Defaults to a folder under the local application data folder; the constructor
            // appends it to ProcessCodes after the file is loaded.
            INIManager.Instance.AddCommentedValue("ProcessCode1", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zenlania", "Sumo16", "Custom Process Code"),
                                                  "The directory of the custom process code");

            INIManager.Instance.AddCommentedValue("Report_ChartWidth", "800", "Width of exported charts");
            INIManager.Instance.AddCommentedValue("Report_ChartHeight", "600", "Height of exported charts");
            // Values are stored as text; "10e6" is only parsed by whichever code reads this key.
            INIManager.Instance.AddCommentedValue("Report_HeavyLoadLimit", "10e6", "This is a limit for memory encumbrance on report. Modify it on your own risk, you might crash with a system out of memory exception.");

            INIManager.Instance.AddCommentedValue("AutoSave_Interval", "300000", "Time between auto-saves in ms");
            INIManager.Instance.AddCommentedValue("AutoSave_Count", "3", "The number of autosaved projects");
            INIManager.Instance.AddCommentedValue("AutoSave_Type", "email", "The save type of autosaved projects. Possible values: normal/email/debug");
            INIManager.Instance.AddCommentedValue("AutoSave_On", "true", "True, to enable autosave, false to disable");
            INIManager.Instance.AddCommentedValue("AutoSave_Directory", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zenlania", "Sumo16", "AutoSave"), "The directory for autosaves");
            INIManager.Instance.AddCommentedValue("RecentProjects_Max", "20", "The number of projects we remember as last saved");
            INIManager.Instance.AddCommentedValue("RecentProjects_Data", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zenlania", "Sumo16", "recentprojects.txt"), "The file of recent projects");

            INIManager.Instance.AddCommentedValue("ValueFormatter_ExponentialLowLimit", "1E-04", "Values smaller than this will be shown in normal format");
            INIManager.Instance.AddCommentedValue("ValueFormatter_ExponentialHighLimit", "1E+06", "Values bigger than this will be shown in normal format");
            INIManager.Instance.AddCommentedValue("MainTabControl_ScrollingSpeed", "300", "measured in pixels/second");
            INIManager.Instance.AddCommentedValue("nocompile", "false", "Leave it as false, do not modify");
            INIManager.Instance.AddCommentedValue("SLCompiler_LineSplit", "1000", "Length of source files created by the SLCompiler");
            INIManager.Instance.AddCommentedValue("Plugin_Directory", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zenlania", "Sumo16", "Plugins"), "The directory of plugins");
            INIManager.Instance.AddCommentedValue("Configure_Visible", "true", "Indicates the visibility of the Configure tab");
            INIManager.Instance.AddCommentedValue("ModelSetup_Visible", "true", "Indicates the visibility of the Model Setup tab");
            INIManager.Instance.AddCommentedValue("Plantwide_Visible", "true", "Indicates the visibility of the Plantwide Setup tab");
            INIManager.Instance.AddCommentedValue("InputSetup_Visible", "true", "Indicates the visibility of the Input Setup tab");
            INIManager.Instance.AddCommentedValue("OutputSetup_Visible", "true", "Indicates the visibility of the Output Setup tab");
            INIManager.Instance.AddCommentedValue("ModelDll_MaxSize", "600000000", "Maximum size of model dlls that can be loaded in bytes");

        }

        /// <summary>
        /// The built-in process code folder under the build path, independent of any INI entries.
        /// </summary>
        public string GetProcessCodeFolderPath()
        {
            return _processCodePath;
        }

        /// <summary>
        /// Returns one "Process units" subfolder per entry in ProcessCodes, in the same order, so
        /// index 0 is the built-in one; the list is rebuilt on each call.
        /// </summary>
        public List<string> GetProcessUnitsFolderPath()
        {
            List<string> allProcessUnitFolderPath = new List<string>();
            foreach (string pc in ProcessCodes) allProcessUnitFolderPath.Add(Path.Combine(pc, "Process units"));
            return allProcessUnitFolderPath;
        }

        /// <summary>
        /// Follows the same order and rebuild rule as GetProcessUnitsFolderPath, using "Model base"
        /// subfolders instead.
        /// </summary>
        public List<string> GetModelBaseFolderPath()
        {
            List<string> allModelBaseFolderPath = new List<string>();
            foreach (string pc in ProcessCodes) allModelBaseFolderPath.Add(Path.Combine(pc, "Model base"));
            return allModelBaseFolderPath;
        }

        /// <summary>
        /// Path.Combine throws ArgumentException, or its subclass ArgumentNullException, on an
        /// invalid or null part; that is rewrapped as a plain Exception with the original as inner
        /// exception. Existence is not checked here.
        /// </summary>
        public string GetSystemFilePath()
        {
            string systemFilePath = null;

            try
            {
                systemFilePath = Path.Combine(_processCodePath, Path.Combine("System files", "systemcode.xlsx"));
            }
            catch (ArgumentException ex)
            {
                throw new Exception(@"Unable to build path to system SumoFileHandler.", ex);
            }

            return systemFilePath;
        }

        /// <summary>
        /// Besides building the path, every call stores the result of DConv.MD5ofFile for the
        /// template into Constants.Versioning.PlantwideTemplateMD5. Only ArgumentException is
        /// wrapped; anything else thrown while hashing propagates unchanged.
        /// </summary>
        public string GetClassTemplateFilePath()
        {
            string templateFilePath = null;

            try
            {
                templateFilePath = Path.Combine(_processCodePath, Path.Combine("Templates", "plantwide template.xlsx"));

                Constants.Versioning.PlantwideTemplateMD5 = DConv.MD5ofFile(templateFilePath);
            }
            catch (ArgumentException ex)
            {
                throw new Exception(@"Unable to build path to system SumoFileHandler.", ex);
            }

            return templateFilePath;
        }

        /// <summary>
        /// Read through Value, so a missing key is created with an empty value and returned as
        /// empty; the default is a bare file name, not a full path.
        /// </summary>
        public string GetLanguagePath()
        {
            return INIManager.Instance.Value("LanguagePath");
        }

        public string GetDefaultLanguage()
        {
            return INIManager.Instance.Value("Default_Language");
        }

        public string GetDefaultModel()
        {
            return INIManager.Instance.Value("Default_Model");
        }

        /// <summary>
        /// Falls back to 0.8, the same as the default entry, when the conversion gives NaN.
        /// </summary>
        public float GetDefaultPipeDragPointRadius()
        {
            double d = SumoConverter.ToDouble(INIManager.Instance.Value("Default_PipeDragPointRadius"));
            if (!Double.IsNaN(d))
                return (float)d;
            return 0.8f;
        }

        /// <summary>
        /// Like GetDefaultShowConnectorCircles, this applies SumoConverter.ToBool to the INI text,
        /// which Value turns into an empty string when the key is missing.
        /// </summary>
        public bool GetDefaultShowPipesNames()
        {
            return SumoConverter.ToBool(INIManager.Instance.Value("Default_ShowPipeNames"));
        }

        public bool GetDefaultShowConnectorCircles()
        {
            return SumoConverter.ToBool(INIManager.Instance.Value("Default_ShowConnectorCircles"));
        }

        /// <summary>
        /// A fixed value, independent of both the registry and the INI file.
        /// </summary>
        public string GetDefaultProjectVersion()
        {
            return "1";
        }

        /// <summary>
        /// Comes from the registry read in the constructor, so it is never empty for a constructed
        /// instance.
        /// </summary>
        public string GetBuildFolderPath()
        {
            return _buildPath;
        }
    }
}
