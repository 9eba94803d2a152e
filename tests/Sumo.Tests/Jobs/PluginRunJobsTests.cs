/*
 * Runs two jobs of the plugins against the one shared program: a rebuild refused because units
 * cannot reach an effluent, and the test run that the "-triggertest" argument starts over an input
 * folder of projects. The second job writes its own input folder, points the INI testing folders
 * at it, and puts those folders and the trigger flag back in a finally block. The results are read
 * back from the board's selection, the error panel, the pH attribute seen at each build start and
 * the report files.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Sumo.GUI.Basic.Drawingboards;
using Sumo.GUI.Basic.Panels;
using Sumo.Logic.Plants;
using Sumo.Support.Initialization;
using Xunit;

namespace Sumo.Tests.Jobs
{
    /// <summary>
    /// Plugins the program runs itself: RecycleChecker before each build, Testing over a folder of projects.
    /// </summary>
    [Collection("Program")]
    public class PluginRunJobsTests
    {
        private readonly ProgramHarness _p;

        public PluginRunJobsTests(ProgramHarness p)
        {
            _p = p;
            // xUnit makes a new instance for each test, so each test starts on a fresh default
            // project and the previous test's project is put away.
            _p.NewProject();
        }

        [Fact]
        public void RebuildIsRefusedWhileUnitsHaveNoWayOutAndSelectsThemWithAnErrorSayingHowMany()
        {
            _p.DrawPlant();
            ProcUnit a = _p.Draw("Tank", "Tank2");
            ProcUnit b = _p.Draw("Tank", "Tank3");
            // Tank2 and Tank3 feed only each other, so neither has a way to Effluent1; this gives
            // the count of 2 in the expected message.
            _p.Connect("Pipe3", a.GetConnector("out"), b.GetConnector("in"));
            _p.Connect("Pipe4", b.GetConnector("out"), a.GetConnector("in"));
            // The plant is marked changed so that Rebuild has something to rebuild; a refused
            // rebuild must leave the flag set.
            _p.Ui(() => _p.Project.IsPlantModified = true);

            _p.Call("Rebuild");

            var board = _p.Get<BasicDrawingBoard>("_basicDrawingBoard");
            Assert.Equal(new[] { "Tank2", "Tank3" }, _p.Ui(() => board.PlantView.SelectedUnits.Select(u => u.Name).OrderBy(n => n).ToArray()));
            Assert.True(_p.Ui(() => _p.Project.IsPlantModified));
            var panel = _p.Get<ProjectInfoPanel>("_errorpanel");
            // The error reaches the panel later, so it is polled with WaitFor, which gives up
            // after 30 seconds by default.
            Assert.True(_p.WaitFor(() => panel.Messages.Any(m => m.Message == "2 units have no way out to an effluent")));
        }

        private const string V = "Sumo__Plant__Tank1__V";

        [Fact]
        public void TriggerTestRunsEachProjectOfTheInputFolderWithoutAndWithPHAgainstItsReferenceAndWritesTheReport()
        {
            string input = Path.Combine(_p.Folder, "testinput"), output = Path.Combine(_p.Folder, "testoutput");
            string testcase = Path.Combine(input, "case1");
            Directory.CreateDirectory(testcase);
            _p.DrawPlant();
            // The drawn plant is saved through the Save As dialog as case1/Reactor.sumo, so the
            // run finds a project on disk.
            _p.Answering(() => _p.Call("mi_saveAs_Click", _p.Form, EventArgs.Empty), ProgramHarness.Choose(Path.Combine(testcase, "Reactor.sumo")));
            _p.WaitIdle();
            _p.NewProject();
            // the variable compared, and the last rows the runs must give after the default day: the tank's volume
            // without pH, another with it
            File.WriteAllText(Path.Combine(testcase, "parameters for testing - ph off.tsv"), V + "\n");
            File.WriteAllText(Path.Combine(testcase, "parameters for testing - ph on.tsv"), V + "\n");
            // Reference rows: 1000 without pH and 2000 with it. The asserts below expect one OK
            // and one failure for the variable, and a pH-off result ending in 1000.
            File.WriteAllText(Path.Combine(testcase, "Reactor_basic_ph_off.tsv"), "time\t" + V + "\n1\t1000\n");
            File.WriteAllText(Path.Combine(testcase, "Reactor_basic_ph_on.tsv"), "time\t" + V + "\n1\t2000\n");
            // Kept so that the finally block can restore the user's testing folders.
            string[] before = { INIManager.Instance["Testing_InputDirectory"], INIManager.Instance["Testing_OutputDirectory"] };
            INIManager.Instance["Testing_InputDirectory"] = input;
            INIManager.Instance["Testing_OutputDirectory"] = output;
            GlobalSumo.CommandLineArguments.ParseArguments(new[] { "-triggertest" });
            // the pH attribute of the plant each build translates
            var builds = new System.Collections.Generic.List<bool>();
            // Records the pH attribute at each build start, so the test can tell apart the builds
            // without pH and with pH.
            EventHandler started = (s, e) => builds.Add(_p.Project.PlantSetup.Plant.GlobalAttributes["pH"].Value);
            _p.Form.Builder.BuildStarted += started;
            try
            {
                // as MainForm_OldShown starts it once the licence is accepted
                _p.Ui(() =>
                {
                    Timer timer = _p.Get<Timer>("_loadtimer");
                    ProgramHarness.Hook(timer, "Tick", _p.Form, "_loadtimer_Tick");
                    timer.Start();
                });

                // Waits up to four minutes for the box that ends the run, then answers No.
                _p.Answer(ProgramHarness.Press("No"), null, 240000);
                // started again from the debug menu in the same session: the new report holds this run's entry alone
                _p.Ui(() => Sumo.Plugins.PluginList.Testing.Execute());
                _p.Answer(ProgramHarness.Press("No"), null, 240000);
            }
            finally
            {
                _p.Form.Builder.BuildStarted -= started;
                GlobalSumo.CommandLineArguments.TriggerTest = false;
                INIManager.Instance["Testing_InputDirectory"] = before[0];
                INIManager.Instance["Testing_OutputDirectory"] = before[1];
            }

            // Two runs, each building first without pH and then with it.
            Assert.Equal(new[] { false, true, false, true }, builds);
            string report = File.ReadAllText(Path.Combine(output, "testresults.html"));
            // Exactly one OK row shows that the second report holds only its own run.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(report, "<td bgcolor=\"green\">OK</td>").Cast<System.Text.RegularExpressions.Match>());
            Assert.Contains("<td bgcolor=\"red\">" + V + " failed</td>", report);
            Assert.Equal(V + "\t1000", string.Join("\t", File.ReadAllLines(Path.Combine(output, "case1", "Reactor_result_ph_off.tsv")).Select(l => l.Split('\t').Last())));
            Assert.DoesNotContain("Stop Time mismatch", report);
            Assert.True(File.Exists(Path.Combine(output, "case1", "Reactor.sumo")));
        }
    }
}
