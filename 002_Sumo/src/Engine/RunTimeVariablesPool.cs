using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Sumo.Engine.Interfaces;
using Sumo.Support.Logging;
using System.Threading;
using System.Globalization;
using Sumo.Support.EventArguments;

namespace Sumo.Engine
{
    /// <summary>
    /// A structure for the listened variable
    /// </summary>
    struct ListenedVariable
    {
        public string AskString; 
        public Variable Host; 
        public int ArrayIndex;

        public ListenedVariable(string askstring, Variable host, int arrayindex)
        { AskString = askstring; Host = host; ArrayIndex = arrayindex; }
    }

    /// <summary>
    /// A class to avoid the leakage of SumoGUI outside the Engine... ehe...
    /// </summary>
    class ListenerData
    {
        public string Name
        { get; set; }

        public List<IVariablesListener> Listeners = new List<IVariablesListener>();

        public int AlwaysCounter;

        /// <summary>
        /// Construct the listener data with the associated name
        /// </summary>
        /// <param name="name">The name of the variable</param>
        public ListenerData(string name)
        { this.Name = name; }
    }

    /// <summary>
    /// ListenedVariables Pool
    /// 
    /// This class serves as a go-between of the ProtoEngine and the listeneres
    /// 
    /// The fist priority in this class is to manage a thread on which to make the changes
    /// until the next call to it. One major problem of this implementation is the concurrency issues.
    /// As this variable "reads" and "controls" GUI operations, it is mandatory to make all the changes
    /// on the same thread that created the GUI otherwise this class (i.e: the proto engine) would have to
    /// know the GUI to update it (which is something we must avoid) or must find a way to pump events (
    /// instead of invoking methods).
    /// 
    /// Every time this class needs to update the target listeners, it marks the last tick to the current one,
    /// And sets a flag that holds this class before performing any operation on the engine. That is the simplest
    /// way to wake up the engine when needed, but moreover we need to do a thread that, if after a few miliseconds
    /// does not receive another call to this class, allows the engine to wake up again, and ensures that the last
    /// values are go to the GUI.
    /// 
    /// Solved once the dual problem. Is it possible to implement the protoengine has no GUI dependency without
    /// losing performance on a complex simulation?
    /// </summary>
    class RunTimeVariablesPool
    {
        #region Fields

        /// <summary>
        /// Throttle window in milliseconds during which only listeners flagged Always receive
        /// values.
        /// </summary>
        public static int RefreshTime = 200;

        /// <summary>
        /// Default-valued sentinel returned by LookForVar when nothing matches.
        /// </summary>
        public static ListenedVariable _novar;
        public static ListenedVariable _novar2;

        private ProtoEngine _engine;

        private bool _lastdatacomdelayed;

        private static RunTimeVariablesPool _instance = new RunTimeVariablesPool();

        private Dictionary<ListenedVariable, ListenerData> _listeners = new Dictionary<ListenedVariable, ListenerData>();

        private double _lasttime = -1;

        private Dictionary<string, Variable> coreVariables = null;
        #endregion

        #region Event Handlers

        /// <summary>
        /// Executed when the model is loaded
        /// </summary>
        public void OnModelLoaded(object sender, ModelLoadedArgs e)
        {
            SumoLogger.LogDebug(LogCategory.GUI_OPERATION, "CoreVariablesLoaded");
            if (!e.Success)
                return;

            this.coreVariables = e.Core.Variables;
        }

        /// <summary>
        /// When the model is unloaded, we get rid of all variables
        /// </summary>
        public void OnModelUnloaded(object sender, EventArgs e)
        {
            this.coreVariables = null;
        }

        #endregion
        #region Methods

        public void SimulationFinished(ProtoEngine engine, double time)
        {
            SumoLogger.LogTrace(LogCategory.TEST,
                string.Format("{0} - {1} SimulationFinished()", Thread.CurrentThread.ManagedThreadId, Thread.CurrentThread.Name));

            _engine = engine;
            // Flushes the last values if the final notification arrived during a throttle window
            // and so was withheld from most listeners.
            if (_lastdatacomdelayed)
            {
                _delaying = false;
                _lastdatacomdelayed = false;
                foreach (ListenedVariable lv in this.ListenedVariables)
                    NotifyVariable(lv, time, false);
            }
        }

        public void ListenToVariable(string sumoName, IVariablesListener listener)
        {
            SumoLogger.LogTrace(LogCategory.TEST,
                string.Format("{0} - {1} ListenToVariable({2})", Thread.CurrentThread.ManagedThreadId, Thread.CurrentThread.Name, sumoName));

            if (this.coreVariables == null)
            {
                SumoLogger.LogError(LogCategory.GUI_OPERATION, "Call to ListenToVariable when core variables are not loaded\n" + Environment.StackTrace);
                return;
            }

            // Order of record: the double value is the core variable name,
            // the variable name is the full sumo name with indexes, and the
            // last int is the array index number.
            string key; // Variable core string
            int index = -1;

            // The main idea is that by convention we could call names
            // addressed to individual array elements by names like Sumo(10) etc.
            // So, once identified, we must change the name by indexing it in the
            // core object.

            int s = sumoName.IndexOf('(');
            if (s >= 0)
            {
                key = sumoName.Substring(0, s);
                // Text after "(" with ")" removed is parsed, e.g. "Flow(10)" gives key "Flow" and
                // index 10; a non-numeric index throws FormatException.
                index = Convert.ToInt32(sumoName.Substring(s + 1).Replace(")", ""));
            }
            else key = sumoName;

            if (this.coreVariables.ContainsKey(key))
            {
                // You bet that core is double by default, and if this is
                // an array variable, the values will be like: name(1)
                // if the target is a single variable, what we received is
                // array(index).. so for this reason, we now know if this
                // action request spotted another variable.

                // If what we receive is an array (string approach) or a single
                // variable (plus a index), add. This is not what this process is
                // interested in (new variables).
                if (s < 0 || this.coreVariables[key].Type == CType_e.REALARRAY)
                {
                    // The listened variable contains the request formally, the 
                    // name is just used for displaying purposes.. and the Host
                    // what is actually needed for GUI operations.

                    ListenedVariable lv = new ListenedVariable(sumoName, this.coreVariables[key], index);
                    // Keys compare by ask string, host and index, so "Flow(1)" and "Flow(2)" are
                    // separate entries.
                    if (!_listeners.ContainsKey(lv))
                    {
                        // If there is no active listener for this variable, add one!
                        _listeners.Add(lv, new ListenerData(sumoName));
                    }

                    // A listener is added once, so AlwaysCounter counts each Always listener only
                    // once per variable.
                    if (!_listeners[lv].Listeners.Contains(listener))
                    {
                        // the new listener!
                        _listeners[lv].Listeners.Add(listener);
                        if (listener.GetAlways()) _listeners[lv].AlwaysCounter++;
                    }
                }
            }
        }

        private ListenedVariable LookForVar(string sumoName)
        {
            foreach (ListenedVariable lv in _listeners.Keys)
            {
                if (lv.AskString == sumoName) return lv;
            }

            return _novar;
        }

        public void UnlistenToVariable(string sumoName, IVariablesListener listener)
        {
            SumoLogger.LogTrace(LogCategory.TEST,
                string.Format("{0} - {1} UnlistenToVariable({2})", Thread.CurrentThread.ManagedThreadId, Thread.CurrentThread.Name, sumoName));

            ListenedVariable lv = LookForVar(sumoName);
            // The sentinel has a null AskString, so it only matches when no key was found.
            if (!lv.Equals(_novar) && _listeners[lv].Listeners.Contains(listener))
            {
                if (listener.GetAlways()) _listeners[lv].AlwaysCounter--;
                _listeners[lv].Listeners.Remove(listener);
                // The entry is dropped with its last listener so it is no longer polled.
                if (_listeners[lv].Listeners.Count == 0) _listeners.Remove(lv);
            }
        }

        public void OnSystemStateLoad(ListenedVariable lv, double value)
        {
            if (_listeners.ContainsKey(lv))
                foreach (var x in _listeners[lv].Listeners)
                    if ( x != null)
                        x.LoadSystemStateValue(value);
        }

        public List<ListenedVariable> ListenedVariables
        {
            get
            {
                SumoLogger.LogTrace(LogCategory.TEST,
                    string.Format("{0} - {1} ToList()", Thread.CurrentThread.ManagedThreadId, Thread.CurrentThread.Name));

                return _listeners.Keys.ToList();
            }
        }

        /// <summary>
        /// Empties every listener and stops a pending delay
        /// </summary>
        public void Reset()
        {
            // Copies are iterated because Empty may call back and change the collections.
            List<ListenerData> data = new List<ListenerData>(_listeners.Values);
            foreach (ListenerData ld in data)
            {
                List<IVariablesListener> listeners = new List<IVariablesListener>(ld.Listeners);
                foreach (var x in listeners)
                    if (x != null)
                        x.Empty();
            }

            lock (_delayLock)
            {
                if (_delaying)
                {
                    _delaying = false;
                    // Abort stops the sleeping throttle thread so a new window can start right
                    // away.
                    _thread.Abort();
                }
            }

            _lasttime = -1;
        }

        /// <summary>
        /// Removes all the listened variables
        /// </summary>
        public void Clear()
        {
            SumoLogger.LogTrace(LogCategory.TEST,
                string.Format("{0} - {1} Clear()", Thread.CurrentThread.ManagedThreadId, Thread.CurrentThread.Name));

            _listeners.Clear();
        }

        #region for the timer

        public void NotifyVariables(ProtoEngine engine, double time)
        {
            // Read once so every variable in this pass uses the same throttle decision.
            bool delaying = _delaying;

            _engine = engine;
            foreach (ListenedVariable lv in this.ListenedVariables)
            {
                // While throttled, only variables with at least one Always listener are polled at
                // all.
                if (!delaying || _listeners[lv].AlwaysCounter > 0)
                    NotifyVariable(lv, time, delaying);
            }

            lock (_delayLock)
            {
                // Records whether this pass was withheld, so SimulationFinished knows to flush.
                _lastdatacomdelayed = _delaying;
                if (!_delaying)
                {
                    // Create a new thread for that, the thread will take care of it...
                    _delaying = true;
                    _lasttime = time;

                    _thread = new Thread(new ThreadStart(timer_Tick));
                    // Invariant culture keeps number formatting on this thread independent of the
                    // user's locale.
                    _thread.CurrentCulture = _thread.CurrentUICulture = CultureInfo.InvariantCulture;

                    _thread.Start();
                }
            }
        }

        public void NotifyVariable(ListenedVariable lv, double time, bool delaying)
        {
            if (_listeners.ContainsKey(lv))
            {
                string str = "";
                double val = 0;

                if (lv.Host.Type == CType_e.STRING)
                {
                    str = _engine.GetCurrentStringValue(lv);
                    foreach (var x in _listeners[lv].Listeners)
                    {
                        if (x != null)
                        {
                            // Always listeners get every value; others get one only outside a
                            // throttle window, when drawing is also allowed.
                            if (x.GetAlways() || !delaying)
                                x.SetVariable(time, str);
                            if (!delaying)
                                x.DrawAllowedNow();
                        }
                    }
                }
                else
                {
                    val = _engine.GetCurrentValue(lv);
                    foreach (var x in _listeners[lv].Listeners)
                    {
                        if (x != null)
                        {
                            if (x.GetAlways() || !delaying)
                                x.SetVariable(time, val);
                            if (!delaying)
                                x.DrawAllowedNow();
                        }
                    }
                }
            }
        }

        private void timer_Tick()
        {
            GC.Collect();

            Thread.Sleep(RefreshTime);

            // Ends the window without the lock; the next NotifyVariables call starts a new one.
            _delaying = false;
        }

        #endregion

        #endregion
        #region Properties

        public static RunTimeVariablesPool Instance { get { return _instance; } }

        #endregion
        #region Singleton Implemnetation, Stop instantating this!

        private RunTimeVariablesPool()
        {
        }

        #endregion

        #region Thread support
        private object _delayLock = new object();
        private Thread _thread = null;
        private bool _delaying = false;
        #endregion
    }
}
