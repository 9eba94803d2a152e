/*
 * Writes timestamped log lines to one file through static state shared by the whole process: a
 * StreamWriter, the active level flags and a lock. Init opens the file and must run before
 * anything is written; until then, or after a failed Init, the writer is null and log calls write
 * nothing. Each level method checks the flags with isActive, then goes through one of two log
 * overloads, which format a line, write it under the lock and flush it. An instance of the class,
 * exposed as XLSXLibLogger, serves the ISumoLogger interface and writes through the same static
 * writer.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Sumo.Support.Initialization;
using Sumo.Support;

using Utl;
using System.Diagnostics;
using System.Security.Policy;



namespace Sumo.Support.Logging
{
    class SumoLogger : ISumoLogger
    {

        // LOGGER MAIN
        #region logger field and initialization

        
        private static StreamWriter _writer = null;
        /// <summary>
        /// Set even when opening the file fails, so FilePath can name a file that was never opened.
        /// </summary>
        private static string _filePath = null;
        /// <summary>
        /// Read as bit flags by isActive; it stays at AUTO until SetLogFlags changes it.
        /// </summary>
        private static LogLevel _level = LogLevel.AUTO;
        private static string _timeStampFormat = null;
        /// <summary>
        /// Serializes writes from several threads so the parts of one line are never interleaved
        /// with another line.
        /// </summary>
        private static readonly object _syncObject = new object();
        
        public static string FilePath { get
            {
                return _filePath;
            } }

        public static ISumoLogger XLSXLibLogger { get; private set; }

        /// <summary>
        /// Initialize the logger, open write stream to output file, print welcome message, print version
        /// </summary>
        /// <param name="filePath">File where the output will be saved</param>
        public static void Init(string filePath)
        {
            _timeStampFormat = "yyyy-MM-dd HH:mm:ss.fff";

            try
            {
                _filePath = filePath;
                // StreamWriter(string) replaces any existing content, so each Init starts a new
                // log.
                _writer = new StreamWriter(filePath);
                // The banner and version lines go through LogInfo, so they appear only if the
                // level in effect at this moment includes INFO; a later SetLogFlags call cannot
                // bring them back.
                PrintWelcome();
                PrintVersion();
                XLSXLibLogger = new SumoLogger();     
            }
            catch (Exception e)
            {
                _writer = null;
                // The writer is cleared before rethrowing, so later log calls stay silent instead
                // of failing; the original error is kept as the inner exception.
                throw new IOException(String.Format("Unable to open logging in file '{0}'", filePath), e);
            }
        }
        
        /// <summary>
        /// Set the appropriate logging level
        /// </summary>
        public static void SetLogFlags(LogLevel level)
        {
            _level = level;
        }

        public static void Close()
        {
            try
            {
                // Any exception, including the one from a null writer when Init never succeeded,
                // is swallowed.
                _writer.Close();
            }
            catch (Exception)
            {
            }

        }

        #endregion

        // LOGGER FUNCTIONS
        #region logger functions

        public static void LogTrace(LogCategory category, string logMessage)
        {
            return;
        }

        public static void LogDebug(LogCategory category, string logMessage)
        {
            if (isActive(LogLevel.DEBUG))
                log(LogLevel.DEBUG, category.ToString(), logMessage);
        }

        public static void LogInfo(LogCategory category, string logMessage)
        {
            if (isActive(LogLevel.INFO))
                log(LogLevel.INFO, category.ToString(), logMessage);
        }

        public static void LogError(LogCategory category, string logMessage)
        {
            if (isActive(LogLevel.ERROR))
                log(LogLevel.ERROR, category.ToString(), logMessage);
        }

        public static void LogFatal(LogCategory category, string logMessage)
        {
            if (isActive(LogLevel.FATAL))
               log(LogLevel.FATAL, category.ToString(), logMessage);
        }

        public static void LogException(Exception ex)
        {
            // Type and message are logged at FATAL and the stack trace at ERROR; each is checked
            // separately, so with only one of those flags set, just that half is written.
            if (isActive(LogLevel.FATAL))
                log(LogLevel.FATAL, LogCategory.EXCEPTION.ToString(), (ex.GetType().ToString() + ": " + ex.Message));
            if (isActive(LogLevel.ERROR))
                log(LogLevel.ERROR, LogCategory.EXCEPTION.ToString(), ("Stack trace: \n" + ex.StackTrace));
        }

        public static void LogDebug(LogCategory category, string format, params object[] arg)
        {
            if (isActive(LogLevel.DEBUG))
                log(LogLevel.DEBUG, category.ToString(), format, arg);
        }

        public static void LogInfo(LogCategory category, string format, params object[] arg)
        {
            if (isActive(LogLevel.INFO))
                log(LogLevel.INFO, category.ToString(), format, arg);
        }

        public static void LogError(LogCategory category, string format, params object[] arg)
        {
            if (isActive(LogLevel.ERROR))
                log(LogLevel.ERROR, category.ToString(), format, arg);
        }

        public static void LogFatal(LogCategory category, string format, params object[] arg)
        {
            if (isActive(LogLevel.FATAL))
                log(LogLevel.FATAL, category.ToString(), format, arg);
        }

        #endregion



        private static void log(LogLevel level, string category, string logMessage)
        {
            if (_writer != null)
            {
            
                lock (_syncObject)
                {
                    // The message is passed as argument {3}, so braces inside it print literally;
                    // a line looks like "<timestamp> [INFO    ] [SETUP             ] text", with
                    // the level padded to 8 and the category to 18 characters, left-aligned.
                    _writer.WriteLine("{0} [{1,-8}] [{2,-18}] {3}", DateTime.Now.ToString(_timeStampFormat), level.ToString(), category.ToString(),logMessage);
                    _writer.Flush();
                }
            }
        }

        private static void log(LogLevel level, string category, string format, params object[] arg)
        {
            if (_writer != null)
            {
                lock (_syncObject)
                {
                    _writer.Write("{0} [{1,-8}] [{2,-18}] ", DateTime.Now.ToString(_timeStampFormat), level.ToString(), category.ToString() );
                    // Here the caller's text is itself the format string, so its placeholders are
                    // filled from arg and a stray brace throws FormatException.
                    _writer.WriteLine(format, arg);
                    _writer.Flush();
                
                }
            }
        }

       
           
        /// <summary>
        /// Asks if specified logging level (send as param) is active for logging
        /// </summary>
        /// <param name="level">Level of logging</param>
        private static bool isActive(LogLevel level)
        {
            // HasFlag is true only when every bit of level is also set in _level.
            return _level.HasFlag(level);
        }

        /// <summary>
        /// Prints welcome messages
        /// </summary>
        private static void PrintWelcome()
        {
            LogInfo(LogCategory.SETUP, "");
            LogInfo(LogCategory.SETUP, "---------------------------------------------------------------------");
            LogInfo(LogCategory.SETUP, "-              _________  ___    ___  _____________  _________      -");
            LogInfo(LogCategory.SETUP, "-             /  ___   / /  /   /  / /  __   __   / /  ___   /      -");
            LogInfo(LogCategory.SETUP, "-            /  /  /__/ /  /   /  / /  / /  / /  / /  /  /  /       -");
            LogInfo(LogCategory.SETUP, "-           /  /_____  /  /   /  / /  / /__/ /  / /  /  /  /        -");
            LogInfo(LogCategory.SETUP, "-          /_____   / /  /   /  / /  /      /  / /  /  /  /         -");
            LogInfo(LogCategory.SETUP, "-         ___   /  / /  /   /  / /  /      /  / /  /  /  /          -");
            LogInfo(LogCategory.SETUP, "-        /  /__/  / /  /___/  / /  /      /  / /  /__/  /           -");
            LogInfo(LogCategory.SETUP, "-       /________/ /_________/ /__/      /__/ /________/            -");
            LogInfo(LogCategory.SETUP, "-                                                                   -");
            LogInfo(LogCategory.SETUP, "-                                            Zenlania © 2016        -");
            LogInfo(LogCategory.SETUP, "---------------------------------------------------------------------");
            LogInfo(LogCategory.SETUP, "");
        }

        /// <summary>
        /// Print SUMO versions
        /// </summary>
        private static void PrintVersion()
        {
            LogInfo(LogCategory.SETUP, "Version: {0}  {1}", "Sumo16", "16-build143");
        }

        #region Utl.ISumoLogger Members

        /// <summary>
        /// The ISumoLogger members use the module name as the category column and follow the same
        /// level checks as the static methods.
        /// </summary>
        public void LogError(string moduleName, string message)
        {
            if (isActive(LogLevel.ERROR))
                log(LogLevel.ERROR, moduleName, message);
        }

        public void LogInfo(string moduleName, string message)
        {
            if (isActive(LogLevel.INFO))
                log(LogLevel.INFO, moduleName, message);
        }

        public void NewLine()
        {
        }

        #endregion
    }
}
