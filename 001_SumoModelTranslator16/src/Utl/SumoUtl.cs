/*
 * Parses the process command line into translator settings. SmtCmd.ToDictionary turns the raw
 * argument list into a map: positional arguments are keyed by their index and options by their
 * name. SmtCommandLine.Parse then reads the input and output files, the flags and the option
 * values from that map, and logs usage text when there are too few entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SumoModelTranslator16;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Diagnostics;
using System.Resources;

namespace Utl
{
    public sealed class SmtCommandLine
    {
        private readonly ISumoLogger logger;

        /// <summary>
        /// Option to not sort model code.
        /// </summary>
        public const string _NoSort = "-nosort";

        /// <summary>
        /// Option to not to expand model code expressions.
        /// </summary>
        public const string _NoExpand = "-noexpand";

        /// <summary>
        /// Option to suppress normal translation and generate debug infos.
        /// </summary>
        public const string _Debug = "-debug";

        /// <summary>
        /// Level of trace output.
        /// </summary>
        public const string _TraceLevel = "-trace";

        public const string _AdditionalProcessCodePath = "-addpath";

        public bool NoSort { get; private set; }

        public bool NoExpand { get; private set; }

        public bool Debug { get; private set; }

        public int TraceLevel { get; private set; }

        public string InstanceFile { get; private set; }

        public string OutputFile { get; private set; }

        public string AdditionalProcessCodePath { get; set; }

        public SmtCommandLine(ISumoLogger logger)
        {
            this.logger = logger;
        }

        public bool Parse()
        {
            // Environment.GetCommandLineArgs puts the program path at index 0, so a map with fewer
            // than two entries means nothing was passed.
            Dictionary<string, string> opts = SmtCmd.ToDictionary(Environment.GetCommandLineArgs());
            if (opts.Count < 2)
            {
                Usage();
                return false;
            }
            else
            {
                string infile = null;
                // <input.excelwb.zip> means the Excel Workbook which is actually a zip
                opts.TryGetValue("1", out infile);
                // Only an argument at raw position 1 counts as input: with smt in.zip -trace 3 the
                // input is in.zip, but with smt -trace 3 in.zip it sits under key 3 and
                // InstanceFile stays empty. The output file is the next numeric-keyed entry after
                // the program path and the input.
                InstanceFile = infile ?? "";

                // <output.sumo> not mandatory
                OutputFile = opts.Where(a => SmtCmd.IsNumber(a.Key)).Skip(2).Select(a => a.Value).FirstOrDefault() ?? "";

                NoSort = opts.ContainsKey(_NoSort);
                NoExpand = opts.ContainsKey(_NoExpand);
                Debug = opts.ContainsKey(_Debug);

                string trace = null;
                opts.TryGetValue(_TraceLevel, out trace);
                int tracelevel;
                int.TryParse(trace, out tracelevel);
                // A missing, non-numeric or zero value leaves tracelevel at 0, which becomes the
                // default level 1.
                TraceLevel = tracelevel == 0 ? 1 : tracelevel;

                string processcodepath = null;
                opts.TryGetValue(_AdditionalProcessCodePath, out processcodepath);
                AdditionalProcessCodePath = processcodepath ?? "";
            }

            return true;
        }

        private void Usage()
        {
            logger.LogInfo("SMT", Messages.Usage);
            logger.NewLine();
            logger.LogInfo("SMT", Messages.Example);

        }
    }

    public static class SmtCmd
    {
        private const char OptionMarker = '-';
        public static Dictionary<string, string> ToDictionary(IEnumerable<string> args)
        {
            var opts = new Dictionary<string, string>();
            var count = args.Count();
            for (var i = 0; i < count; i++)
            {
                var current = args.ElementAt(i);
                if (String.IsNullOrEmpty(current))
                    continue;

                if (current[0] != OptionMarker)
                {
                    // Positional arguments are keyed by their raw index; empty strings are skipped
                    // but still use up an index.
                    opts[i.ToString()] = current;
                    continue;
                }

                var next = i < count - 1 ? args.ElementAt(i + 1) : string.Empty;
                // An option takes the next argument as its value unless that argument starts with
                // '-', so -trace -1 gives -trace an empty value and -1 its own entry; a repeated
                // option keeps its last value.
                if (!String.IsNullOrEmpty(next) && next[0] != OptionMarker)
                {
                    opts[current] = next;
                    // increment one step since next is already read
                    ++i;
                }
                else
                {
                    opts[current] = "";
                }
            }

            return opts;
        }

        public static bool IsNumber(string source)
        {
            int value = 0;
            // True for keys made from positional arguments, false for option names.
            return int.TryParse(source, out value);
        }
    }
}
