/*
 * Holds the settings manager and the ProcessCode reader once startup has validated them; the log
 * options are fixed defaults with no setters. Anything derived from the manager, such as
 * ProjectExtractPath, throws until SetSettings has run.
 */
using System.Collections.Generic;
using System.Text;
using ProcessCodeReader;
using Sumo.Support.Logging;

namespace Sumo.Support.Initialization
{
    class GlobalSumoSettings
    {
        private LogLevel _LogLevel = LogLevel.AUTO;

        private bool _AppendToLogFile = true;

        private Encoding _LogEncoding = System.Text.Encoding.UTF8;

        public LogLevel LogLevel { get { return _LogLevel; } }

        public bool AppendToLogFile { get { return _AppendToLogFile; } }

        public Encoding LogEncoding { get { return _LogEncoding; } }

        public string ProjectExtractPath { get { return _ProgramSettings.TempDirectory; } }

        private MixedSettingsMgr _ProgramSettings;
        public MixedSettingsMgr ProgramSettings { get { return _ProgramSettings; } }

        public ProcessCode ProcessCode { get; private set; }

        public void SetSettings(MixedSettingsMgr programSettings)
        {
            _ProgramSettings = programSettings;

            ProcessCode = new ProcessCode( SumoLogger.XLSXLibLogger );

            // With translations enabled, every "Translation" entry is dropped from the sheet
            // exempt list read from the reader, and the filtered list is written back with the
            // other entries in their original order.
            if ( INIManager.Instance.GetBoolean( "LoadTranslations" ) )
            {
                List<string> origSheetExempts = new List<string>( this.ProcessCode.GetSheetExempts() );
                List<string> updatedSheetExempts = new List<string>();

                foreach ( var tab in origSheetExempts )
                {
                    if ( tab != "Translation" ) updatedSheetExempts.Add( tab );

                }

                this.ProcessCode.SetSheetExempts( updatedSheetExempts );
            }
        }

    }
}
