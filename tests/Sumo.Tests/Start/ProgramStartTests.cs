using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Sumo.Tests.Translator;
using Xunit;

namespace Sumo.Tests.Start
{
    /// <summary>
    /// The program's own start (Program.Main) as a process on the test's display, with its own HOME (Mono's registry,
    /// the INI and the log live there). The core stand-in refuses every licence, so a start ends at the licence window;
    /// xdotool presses its buttons (Mono gives each control an X window named by its text).
    /// </summary>
    public class ProgramStartTests
    {
        private static readonly string RepoRoot = Path.GetDirectoryName(Path.GetDirectoryName(ProcessCodeTree.ShippedBuildFolder));

        /// <summary>
        /// README's start: run-sumo.sh sets the registry values and starts Sumo.exe. The splash runs SplashInit (system
        /// code, environment, default project, MainForm_OldLoad), the licence window shows, and its Close ends the
        /// program with exit 0 and a log. A project file argument is opened only behind the licence.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("-debug")]
        [InlineData("plant.sumo")]
        public void StartEndsAtTheLicenceWindowAndItsCloseEndsTheProgram(string argument)
        {
            var home = NewHome();
            var args = Path.Combine(RepoRoot, "run-sumo.sh") + (argument == "" ? "" : " \"" + Path.Combine(home, argument) + "\"");
            var log = Run("sh", args, home, "Licence", "Close");

            Assert.Contains("Settings validation done!", log);
            Assert.Contains("Core loaded", log);
            Assert.Contains("Reading " + Path.Combine(ProcessCodeTree.ShippedBuildFolder, "Process code", "System files", "systemcode.xlsx"), log);
            Assert.Contains("GUILoaded()", log);
            Assert.Contains("Closing GUI", log);
            Assert.DoesNotContain("[FATAL", log);
            Assert.DoesNotContain("[ERROR", log);
        }

        /// <summary>
        /// The settings check stops the start with a "Configuration Error" box before any window; OK ends the program
        /// (exit 0). Without registry values nothing is logged (the log folder comes from the settings); otherwise the
        /// log stops after the last check that passed.
        /// </summary>
        [Theory]
        [InlineData("no registry values", null)]
        [InlineData("missing build folder", "Settings validation ...")]
        [InlineData("missing systemcode.xlsx", "Model base folder: ")]
        public void SettingsCheckStopsTheStartWithItsMessage(string fault, string lastLogged)
        {
            var home = NewHome();
            using (var tree = new ProcessCodeTree())
            {
                if (fault == "missing systemcode.xlsx")
                    File.Delete(Path.Combine(tree.ProcessCodePath, "System files", "systemcode.xlsx"));
                if (fault != "no registry values")
                {
                    SetRegistryValue(home, "paths", "INST", Path.GetDirectoryName(typeof(Sumo.Program).Assembly.Location));
                    SetRegistryValue(home, "core", "buildPath", fault == "missing build folder" ? Path.Combine(tree.Root, "missing") : tree.Root);
                }

                var log = Run("mono", "\"" + typeof(Sumo.Program).Assembly.Location + "\"", home, "Configuration Error", "OK");

                if (lastLogged == null)
                    Assert.Null(log);
                else
                    Assert.Contains(lastLogged, log.TrimEnd().Split('\n').Last());
            }
        }

        private static string NewHome()
        {
            var home = Path.Combine(Path.GetTempPath(), "sumo-home-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            return home;
        }

        /// <summary>
        /// As an installer (run-sumo.sh) writes it: HKCU\SOFTWARE\Zenlania\Sumo16\&lt;key&gt; in Mono's registry files.
        /// </summary>
        private static void SetRegistryValue(string home, string key, string name, string text)
        {
            var dir = Path.Combine(home, ".mono", "registry", "CurrentUser", "software", "zenlania", "sumo16", key);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "values.xml"),
                "<values>\n<value name=\"" + name + "\"\ntype=\"string\">" + System.Security.SecurityElement.Escape(text) + "</value>\n</values>\n");
        }

        /// <summary>
        /// Starts the program, waits for the window titled <paramref name="title"/>, presses its button
        /// <paramref name="button"/> and expects exit 0 within a minute. Returns the log (null when none was written).
        /// </summary>
        private static string Run(string command, string args, string home, string title, string button)
        {
            var start = new ProcessStartInfo(command, args) { UseShellExecute = false, WorkingDirectory = home };
            start.EnvironmentVariables["HOME"] = home;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var sumo = Process.Start(start))
            {
                try
                {
                    var clicked = false;
                    for (var waited = 0; !clicked && !sumo.HasExited && waited < 60000; waited += 500)
                    {
                        Thread.Sleep(500);
                        clicked = Xdotool(title, button);
                    }
                    Assert.True(clicked, "no window '" + title + "' with a button '" + button + "'");
                    Assert.True(sumo.WaitForExit(60000), "the program did not end");
                    Assert.Equal(0, sumo.ExitCode);
                }
                finally
                {
                    if (!sumo.HasExited)
                        sumo.Kill();
                }
            }
            var logs = Path.Combine(home, ".local", "share", "Zenlania", "Sumo16", "Logs");
            var log = Directory.Exists(logs) ? File.ReadAllText(Directory.GetFiles(logs, "sumo*.log").Single()) : null;
            Directory.Delete(home, true);
            return log;
        }

        /// <summary>
        /// Clicks the visible button named <paramref name="button"/> that lies within the visible window named
        /// <paramref name="title"/>; false while there is none.
        /// </summary>
        private static bool Xdotool(string title, string button)
        {
            const string script = @"top=$(xdotool search --onlyvisible --name ""^$1\$"" | head -1)
[ -n ""$top"" ] || exit 1
eval $(xdotool getwindowgeometry --shell $top); tx=$X; ty=$Y; tw=$WIDTH; th=$HEIGHT
for b in $(xdotool search --onlyvisible --name ""^$2\$""); do
  xdotool mousemove --window $b 5 5; sleep 0.2; eval $(xdotool getmouselocation --shell)
  if [ $X -ge $tx ] && [ $X -lt $((tx + tw)) ] && [ $Y -ge $ty ] && [ $Y -lt $((ty + th)) ]; then xdotool click 1; exit 0; fi
done
exit 1";
            var file = Path.Combine(Path.GetTempPath(), "sumo-click-" + Guid.NewGuid().ToString("N") + ".sh");
            File.WriteAllText(file, script);
            var start = new ProcessStartInfo("bash", "\"" + file + "\" \"" + title + "\" \"" + button + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (var xdotool = Process.Start(start))
            {
                xdotool.StandardOutput.ReadToEnd();
                xdotool.StandardError.ReadToEnd();
                xdotool.WaitForExit();
                File.Delete(file);
                return xdotool.ExitCode == 0;
            }
        }
    }
}
