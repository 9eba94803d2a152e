/*
 * Wraps a native simulation core library that is loaded at run time. It resolves the library's
 * exported C functions into delegate fields, creates one native core handle, and exposes the
 * exports as managed methods that pass strings as zero-terminated UTF-8. LoadCore must run first.
 * InitModel then loads a model file, registers three static callbacks, starts the core session and
 * waits until a message callback reports initialisation, after which FillVariableDictionary builds
 * the variable tables. Native callbacks carry only a handle, so a static handle-to-instance map
 * routes data, message and simulation-finished notifications back to the right object as events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Sumo.Engine.Interfaces;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;
using Sumo.Support.Undomanager;
using NativeMethods = Sumo.Support.DataManipulation.NativeMethods;

namespace Sumo.Engine
{
    /// <summary>
    /// One instance owns one loaded library (pDll) and one core handle (_corehandle), and every
    /// native call passes that handle. Most wrappers call their delegate directly and so need a
    /// successful LoadCore. The wrappers that test pDll and the delegate first return null or an
    /// empty value, or do nothing, when no library is loaded.
    /// </summary>
    internal class SumoCore : IUnitProvider
    {
        #region Fields

        /// <summary>
        /// Set true just before the model is loaded and cleared by ProcessMessages when a message
        /// carrying the initialisation code arrives. InitModel polls it every 10 ms and does not go
        /// on until it is false.
        /// </summary>
        private bool _pendingInit;

        #region DLL-loaded functions

        #region Function prototypes

        /// <summary>
        /// Each prototype below mirrors a native export that uses the C calling convention. The
        /// matching field is filled in LoadCore by looking up the export by name, so a signature
        /// change on either side must be made in both places.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr csumo_get_variables_f(IntPtr handle, byte delimiter);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr csumo_create_f();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void csumo_handled_f(IntPtr handle);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void csumo_start_core_session_f(IntPtr handle, short septhread);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void csumo_command_f(IntPtr handle, IntPtr command);

        /// <summary>
        /// The callback parameter is a CallBackFunctionC, so the marshaller hands native code a
        /// function pointer that stays valid only while the managed delegate is reachable.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void csumo_datacomm_register_f(IntPtr handle, CallBackFunctionC callback);

        /// <summary>
        /// Takes a pointer to one int and returns a pointer to an int array of type codes; the
        /// callers index that array in the same order as the variable name list.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate int* csumo_get_variable_types_f(IntPtr handle, int* size);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr csumo_var_get_f(IntPtr handle, IntPtr varname);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void csumo_set_initial_mode_f(IntPtr handle, IntPtr mode);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate double csumo_var_get_time_double_f(IntPtr handle);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int csumo_int_handled_f(IntPtr handle);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int csumo_var_get_pvtarray_size_f(IntPtr handle, IntPtr name);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int csumo_var_get_pvtarray_size_pos_f(IntPtr handle, int pos);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr csumo_messages_get_all_f(IntPtr handle, char delimiter);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate double csumo_var_get_pvt_pos_f(IntPtr handle, int pos);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate long csumo_var_get_int_pos_f(IntPtr handle, int pos);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int csumo_model_load_f(IntPtr handle, IntPtr name);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int csumo_model_unload_f(IntPtr handle);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr csumo_model_get_variable_info_unit_f(IntPtr handle, IntPtr name);

        /// <summary>
        /// The result is a 16-bit value; CSumo_License_Is_Valid counts only the value 1 as valid.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int16 csumo_license_is_valid_f(IntPtr handle, IntPtr name);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr csumo_license_info_f(IntPtr handle);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int csumo_license_update_dongle_f(IntPtr handle, IntPtr filename);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr csumo_var_get_dimension_variables_f(IntPtr handle, IntPtr name, char delimiter);

        /// <summary>
        /// Reads one element of a real array: pos selects the array and elementPos the element
        /// inside it, both passed through unchanged.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate double csumo_var_get_pvtarray_pos_f(IntPtr handle, int pos, int elementPos);

        #endregion

        #region Function references

        /// <summary>
        /// These two exports share one prototype: one returns full variable names, the other the
        /// names in the core's symbol form. Both lists are parsed with delimiter 124, which is '|',
        /// and FillVariableDictionary pairs them by index.
        /// </summary>
        private csumo_get_variables_f csumo_get_variables;
        private csumo_get_variables_f csumo_get_variables_sumosymbol;
        private csumo_create_f csumo_create;
        private csumo_handled_f csumo_destroy;
        private csumo_handled_f csumo_kill;
        private csumo_handled_f csumo_force_quit;
        private csumo_handled_f csumo_wait_for_finished;
        private csumo_start_core_session_f csumo_start_core_session;
        private csumo_command_f csumo_command_send;
        /// <summary>
        /// Same prototype as the non-blocking send; only the export it is bound to differs.
        /// </summary>
        private csumo_command_f csumo_command_send_blocking;
        private csumo_datacomm_register_f csumo_datacomm_register;
        private csumo_datacomm_register_f csumo_message_callback_register;
        /// <summary>
        /// Three registration exports share the callback prototype; each receives a different
        /// static handler from InitModel.
        /// </summary>
        private csumo_datacomm_register_f csumo_datacomm_simulation_finished_register;
        private csumo_get_variable_types_f csumo_get_variable_types;
        private csumo_var_get_f csumo_var_get;
        private csumo_set_initial_mode_f csumo_set_initial_mode;
        private csumo_var_get_time_double_f csumo_var_get_time_double;
        private csumo_int_handled_f csumo_var_get_time_int;
        private csumo_var_get_pvtarray_size_f csumo_var_get_pvtarray_size;
        private csumo_var_get_pvtarray_size_pos_f csumo_var_get_pvtarray_size_pos;
        private csumo_messages_get_all_f csumo_messages_get_all;
        private csumo_var_get_pvt_pos_f csumo_var_get_pvt_pos;
        private csumo_var_get_int_pos_f csumo_var_get_int_pos;
        private csumo_model_load_f csumo_model_load;
        private csumo_model_unload_f csumo_model_unload;
        private csumo_model_get_variable_info_unit_f csumo_model_get_variable_info_unit;
        private csumo_license_is_valid_f csumo_license_is_valid;
        /// <summary>
        /// Five license queries share this prototype, which returns a pointer to a zero-terminated
        /// string that is read with PtrToString.
        /// </summary>
        private csumo_license_info_f csumo_license_machine_identification_code;
        private csumo_license_info_f csumo_license_is_valid_details;
        private csumo_license_info_f csumo_license_get_licensetype;
        private csumo_license_info_f csumo_license_get_startdate;
        private csumo_license_info_f csumo_license_get_enddate;
        private csumo_int_handled_f csumo_license_get_errorcode;
        private csumo_license_update_dongle_f csumo_license_update_dongle;
        private csumo_int_handled_f csumo_license_is_active;
        private csumo_var_get_dimension_variables_f csumo_var_get_dimension_variables;
        private csumo_var_get_pvtarray_pos_f csumo_var_get_pvtarray_pos;

        private csumo_handled_f csumo_free_string;
        
        #endregion

        #endregion

        #region DLL data

        /// <summary>
        /// All strings sent to or read from the core pass through this one UTF-8 encoder. Outgoing
        /// strings get an explicit "\0" appended because GetBytes adds no terminator.
        /// </summary>
        private readonly UTF8Encoding _encoding = new UTF8Encoding();
        /// <summary>
        /// Module handle from LoadLibrary. IntPtr.Zero means no library is loaded, and the guarded
        /// wrappers test it before calling.
        /// </summary>
        private IntPtr pDll = IntPtr.Zero;
        /// <summary>
        /// Native core instance returned by csumo_create; it is also the key under which this
        /// object is stored in _cores.
        /// </summary>
        private IntPtr _corehandle = IntPtr.Zero;

        #endregion

        #region Internal variables

        /// <summary>
        /// Set by LoadCore and FatalLoadingError on failure; ResetError clears it to an empty
        /// string.
        /// </summary>
        public string LastError { get; protected set; }

        public void ResetError()
        {
            LastError = "";
        }

        /// <summary>
        /// Holds the path passed to LoadCore (the core library), not the model file given to
        /// InitModel.
        /// </summary>
        public string ModelFile { get; protected set; }

        /// <summary>
        /// Separator between namespace parts of a full variable name. FillVariableDictionary takes
        /// everything after its last occurrence as the short Name, so changing it after InitModel
        /// does not rename Variable objects that already exist.
        /// </summary>
        public string NameSpaceDelimiter
        {
            get { return _nsdelimit; }
            set { _nsdelimit = value; }
        }
        private string _nsdelimit = "__";

        /// <summary>
        /// Keyed by full name. VariablesBySumoSymbols holds the same Variable objects keyed by
        /// their symbol-form name. LoadCore resets Variables to null, and only
        /// FillVariableDictionary fills them.
        /// </summary>
        public Dictionary<string, Variable> Variables { get; private set; }
        public Dictionary<string, Variable> VariablesBySumoSymbols { get; private set; }

        #endregion

        #region Callbacks

        /// <summary>
        /// Raised from the static data callback on the thread the native core uses for that call,
        /// so subscribers must not assume the UI thread.
        /// </summary>
        public event EventHandler DataComm;
        /// <summary>
        /// Raised only when the model status is at least ModelLoadCompleted and CoreMessages also
        /// has a subscriber.
        /// </summary>
        public event EventHandler SimFinished;

        /// <summary>
        /// Signature shared by all three native callbacks: the core passes its handle, and each
        /// handler here returns 0.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int CallBackFunctionC(IntPtr handle);

        /// <summary>
        /// Receives batches of core messages separated by '#'. Messages that arrive while nobody is
        /// subscribed are buffered in _storedMsgs and delivered together with the next batch.
        /// </summary>
        public event EventHandler<StringEventArgs> CoreMessages;
        /// <summary>
        /// Raised by CSumo_Command_Send before the command goes to the core; the blocking send does
        /// not raise it.
        /// </summary>
        public event EventHandler<StringEventArgs> BeforeCommandSent;

        /// <summary>
        /// Static because the native callbacks are static methods that know only a core handle.
        /// Entries are added in LoadCore and removed there or in CSumo_Destroy, and callbacks for a
        /// handle that is not present are ignored.
        /// </summary>
        private static readonly Dictionary<IntPtr, SumoCore> _cores = new Dictionary<IntPtr, SumoCore>();
        /// <summary>
        /// The three callback delegates are created once per process and kept in static fields, so
        /// they stay reachable for as long as the core may call through the pointers given to it. A
        /// collected delegate would leave the core calling an invalid pointer.
        /// </summary>
        private static CallBackFunctionC _corecallback = null;
        private static CallBackFunctionC _coremessagecallback = null;
        private static CallBackFunctionC _coresimfinishedcallback = null;

        /// <summary>
        /// Messages received while CoreMessages had no subscriber, each batch followed by '#'.
        /// </summary>
        private string _storedMsgs = "";

        #endregion

        #region State info

        /// <summary>
        /// Named steps of ModelLoaded to compare it with.
        /// </summary>
        public static class Loadprogress
        {
            /// <summary>
            /// ModelLoadCompleted is the threshold that SimFinishedCallBackFunction checks before
            /// raising SimFinished.
            /// </summary>
            public const ModelLoadedStatus Configured = ModelLoadedStatus.ModelLoadCompleted;
        }

        /// <summary>
        /// Set to NotLoaded by LoadCore, FreeCore, InitModel and UnloadModel, and to Loaded at the
        /// end of a successful InitModel.
        /// </summary>
        public ModelLoadedStatus ModelLoaded { get; set; }

        /// <summary>
        /// True between a successful LoadCore and the next Stop, ForceQuit or FreeCore.
        /// </summary>
        public bool CoreLoaded { get; set; }

        #endregion

        #endregion

        #region Core method calls

        /// <summary>
        /// Sends a command without waiting for it to be processed, after passing the unmodified
        /// text to BeforeCommandSent. The delegate is called without a null check, so LoadCore must
        /// have succeeded.
        /// </summary>
        public unsafe void CSumo_Command_Send(string command)
        {
            if (BeforeCommandSent != null)
                BeforeCommandSent(this, new StringEventArgs(command));

            // A terminating zero is appended, so the engine receives a zero-terminated string. The
            // array is pinned only for the duration of the call.
            byte[] bytes = _encoding.GetBytes(command + "\0");
            fixed (byte* bPtr = bytes)
            {
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Send command: " + command);
                csumo_command_send(_corehandle, (IntPtr)bPtr);
            }
        }

        /// <summary>
        /// Uses the same encoding and pinning as CSumo_Command_Send, but calls the blocking export
        /// and raises no BeforeCommandSent event.
        /// </summary>
        public unsafe void CSumo_Command_Send_Blocking(string command)
        {
            byte[] bytes = _encoding.GetBytes(command + "\0");
            fixed (byte* bPtr = bytes)
            {
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Send command: " + command);
                csumo_command_send_blocking(_corehandle, (IntPtr) bPtr);
            }
        }

        /// <summary>
        /// Converts the flag to the short value 0 or 1 that the export expects. Any exception is
        /// logged and not rethrown.
        /// </summary>
        private void CSumo_Start_Core_Session(bool separatethread)
        {
            try
            {
                short sep = 0;
                if (separatethread)
                    sep = 1;
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Starting core session" + (separatethread ? " (separate thread)" : ""));
                csumo_start_core_session(_corehandle, sep);
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Start core session call returned");
            }
            catch (Exception e)
            {
                SumoLogger.LogException(e);
            }
        }

        /// <summary>
        /// Registers the data callback, which leads to DataComm. It does nothing when no library is
        /// loaded or the export was not resolved.
        /// </summary>
        private void CSumo_Datacomm_Register(CallBackFunctionC callback)
        {
            if (pDll != IntPtr.Zero && csumo_datacomm_register != null)
            {
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Data comm register");
                csumo_datacomm_register(_corehandle, callback);
            }
        }

        /// <summary>
        /// Registers the message callback. Its calls drive ProcessMessages and so end the wait
        /// inside InitModel.
        /// </summary>
        private void CSumo_Message_Register(CallBackFunctionC callback)
        {
            if (pDll != IntPtr.Zero && csumo_datacomm_register != null)
            {
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Message register");
                csumo_message_callback_register(_corehandle, callback);
            }
        }

        /// <summary>
        /// Registers the callback that leads to SimFinished; skipped when no library is loaded or
        /// the export is missing.
        /// </summary>
        private void CSumo_SimulationFinished_Register(CallBackFunctionC callback)
        {
            if (pDll != IntPtr.Zero && csumo_datacomm_simulation_finished_register != null)
            {
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Simulation Finished register");
                csumo_datacomm_simulation_finished_register(_corehandle, callback);
            }
        }

        /// <summary>
        /// Returns null when no library is loaded; otherwise returns the names split on '|'. An
        /// empty native string yields an empty list.
        /// </summary>
        public List<string> CSumo_Get_Variables()
        {
            if (pDll != IntPtr.Zero && csumo_get_variables != null)
            {
                // 124 is the byte value of '|'. The same value is sent to the core as the
                // delimiter and used to split the result.
                IntPtr ptr = csumo_get_variables(_corehandle, 124);
                return PtrToStrList(ptr, 124);
            }
            return null;
        }

        /// <summary>
        /// Returns the symbol-form names. FillVariableDictionary reads this list at the same index
        /// as CSumo_Get_Variables, so both must have the same length and order.
        /// </summary>
        public List<string> CSumo_Get_Variables_SumoSymbol()
        {
            if (pDll != IntPtr.Zero && csumo_get_variables_sumosymbol != null)
            {
                IntPtr ptr = csumo_get_variables_sumosymbol(_corehandle, 124);
                return PtrToStrList(ptr, 124);
            }
            return null;
        }

        /// <summary>
        /// Reads one variable's value as text by its full name; a null result pointer comes back as
        /// "".
        /// </summary>
        public unsafe string CSumo_Var_Get(string var)
        {
            byte[] bytes = _encoding.GetBytes(var + "\0");
            fixed (byte* bPtr = bytes)
            {
                IntPtr resval = csumo_var_get(_corehandle, (IntPtr)bPtr);
                return PtrToString(resval);
            }
        }

        /// <summary>
        /// Passes pos and elementpos through unchanged and returns the core's double.
        /// </summary>
        public double CSumo_Var_Get_PVTArray_Pos(int pos, int elementpos)
        {
            double ret = csumo_var_get_pvtarray_pos(_corehandle, pos, elementpos);
            return ret;
        }

        public double CSumo_Var_Get_PVT_Pos(int pos)
        {
            double ret = csumo_var_get_pvt_pos(_corehandle, pos);
            return ret;
        }

        public Int64 CSumo_Var_Get_Int_Pos(int pos)
        {
            Int64 ret = csumo_var_get_int_pos(_corehandle, pos);
            return ret;
        }

        /// <summary>
        /// Copies numvar entries from the native type array. Codes 1 to 4 map straight to CType_e,
        /// and any other code becomes Unknown. Example: native codes {1, 4, 0, 7} give {(CType_e)1,
        /// (CType_e)4, Unknown, Unknown}. The loop bound is the caller's numvar, so it must not
        /// exceed the number of variables.
        /// </summary>
        public unsafe CType_e[] CSumo_Get_Variable_Types(int numvar)
        {
            CType_e[] ret = new CType_e[numvar];
            // The one-int buffer is pinned so the export receives a stable pointer; its value is
            // not read afterwards.
            fixed (int* pSize = new int[1])
            {
                int* types = csumo_get_variable_types(_corehandle, pSize);
                for (int i = 0; i < numvar; i++)
                {
                    if (types[i] > 0 && types[i] < 5)
                        ret[i] = (CType_e)types[i];
                    else
                        ret[i] = CType_e.Unknown;
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the unit text for a variable's full name, or "" on a null pointer; GetUnit
        /// relies on it.
        /// </summary>
        public unsafe string CSumo_Model_Get_Variable_Info_Unit(string variable)
        {
            byte[] bytes = _encoding.GetBytes(variable + "\0");
            fixed (byte* bPtr = bytes)
            {
                IntPtr resval = csumo_model_get_variable_info_unit(_corehandle, (IntPtr)bPtr);
                return PtrToString(resval);
            }
        }

        /// <summary>
        /// Removes the handle from _cores before destroying it, so a callback that arrives during
        /// or after destruction finds no instance and is ignored.
        /// </summary>
        public void CSumo_Destroy()
        {
            if (pDll != IntPtr.Zero && csumo_destroy != null)
            {
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Destroying core handle ...");
                _cores.Remove(_corehandle);
                csumo_destroy(_corehandle);
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Core handle destroyed");
            }
        }

        /// <summary>
        /// Blocks until the native wait export returns; Stop calls it right after sending "exit".
        /// </summary>
        public void CSumo_WaitForFinished()
        {
            if (pDll != IntPtr.Zero && csumo_wait_for_finished != null)
            {
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Waiting for core to finish ...");
                csumo_wait_for_finished(_corehandle);
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Core finished");
            }
        }

        public void CSumo_Kill()
        {
            if (pDll != IntPtr.Zero && csumo_kill != null)
            {
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Killing core ...");
                csumo_kill(_corehandle);
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Core killed");
            }
        }

        /// <summary>
        /// Both time readers call their delegate without a guard and need a loaded core.
        /// </summary>
        public double CSumo_Var_Get_Time_Double()
        {
            double result = csumo_var_get_time_double(_corehandle);
            return result;
        }

        public int CSumo_Var_Get_Time_Int()
        {
            int result = csumo_var_get_time_int(_corehandle);
            return result;
        }

        /// <summary>
        /// Sets the core's initial mode, sent as zero-terminated UTF-8 like the other string calls.
        /// </summary>
        public unsafe void CSumo_Set_Initial_Mode(string mode)
        {
            byte[] bytes = _encoding.GetBytes(mode + "\0");
            fixed (byte* bPtr = bytes)
            {
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Setting core initial mode: " + mode + " ...");
                csumo_set_initial_mode(_corehandle, (IntPtr)bPtr);
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Core mode set");
            }
        }

        /// <summary>
        /// Fetches all pending messages joined by '#', or String.Empty when no library or export is
        /// available. PtrToString never returns null, so callers can use the result directly.
        /// </summary>
        private string CSumo_Messages_Get_All()
        {
            if (pDll != IntPtr.Zero && csumo_messages_get_all != null)
            {
                IntPtr msgs = csumo_messages_get_all(_corehandle, '#');
                return PtrToString(msgs);
            }
            return String.Empty;
        }

        /// <summary>
        /// Returns the export's result unchanged; InitModel treats any nonzero value as failure.
        /// </summary>
        private unsafe int CSumo_Model_Load(string model)
        {
            byte[] bytes = _encoding.GetBytes(model + "\0");
            fixed (byte* bPtr = bytes)
            {
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Loading model: " + model + " ...");
                int result = csumo_model_load(_corehandle, (IntPtr) bPtr);
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Modelloading return value: " + result.ToString());
                return result;
            }
        }

        /// <summary>
        /// Calls the export without a null check; UnloadModel guards it only by testing the core
        /// handle.
        /// </summary>
        private int CSumo_Model_Unload()
        {
            SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Unloading model ...");
            int result = csumo_model_unload(_corehandle);
            SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Model unloaded");
            return result;
        }

        /// <summary>
        /// Returns true only when the export returns exactly 1. Every other value, including other
        /// nonzero ones, counts as invalid.
        /// </summary>
        public unsafe bool CSumo_License_Is_Valid(string fileName)
        {
            byte[] bytes = _encoding.GetBytes(fileName);
            fixed(byte* bPtr = bytes)
            {
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Checking license file: " + fileName);
                bool result = csumo_license_is_valid(_corehandle, (IntPtr)bPtr) == 1;
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "License valid:" + (result ? "Yes" : "No"));
                return result;
            }
        }

        /// <summary>
        /// Each license text query converts the returned pointer with PtrToString, so a null
        /// pointer becomes "".
        /// </summary>
        public string CSumo_License_Is_Valid_Details()
        {
            IntPtr details = csumo_license_is_valid_details(_corehandle);
            return PtrToString(details);
        }

        public string CSumo_License_Machine_Identification_Code()
        {
            var ptr = csumo_license_machine_identification_code(_corehandle);
            return PtrToString(ptr);
        }

        public string CSumo_License_Get_StartDate()
        {
            var ptr = csumo_license_get_startdate(_corehandle);
            return PtrToString(ptr);
        }

        public string CSumo_License_Get_EndDate()
        {
            var ptr = csumo_license_get_enddate(_corehandle);
            return PtrToString(ptr);
        }

        public string CSumo_License_Get_LicenseType()
        {
            var ptr = csumo_license_get_licensetype(_corehandle);
            return PtrToString(ptr);
        }

        /// <summary>
        /// The integer license queries return the export's value as is.
        /// </summary>
        public int CSumo_License_Get_ErrorCode()
        {
            return csumo_license_get_errorcode(_corehandle);
        }

        public int CSumo_License_Is_Active()
        {
            return csumo_license_is_active(_corehandle);
        }

        public unsafe int CSumo_License_Update_Dongle(string filename)
        {
            byte[] bytes = _encoding.GetBytes(filename);
            fixed (byte* bPtr = bytes)
            {
                return csumo_license_update_dongle(_corehandle, (IntPtr) bPtr);
            }
        }

        #endregion

        #region Internal support functions

        /// <summary>
        /// Records a load failure in LastError and logs it as fatal; callers then return their own
        /// failure value.
        /// </summary>
        private void FatalLoadingError(string s)
        {
            LastError = s;
            SumoLogger.LogFatal(LogCategory.CORE_COMMUNICATION, "Loading core failed: " + LastError);
        }

        /// <summary>
        /// Copies bytes from the native buffer up to the first zero byte and decodes them together
        /// as UTF-8, so a multi-byte character is decoded whole. A null pointer gives "".
        /// </summary>
        private unsafe string PtrToString(IntPtr pointer)
        {
            List<byte> res = new List<byte>();
            if (pointer == IntPtr.Zero) return "";
            byte* bptr = (byte*)pointer;
            for (int i = 0; bptr[i] != 0; i++)
            {
                res.Add(bptr[i]);
            }
            return _encoding.GetString(res.ToArray());
        }

        /// <summary>
        /// Splits a zero-terminated native byte string on a single delimiter byte. UTF-8 multi-byte
        /// sequences never contain bytes below 128, so splitting on '|' (124) cannot cut a
        /// character. Examples: "a|b|" gives ["a", "b"], because an empty trailing segment is
        /// dropped; "a||b" gives ["a", "", "b"]; a null pointer gives an empty list.
        /// </summary>
        private unsafe List<string> PtrToStrList(IntPtr pointer, byte delimiter)
        {
            List<byte> res = new List<byte>();
            List<string> ret = new List<string>();
            
            var bptr = (byte*)pointer;

            if (null != bptr)
            {
                for (int i = 0; bptr[i] != 0; i++)
                {
                    if (bptr[i] == delimiter)
                    {
                        ret.Add(_encoding.GetString(res.ToArray()));
                        res.Clear();
                    }
                    else
                    {
                        res.Add(bptr[i]);
                    }
                }
            }

            // The last segment has no delimiter after it, so it is added here when non-empty.
            if (res.Count > 0)
            {
                ret.Add(_encoding.GetString(res.ToArray()));
            }

            return ret;
        }

        /// <summary>
        /// The export takes the delimiter as a char, and the result is parsed with byte 124, the
        /// same character '|'.
        /// </summary>
        private unsafe List<string> CSumo_Var_Get_Dimension_Variables(string name)
        {
            byte[] bytes = _encoding.GetBytes(name + "\0");
            fixed (byte* bPtr = bytes)
            {
                IntPtr ptr = csumo_var_get_dimension_variables(_corehandle, (IntPtr)bPtr, '|');
                return PtrToStrList(ptr, 124);
            }
        }

        /// <summary>
        /// Builds both lookup tables from the names, the symbol-form names and the type codes, all
        /// read at the same index vnum. It throws if the name list is null, because foreach then
        /// runs over null.
        /// </summary>
        private unsafe void FillVariableDictionary()
        {
            var variables = CSumo_Get_Variables();
            var variablesSumo = CSumo_Get_Variables_SumoSymbol();
            Variables = new Dictionary<string, Variable>();
            VariablesBySumoSymbols = new Dictionary<string, Variable>();

            fixed (int* pSize = new int[1])
            {
                int* types = csumo_get_variable_types(_corehandle, pSize);
                int vnum = 0;
                // One counter per type code 0 to 4, so each type's variables are numbered 0, 1, 2
                // and so on in list order. Example: codes {1, 1, 2, 1} give ArrayIndex 0, 1, 0, 2.
                int[] indextable = new int[5];
                for (int i = 0; i<indextable.Length; i++)
                {
                    indextable[i] = 0;
                }

                foreach (string s in variables)
                {
                    Variable v = new Variable(this)
                    {
                        FullName = s,
                        FullNameWithSumoSymbol = variablesSumo[vnum],
                        intType = types[vnum],
                        Owner = this,
                    };
                    // Codes 0 to 4 index indextable directly. Any other code gets Unknown and
                    // ArrayIndex -1 and does not advance any counter.
                    if (types[vnum] >= 0 && types[vnum] < 5)
                    {
                        v.Type = (CType_e) types[vnum];
                        v.ArrayIndex = indextable[types[vnum]]++;
                        // A real array gets its first size from the core and its dimension
                        // variables from CSumo_Var_Get_Dimension_Variables.
                        if (v.Type == CType_e.REALARRAY)
                        {
                            byte[] bytes = _encoding.GetBytes(v.FullName + "\0");
                            fixed (byte* name = bytes)
                            {
                                v.Sizes.Add(csumo_var_get_pvtarray_size(_corehandle, (IntPtr) name));
                            }
                            v.DimensionVariables.AddRange(CSumo_Var_Get_Dimension_Variables(v.FullName));
                            // An array with no dimension variables and size 1 is treated as a
                            // plain REAL. Its ArrayIndex still counts among the REALARRAY codes,
                            // because the counter was advanced before the type changed.
                            if (v.DimensionVariables.Count == 0 && v.Sizes[0]==1)
                                v.Type = CType_e.REAL;
                        }
                    }
                    else
                    {
                        v.Type = CType_e.Unknown;
                        v.ArrayIndex = -1;
                    }
                    // The short name is the part after the last delimiter. Example with "__":
                    // "plant__pump__speed" has its last "__" at index 11, so Substring(13) gives
                    // "speed". FormattedName starts out equal to Name.
                    v.FormattedName = v.Name = s.Substring(s.LastIndexOf(NameSpaceDelimiter) + NameSpaceDelimiter.Length);
                    // NameIndex keeps the variable's position in the native list.
                    v.NameIndex = vnum;
                    // Uses indexer assignment, so a repeated name replaces the earlier entry
                    // instead of throwing.
                    Variables[s] = v;
                    VariablesBySumoSymbols[v.FullNameWithSumoSymbol] = v;
                    vnum++;
                }
            }
        }

        #region Callback Function
        /// <summary>
        /// Routes the core's data callback to the DataComm event of the instance registered for
        /// this handle; returns 0 whether or not anyone is subscribed.
        /// </summary>
        private static int CallBackFunction(IntPtr handle)
        {
            SumoLogger.LogTrace(LogCategory.CORE_COMMUNICATION, "Datacomm callback called");
            if (_cores.ContainsKey(handle) && _cores[handle].DataComm != null)
                _cores[handle].DataComm(_cores[handle], EventArgs.Empty);
            SumoLogger.LogTrace(LogCategory.CORE_COMMUNICATION, "Datacomm callback ended");
            return 0;
        }

        private static int SimFinishedCallBackFunction(IntPtr handle)
        {
            SumoLogger.LogTrace(LogCategory.CORE_COMMUNICATION, "SimFinished callback called");
            // Requires a known handle, a model status at or beyond ModelLoadCompleted and
            // subscribers on both CoreMessages and SimFinished; otherwise the notification is
            // dropped.
            if (_cores.ContainsKey(handle) && _cores[handle].ModelLoaded >= ModelLoadedStatus.ModelLoadCompleted && _cores[handle].CoreMessages != null && _cores[handle].SimFinished != null)
                _cores[handle].SimFinished(_cores[handle], EventArgs.Empty);
            SumoLogger.LogTrace(LogCategory.CORE_COMMUNICATION, "SimFinished callback ended");
            return 0;
        }

        /// <summary>
        /// Message callback. Delivering messages through ProcessMessages is what clears
        /// _pendingInit during InitModel.
        /// </summary>
        private static int MessageCallBackFunction(IntPtr handle)
        {
            SumoLogger.LogTrace(LogCategory.CORE_COMMUNICATION, "Message callback called");
            if (_cores.ContainsKey(handle))
                _cores[handle].ProcessMessages();
            SumoLogger.LogTrace(LogCategory.CORE_COMMUNICATION, "Message callback ended");
            return 0;
        }
        #endregion
        #endregion

        #region Core and model handling

        /// <summary>
        /// Loads the core library, resolves every export by name and creates a fresh core handle. A
        /// library that is already loaded is stopped first. Returns false with LastError set if the
        /// library cannot be loaded or an export lookup fails; in that case CoreLoaded stays false
        /// and no new handle is created.
        /// </summary>
        public virtual bool LoadCore(string path)
        {
            CoreLoaded = false;

            ModelLoaded = ModelLoadedStatus.NotLoaded;

            if (pDll != IntPtr.Zero)
                Stop();

            SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Loading core: " + path);
            ModelFile = path;

            NativeMethods.SetErrorMode(NativeMethods.ErrorModes.SYSTEM_DEFAULT);
            pDll = NativeMethods.LoadLibrary(ModelFile);

            if (pDll == IntPtr.Zero)
            {
                LastError = "Cannot load DLL";
                SumoLogger.LogFatal(LogCategory.CORE_COMMUNICATION, LastError);
                return false;
            }

            #region Load Dll functions
            try
            {
                csumo_create = (csumo_create_f)NativeMethods.GetFunction(pDll, "csumo_create",
                    typeof(csumo_create_f));

                csumo_start_core_session = (csumo_start_core_session_f)NativeMethods.GetFunction(pDll,
                    "csumo_start_core_session",
                    typeof(csumo_start_core_session_f));

                csumo_command_send =
                    (csumo_command_f)
                    NativeMethods.GetFunction(pDll, "csumo_command_send", typeof(csumo_command_f));

                csumo_command_send_blocking =
                    (csumo_command_f)
                    NativeMethods.GetFunction(pDll, "csumo_command_send_blocking", typeof(csumo_command_f));

                csumo_get_variables =
                    (csumo_get_variables_f)
                    NativeMethods.GetFunction(pDll, "csumo_get_variables", typeof(csumo_get_variables_f));
                csumo_get_variables_sumosymbol =
                    (csumo_get_variables_f)
                    NativeMethods.GetFunction(pDll, "csumo_get_variables_sumosymbol",
                    typeof(csumo_get_variables_f));

                // The export name here is "csumo_get_variables_types", which is spelled
                // differently from the field.
                csumo_get_variable_types =
                    (csumo_get_variable_types_f)
                    NativeMethods.GetFunction(pDll, "csumo_get_variables_types", typeof(csumo_get_variable_types_f));

                csumo_datacomm_register =
                    (csumo_datacomm_register_f)
                    NativeMethods.GetFunction(pDll, "csumo_datacomm_callback_register",
                                             typeof(csumo_datacomm_register_f));

                csumo_message_callback_register =
                    (csumo_datacomm_register_f)
                    NativeMethods.GetFunction(pDll, "csumo_message_callback_register",
                                              typeof(csumo_datacomm_register_f));

                csumo_datacomm_simulation_finished_register =
                    (csumo_datacomm_register_f)
                    NativeMethods.GetFunction(pDll, "csumo_datacomm_simulation_finished_register",
                                              typeof(csumo_datacomm_register_f));

                csumo_var_get =
                    (csumo_var_get_f)
                    NativeMethods.GetFunction(pDll, "csumo_var_get", typeof(csumo_var_get_f));

                csumo_var_get_dimension_variables =
                    (csumo_var_get_dimension_variables_f)
                    NativeMethods.GetFunction(pDll, "csumo_var_get_dimension_variables", typeof(csumo_var_get_dimension_variables_f));


                csumo_var_get_pvtarray_pos =
                    (csumo_var_get_pvtarray_pos_f)
                    NativeMethods.GetFunction(pDll, "csumo_var_get_pvtarray_pos", typeof(csumo_var_get_pvtarray_pos_f));

                csumo_destroy =
                    (csumo_handled_f)
                    NativeMethods.GetFunction(pDll, "csumo_destroy", typeof(csumo_handled_f));

                csumo_var_get_time_double =
                    (csumo_var_get_time_double_f)
                    NativeMethods.GetFunction(pDll, "csumo_var_get_time_double", typeof(csumo_var_get_time_double_f));

                csumo_var_get_time_int =
                    (csumo_int_handled_f)
                    NativeMethods.GetFunction(pDll, "csumo_var_get_time_int", typeof(csumo_int_handled_f));

                csumo_model_get_variable_info_unit =
                    (csumo_model_get_variable_info_unit_f)
                    NativeMethods.GetFunction(pDll, "csumo_model_get_variable_info_unit", typeof(csumo_model_get_variable_info_unit_f));

                csumo_wait_for_finished =
                    (csumo_handled_f)
                    NativeMethods.GetFunction(pDll, "csumo_wait_for_finished", typeof(csumo_handled_f));

                csumo_set_initial_mode = (csumo_set_initial_mode_f)
                                         NativeMethods.GetFunction(pDll, "csumo_set_initial_mode",
                                                                  typeof(csumo_set_initial_mode_f));

                csumo_var_get_pvtarray_size =
                    (csumo_var_get_pvtarray_size_f)
                    NativeMethods.GetFunction(pDll, "csumo_var_get_pvtarray_size",
                                             typeof(csumo_var_get_pvtarray_size_f));

                csumo_var_get_pvtarray_size_pos =
                    (csumo_var_get_pvtarray_size_pos_f)
                    NativeMethods.GetFunction(pDll, "csumo_var_get_pvtarray_size_pos",
                                             typeof(csumo_var_get_pvtarray_size_pos_f));
                csumo_messages_get_all =
                    (csumo_messages_get_all_f)
                    NativeMethods.GetFunction(pDll, "csumo_messages_get_all",
                                             typeof(csumo_messages_get_all_f));

                csumo_var_get_pvt_pos =
                    (csumo_var_get_pvt_pos_f)
                    NativeMethods.GetFunction(pDll, "csumo_var_get_pvt_pos", typeof(csumo_var_get_pvt_pos_f));

                csumo_var_get_int_pos =
                    (csumo_var_get_int_pos_f)
                    NativeMethods.GetFunction(pDll, "csumo_var_get_int_pos", typeof(csumo_var_get_int_pos_f));

                csumo_model_load =
                    (csumo_model_load_f)
                    NativeMethods.GetFunction(pDll, "csumo_model_load", typeof(csumo_model_load_f));

                csumo_model_unload =
                    (csumo_model_unload_f)
                    NativeMethods.GetFunction(pDll, "csumo_model_unload", typeof(csumo_model_unload_f));


                csumo_force_quit =
                    (csumo_handled_f)
                    NativeMethods.GetFunction(pDll, "csumo_force_quit", typeof(csumo_handled_f));

                csumo_license_is_valid =
                    (csumo_license_is_valid_f)
                    NativeMethods.GetFunction(pDll, "csumo_license_is_valid", typeof(csumo_license_is_valid_f));

                csumo_license_is_valid_details =
                    (csumo_license_info_f)
                    NativeMethods.GetFunction(pDll, "csumo_license_is_valid_details", typeof(csumo_license_info_f));

                csumo_license_machine_identification_code =
                    (csumo_license_info_f)
                    NativeMethods.GetFunction(pDll, "csumo_license_machine_identification_code", typeof(csumo_license_info_f));

                csumo_license_get_licensetype =
                    (csumo_license_info_f)
                    NativeMethods.GetFunction(pDll, "csumo_license_get_licensetype", typeof(csumo_license_info_f));

                csumo_license_get_startdate =
                    (csumo_license_info_f)
                    NativeMethods.GetFunction(pDll, "csumo_license_get_startdate", typeof(csumo_license_info_f));

                csumo_license_get_enddate =
                    (csumo_license_info_f)
                    NativeMethods.GetFunction(pDll, "csumo_license_get_enddate", typeof(csumo_license_info_f));

                csumo_license_get_errorcode =
                    (csumo_int_handled_f)
                    NativeMethods.GetFunction(pDll, "csumo_license_get_errorcode", typeof(csumo_int_handled_f));

                csumo_license_update_dongle =
                    (csumo_license_update_dongle_f)
                    NativeMethods.GetFunction(pDll, "csumo_license_update_dongle", typeof(csumo_license_update_dongle_f));

                csumo_license_is_active =
                    (csumo_int_handled_f)
                    NativeMethods.GetFunction(pDll, "csumo_license_is_active", typeof(csumo_int_handled_f));
            }
            catch (InvalidOperationException ioe)
            {
                // An export lookup that throws InvalidOperationException ends the load here, with
                // its message as LastError; pDll stays set to the loaded module.
                FatalLoadingError(ioe.Message);
                return false;
            }
            #endregion

            // The old handle leaves the map before the new one is created, so callbacks for it are
            // ignored from now on.
            if (_corehandle != IntPtr.Zero)
                _cores.Remove(_corehandle);

            SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Core loaded");

            SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Creating core handle ...");
            _corehandle = csumo_create();
            SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Core handle created");

            // Registering in _cores lets the static callbacks find this instance; the undo manager
            // is then pointed at this core.
            _cores[_corehandle] = this;
            UndoManager.Instance.Core = this;
            
            // Clears the variables of any previous model; InitModel rebuilds them.
            Variables = null;
            CoreLoaded = true;

            return true;
        }
        
        /// <summary>
        /// Unloads the library with FreeLibrary and clears pDll. It does not send "exit" or destroy
        /// the core handle itself; Stop and CSumo_Destroy do those.
        /// </summary>
        public void FreeCore()
        {
            CoreLoaded = false;
            ModelLoaded = ModelLoadedStatus.NotLoaded;
            if (pDll != IntPtr.Zero)
            {
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Freeing core from memory ...");
                NativeMethods.FreeLibrary(pDll);
                pDll = IntPtr.Zero;
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Core free'ed");
            }
        }

        /// <summary>
        /// Asks the core to exit and waits for it, and any exception from either call is swallowed.
        /// The library stays loaded and ModelLoaded is left unchanged.
        /// </summary>
        public void Stop()
        {
            CoreLoaded = false;
            if (pDll != IntPtr.Zero)
            {
                try
                {
                    if (csumo_command_send != null)
                    {
                        CSumo_Command_Send("exit");
                        CSumo_WaitForFinished();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Calls the force-quit export when it is available, otherwise only logs; CoreLoaded
        /// becomes false either way.
        /// </summary>
        public void ForceQuit()
        {
            CoreLoaded = false;
            if (pDll != IntPtr.Zero && csumo_force_quit != null)
            {
                csumo_force_quit(_corehandle);
            }
            else
            {
                SumoLogger.LogDebug(LogCategory.CORE_COMMUNICATION, "Core's force quit is called but not available");
            }
        }

        /// <summary>
        /// Loads a model file into the loaded core and starts its session. The order matters: model
        /// load, callback registration, session start, a wait for initialisation, then variable
        /// parsing. Throws ArgumentException for a null or empty path, and returns MODELNOTFOUND or
        /// MODELTOOBIG before anything reaches the core.
        /// </summary>
        public virtual InitModelReturnVal InitModel(string modeldll, bool separatethread)
        {
            if (string.IsNullOrEmpty(modeldll))
                throw new ArgumentException("Model DLL argument is null or empty");

            ModelLoaded = ModelLoadedStatus.NotLoaded;

            if (_corecallback == null)
            {
                // Assigning the method group creates the delegate once. The static field is what
                // keeps it alive; KeepAlive only guarantees reachability up to this call.
                _corecallback = CallBackFunction;
                GC.KeepAlive(_corecallback);
            }
            if (_coremessagecallback == null)
            {
                _coremessagecallback = MessageCallBackFunction;
                GC.KeepAlive(_coremessagecallback);
            }
            if (_coresimfinishedcallback == null)
            {
                _coresimfinishedcallback = SimFinishedCallBackFunction;
                GC.KeepAlive(_coresimfinishedcallback);
            }

            if (!SumoFileHandler.Exists(modeldll))
            {
                return InitModelReturnVal.MODELNOTFOUND;
            }

            var fi = new FileInfo(modeldll);
            // The size limit comes from the INI setting ModelDll_MaxSize; a file exactly at the
            // limit is accepted.
            if (fi.Length > INIManager.Instance.GetLong("ModelDll_MaxSize"))
            {
                return InitModelReturnVal.MODELTOOBIG;
            }

            // Armed before the model load; only ProcessMessages clears it.
            _pendingInit = true;
            if (CSumo_Model_Load(modeldll) != 0)
            {
                FatalLoadingError("Model could not be loaded.");
                return InitModelReturnVal.MODELLOADFAILED;
            }

            CSumo_Datacomm_Register(_corecallback);
            CSumo_Message_Register(_coremessagecallback);
            CSumo_SimulationFinished_Register(_coresimfinishedcallback);
            CSumo_Start_Core_Session(separatethread);

            // Polls every 10 ms. The only code that clears the flag is ProcessMessages, reached
            // through the message callback or a direct call, so this loop depends on the core
            // sending its initialisation message.
            while (_pendingInit)
            {
                Thread.Sleep(10);
            }

            FillVariableDictionary();

            if (Variables==null)
            {
                FatalLoadingError("Can't parse variables");
                return InitModelReturnVal.VARIABLEFAILURE;
            }

            ModelLoaded = ModelLoadedStatus.Loaded;

            return InitModelReturnVal.OK;
        }

        /// <summary>
        /// Marks the model as not loaded and unloads it in the core if a handle exists; the core's
        /// result is discarded and 0 is returned.
        /// </summary>
        public virtual int UnloadModel()
        {
            ModelLoaded = ModelLoadedStatus.NotLoaded;
            if (_corehandle != IntPtr.Zero)
            {
                CSumo_Model_Unload();
            }
            return 0;
        }

        /// <summary>
        /// Collects pending messages, ends the initialisation wait when the new batch contains the
        /// code checked below, and forwards the messages or buffers them.
        /// </summary>
        public virtual void ProcessMessages()
        {
            string msgs = CSumo_Messages_Get_All();
            // When there are neither new nor stored messages, the method returns early.
            if (string.IsNullOrEmpty(msgs) && string.IsNullOrEmpty(_storedMsgs))
                return;
            
            // Only the new batch is searched, not _storedMsgs.
            if (_pendingInit && msgs.Contains("530049"))
            {
                _pendingInit = false;
            }

            // With a subscriber, stored and new messages go out as one string and the buffer
            // empties; without one, each non-empty batch is appended with a trailing '#'. Example:
            // batches "a#b" then "c" with no subscriber leave "a#b#c#", and a later batch "d" with
            // a subscriber is delivered as "a#b#c#d".
            if (CoreMessages != null)
            {
                CoreMessages(this, new StringEventArgs(_storedMsgs + msgs));
                _storedMsgs = "";
            }

            else if(!string.IsNullOrEmpty(msgs))
                _storedMsgs += msgs + "#";
        }

        /// <summary>
        /// Implements IUnitProvider by querying the core with the variable's full name on every
        /// call, without caching.
        /// </summary>
        public string GetUnit(Variable variable)
        {
            var unit = CSumo_Model_Get_Variable_Info_Unit(variable.FullName);
            return unit;
        }

        #endregion

        /// <summary>
        /// Looks up by full name first, then by symbol-form name, and returns null if neither
        /// matches. Requires a completed InitModel, since Variables is null after LoadCore.
        /// </summary>
        public Variable GetVariable(string name)
        {
            if (Variables.ContainsKey(name))
                return Variables[name];
            if (VariablesBySumoSymbols.ContainsKey(name))
                return VariablesBySumoSymbols[name];
            return null;
        }
    }
}
