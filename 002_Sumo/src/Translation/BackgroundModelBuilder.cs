/*
 * Translates a project's plant table and plant-wide equation code into an SL source file, then has
 * an ISLCompiler turn that file into a model DLL, reporting the outcome through events and
 * TextBroadcaster messages. Start launches a background thread that runs Build. Build counts
 * itself as in progress, listens for plant edits so they abort the run, unloads the engine's model
 * and calls doBuild. doBuild moves the previous SL file to an "_old" copy, translates, and skips
 * compiling when the new SL text equals the old and the DLL is still there. Abort sets a shared
 * flag that doBuild checks at fixed points, and tells the compiler to stop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Globalization;

using Sumo.Translation.Interfaces;
using Sumo.Engine;
using Sumo.Support.DataManipulation;
using Sumo.Support.Conversion;
using Sumo.Support.EventArguments;
using Sumo.Support.Initialization;
using Sumo.Support;
using Sumo.Support.Logging;
using Sumo.Logic.Projects.V1;
using Sumo.Logic.Projects;

using Utl;
using GUIFriendlyException = Utl.GUIFriendlyException;
using SumoCode = ProcessCodeReader.SumoCode;
using Sumo.Logic.Plants;
using Sumo.GUI.Basic.EquationDefinitions;

namespace Sumo.Translation
{
    /// <summary>
    /// Creates the SL source file from the project tabs and compiles the model into dll.
    /// 
    /// If is configured to be run in background thread (default), WPF's CommandManager can cause exception in thread and it will be terminated (thread handles events which interacts directly with UI).
    /// </summary>
    class BackgroundModelBuilder
    {
        #region Input parameters for translator to run

        /// <summary>
        /// Supplies the plant-wide pages, data folder and PlantModified event used by a build; set
        /// by SetProject or Start.
        /// </summary>
        private BasicProject _project;

        /// <summary>
        /// Path to generated SL project file (xml-like structure)
        /// </summary>
        public string InputFile { get; set; }
        /// <summary>
        /// Path to generated model DLL
        /// </summary>
        public string OutputFile { get; set; }

        #endregion

        #region Build status members

        /// <summary>
        /// Number of builds in progress; if greater than zero, the build process is not finished
        /// </summary>
        private int _buildings;

        /// <summary>
        /// Guards _buildings, which OnPlantModified reads on the thread raising the plant event
        /// while the build thread changes it.
        /// </summary>
        private Object _buildingLock = new Object();
        /// <summary>
        /// Locks the work of building to check the status the safe way
        /// </summary>
        public bool BuildingInProgress
        {
            get
            {
                lock (_buildingLock)
                {
                    // A counter rather than a flag, so overlapping builds stay reported until
                    // every one ends: two started and one finished leaves 1, still true.
                    return _buildings > 0;
                }
            }
        }
        /// <summary>
        /// Inner method to set building status
        /// </summary>
        /// <param name="value">If true, increments the current status of building</param>
        private void SetBuildingInProgress(bool value)
        {
            lock (_buildingLock)
            {
                // Each true call needs a matching false; Build makes that call in a finally block
                // so an exception still decrements.
                if (value)
                {
                    _buildings++;
                }
                else
                {
                    _buildings--;
                }
            }
        }
        #endregion

        #region Translator dependencies

        /// <summary>
        /// Settings manager singleton
        /// </summary>
        private MixedSettingsMgr _settings;
        /// <summary>
        /// Appication specific translator
        /// </summary>
        private TranslatorWrapper _translator;
        /// <summary>
        /// Compiles SL file to DLL
        /// </summary>
        private ISLCompiler _slcompiler;
        /// <summary>
        /// Engine interface (used for dll unloading before recompiling)
        /// </summary>
        private ProtoEngine _engine;

        /// <summary>
        /// Plant table that is translated and handed out in BuildFinishedArgs; SetProject takes it
        /// from the project's plant setup, while Start accepts any table.
        /// </summary>
        private WorkingTable _table;
        #endregion

        private Thread _buildThread;
        /// <summary>
        /// Set by Abort from any thread and cleared at the start of Build; doBuild is not
        /// interrupted but checks this after translation, after compilation and when an exception
        /// occurs.
        /// </summary>
        private bool _aborting;

        public void SetProject(BasicProject project)
        {
            this._project = project;
            this._table = project.PlantSetup.Plant;
            // Throws ArgumentException if the data folder does not exist, after both fields above
            // are already assigned.
            _slcompiler.SetSourcePath(project.ProjectDataPath);
        }

        #region Events

        /// <summary>
        /// Fires right before translation starts
        /// </summary>
        public event EventHandler BuildStarted;

        /// <summary>
        /// Fires on successful build (DLL is in the OutputFile destination)
        /// </summary>
        public event EventHandler<BuildFinishedArgs> BuildFinished;

        /// <summary>
        /// Fires when build process fails
        /// </summary>
        public event EventHandler<BuildErrorArgs> BuildError;

        /// <summary>
        /// Fires when build is aborted
        /// </summary>
        public event EventHandler BuildAborted;

        #endregion

        /// <summary>
        /// Creates new background builder with provided dependencies
        /// </summary>
        /// <param name="settings">Sumo settings manager</param>
        /// <param name="translator">Sumo-specific SL project source translator</param>
        /// <param name="slcompiler">Interface to SLCompiler.dll</param>
        /// <param name="engine">Interface to DLL for unloading before recompiling</param>
        public BackgroundModelBuilder(MixedSettingsMgr settings, 
            TranslatorWrapper translator, ISLCompiler slcompiler, ProtoEngine engine)
        {
            _settings = settings;
            _translator = translator;
            _slcompiler = slcompiler;
            _engine = engine;

            // The line split from the INI file and the build folder are set once here; a negative
            // split or a missing folder throws ArgumentException and construction fails.
            _slcompiler.SetLinesSplit(INIManager.Instance.GetInteger("SLCompiler_LineSplit"));
            _slcompiler.SetBuildPath(_settings.GetBuildFolderPath());
        }

        public void Start(BasicProject project, WorkingTable table)
        {
            _project = project;
            _slcompiler.SetSourcePath(project.ProjectDataPath);
            _table = table;
            _buildThread = new Thread(new ThreadStart(Build));
            // Culture-sensitive formatting and parsing on the build thread use the invariant
            // culture instead of the user's locale.
            _buildThread.CurrentCulture = _buildThread.CurrentUICulture = CultureInfo.InvariantCulture;
            _buildThread.Name = "Build Thread";
            // A background thread does not keep the process alive on exit; Start returns at once
            // and results arrive only as events raised on this thread.
            _buildThread.IsBackground = true;
            _buildThread.Start();
        }

        /// <summary>
        /// Request to abort the translation and compilation process. Event BuildAborted is fired.
        /// </summary>
        public void Abort()
        {
            // The flag is set before the compiler is told to stop, so when control returns to
            // doBuild it reports BuildAborted instead of an error.
            _aborting = true;
            doAbort();
        }

        /// <summary>
        /// Invokes aborting if the plant is modified during build (thread safe) and set the project property IsPlantModified to true
        /// </summary>
        public void OnPlantModified(object sender, EventArgs e)
        {   // firing by plant, new thread
            // abort if cache building while modifying the plant (lock free)
            if (BuildingInProgress)
            {
                // Only a counted build is affected; the project is marked modified, and nothing in
                // this class clears that mark.
                _project.IsPlantModified = true;
                Abort();
            }
        }

        /// <summary>
        /// Translates the table to SL, then compiles the model to provided output
        /// </summary>
        public void Build()
        {
            // Subscribed only for the duration of the build so that plant edits made meanwhile
            // abort it.
            if (_project != null)
                _project.PlantModified += OnPlantModified;

            SetBuildingInProgress(true);
            // Clears an abort request left over from an earlier run.
            _aborting = false;

            try
            {
                // The current model is unloaded before doBuild so that the output DLL can be
                // deleted and rewritten.
                _engine.UnloadModel();
                doBuild();
            }
            finally
            {
                SetBuildingInProgress(false);
            }
            if (_project != null)
                _project.PlantModified -= OnPlantModified;
        }

        private void doBuild()
        {
            // Records the stage reached; the catch blocks pass it in BuildErrorArgs to name where
            // the build failed.
            BuildState bs = BuildState.Starting;

            try
            {
                // Becomes true only when the previous SL file was moved to "_old" and the DLL
                // still exists; only then can compilation be skipped.
                bool oldfile = false;
                if (string.IsNullOrEmpty(InputFile))
                {
                    throw new IOException("Input file not specified");
                }
                if (string.IsNullOrEmpty(OutputFile))
                {
                    throw new IOException("Output file not specified");
                }

                // A leftover "_old" copy is removed so the move below has a free target; if
                // deletion fails, the method waits a second, runs again from the start and
                // returns, repeating while the delete keeps failing.
                if (SumoFileHandler.Exists(InputFile + "_old"))
                {
                    try
                    {
                        SumoFileHandler.Delete(InputFile + "_old");
                    }
                    catch (Exception)
                    {
                        SumoLogger.LogInfo(LogCategory.PROJECT, "Deleting build files failed, retry in 1 second");
                        Thread.Sleep(1000);
                        doBuild();
                        return;
                    }
                }

                if (SumoFileHandler.Exists(InputFile))
                {
                    try
                    {
                        // Keeps the previous SL for comparison; if the move fails the current file
                        // is deleted instead and oldfile stays false, and if that delete fails too
                        // the same one-second retry follows.
                        SumoFileHandler.Move(InputFile, InputFile + "_old");
                        oldfile = true;
                    }
                    catch (Exception ex)
                    {
                        SumoLogger.LogException(ex);
                        try
                        {
                            SumoFileHandler.Delete(InputFile);
                        }
                        catch (Exception ex2)
                        {
                            SumoLogger.LogException(ex2);
                            SumoLogger.LogInfo(LogCategory.PROJECT, "Deleting build files failed, retry in 1 second");
                            Thread.Sleep(1000);
                            doBuild();
                            return;
                        }
                    }
                }
                // An unchanged SL file is useless without the DLL it produced, so comparison is
                // dropped when the DLL is missing.
                if (!SumoFileHandler.Exists(OutputFile))
                    oldfile = false;

                List<SumoCode> plantout = new List<SumoCode>();
                List<SumoCode> plantin = new List<SumoCode>();

                // Each plant-wide equation tab appends its code to the two lists, which are handed
                // to the translator together with the table.
                foreach (EquationTab page in _project.Environment.PlantWide.GetPages())
                {
                    page.CreatePlantWideCode(plantout, plantin);
                }


                #region Translate SL -----------------------------------------------

                // The translator writes its output to InputFile, which later becomes the
                // compiler's input.
                _translator.SetOutputFilePath(InputFile);
                
                // previous compiled plantwide code file path or default path (even if not exists yet) 
                _translator.SetPlantWideCodeFilePath(this._project.GetPlantWideCodeFilePath(false));

                // Raised on the build thread, after file rotation and before translation.
                if (BuildStarted != null)
                    BuildStarted(this, EventArgs.Empty);

                bs = BuildState.Translation;

                // Stops when translation fails, writes no file or an abort was requested; only the
                // abort case raises an event here.
                if (!_translator.Translate(_table, plantout, plantin) || !SumoFileHandler.Exists(InputFile) || _aborting)
                {
                    if (_aborting)
                    {
                        if (BuildAborted != null)
                        {
                            BuildAborted(this, EventArgs.Empty);
                        }
                    }
                    return; // if I got here, error has been thrown
                }
                #endregion --------------------------------------------------------------------
                bs = BuildState.Intermediate;

                #region Comparing build files
                // When the new SL text equals the old, the existing DLL is reported as finished
                // without calling SLCompile; this is skipped when the PullExamples GUI setting is
                // on, and read failures are only logged before a full compile.
                if (oldfile && !SumoSettings.GUISettings.PullExamples)
                {
                    try
                    {
                        StreamReader newFile = new StreamReader(InputFile);
                        string newcontent = newFile.ReadToEnd();
                        newFile.Close();

                        StreamReader oldFile = new StreamReader(InputFile + "_old");
                        string oldcontent = oldFile.ReadToEnd();
                        oldFile.Close();

                        if (newcontent == oldcontent)
                        {
                            if (BuildFinished != null)
                            {
                                BuildFinished(this, new BuildFinishedArgs(OutputFile, _table));
                            }

                            TextBroadcaster.Broadcast(this, null, BroadCastType.Status, 
                                LanguageSupport.Instance().Translate("@TR_MODELBUILDER_OLDDLLGOOD"));
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        SumoLogger.LogException(ex);
                    }
                }
                #endregion

                #region Compile --------------------------------------------------
                // An INI value of "onlyxml" for "nocompile", in any letter case, ends the build
                // after translation with just a status message and no finished or error event.
                if (INIManager.Instance.Value("nocompile").ToLowerInvariant() == "onlyxml")
                {
                    TextBroadcaster.Broadcast(this, this, BroadCastType.Status, "XML ready");
                    return;
                }
                // The old DLL is removed so that its presence after compiling reflects this run;
                // an IOException becomes a GUIFriendlyException carrying the path, handled by the
                // first catch below.
                if (SumoFileHandler.Exists(OutputFile))
                {
                    try
                    {
                        SumoFileHandler.Delete(OutputFile);
                    }
                    catch (IOException ex)
                    {
                        SumoLogger.LogException(ex);
                        throw new GUIFriendlyException(string.Format("Unable to delete output file"), "@ERROR_MODELBUILDER_UNABLETODELETEDLL", ExceptionSource.FILE) { Data = { { ExDataKey.FILE, this.OutputFile } } };
                    }
                }

                // SetInputFile throws ArgumentException if the file is missing, and SetOutputFile
                // throws if the path is empty.
                _slcompiler.SetInputFile(InputFile);
                _slcompiler.SetOutputFile(OutputFile);

                bs = BuildState.Compilation;

                // deleting old compilation errors
                CompilationErrorToHuman.TidyDirectory(_project.ProjectDataPath);

                // Apart from the Aborted result checked below, success is judged by whether the
                // DLL exists afterwards, not by this value.
                CompilationResult compres = _slcompiler.SLCompile();

                bs = BuildState.Finishing;

                // An abort reported by the compiler without a request through Abort ends the build
                // with no event at all.
                if (compres == CompilationResult.Aborted && !_aborting)
                {
                    return;
                }

                #endregion

                // Abort takes precedence; otherwise an existing DLL means success and a missing
                // one means compilation failed.
                if (_aborting)
                {
                    if (BuildAborted != null)
                    {
                        BuildAborted(this, EventArgs.Empty);
                    }
                }
                else if (SumoFileHandler.Exists(OutputFile))
                {
                    if (BuildFinished != null)
                    {
                        BuildFinished(this, new BuildFinishedArgs(OutputFile, _table));
                    }
                }
                else
                {                    
                    // A general failure message containing the compiler's LastError is broadcast
                    // first, then per-equation details.
                    TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.ModelBuilding, LanguageSupport.Instance().Translate("@ERROR_MODELBUILDER_SLCOMPILERFAILED", _slcompiler.LastError), "", BasicErrorTypes.Error));
                    #region CompilationErrorsHumanized
                    try
                    {
                        // Reads the error records in the project data folder, which was tidied
                        // just before compiling, so they belong to this compilation.
                        List<CompilationError> bad_eqns = CompilationErrorToHuman.CheckDirectory(_project.ProjectDataPath);
                        // At most three errors are detailed; after the third, a message with the
                        // total count follows, so five errors give three detailed entries and a
                        // count of 5, and exactly three still get the count message.
                        int i = 0;
                        foreach (CompilationError err in bad_eqns)
                        {
                            StringBuilder stb = new StringBuilder();
                            stb.Append("FILE:    "); stb.Append(err.FileName);
                            stb.Append("\nLINE:    "); stb.Append(err.Line);
                            stb.Append("\nMESSAGE: "); stb.Append(err.Message);
                            stb.Append("\nCPPEQ:   "); stb.Append(err.CPPEquation);
                            stb.Append("\nXMLEQ:   "); stb.Append(err.Equation);
                            stb.Append("\nVARIABLES:");
                            foreach (KeyValuePair<string, string> kvp in err.VariableTypes)
                            {
                                stb.Append("\n  ");
                                stb.Append(kvp.Key);
                                stb.Append(": ");
                                stb.Append(kvp.Value);
                            }
                            // Each error yields two messages: the equation as an Error and the
                            // detailed block as Info.
                            TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.ModelBuilding, err.Equation, "", BasicErrorTypes.Error));
                            TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.ModelBuilding, stb.ToString(), "", BasicErrorTypes.Info));
                            i++;
                            if (i >= 3)
                            {
                                TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.ModelBuilding, LanguageSupport.Instance().Translate("@ERROR_MODELBUILDER_COMPILATIONERRORCOUNT", bad_eqns.Count.ToString()), "", BasicErrorTypes.Error));
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failing to read or format the errors is only logged; BuildError is still
                        // raised below.
                        SumoLogger.LogException(ex);
                    }
                    #endregion
                    if (BuildError != null)
                    {
                        // The stage is fixed as Compilation rather than taken from bs, which is
                        // Finishing at this point.
                        BuildError(this, new BuildErrorArgs(LanguageSupport.Instance().Translate("@ERROR_MODELBUILDER_SLCOMPILERFAILED", _slcompiler.LastError), BuildState.Compilation));
                    }
                }
            }
            catch (GUIFriendlyException exception)
            {
                // Handled the same whether or not an abort was requested: logged with its data,
                // then broadcast and reported with the localized text of its language entry and
                // the stage reached.
                SumoLogger.LogException(exception);
                SumoLogger.LogError(LogCategory.EXCEPTION, exception.DataToString());
                TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.ModelBuilding, LanguageSupport.Instance().Translate(exception.LangEntry, exception.GetLangParams()), "", BasicErrorTypes.Error));
                if (BuildError != null)
                {
                    BuildError(this, new BuildErrorArgs(LanguageSupport.Instance().Translate(exception.LangEntry, exception.GetLangParams()), bs));
                }
            }
            catch (Exception exception)
            {
                // During an abort any other exception is taken as its effect and reported only as
                // BuildAborted, without logging; otherwise message and stack trace are logged,
                // broadcast and passed in BuildError.
                if (_aborting)
                {
                    if (BuildAborted != null)
                    {
                        BuildAborted(this, EventArgs.Empty);
                    }
                }
                else
                {
                    SumoLogger.LogException(exception);
                    TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.ModelBuilding, LanguageSupport.Instance().Translate("@ERROR_MODELBUILDER_EXCEPTION", (exception.Message + exception.StackTrace)), "", BasicErrorTypes.Error));
                    if (BuildError != null)
                    {
                        BuildError(this, new BuildErrorArgs("Inner Exception: " + exception.Message + "\n" + exception.StackTrace, bs));
                    }
                }
            }
        }

        private void doAbort()
        {
            // Clears the reference only when the thread state is exactly Background, not when it
            // is also sleeping or waiting; the thread itself keeps running and stops through the
            // flag and the compiler abort.
            if (_buildThread != null && _buildThread.ThreadState == ThreadState.Background)
            {
                _buildThread = null;
            }

            // Per the interface, this has no effect if compilation already ended and deletes the
            // output DLL if it exists.
            _slcompiler.Abort();
        }
    }
}
