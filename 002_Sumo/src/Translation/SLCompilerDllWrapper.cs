/*
 * Drives a native compiler library through P/Invoke. Init loads the library and resolves four
 * exported entry points into delegates, and it must succeed before SLCompile is called. SLCompile
 * starts a compilation and then polls the library every 500 ms for its status, broadcasting
 * progress changes. It maps the final status code to a CompilationResult and an error text. Abort
 * only raises a flag, which the polling loop sees and acts on by calling the library's kill export
 * once.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using Sumo.Support.Conversion;
using Sumo.Support.Logging;
using Sumo.Translation.Interfaces;

namespace Sumo.Translation
{
    using System;
    using System.IO;
    using System.Security;

    internal class SLCompilerDllWrapper : SLCompilerAbstractWrapper
    {
        /// <summary>
        /// Module handle from LoadLibrary; it stays IntPtr.Zero until Init succeeds.
        /// </summary>
        private IntPtr pDll = IntPtr.Zero;

        private UTF8Encoding _encoding = new UTF8Encoding();

        /// <summary>
        /// Delegates bound to the library exports by Init; they stay null if Init was never called
        /// or failed.
        /// </summary>
        private SLCompile_f slcompile;
        private intnoparam_f killSLCompiler;
        private intnoparam_f getProgress;
        private intnoparam_f getCompilationSuccess;

        /// <summary>
        /// Set by Abort and read on each polling pass, so an abort takes effect within about one
        /// 500 ms sleep.
        /// </summary>
        private bool _aborting;
        /// <summary>
        /// Serializes SLCompile calls so two compilations never share the process working directory
        /// or the native state.
        /// </summary>
        private object _compilationLock = new object();

        #region delegate methods

        /// <summary>
        /// Cdecl so the caller-cleans-stack convention matches the native exports these delegates
        /// are bound to.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SLCompile_f(IntPtr inFile, IntPtr modelDllOutputName, IntPtr modelSrcDir, int linesSplit, IntPtr buildPath, IntPtr compileFlags, int usedThreads, int benchmark, int compile);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int intnoparam_f();

        #endregion

        public SLCompilerDllWrapper()
        {
            this.Running = false;
        }

        /// <summary>
        /// Returns false, with LastError set and a fatal log entry, only when the library itself
        /// cannot be loaded; resolving the exports is not checked here.
        /// </summary>
        public bool Init(string filename = "slcompiler.dll")
        {
            // Restores the system default error mode before LoadLibrary runs.
            NativeMethods.SetErrorMode(NativeMethods.ErrorModes.SYSTEM_DEFAULT);

            pDll = NativeMethods.LoadLibrary(filename);
            if (pDll == IntPtr.Zero)
            {
                this.LastError = "Cannot load SLCompiler DLL";
                SumoLogger.LogFatal(LogCategory.CORE_COMMUNICATION, this.LastError);
                
                return false;
            }

            this.slcompile = (SLCompile_f)NativeMethods.GetFunction(pDll, "SLCompile", typeof(SLCompile_f));

            this.killSLCompiler = (intnoparam_f)NativeMethods.GetFunction(pDll, "killSlCompiler", typeof(intnoparam_f));
            this.getProgress = (intnoparam_f)NativeMethods.GetFunction(pDll, "getProgress", typeof(intnoparam_f));
            this.getCompilationSuccess = (intnoparam_f)NativeMethods.GetFunction(pDll, "getCompilationSuccess", typeof(intnoparam_f));

            return true;
        }

        public unsafe override CompilationResult SLCompile()
        {

            lock (_compilationLock)
            {
                // Clears any abort request left over from an earlier run, so a new compilation
                // does not end as Aborted straight away.
                this._aborting = false;
                SumoLogger.LogTrace(LogCategory.ENGINE, "Begin SLCompile");

                // The process working directory is switched to the build path for the native call
                // and restored in the finally block, including when the call throws.
                string currentDir = Directory.GetCurrentDirectory();
                Running = true;

                int result = -1;
                bool stopKilled = false;
                try
                {
                    Directory.SetCurrentDirectory(this._buildPath);

                    int lastPercentage = 0;

                    // Each byte array ends in a zero byte, so the native side receives
                    // terminated UTF-8 strings; they stay pinned only for the duration of this
                    // block, which covers the whole polling loop.
                    fixed (byte* pInFile = this._encoding.GetBytes(_inFile + "\0"),
                        pOutFile = this._encoding.GetBytes(_outFile + "\0"),
                        pModelSourceDir = this._encoding.GetBytes(_srcPath + "\0"),
                        pBuildpath = this._encoding.GetBytes(_buildPath + "\0"),
                        pCompFlags = this._encoding.GetBytes("-O0\0"))
                    {

                        // Fixed arguments: "-O0" as compile flags, 0 used threads, 0 for benchmark
                        // and 1 for compile. A return of 0 means the compilation started; a
                        // negative start error such as -4 skips polling and goes straight to the
                        // error mapping.
                        result = this.slcompile((IntPtr)pInFile,
                                (IntPtr)pOutFile,
                                (IntPtr)pModelSourceDir,
                                this._linesSplit,
                                (IntPtr)pBuildpath,
                                (IntPtr)pCompFlags,
                                0,
                                0,
                                1);
                        
                        if (result == 0)
                        {
                            // The status is negated, so 1 (not started) and 2 (not finished) keep
                            // the loop running, while 0 ends it as success. For example, a status
                            // of -3 becomes 3, which means "Compilation failed".
                            result = -this.getCompilationSuccess();
                            while (result == 2 || result == 1)
                            {
                                // Progress is queried only while the compile is running (2), and
                                // it is broadcast only when the percentage changes.
                                if (result == 2)
                                {
                                    int progress = this.getProgress();
                                    if (progress != lastPercentage)
                                    {
                                        TextBroadcaster.Broadcast(this, this, BroadCastType.Status, LanguageSupport.Instance().Translate("@TR_STATUS_SLCOMPILERPROGRESS", progress.ToString()));
                                        lastPercentage = progress;
                                    }

                                    
                                }

                                // stopKilled makes sure the kill export is called once per run,
                                // even though the loop keeps polling until the library reports a
                                // final status.
                                if (this._aborting && !stopKilled)
                                {
                                    SumoLogger.LogTrace(LogCategory.ENGINE, "Aborting SLCompiler");
                                    this.killSLCompiler();
                                    SumoLogger.LogTrace(LogCategory.ENGINE, "SLCompiler aborted");
                                    stopKilled = true;
                                }
                                Thread.Sleep(500);
                                result = -this.getCompilationSuccess();
                            }

                            // Any final status other than success also gets a kill call before
                            // control leaves the pinned block.
                            if (result != 0)
                            {
                                this.killSLCompiler();
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Wraps every failure, including native call errors, in a new exception whose
                    // message carries the original message; in that case the method does not
                    // return a result.
                    throw new Exception("Compilation error detected: " + e.Message, e);
                }
                finally
                {
                    Directory.SetCurrentDirectory(currentDir);
                    Running = false;
                }

                if (result != 0)
                {
                    // Turns the last code into readable text; codes with no listed case become
                    // "Unknown error".
                    this.LastError = errorCodeToString(result);
                }

                SumoLogger.LogTrace(LogCategory.ENGINE, "Finish SLCompile");

                // An abort takes priority: the result is Aborted even if the library ended with
                // success or an error code.
                if (this._aborting)
                {
                    return CompilationResult.Aborted;
                }
                return result == 0 ? CompilationResult.Succeed : CompilationResult.Failed;
            }

        }

        /// <summary>
        /// Only marks the request, and only while a compilation is running; the actual kill happens
        /// on the compiling thread's next poll.
        /// </summary>
        public override void Abort()
        {
            if (Running)
            {
                this._aborting = true;
            }
        }

        /// <summary>
        /// Positive codes are negated poll statuses, and negative codes are start errors returned
        /// directly by SLCompile; -4 appends the configured input file.
        /// </summary>
        private string errorCodeToString(int errorCode)
        {
            switch (errorCode)
            {
                case 1:
                    return "Compilation not started yet";
                case 2:
                    return "Compilation not finished yet";
                case 3:
                    return "Compilation failed";
                case 4:
                    return "Linking failed";

                //Errors
                case -1:
                    return "Input file not set properly";
                case -2:
                    return "Lines split not set properly";
                case -3:
                    return "Output file not set properly";
                case -4:
                    return "Input file does not exist: " + this._inFile;
                case -5:
                    return "Build path is empty";
                case -6:
                    return "Build path does not exist";
                case -7:
                    return "Model src dir does not exist";
                case -8:
                    return "Compilation in progress";
                default:
                    return "Unknown error";
            }
        }
    }
}
