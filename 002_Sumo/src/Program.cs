/*
 * Starts the desktop application. It installs crash handlers, fixes the culture and working
 * directory, parses arguments and settings, and loads plugins with their INI defaults. It then
 * loads the translator, precompiler and core libraries before building and running the main form.
 * If any startup stage fails, it shows a message and returns without opening the form. The static
 * main-form field is shared with the exception handlers, which use it to decide between a crash
 * save through the form and a generic startup error.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Sumo.GUI.Main;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;
using Sumo.Translation;
using Sumo.Engine;
using Sumo.Plugins;
using Sumo.Plugins.Interfaces;



namespace Sumo
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // trap the unhandled exceptions!
            Application.ThreadException += Application_ThreadException;
            // Exceptions off the UI thread reach CurrentDomain_UnhandledException, and UI-thread
            // ones reach Application_ThreadException registered just above; both end in
            // ShowExceptionDetails and then close the log.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // Invariant culture on this thread keeps number and date parsing and formatting the
            // same, whatever the machine's regional settings.
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // get the current folder of the executing assembly
            Uri codebase = new Uri(Assembly.GetExecutingAssembly().CodeBase);
            // The working directory is set to the executable's folder, so relative names such as
            // "slcompiler.dll" and "sumocore.dll" below resolve there wherever the program was
            // launched from.
            Environment.CurrentDirectory = Path.GetDirectoryName(codebase.LocalPath);

            try
            {
                // parse command line arguments
                GlobalSumo.CommandLineArguments.ParseArguments(args);
                // handle incorrect global settings
                GlobalSumo.SetGlobalSettings();
            }
            catch (Exception ex)
            {
                // Argument or settings errors stop startup here, before any plugin or native
                // library is loaded.
                SumoMessageBox.Show(ex.Message, "Configuration Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // discover plugins
            PluginList.LoadPlugins();
            foreach (ISumoPlugin plugin in PluginList.Plugins)
                plugin.SetDefaultINI(INIManager.Instance);
            // Plugins write their default INI entries into the INI manager first, and only then is
            // the INI reloaded, so those defaults are in place for the reload.
            GlobalSumo.ReloadINI();
            // The lock file lives in the user's application-data folder.
            SumoHeartbeat.Init(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zenlania", "Sumo16", "sumo.lock"), "Sumo16");

            TranslatorWrapper tw = new TranslatorWrapper();
            SLCompilerDllWrapper precompiler = new SLCompilerDllWrapper();
            precompiler.Init("slcompiler.dll");

            SumoCore core = new SumoCore();
            bool coreloaded = core.LoadCore("sumocore.dll");
            // LoadCore reports failure by returning false rather than throwing, so failure is
            // checked here and startup ends with a message.
            if (!coreloaded)
            {
                Support.Logging.SumoMessageBox.Show("Could not load sumocore.dll", "Initialization Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The proto engine wraps the loaded core; the background model builder combines
            // translator, precompiler and engine, and both are handed to the main form.
            ProtoEngine protoengine = new ProtoEngine(GlobalSumo.Settings.ProgramSettings, core);
            BackgroundModelBuilder bgb = new BackgroundModelBuilder(GlobalSumo.Settings.ProgramSettings, tw, precompiler, protoengine);

            try
            {
                // Construction errors are caught here because Application.Run has not started yet;
                // _mainform may still be null if a handler runs.
                _mainform = new MainForm(GlobalSumo.Settings.ProgramSettings, bgb, protoengine);

            }
            catch (Exception e)
            {
                ShowExceptionDetails(e);
                SumoLogger.Close();
                return;
            }

            // The form may already be disposed after construction, in which case the message loop
            // is not started.
            if (!_mainform.IsDisposed)
                Application.Run(_mainform);

            SumoLogger.Close();
        }

        /// <summary>
        /// Raised for exceptions thrown on the Windows Forms UI thread.
        /// </summary>
        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            ShowExceptionDetails(e.Exception);
            SumoLogger.Close();
        }
        /// <summary>
        /// Stays null until the constructor above returns; ShowExceptionDetails reads it to choose
        /// between a form-level crash save and a plain message.
        /// </summary>
        static MainForm _mainform;

        /// <summary>
        /// Logs every exception first, then picks one reaction. If the message contains the fixed
        /// token below, it shows a setup message. If the main form reports Initialized, it does a
        /// crash save through the form. Otherwise it shows a generic startup-error box.
        /// </summary>
        private static void ShowExceptionDetails(Exception ex)
        {

            SumoLogger.LogException(ex);
            if (ex.Message.Contains("b77a5c561934e089"))
            {
                SumoLogger.LogFatal(LogCategory.SETUP, "Microsoft .NET Framework 4.5 is missing!");
                SumoMessageBox.Show("Sumo failed to start, because it couldn't find Microsoft .NET Framework 4.5!");
                return;
            }

            if (ex.Message.Contains("b77a5c561934e089"))
            {
                SumoLogger.LogFatal(LogCategory.SETUP, "Windows Security Settings prevented Sumo from running");
                SumoMessageBox.Show("Windows Security Settings prevented Sumo from running. Please contact the IT Department of your company");
                return;
            }

            // Initialized guards against calling ForceSaveAndCrash on a form whose construction
            // never finished.
            if (_mainform != null && _mainform.Initialized)
            {
                // Out-of-memory gets its own fatal log entry; both paths then hand the exception
                // to the form.
                if (ex is OutOfMemoryException)
                    SumoLogger.LogFatal(LogCategory.EXCEPTION, "Out of memory crash");
                else
                    SumoLogger.LogFatal(LogCategory.EXCEPTION, "Unknown GUI crash");
                _mainform.ForceSaveAndCrash(ex);
            }
            else
                SumoMessageBox.Show(
                    "Sumo encountered an unknown error upon starting. Please contact support@zenlania.com");
        }
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed object, so it is cast with as before being passed on.
            ShowExceptionDetails(e.ExceptionObject as Exception);
            SumoLogger.Close();
        }
    }
}
