/*
 * Turns the process arguments into flags and an optional project path, kept in the static
 * GlobalSumo.CommandLineArguments instance.
 */
using System;

namespace Sumo.Support.Initialization
{
    class CommandLineArguments
    {
        public string OpenProject { get; set; }
        public bool NoModelOptions { get; set; }
        public bool TriggerTest { get; set; }
        public bool DebugMode { get; set; }
        public void ParseArguments(string[] args)
        {
            foreach (string s in args)
            {
                if (String.IsNullOrEmpty(s))
                    continue;

                if (s == "-nomodeloptions")
                {
                    NoModelOptions = true;
                }
                else if (s == "-triggertest")
                {
                    TriggerTest = true;
                }
                else if (s == "-debug")
                {
                    DebugMode = true;
                }
                else
                {
                    // Flags match exactly and case-sensitively; any other non-empty argument is
                    // taken as the project to open, so with several such arguments the last one
                    // wins.
                    OpenProject = s;
                }
            }
        }
    }
}
