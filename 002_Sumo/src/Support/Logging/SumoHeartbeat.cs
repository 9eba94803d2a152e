/*
 * Coordinates start-up cleanup between processes through a named mutex and a heartbeat file that
 * holds the last write time. Init must run first, because it stores the file name and creates the
 * mutex that Heartbeat also uses. Under the mutex, Init reads the stored time. If that time is
 * more than five minutes old, or the file is missing, it empties the project extract folder and
 * deletes log files older than three days. Init then writes a fresh time through Heartbeat, which
 * callers can repeat to keep the stored time current. Cleanup failures are logged and not
 * rethrown.
 */
using System;
using Sumo.Support.Initialization;
using System.IO;
using System.Threading;
using Utl;

namespace Sumo.Support.Logging
{
    static class SumoHeartbeat
    {
        private static Mutex _mutex;
        private static string _fileName;

        public static void Init(string fileName, string mutexName)
        {
            _fileName = fileName;
            _mutex = new Mutex(false, mutexName);
            // The wait gives up after one second; if another holder keeps the mutex that long,
            // cleanup is skipped and Heartbeat still tries its own write.
            if (_mutex.WaitOne(1000, true))
            {
                if (SumoFileHandler.Exists(_fileName))
                {
                    StreamReader tasc = null;
                    try
                    {
                        tasc = new StreamReader(_fileName);

                        // The first line is a Windows file time written by Heartbeat; for example,
                        // a stored 10:00 becomes 10:05 after adding five minutes, so at 10:06
                        // cleanup runs and at 10:04 it does not.
                        DateTime last_write_time = System.DateTime.FromFileTime(Convert.ToInt64(tasc.ReadLine()));
                        last_write_time = last_write_time.AddMinutes(5);
                        if (last_write_time < System.DateTime.Now)
                        {
                            CleanDirectory(GlobalSumo.Settings.ProjectExtractPath);
                            DeleteOlder(GlobalSumo.Settings.ProgramSettings.LogDirectory, System.DateTime.Now.Subtract(new TimeSpan(3, 0, 0, 0)));
                        }
                        tasc.Close();
                    }
                    catch (Exception e)
                    {
                        SumoLogger.LogException(e);
                        if (tasc != null)
                            tasc.Close();
                    }
                }
                else
                {
                    try
                    {
                        CleanDirectory(GlobalSumo.Settings.ProjectExtractPath);
                        DeleteOlder(GlobalSumo.Settings.ProgramSettings.LogDirectory, System.DateTime.Now.Subtract(new TimeSpan(3, 0, 0, 0)));
                    }
                    catch (Exception e)
                    {
                        SumoLogger.LogException(e);
                    }
                }
                _mutex.ReleaseMutex();
            }
            Heartbeat();
        }

        public static void Heartbeat()
        {
            if (_mutex.WaitOne(1000, true))
            {
                // Replaces the whole file with a single line; if the mutex is not obtained within
                // a second, the write is skipped without notice.
                StreamWriter w = new StreamWriter(_fileName);
                w.WriteLine(System.DateTime.Now.ToFileTime());
                w.Close();
                _mutex.ReleaseMutex();
            }
        }

        private static void CleanDirectory(string dir)
        {
            try
            {
                if (Directory.Exists(dir))
                {
                    SumoFileHandler.DeleteDirectory(dir, true);
                }
                Directory.CreateDirectory(dir);
            }
            catch (Exception e)
            {
                // If deletion failed part way, the folder is recreated only when it no longer
                // exists, so leftover contents can remain.
                SumoLogger.LogException(e);
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
            }
        }

        private static void DeleteOlder(string dir, DateTime date)
        {
            try
            {
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                    return;
                }
                DirectoryInfo d = new DirectoryInfo(dir);
                // GetFiles lists only the top level, so files in subfolders are never removed; a
                // file that cannot be deleted is logged and the loop moves on.
                foreach (FileInfo f in d.GetFiles())
                {
                    if (f.LastWriteTime < date)
                    {
                        try
                        {
                            f.Delete();
                        }
                        catch(Exception e)
                        {
                            SumoLogger.LogException(e);
                            continue;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                SumoLogger.LogException(e);
            }
        }
    }
}
