/*
 * Keeps key/value settings in one shared dictionary, with a parallel dictionary of per-key
 * comments. LoadINI merges a file of "key = value # comment" lines over whatever is already
 * stored. The typed getters convert on read, with fallbacks for missing or unconvertible values.
 * SaveINI writes everything back in aligned columns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.Logging;

namespace Sumo.Support.Initialization
{
    class INIManager : Dictionary<string, string>
    {
        public Dictionary<string, string> Comments { get; private set; }

        public string LastLoadedFile { get; set; }

        private INIManager()
        {
            Comments = new Dictionary<string, string>();
        }

        /// <summary>
        /// Unlike the indexer, this does not throw on a missing key: the key is added with an empty
        /// value, so it also appears in a later SaveINI.
        /// </summary>
        public string Value(string key)
        {
            if (ContainsKey(key))
                return this[key];
            this[key] = "";
            return "";
        }

        /// <summary>
        /// Returns false on no value
        /// </summary>
        public bool GetBoolean(string key)
        {
            return (ContainsKey(key) && SumoConverter.ToBool(this[key]));
        }

        /// <summary>
        /// A missing key yields 0; otherwise the converted double is narrowed to float.
        /// </summary>
        public float GetFloat(string key)
        {
            if (ContainsKey(key))
            {
                double d = SumoConverter.ToDouble(this[key]);
                if (d != Double.NaN)
                    return (float)d;
                return Single.NaN;
            }
            return 0f;
        }

        /// <summary>
        /// Returns 0 on no value
        /// </summary>
        public double GetDouble(string key)
        {
            if (ContainsKey(key))
                return SumoConverter.ToDouble(this[key]);
            return 0.0;
        }

        /// <summary>
        /// Returns 0 on no value
        /// </summary>
        public int GetInteger(string key)
        {
            // Convert.ToInt32 throws on text such as "12.5" or on values beyond the int range;
            // both cases return 0, the same as a missing key.
            if (ContainsKey(key))
                try
                {
                    return Convert.ToInt32(this[key]);
                }
                catch (Exception)
                {
                    return 0;
                }
            return 0;
        }

        /// <summary>
        /// Returns 0 on no value
        /// </summary>
        public Int64 GetLong(string key)
        {
            if (ContainsKey(key))
                try
                {
                    return Convert.ToInt64(this[key]);
                }
                catch (Exception)
                {
                    return 0;
                }
            return 0;
        }

        //Singleton
        private static INIManager _ini = new INIManager();
        /// <summary>
        /// The private constructor and this eagerly created instance make every caller share one
        /// set of values and comments.
        /// </summary>
        public static INIManager Instance
        {
            get
            {
                return _ini;
            }
        }

        public void LoadINI(string filename)
        {
            LastLoadedFile = filename;
            // LastLoadedFile is recorded even when the file does not exist; in that case nothing
            // else changes.
            if (!SumoFileHandler.Exists(filename))
                return;

            StreamReader sr = null;
            try
            {
                sr = new StreamReader(filename);
                string line;
                // Only lines with exactly one '=' are used, so blank lines, lines without '=' and
                // values that themselves contain '=' are skipped. For "LogDebug = false # debug",
                // the key is LogDebug, the value is false and the comment is debug.
                while ((line = sr.ReadLine()) != null)
                {
                    string[] strarray = line.Split('=');
                    if (strarray.Length == 2)
                    {
                        strarray[0] = strarray[0].Trim();
                        strarray[1] = strarray[1].Trim();

                        int commentIndex = strarray[1].IndexOf('#');
                        if (commentIndex >= 0)
                        {
                            this[strarray[0]] = strarray[1].Substring(0, commentIndex).Trim();
                            Comments[strarray[0]] = strarray[1].Substring(commentIndex + 1).Trim();
                        }
                        else
                        {
                            // Without '#', any earlier comment for the key, such as a default one,
                            // is kept.
                            this[strarray[0]] = strarray[1];
                        }
                    }
                }
                sr.Close();
            }
            catch (Exception ex)
            {
                // A read error is logged rather than rethrown, and entries read before it stay in
                // place.
                if (sr != null) sr.Close();
                SumoLogger.LogException(ex);
            }
        }

        public void SaveINI(string filename)
        {
            Directory.CreateDirectory(filename.Substring(0, filename.Replace("\\", "/").LastIndexOf('/')));

            StreamWriter sw = new StreamWriter(filename);

            // Keys are padded to the longest key, and commented values to the longest value, so
            // the " = " and " # " columns line up. For example, with keys A and Long, A gets three
            // padding spaces before its " = ".
            int maxValueLength = 0;
            int maxKeyLength = 0;

            foreach (string key in Keys)
            {
                if (key.Length > maxKeyLength)
                    maxKeyLength = key.Length;
                if (this[key].Length > maxValueLength)
                    maxValueLength = this[key].Length;
            }

            foreach (string key in Keys)
            {
                if (Comments.ContainsKey(key))
                {
                    sw.Write(key);
                    for (int i = 0; i < maxKeyLength - key.Length; i++)
                        sw.Write(" ");
                    sw.Write(" = " + this[key]);
                    for (int i = 0; i < maxValueLength - this[key].Length; i++)
                        sw.Write(" ");
                    sw.WriteLine(" # " + Comments[key]);
                }
                else
                {
                    sw.Write(key);
                    for (int i = 0; i < maxKeyLength - key.Length; i++)
                        sw.Write(" ");
                    sw.WriteLine(" = " + this[key]);
                }
            }

            sw.Close();
        }

        public void AddCommentedValue(string key, string value, string comment)
        {
            this[key] = value;
            Comments[key] = comment;
        }
    }
}
