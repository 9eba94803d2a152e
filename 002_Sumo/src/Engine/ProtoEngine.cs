/*
 * Wraps one SumoCore and turns its callbacks into engine state and events. The constructor
 * subscribes to the core's datacomm, message and sim-finished events. LoadModel initializes the
 * core model, sets the stop time and datacomm interval, sends the plant's initialization commands
 * and issues "start". It then reads the model-kind flags and raises BeforeModelLoaded followed by
 * ModelLoaded. Core messages are split on '#', and their six-character codes trigger one-shot
 * responses, the error flag and run-state changes. Datacomm callbacks push the current simulation
 * time into the shared RunTimeVariablesPool singleton, which UnloadModel resets and clears.
 */
using System;
using System.Collections.Generic;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
using Sumo.Support;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;

namespace Sumo.Engine
{
    /// <summary>
    ///   This class provides communication service between the simulation kernel
    ///   and Sumo
    /// </summary>
    internal class ProtoEngine
    {
        #region Variables

        /// <summary>
        /// Stop time in days, set by setStopTimeDataComm as the given stop time divided by
        /// DAY_TO_MS. It is static, so every instance shares one value. It is passed to the pool
        /// when code 530004 arrives and to CallbackEnded after each datacomm.
        /// </summary>
        private static double _stopTime = -1;
        /// <summary>
        /// Refers to the pool singleton that receives time notifications and listener values.
        /// </summary>
        private RunTimeVariablesPool _pool;
        /// <summary>
        /// Position of Sumo__StopTime in the core's variable table, captured in LoadModel after
        /// "start". GetStopTimeInDays reads the stop time through this index.
        /// </summary>
        private int StopTimeIndex;
        /// <summary>
        /// File name given to the last LoadSystemState call; it is handed to SystemStateLoaded
        /// handlers once code 530041 arrives.
        /// </summary>
        private string _systemstatexml;
        #endregion Variables

        #region Properties
    /// <summary>
    /// Cleared when the core reports code 530045 after a save.
    /// </summary>
    private bool BlockedForSave { get; set; }

        #region IsRunning

        /// <summary>
        /// Set true by codes 530008 and 530002, set false by codes 530003 and 530004, and set false
        /// by UnloadModel; SaveSystemState refuses to save while it is true.
        /// </summary>
        public bool IsRunning { get; private set; }

        #endregion IsRunning

        #region AlgebraicModel

        /// <summary>
        ///   Gets a value indicating whether the loaded model is an Algebraic model
        /// </summary>
        /// <value><c>true</c> if the loaded model is an Algebraic model; otherwise, <c>false</c>.</value>
        public bool AlgebraicModel { get; private set; }

        #endregion AlgebraicModel

        #region DynamicModel
        /// <summary>
        /// True when the core reports Sumo__IntegratedModel as "1" after a successful load.
        /// </summary>
        public bool DynamicModel { get; private set; }
        #endregion DynamicModel

        /// <summary>
        ///   Gets a value indicating whether the engine returned to an error 
        ///   during the last run
        /// </summary>
        /// <value><c>true</c> if [erroneous run]; otherwise, <c>false</c>.</value>
        public bool ErrorousRun { get; private set; }

        /// <summary>
        /// Core callbacks are routed here from construction on, and the core status starts at
        /// NotLoaded.
        /// </summary>
        public ProtoEngine(MixedSettingsMgr settings, SumoCore core)
        {
            Core = core;
            _pool = RunTimeVariablesPool.Instance;
            Core.DataComm += coreDataComm;
            Core.CoreMessages += Core_CoreMessages;
            Core.SimFinished += Core_SimFinished;

            Enabled = true;
            IsModelLoaded = false;
            Core.ModelLoaded = ModelLoadedStatus.NotLoaded;
            IsRunning = false;

            SkipLoadScriptOnce = false;
        }

        /// <summary>
        /// When false, datacomm callbacks are ignored, the time readers return 0 and the by-name
        /// GetCurrentValue returns -1.
        /// </summary>
        public bool Enabled { get; set; }
        public SumoCore Core { get; private set; }
        /// <summary>
        /// Cleared at the start of LoadModel and set once code 530004 has been handled.
        /// </summary>
        public bool Initialized { get; private set; }

        /// <summary>
        /// One-shot flag: the next LoadModel skips sending the initialization commands and then
        /// resets the flag.
        /// </summary>
        public bool SkipLoadScriptOnce { get; set; }
        public bool IsModelLoaded { get; set; }
        #endregion Properties

        #region Events

    public event EventHandler<StringEventArgs> SystemStateLoaded;
        public event EventHandler<ModelLoadedArgs> ModelLoaded;
        public event EventHandler<ModelLoadedArgs> BeforeModelLoaded;
        public event EventHandler ModelUnloaded;
        public event EventHandler<ModelLoadedArgs> ModelInitialized;
        public event EventHandler<ModelLoadedArgs> AfterModelInitialized;
        #endregion Events

        /// <summary>
        /// One-shot handlers keyed by six-character message code; an entry is dropped after its
        /// actions run.
        /// </summary>
        private Dictionary<string, IList<Action>> _responses = new Dictionary<string, IList<Action>>();

        /// <summary>
        /// Duplicates are kept, so adding the same action twice runs it twice. Only keys of exactly
        /// six characters can ever match, because lookup uses the first six characters of each
        /// message.
        /// </summary>
        public void AddResponse(string message, Action action)
        {
            if (!_responses.ContainsKey(message))
            {
                _responses[message] = new List<Action>();
            }
            _responses[message].Add(action);
        }

        /// <summary>
        /// Does nothing; finish handling is driven by code 530004 in Core_CoreMessages.
        /// </summary>
        private void Core_SimFinished(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Triggered when sumo core receives a message from SMT 
        /// </summary>
        /// <remarks></remarks>
        void Core_CoreMessages(object sender, StringEventArgs e)
        {
            // A null or empty payload is ignored.
            if (String.IsNullOrEmpty(e.Message)) return;
            // Several messages can arrive in one payload. For example, "#530008 run##530003 x"
            // yields two entries, and empty pieces are dropped.
            string[] messages = e.Message.Split("#".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            foreach (string message in messages)
            {
                SumoLogger.LogDebug(LogCategory.ENGINE, message);
    
                // A message needs at least seven characters: six for the code and one separator
                // that Substring(7) skips. "530003" alone is broadcast as unformatted, while
                // "530003 " gives code "530003" with empty text.
                if (message.Length < 7)
                {
                    TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.CoreMessages, 
                                                                    LanguageSupport.Instance().Translate(
                                                                        "@WARNING_CORE_MESSAGE_UNFORMATTED", message), 
                                                                    "", BasicErrorTypes.Info));
                    continue;
                }
                // The seventh character is treated as a separator and is not passed on.
                string code = message.Substring(0, 6);

                // We are looking for responses
                if (_responses.ContainsKey(code))
                {
                    // Responses run before the switch below, so they see the state as it was
                    // before this message's updates. Clearing and removing the entry makes each
                    // registration fire once.
                    foreach (Action action in _responses[code])
                    {
                        action();     
                    }
                    _responses[code].Clear();
                    _responses.Remove(code);
                }

                // Any code starting with "2" marks the run as erroneous; only Start resets the
                // flag.
                if (code.StartsWith("2")) 
                {
                    ErrorousRun = true;
                }

                switch (code)
                {
                    // Promotes the core status to Initialized and raises the init events only when
                    // the status is Loaded. Every 530004 still ends the run, notifies the pool
                    // with the stop time in days, raises SimulationFinished and sets Initialized.
                    case "530004":
                        // message = Ok to send input commands i.e. model was just loaded 
                        if (Core.ModelLoaded == ModelLoadedStatus.Loaded)
                        {
                            Core.ModelLoaded = ModelLoadedStatus.Initialized;
                            if (ModelInitialized != null)
                                ModelInitialized(this, new ModelLoadedArgs(Core,true));
                            if (AfterModelInitialized != null)
                                AfterModelInitialized(this, new ModelLoadedArgs(Core, true));
                        }
                        IsRunning = false;
                        _pool.SimulationFinished(this, _stopTime);
                        SumoLogger.LogTrace(LogCategory.CORE_COMMUNICATION, "Simulation Finished");
                        if (SimulationFinished != null) SimulationFinished(this, EventArgs.Empty);
                        Initialized = true;
                        break;
                    case "530041":
                        // Handlers receive the file name recorded by LoadSystemState, not file
                        // contents.
                        if (SystemStateLoaded != null) SystemStateLoaded(this, new StringEventArgs(_systemstatexml));
                        SumoLogger.LogDebug(LogCategory.ENGINE, "System state loaded");
                        break;
                    case "530045":
                        BlockedForSave = false;
                        SumoLogger.LogDebug(LogCategory.ENGINE, "System state saved");
                        break;
                    case "530003": // message = stop
                        IsRunning = false;
                        break;
                    case "530008": // message = running
                        IsRunning = true;
                        break;
                    case "530002": // message = paused
                        IsRunning = true;
                        break;
                }
                // Raised for every well-formed message, including codes the switch ignores, with
                // the text after the separator.
                if (CoreMessageArrived != null)
                {
                    CoreMessageArrived(this, new CoreMessageEventArgs(code, message.Substring(7)));
                }
            }
        }

        #region Simulation
        /// <summary>
        /// Returns false and raises both load events with false when InitModel returns nonzero. An
        /// exception, for example a missing Sumo__StopTime entry in the Dictionary indexer,
        /// propagates to the caller.
        /// </summary>
        public bool LoadModel(string modelFilePath, WorkingTable plant)
        {
            Initialized = false;
            _stopTime = 0;

            IsModelLoaded = false;
            Core.ModelLoaded = ModelLoadedStatus.NotLoaded;

            SumoLogger.LogDebug(LogCategory.ENGINE, String.Format("Loading model ... ({0})", modelFilePath));
            //  create the simulation…
            if (Core.InitModel(modelFilePath, true) != 0)
            {
                SumoLogger.LogDebug(LogCategory.ENGINE, "Model loading failed");
                if (BeforeModelLoaded != null) BeforeModelLoaded(this, new ModelLoadedArgs(Core, false));
                if (ModelLoaded != null) ModelLoaded(this, new ModelLoadedArgs(Core, false));
                return false;
            }
            // Stop time 0 and a datacomm interval of 1 before the initialization commands are
            // sent.
            setStopTimeDataComm(0, 1);

            // 2. Set up an algebraic simulation! And send the initial values...
            if (!SkipLoadScriptOnce)
            {
                SumoLogger.LogDebug(LogCategory.ENGINE, "Model loaded, sending commands");
                // Commands are sent blocking and one at a time, in the order the plant returns
                // them.
                foreach (string command in plant.GetInputCommandsForCore(Core, SCSType.Initialize))
                {
                    Core.CSumo_Command_Send_Blocking(command);
                }
                SumoLogger.LogDebug(LogCategory.ENGINE, "Commands sent");
            }
            else
            {
                // The plant call is still made while its commands are discarded. The flag is reset
                // here so only one load skips the script.
                plant.GetInputCommandsForCore(Core, SCSType.Initialize);
                SkipLoadScriptOnce = false;
                SumoLogger.LogDebug(LogCategory.ENGINE, "Model loaded, commands skipped");
            }

            // StopTimeIndex is read after "start". The dictionary indexer throws
            // KeyNotFoundException when the variable is absent.
            Core.CSumo_Command_Send("start");
            StopTimeIndex = Core.Variables["Sumo__StopTime"].ArrayIndex;

            // Both flags compare the core's text value exactly with "1"; any other text means
            // false.
            AlgebraicModel = Core.CSumo_Var_Get("Sumo__AlgebraicModel") == "1";
            DynamicModel = Core.CSumo_Var_Get("Sumo__IntegratedModel") == "1";
            IsModelLoaded = true;

            // BeforeModelLoaded always precedes ModelLoaded, matching the order used on the
            // failure path.
            if (BeforeModelLoaded != null) BeforeModelLoaded(this, new ModelLoadedArgs(Core, true));
            if (ModelLoaded != null) ModelLoaded(this, new ModelLoadedArgs(Core,true));
            Core.ProcessMessages();
            return true;
        }

        /// <summary>
        /// Flags and core status are cleared first, so anything triggered later sees the model as
        /// unloaded. The pool is reset and cleared before the core unloads, and ModelUnloaded is
        /// raised last.
        /// </summary>
        public void UnloadModel()
        {
            IsModelLoaded = false;
            IsRunning = false;
            Core.ModelLoaded = ModelLoadedStatus.NotLoaded;

            SumoLogger.LogDebug(LogCategory.ENGINE, "Unloading model ...");

            _pool.Reset();
            _pool.Clear();
            Core.UnloadModel();
            if (ModelUnloaded != null) ModelUnloaded(this, EventArgs.Empty);
            SumoLogger.LogDebug(LogCategory.ENGINE, "Model unloaded");
        }
        #region System state

        /// <summary>
        ///   Saves the system state.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <remarks>
        /// </remarks>
        public void SaveSystemState(string fileName)
        {

            // The status comparison relies on the enum ordering. With no saveable state, an
            // existing file is deleted so an older state is not left behind, and a failed delete
            // is only logged.
            if (!IsModelLoaded || Core.ModelLoaded < ModelLoadedStatus.Loaded || IsRunning)
            {
                
                SumoLogger.LogDebug(LogCategory.ENGINE, string.Format("No system state to save delete old one."));
                try
                {
                    if (SumoFileHandler.Exists(fileName))
                    {
                        SumoFileHandler.Delete(fileName);    
                    }
                }
                catch (Exception)
                {
                    SumoLogger.LogDebug(LogCategory.ENGINE, string.Format("Failed to delete old systemstate"));    
                }
            }
            else
            {
                SumoLogger.LogDebug(LogCategory.ENGINE, String.Format("Saving system state ... ({0})", fileName));
                
                // this is the savestate command
                Core.CSumo_Command_Send_Blocking(string.Format("save \"{0}\"", fileName));
                SumoLogger.LogDebug(LogCategory.ENGINE, "Return from SaveSystemState");
            }
        }
        #endregion System state

        /// <summary>
        ///   Loads the system state.
        /// </summary>
        /// <remarks>
        /// </remarks>
        public void LoadSystemState(String fileName)
        {
            SumoLogger.LogDebug(LogCategory.ENGINE, String.Format("Loading system state ... ({0})", fileName));
            // The send is non-blocking, so SystemStateLoaded is raised later from the message
            // handler when code 530041 arrives.
            _systemstatexml = fileName;
            // this is the loadstate command
            string statefile = String.Format("load \"{0}\"", fileName);
            Core.CSumo_Command_Send(statefile);
        }

        /// <summary>
        ///   The 'build finished' event handler
        /// </summary>
        /// <param name="e">Holds the model file where the generated model was saved</param>
        /// <remarks>
        /// </remarks>
        public void OnBuildFinished(object sender, BuildFinishedArgs e)
        {
            // An exception is logged and the model is unloaded, and loaded stays false. Both that
            // case and a false return from LoadModel broadcast the same error, but only the
            // exception path unloads.
            bool loaded = false;
            try
            {
                loaded = LoadModel(e.ModelFilePath, e.Plant);
            }
            catch (Exception exception)
            {
                SumoLogger.LogException(exception);
                UnloadModel();
            }

            if (!loaded)
            {
                TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.CoreMessages,
                                                                "Sumo can't load the built model file", "",
                                                                BasicErrorTypes.Error));
            }
        }
        #endregion Simulation

        #region Callback
        public event EventHandler CallbackStarted;
        public event EventHandler<CallbackEndedEventArgs> CallbackEnded;
        
        /// <summary>
        /// Triggered when sumo core does datacomm
        /// </summary>
        /// <remarks></remarks>
        private void coreDataComm(object sender, EventArgs e)
        {
            SumoLogger.LogTrace(LogCategory.GUI_OPERATION, "protoengine datacomm");
            // A disabled engine raises neither CallbackStarted nor CallbackEnded.
            if (!Enabled) return;
            if (CallbackStarted != null) CallbackStarted(this, EventArgs.Empty);
            // Stays -1.0 if reading the time fails. The finally block still raises CallbackEnded,
            // so every CallbackStarted is paired with an end.
            double time = -1.0;
            try
            {
                time = Core.CSumo_Var_Get_Time_Double();
                _pool.NotifyVariables(this, time);
                
            }
            catch (Exception exception)
            {
                SumoLogger.LogException(exception);
            }
            finally
            {
                if (CallbackEnded != null) CallbackEnded(this, new CallbackEndedEventArgs(time, _stopTime));
            }
        }
        #endregion Callback

        #region Calculations
        /// <summary>
        /// Returns 0 when disabled or when no model is loaded, so 0 is also the value for a
        /// not-running engine.
        /// </summary>
        public double GetCurrentSimTimeInDays()
        {
            if (Enabled && Core != null && IsModelLoaded)
            {
                return Core.CSumo_Var_Get_Time_Double();
            }
            return 0;
        }
        public double GetStopTimeInDays()
        {
            if (Enabled && Core != null && IsModelLoaded)
            {
                // Dividing the integer stop time in milliseconds by DAY_TO_MS gives days; for
                // example, two days' worth of milliseconds returns 2.0. The cast avoids integer
                // division.
                return (double)Core.CSumo_Var_Get_Int_Pos(StopTimeIndex)/ Constants.UnitConversion.DAY_TO_MS;
            }
            return 0;
        }
        
        /// <summary>
        /// Returns -1 for an unknown or empty name, which cannot be told apart from a real value of
        /// -1.
        /// </summary>
        public double GetCurrentValue(string variable)
        {
            if (Enabled && !String.IsNullOrEmpty(variable) && Core != null && Core.Variables != null &&
                Core.Variables.ContainsKey(variable))
            {
                return SumoConverter.ToDouble(Core.CSumo_Var_Get(variable));
            }
            return -1;
        }

        /// <summary>
        /// Dispatches on the host variable type. For REAL, an intType of 0 reads the scalar by
        /// position and any other intType reads element 0 of the array. REALARRAY with a negative
        /// index yields NaN, and other types are read by name through AskString. No Enabled or load
        /// check is made.
        /// </summary>
        public double GetCurrentValue(ListenedVariable lv)
        {
            switch (lv.Host.Type)
            {
                case CType_e.REAL:
                    if (lv.Host.intType == 0)
                    {
                        return Core.CSumo_Var_Get_PVT_Pos(lv.Host.ArrayIndex);
                    }
                    else
                    {
                        return Core.CSumo_Var_Get_PVTArray_Pos(lv.Host.ArrayIndex, 0);
                    }
                case CType_e.REALARRAY:
                    if (lv.ArrayIndex < 0) return double.NaN;
                    return Core.CSumo_Var_Get_PVTArray_Pos(lv.Host.ArrayIndex, lv.ArrayIndex);
                default:
                    return SumoConverter.ToDouble(Core.CSumo_Var_Get(lv.AskString));
            }               
        }
        /// <summary>
        /// Mirrors GetCurrentValue but returns text. A negative REALARRAY index gives "NaN", and
        /// other types return the core's string unconverted.
        /// </summary>
        public string GetCurrentStringValue(ListenedVariable lv)
        {
            switch (lv.Host.Type)
            {
                case CType_e.REAL:
                    if (lv.Host.intType == 0)
                    {
                        return SumoConverter.ToString(Core.CSumo_Var_Get_PVT_Pos(lv.Host.ArrayIndex));
                    }
                    else
                    {
                        return SumoConverter.ToString(Core.CSumo_Var_Get_PVTArray_Pos(lv.Host.ArrayIndex, 0));
                    }
                case CType_e.REALARRAY:
                    if (lv.ArrayIndex < 0) return "NaN";
                    return SumoConverter.ToString(Core.CSumo_Var_Get_PVTArray_Pos(lv.Host.ArrayIndex, lv.ArrayIndex));
                default:
                    return Core.CSumo_Var_Get(lv.AskString);
            }               
        }

        /// <summary>
        /// Pushes the current value of each listened variable into the pool, reading them one at a
        /// time.
        /// </summary>
        public void PollListenerValues()
        {
            foreach (ListenedVariable lv in _pool.ListenedVariables)
            {
                _pool.OnSystemStateLoad(lv,GetCurrentValue(lv));
            }
        }

        #endregion Calculations

        #region Sequence related methods

        /// <summary>
        /// Raised for every 530004 message, after the pool has been told the simulation finished.
        /// </summary>
        public event EventHandler SimulationFinished;
        /// <summary>
        /// Requests sumo to start simulation until <c>stopTime</c>, runs
        /// which do datacomm after every <c>dataComm</c> simulation seconds
        /// </summary>
        /// <param name="stopTime">Stop time in seconds</param>
        /// <param name="dataComm">Datacomm freqeuncy in seconds</param>
        /// <remarks></remarks>
        public void Start(double stopTime, double dataComm)
        {
            SumoLogger.LogDebug(LogCategory.ENGINE, "Starting simulation");
            setStopTimeDataComm(stopTime, dataComm);
            ErrorousRun = false;
            Core.CSumo_Command_Send("start");
            
        }

        /// <summary>
        /// Requests sumo to pause, simulation after completing operation
        /// at this simulation second
        /// </summary>
        /// <remarks></remarks>
        public void Pause()
        {
            SumoLogger.LogDebug(LogCategory.ENGINE, "Pausing simulation");
            Core.CSumo_Command_Send("pause");
        }

        /// <summary>
        /// Requests sumo to continue simulation until <c>stopTime</c>,
        /// runs which do datacomm after every <c>dataComm</c> simulation seconds
        /// </summary>
        /// <param name="stopTime">Stop time in seconds</param>
        /// <param name="dataComm"></param>
        /// <remarks></remarks>
        public void Continue(double stopTime, double dataComm)
        {
            SumoLogger.LogDebug(LogCategory.ENGINE, "Continuing simulation");
            setStopTimeDataComm(stopTime, dataComm);
            Core.CSumo_Command_Send("resume");
        }

        /// <summary>
        /// Requests sumo to map simulation into initial state
        /// </summary>
        /// <remarks></remarks>
        public void MapToIC()
        {
            SumoLogger.LogDebug(LogCategory.ENGINE, "Mapping simulation to IC");
            // The request is sent non-blocking, so any state change is reported later through core
            // messages.
            Core.CSumo_Command_Send("maptoic");
        }

        #endregion Sequence related methods

        #region Core Message

        public event EventHandler<CoreMessageEventArgs> CoreMessageArrived;

        #endregion Core Message

        /// <summary>
        /// Sets the stop time and data communication interval in sumo
        /// </summary>
        /// <param name="stopTime">Stop time in millisecond</param>
        /// <param name="dataComm">Data communication interval in millisecond</param>
        /// <remarks></remarks>
        private void setStopTimeDataComm(double stopTime, double dataComm)
        {
            _stopTime = stopTime / Constants.UnitConversion.DAY_TO_MS;
            long dataCommMs = Convert.ToInt64(dataComm);

            if (dataCommMs < 1)
                dataCommMs = 1;

            string stopTimeS = Convert.ToInt64(stopTime).ToString();
            string dataCommS = dataCommMs.ToString();

            SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Setting stoptime to " + stopTimeS);
            // Stop time is set before datacomm, and both commands are sent non-blocking.
            Core.CSumo_Command_Send(String.Format("set Sumo__StopTime {0}", stopTimeS));
            SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Setting datacomm to " + dataCommS);
            Core.CSumo_Command_Send(String.Format("set Sumo__DataComm {0}", dataCommS));
            SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "STDC set");
        }

        /// <summary>
        /// Returns the core's own dictionary, so changes made through it affect the core's table.
        /// </summary>
        public Dictionary<string, Variable> Variables
        {
            get { return Core.Variables; }
        }

        /// <summary>
        /// Passes the command to the core non-blocking, with no check of engine or model state.
        /// </summary>
        public void SendCommand(string command)
        {
            Core.CSumo_Command_Send(command);
        }
    }

}
