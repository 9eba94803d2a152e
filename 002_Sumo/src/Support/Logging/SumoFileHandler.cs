/*
 * Routes file and directory operations through System.IO, logging delete, copy, move and directory
 * removal through SumoLogger.LogTrace before each one acts, while Exists and Open call straight
 * through with no log line. IgnoreFile holds the name filter for files that other code should
 * skip. Every method is static and keeps no state, and exceptions from System.IO reach the caller
 * unchanged.
 */
using System;
using System.IO;

namespace Sumo.Support.Logging
{
    public static class SumoFileHandler
    {
        public static void Delete(string path)
        {
            SumoLogger.LogTrace(LogCategory.GUI_OPERATION, "Deleting file: " + path);
            File.Delete(path);
        }

        public static bool Exists(string path)
        {
            
            return File.Exists(path);
        }


        /// <summary>
        /// overwrite defaults to true, so an existing dest is replaced unless the caller passes
        /// false.
        /// </summary>
        public static void Copy(string src, string dest, bool overwrite = true)
        {
            SumoLogger.LogTrace(LogCategory.GUI_OPERATION, String.Format("Copy file: {0} to {1}",src,dest));
            File.Copy(src, dest, overwrite);
        }

        public static FileStream Open(string filename, FileMode filemode, FileAccess fileaccess, FileShare fileshare)
        {
            return File.Open(filename, filemode, fileaccess, fileshare);
        }


        public static void Move(string src, string dest)
        {
            SumoLogger.LogTrace(LogCategory.GUI_OPERATION, String.Format("Move file: {0} to {1}", src, dest));
            File.Move(src, dest);
      
        }

        public static void DeleteDirectory(string directory, bool recursive)
        {
            SumoLogger.LogTrace(LogCategory.GUI_OPERATION, String.Format("Delete directory: {0}", directory));
            Directory.Delete(directory, recursive);
        }


        /// <summary>
        /// Only the bare file name is checked, not the path: "~lock.txt" and "._photo.jpg" match,
        /// while "a~b.txt" does not.
        /// </summary>
        public static bool IgnoreFile(FileInfo f)
        {
            //Ignore all file starting with ~ or ._
            if (f.Name.StartsWith(@"~"))
                return true;
            if (f.Name.StartsWith(@"._"))
                return true;
            return false;
        }

    }
}
