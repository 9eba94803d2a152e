/*
 * Checks at startup that the folders and files named by the settings can be computed and exist,
 * and logs each confirmed path. A plain Exception with a descriptive message is thrown at the
 * first failure. Because the checks run in a fixed order, only the first missing item is ever
 * reported. Paths come from MixedSettingsMgr, the language path among them from the INI values,
 * and a license file next to the executable is required last.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Sumo.Support.Logging;

namespace Sumo.Support.Initialization
{
    class BasicSettingsValidator
    {
        public void Validate( MixedSettingsMgr settings )
        {
            // Validate per program settings.

            SumoLogger.LogDebug( LogCategory.SETUP, "Settings validation ... " );

            // Validate process code path existence.
            string processCodePath = settings.GetProcessCodeFolderPath();
            if ( String.IsNullOrEmpty( processCodePath ) ) 
                throw new Exception( "Process code folder path cannot be computed" );
            if ( !Directory.Exists( processCodePath ) )
                throw new Exception( String.Format( "Process code folder '{0}' does not exist", processCodePath ) );

            SumoLogger.LogInfo(LogCategory.SETUP, "   Process code folder: " + processCodePath);
            // Validate process units path existence.
            string processUnitPath = settings.GetProcessUnitsFolderPath()[0];
            if ( String.IsNullOrEmpty( processUnitPath ) ) 
                throw new Exception( "Process units folder path cannot be computed" );
            if ( !Directory.Exists( processUnitPath ) )
                throw new Exception( String.Format( "Process units folder '{0}' does not exist", processUnitPath ) );

            SumoLogger.LogDebug( LogCategory.SETUP, "   Process units folder: " +  processUnitPath );

            // Validate model base path existence.
            string modelBasePath = settings.GetModelBaseFolderPath()[0];
            // As with process units, only the first model base folder, the one under the built-in
            // process code folder, is checked.
            if ( String.IsNullOrEmpty(modelBasePath) )
                throw new Exception( "Model base folder path cannot be computed" );
            if ( !Directory.Exists( modelBasePath ) )
                throw new Exception( String.Format( "Model base folder '{0}' does not exist", modelBasePath ) );

            SumoLogger.LogDebug( LogCategory.SETUP, "   Model base folder: " +  modelBasePath );

            // Validate system file path existence.
            string systemCodePath = settings.GetSystemFilePath();
            if ( String.IsNullOrEmpty( systemCodePath ) )
                throw new Exception( "System code file path cannot be computed" );
            // Files are checked through SumoFileHandler.Exists, while folders go through
            // Directory.Exists.
            if ( !SumoFileHandler.Exists( systemCodePath ) )
                throw new Exception( String.Format( "System code file path '{0}' does not exist", systemCodePath ) );

            SumoLogger.LogDebug( LogCategory.SETUP, "   System code file: " +  systemCodePath );

            // Validate language file path existence.
            string languagePath = settings.GetLanguagePath();
            // GetLanguagePath reads the INI value; a missing key yields an empty string and fails
            // at this check rather than at the existence check.
            if ( String.IsNullOrEmpty( languagePath ) )
                throw new Exception( "Language file path cannot be computed" );
            if ( !SumoFileHandler.Exists( languagePath ) )
                throw new Exception( String.Format( "Language file path '{0}' does not exist", languagePath ) );

            SumoLogger.LogDebug( LogCategory.SETUP, "   Language file: " +  languagePath );

            // Validate build folder path existence.
            string buildFolderPath = settings.GetBuildFolderPath();
            if ( String.IsNullOrEmpty( buildFolderPath ) )
                throw new Exception( "Build folder path cannot be computed" );
            if ( !Directory.Exists( buildFolderPath ) )
                throw new Exception(  String.Format( "Build folder '{0}' does not exist", buildFolderPath ) );

            SumoLogger.LogDebug( LogCategory.SETUP, "   Build folder: " +  buildFolderPath );

            // Unlike the other paths, this one is fixed: the license file must sit in the
            // executable's startup folder, and its absence aborts validation just like a missing
            // folder.
            if ( !SumoFileHandler.Exists( Path.Combine( Application.StartupPath, "demo.sumolic" ) ) )
                throw new Exception( String.Format( "Demo license is not included." ) );

            SumoLogger.LogDebug(LogCategory.SETUP, "Settings validation done!");
        }
    }
}
