/*
 * Turns C++ compiler diagnostics for the generated model into readable equations. CheckDirectory
 * first collects the error lines from every Log_*.txt log, grouped per source file and sorted by
 * line. It then scans model_sumo_1.cpp, model_sumo_2.cpp and so on to learn which indexed storage
 * slots hold which variable names. Finally it reopens each failing source file, takes the
 * offending line and rewrites its slot references into those names. TidyDirectory deletes the same
 * logs, so calling it before CheckDirectory leaves nothing to read.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Sumo.Support.Conversion;
using Sumo.Support.Logging;
using System.IO;
using Sumo.Logic.Plants;

namespace Sumo.Support.Conversion
{
    internal static class CompilationErrorToHuman
    {
        /// <summary>
        /// Matches diagnostics of the form path.cpp:line: and captures the file path and the line
        /// number; the path is later opened exactly as given.
        /// </summary>
        private static readonly Regex _errorline = new Regex("(^.*\\.cpp):([0-9]+):", RegexOptions.Compiled);
        /// <summary>
        /// From a storage definition, captures the variable name, its slot index, its upper-case
        /// category and its kind, which is checked later for StateVariable.
        /// </summary>
        private static readonly Regex _vardefline = new Regex("new NameNoRelation\\(\\s*\\d*,\\\"([^\\\"]+)\\\",\\s*(\\d+),\\s*NameNoRelation::([A-Z]+), \\\"([^\\\"]+)\\\"", RegexOptions.Compiled);
        private static readonly Regex _arraydefline = new Regex("insertDimensionVariable\\(\\\"([^\\\"]*)\\\"", RegexOptions.Compiled);
        /// <summary>
        /// Finds category slot references such as REAL[5] once the type replacements are done; only
        /// upper-case names match, so ordinary identifiers are left alone.
        /// </summary>
        private static readonly Regex _varapp = new Regex("([A-Z]+)\\s*\\[(\\d+)\\]", RegexOptions.Compiled);
        /// <summary>
        /// Finds any name indexed with [0]; the second pass uses it to strip a spurious index from
        /// names that were not declared as arrays.
        /// </summary>
        private static readonly Regex _arrapp = new Regex("([A-Za-z_0-9]+)\\s*\\[0\\]", RegexOptions.Compiled);

        public static void TidyDirectory(string directory)
        {
            DirectoryInfo di = new DirectoryInfo(directory);
            // A log that cannot be deleted is logged and skipped, so one failure does not stop the
            // remaining deletions.
            foreach (FileInfo f in di.GetFiles("Log_*.txt"))
            {
                try
                {
                    SumoFileHandler.Delete(f.FullName);
                }
                catch (Exception ex)
                {
                    SumoLogger.LogException(ex);
                }
            }
        }

        public static List<CompilationError> CheckDirectory(string directory)
        {
            Dictionary<string, List<CompilationError>> unitlog = new Dictionary<string, List<CompilationError>>();

            // Keyed first by category and then by slot index, giving the variable name to show in
            // place of the slot.
            Dictionary<string, Dictionary<int, string>> vardefs = new Dictionary<string, Dictionary<int, string>>();

            Dictionary<string, string> replacements = new Dictionary<string, string>();

            HashSet<string> arraydefs = new HashSet<string>();

            // The key "(*pvtArrayVariables)" contains "pvtArray", so it only becomes REALARRAY if
            // it is replaced before the shorter key. "(*val).data" is mapped here so that it is
            // not caught by the blanket removal of ".data" that runs afterwards.
            replacements["(*pvtArrayVariables)"] = "REALARRAY";
            replacements["pvtArray"] = "REAL";
            replacements["stringArray"] = "STRING";
            replacements["intArray"] = "INT";
            replacements["boolArray"] = "BOOL";
            replacements["(*val).data"] = "STATE";


            List<CompilationError> result = new List<CompilationError>();

            Match mline;
            Match vdefline;

            string line = "";

            var di = new DirectoryInfo(directory);

            foreach (var f in di.GetFiles("Log_*.txt"))
            {
                StreamReader sr = new StreamReader(f.FullName);
                while ((line = sr.ReadLine()) != null)
                {
                    mline = _errorline.Match(line);
                    if (mline != null && mline.Success)
                    {
                        string filename = mline.Groups[1].Value;
                        int linenr = Convert.ToInt32(mline.Groups[2].Value);
                        if (!unitlog.ContainsKey(filename))
                            unitlog[filename] = new List<CompilationError>();

                        CompilationError ce = new CompilationError();
                        ce.FileName = filename;
                        ce.Line = linenr;
                        ce.Message = line;
                        unitlog[filename].Add(ce);
                    }
                }
                sr.Close();
            }
            // Sorting by Line lets the later single pass over each file match its errors in order;
            // errors on the same line end up next to each other.
            foreach (KeyValuePair<string, List<CompilationError>> temp in unitlog)
                temp.Value.Sort();

            // ix numbers the model source files starting from 1. si counts state variables across
            // all files in the order they are found, giving each one its STATE slot index.
            bool done = false;
            int ix = 1;

            int si = 0;

            while (!done)
            {
                string filename = "model_sumo_" + ix.ToString() + ".cpp";
                string fullfile = Path.Combine(directory, filename);

                if (SumoFileHandler.Exists(fullfile))
                {
                    StreamReader sr = new StreamReader(fullfile);
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Definitions are expected to end at the first function other than
                        // createStorage. Reaching such a function ends the whole scan, so any
                        // later numbered files are not read.
                        if (line.StartsWith("void") && !line.StartsWith("void Model_sumo::createStorage"))
                        { done = true; sr.Close(); break; }

                        vdefline = _vardefline.Match(line);
                        if (vdefline != null && vdefline.Success)
                        {
                            string var = vdefline.Groups[3].Value;
                            int vari = Convert.ToInt32(vdefline.Groups[2].Value);
                            string name = vdefline.Groups[1].Value;

                            if (!vardefs.ContainsKey(var)) vardefs[var] = new Dictionary<int, string>();
                            vardefs[var][vari] = name;

                            // A state variable is registered twice: under its own category and
                            // slot, and under STATE with the next running index. For example, the
                            // third state variable found gets STATE slot 2.
                            if (vdefline.Groups[4].Value == "StateVariable")
                            {
                                var = "STATE";
                                vari = si;
                                if (!vardefs.ContainsKey(var)) vardefs[var] = new Dictionary<int, string>();
                                vardefs[var][vari] = name;
                                ++si;
                            }
                        }
                        else
                        {

                            vdefline = _arraydefline.Match(line);
                            if (vdefline != null && vdefline.Success)
                            {
                                arraydefs.Add(vdefline.Groups[1].Value);
                            }
                        }
                    }
                    sr.Close();
                }
                else
                {
                    // The first missing file number ends the scan. It is reported as an error with
                    // no line number, after the files before it have already been read.
                    CompilationError s = new CompilationError();
                    s.FileName = fullfile;
                    s.Equation = "Sumo could not locate the file";

                    done = true;
                    result.Add(s);

                }
                ++ix;
            }


            MatchCollection mvarapp;
            foreach (KeyValuePair<string, List<CompilationError>> kvp in unitlog)
            {
                int ci = 0;
                string filename = kvp.Key;
                int curline = 1;
                // The file path comes from the log, so the file is opened from that path and not
                // from the model directory.
                StreamReader sr = new StreamReader(filename);
                while ((line = sr.ReadLine()) != null)
                {
                    // All errors on the current line are handled here. ci only moves forward,
                    // which depends on the list being sorted by Line.
                    while (ci < kvp.Value.Count && kvp.Value[ci].Line == curline)
                    {
                        kvp.Value[ci].CPPEquation = line;

                        foreach (var kvp2 in replacements)
                            line = line.Replace(kvp2.Key, kvp2.Value);

                        line = line.Replace(".data", "");

                        mvarapp = _varapp.Matches(line);

                        foreach (Match m in mvarapp)
                        {
                            string var = m.Groups[1].Value;
                            int vari = Convert.ToInt32(m.Groups[2].Value);
                            if (vardefs.ContainsKey(var))
                            {
                                // Each matched slot is replaced by its name, and the name's
                                // category is recorded. For example, REAL[5] becomes the name
                                // stored for REAL slot 5.
                                line = line.Replace(m.Value, vardefs[var][vari]);
                                kvp.Value[ci].VariableTypes[vardefs[var][vari]] = var;
                            }
                        }
                        // Only lines that held slot references get this second pass. Any remaining
                        // name[0] whose name was not declared as an array loses its index and is
                        // marked STATE-FAKEARRAY.
                        if (mvarapp.Count > 0)
                        {
                            mvarapp = _arrapp.Matches(line);

                            foreach (Match m in mvarapp)
                            {
                                if (!arraydefs.Contains(m.Groups[1].Value))
                                {
                                    line = line.Replace(m.Value, m.Groups[1].Value);
                                    kvp.Value[ci].VariableTypes[m.Groups[1].Value] = "STATE-FAKEARRAY";
                                }
                            }
                        }


                        kvp.Value[ci].Equation = line;
                        result.Add(kvp.Value[ci]);

                        ++ci;
                        // Errors that share a line are sorted next to each other, and all of them
                        // are matched against the original line before curline advances.
                        if (ci >= kvp.Value.Count)
                            break;
                        // Restores the original source line, because the rewrites above changed
                        // line in place.
                        line = kvp.Value[ci - 1].CPPEquation;
                    }
                    ++curline;
                }
                sr.Close();
            }


            return result;


        }


    }

    /// <summary>
    /// Holds one diagnostic. Message is the raw log line, CPPEquation is the source line it points
    /// at, Equation is the rewritten readable form, and VariableTypes maps each substituted name to
    /// its category.
    /// </summary>
    class CompilationError : IComparable
    {
        public string Equation { get; set; }
        public string CPPEquation { get; set; }
        public string Message { get; set; }
        public string FileName { get; set; }
        public int Line { get; set; }

        public Dictionary<string, string> VariableTypes { get; private set; }
        public CompilationError()
        {
            VariableTypes = new Dictionary<string, string>();
        }


        public int CompareTo(object obj)
        {
            var tt = obj as CompilationError;
            // Compares only by Line, so sorting groups errors by line but does not order errors on
            // the same line among themselves.
            return this.Line.CompareTo(tt.Line);
        }
    }


}
