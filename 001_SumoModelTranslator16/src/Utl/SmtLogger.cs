using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;

namespace Utl
{
    /// <summary>
    /// With a log path, entries go to smt.log; otherwise they go to the console. Every entry also
    /// goes to Trace, without the timestamp.
    /// </summary>
    public class SmtLogger : ISumoLogger, IDisposable
    {
        readonly StreamWriter logWriter;
        bool disposed = false;

        public SmtLogger()
        {
        }

        /// <summary>
        /// logPath names a directory. The added backslash makes GetDirectoryName keep the whole
        /// path, so "C:\logs" becomes "C:\logs\smt.log"; without it the last folder would be
        /// dropped.
        /// </summary>
        public SmtLogger(string logPath)
        {
            if (!logPath.EndsWith("\\"))
                logPath = logPath + "\\";

            string path = Path.GetDirectoryName(logPath);
            string logfilename = path + "\\" + "smt.log";

            // CreateText overwrites an existing smt.log. The writer buffers, so lines may reach
            // the file only on Dispose.
            logWriter = File.CreateText(logfilename);
        }

        public void LogError(string moduleName, string message)
        {
            Log("Error", moduleName, message);
        }

        public void LogInfo(string moduleName, string message)
        {
            Log("Info", moduleName, message);
        }

        /// <summary>
        /// The blank line goes to the file or to the console, never both.
        /// </summary>
        public void NewLine()
        {
            Trace.WriteLine("");
            if (!LogToFile())
                Console.WriteLine();
        }

        private void Log(string logType, string moduleName, params object[] args)
        {
            // With no message arguments nothing is logged.
            if (args == null || args.Length == 0)
                return;

            var largs = new List<object>(args);
            largs.Insert(0, logType);
            largs.Insert(0, moduleName);

            // The message is passed as a format argument, not as format text, so braces in it
            // print as they are. The result reads e.g. "SMT - Info - text".
            var logdata = String.Format(
                String.Join(" - ", Enumerable.Range(0, largs.Count).Select(i => "{" + i.ToString() + "}")), 
                largs.ToArray());

            Trace.WriteLine(logdata);
            
            // The timestamp is added after the Trace write, so only the file or console line
            // carries it.
            largs.Insert(0, DateTime.Now);

            logdata = String.Format(
                    String.Join(" - ", Enumerable.Range(0, largs.Count).Select(i => "{" + i.ToString() + "}")),
                    largs.ToArray());

            if (!LogToFile(logdata))
                Console.WriteLine(logdata);
        }

        private bool LogToFile(string message)
        {
            // After Dispose, or when there is no file, this returns false and the caller writes to
            // the console.
            if (logWriter == null || disposed)
                return false;

            logWriter.WriteLine(message);

            return true;
        }

        private bool LogToFile()
        {
            if (logWriter == null || disposed)
                return false;

            logWriter.WriteLine();

            return true;
        }

        // Implement IDisposable.
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            Dispose(true);
        }

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer and you should not reference
        // other objects. Only unmanaged resources can be disposed.
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (logWriter == null)
                return;

            if (disposed)
                return;
            // If disposing equals true, dispose all managed
            // and unmanaged resources.
            if (disposing)
            {
                logWriter.Dispose();
                disposed = true;
            }
        }
    }
}
