/*
 * Static holder for program-wide state. SetGlobalSettings must run before anything reads
 * Settings.ProjectExtractPath or ProgramSettings, since those stay unset until validation passes.
 * The class also produces unused scratch folder names under the temporary directory and rereads
 * the user INI file.
 */
using System;
using Microsoft.Win32;
using System.IO;
using Sumo.Support.Logging;
using ProcessCodeReader;
using Sumo.Engine;

namespace Sumo.Support.Initialization
{
    class GlobalSumo
    {
        public static GlobalSumoSettings Settings = new GlobalSumoSettings();

        public static CommandLineArguments CommandLineArguments = new CommandLineArguments();

        public static string GenerateProjectDataDirectory()
        {
            try
            {
                Boolean bFileFoundUnused = false;
                string randomFileName;
                string extractPath = Settings.ProjectExtractPath;

                randomFileName = "";
                // Random names are retried until one does not exist as a folder; the folder itself
                // is not created. Any exception is logged and turns into an empty string,
                // including the one thrown when Settings has not been set yet.
                while (!bFileFoundUnused)
                {
                    randomFileName = Path.Combine(extractPath, Path.GetRandomFileName());
                    bFileFoundUnused = !Directory.Exists(randomFileName);
                }

                return randomFileName;
            }
            catch (Exception ex)
            {
                SumoLogger.LogException(ex);
                return String.Empty;
            }
        }

        public static void SetGlobalSettings()
        {
            MixedSettingsMgr programSettings = new MixedSettingsMgr();

            BasicSettingsValidator validator = new BasicSettingsValidator();

            if (!Directory.Exists(programSettings.LogDirectory)) Directory.CreateDirectory(programSettings.LogDirectory);

            // Each start writes to its own log file, named with a timestamp down to milliseconds.
            SumoLogger.Init(Path.Combine(programSettings.LogDirectory, "sumo" + DateTime.Now.ToString("yyyyMMdd_HHmmssfff") + ".log"));

            // Validation throws on the first missing path, so Settings.SetSettings is reached only
            // with a validated manager.
            validator.Validate(programSettings);

            Settings.SetSettings(programSettings);
        }

        public static void ReloadINI()
        {
            // Merges the file over the current values: keys present in the file are overwritten,
            // and all other keys remain.
            INIManager.Instance.LoadINI(
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "Zenlania", "Sumo16", "sumo.ini"));
        }
    }
}
