/*
 * Runs a batch regression test over saved plant projects and writes an HTML table of the results.
 * The menu handler gathers .sumo files from each subfolder of the input folder and starts a
 * background thread, which loads the files one by one through the main form. For each project, the
 * host's Init, loading, build and engine events move a shared _state forward. The thread polls
 * that state every 100 ms to press cold start and then compares the written TSV against reference
 * data. Each project gets two runs, first with the pH attribute off and then on, and both are
 * timed with one shared stopwatch. When all files are done, the table goes to testresults.html in
 * the output folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Sumo.Logic.Plants;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using Sumo.Support.Logging;
using Sumo.GUI.Main;
using Sumo.Support.Initialization;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using System.Threading;
using System.Globalization;
using Sumo.GUI.Basic.Panels;
using System.Drawing;
using System.Diagnostics;

namespace Sumo.Plugins.Testing
{
    /// <summary>
    /// Results of one simulation run for one pH setting. The color fields hold HTML color names
    /// that GetTestResultRow writes into bgcolor attributes.
    /// </summary>
    class TestRunEntry
    {
        public string BuildingColor { get; set; }
        public string PassedColor { get; set; }

        public string Building { get; set; }
        public string Running { get; set; }
        public string Passed { get; set; }
        public string Notes { get; set; }

        public string ReferenceTSV { get; set; }
        public string ResultTSV { get; set; }
        public string ParameterSet { get; set; }

        public TestRunEntry()
        {
            BuildingColor = "white";
            Building = "N/A";
            Running = "N/A";
            Passed = "N/A";
            PassedColor = "white";
            Notes = "";
        }

        /// <summary>
        /// Emits the four cells Building, Run time, Results and Notes without the row tags, so that
        /// TestEntry can put two runs into one row.
        /// </summary>
        public string GetTestResultRow()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<td bgcolor=\"");
            sb.Append(BuildingColor);
            sb.Append("\">");
            sb.Append(Building);
            sb.Append("</td><td>");
            sb.Append(Running);
            sb.Append("</td><td bgcolor=\"");
            sb.Append(PassedColor);
            sb.Append("\">");
            sb.Append(Passed);
            sb.Append("</td><td>");
            sb.Append(Notes);
            sb.Append("</td>");
            return sb.ToString();
        }
    }

    /// <summary>
    /// One test project: its full path plus the name of the input subfolder it came from. That name
    /// is reused to place outputs in a matching output subfolder.
    /// </summary>
    class SumoTestFileEntry
    {
        public string RelativeDirectory { get; set; }
        public string FullPath { get; set; }

        public SumoTestFileEntry(string fullpath, string reldir)
        {
            RelativeDirectory = reldir;
            FullPath = fullpath;
        }
    }

    /// <summary>
    /// All results for one project, with one run per pH setting. Save tells the thread whether to
    /// save the project after both runs.
    /// </summary>
    class TestEntry
    {
        public string Name { get; set; }
        public string LoadingColor { get; set; }
        public string Loading { get; set; }
        public TestRunEntry NoPH { get; private set; }
        public TestRunEntry PH { get; private set; }
        public bool Save { get; set; }
        

        public TestEntry(string name)
        {
            Name = name;
            Save = false;
            LoadingColor = "white";
            Loading = "N/A";
            PH = new TestRunEntry();
            NoPH = new TestRunEntry();
        }

        /// <summary>
        /// Builds a 12-cell row: name, load time, a blank spacer, the four no-pH cells, another
        /// spacer and the four pH cells. This matches the two header rows written at the end of the
        /// thread.
        /// </summary>
        public string GetTestResultRow()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<tr><td>");
            sb.Append(Name);
            sb.Append("</td><td bgcolor=\"");
            sb.Append(LoadingColor);
            sb.Append("\">");
            sb.Append(Loading);
            sb.Append("</td><td></td>");
            sb.Append(NoPH.GetTestResultRow());
            sb.Append("<td></td>");
            sb.Append(PH.GetTestResultRow());
            sb.Append("</tr>");
            return sb.ToString();
        }
    }

    class TestingMain : Sumo.Plugins.Interfaces.ISumoPlugin
    {
        private MainForm _mainform;
        private ToolStripMenuItem mi_main = new ToolStripMenuItem("Test");
        private BasicProject _project;
        private Stopwatch _sw = new Stopwatch();
        private List<TestEntry> _testentries = new List<TestEntry>();
        /// <summary>
        /// True while the background thread works through the batch. Init and the build and engine
        /// handlers ignore events when it is false.
        /// </summary>
        bool _running;
        /// <summary>
        /// Phase of the current run. Event handlers write it and the background thread polls it.
        /// </summary>
        TestState _state = TestState.None;
        TestEntry _currentEntry;
        TestRunEntry _currentRun;
        List<SumoTestFileEntry> _sumofiles = new List<SumoTestFileEntry>();
        string _outputpath = "";
        string _inputpath = "";
        SumoTestFileEntry _currentTest;
        /// <summary>
        /// Set by FinishedThisRun once the pH run ends. This lets the thread leave its polling loop
        /// for the current file.
        /// </summary>
        bool _testcaseFinished;
        /// <summary>
        /// Makes sure the engine event subscriptions are added only once for the plugin's lifetime.
        /// </summary>
        private bool _describedToEngine = false;
        private Thread _overThread;
        /// <summary>
        /// Set by the engine response registered after a simulation. The thread waits on it before
        /// reading the result TSV.
        /// </summary>
        private bool _tsvdisabled = false;

        public void SetDefaultINI(INIManager inimanager)
        {
            // The defaults put the test input and output folders under the local application data
            // folder.
            inimanager.AddCommentedValue("Testing_InputDirectory", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zenlania", "Sumo16", "TestInput"), "The directory for test cases");
            inimanager.AddCommentedValue("Testing_OutputDirectory", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zenlania", "Sumo16", "TestOutput"), "The directory for test outputs");
        }

        public void GUILoaded(Sumo.GUI.Main.MainForm mainform)
        {
            _mainform = mainform;
            mainform.mi_debug.DropDownItems.Add(mi_main);
            mainform.Builder.BuildFinished += Builder_BuildFinished;
            mainform.Builder.BuildStarted += Builder_BuildStarted;
            mainform.Builder.BuildError += Builder_BuildError;
            // Clicking the Test item in the debug menu starts a batch; Execute does the same.
            mi_main.Click += mi_main_Click;
            SumoLogger.XLSXLibLogger.LogInfo("TESTING", "GUILoaded()");
        }

        void Builder_BuildStarted(object sender, EventArgs e)
        {
            SumoLogger.XLSXLibLogger.LogInfo("TESTING", "EV: build started");
        }

        public void Execute()
        {
            mi_main_Click(this, EventArgs.Empty);
        }

        void mi_main_Click(object sender, EventArgs e)
        {
            // Gives the thread the invariant culture, so culture-dependent formatting and parsing
            // on that thread do not follow the user's locale.
            _overThread = new System.Threading.Thread(thread_overThread);
            _overThread.CurrentCulture = _overThread.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;

            _sumofiles.Clear();
            _testentries.Clear();
            _inputpath = INIManager.Instance.Value("Testing_InputDirectory");
            if (!Directory.Exists(_inputpath))
            {
                Directory.CreateDirectory(_inputpath);
            }
            _outputpath = INIManager.Instance.Value("Testing_OutputDirectory");
            if (!Directory.Exists(_outputpath))
            {
                Directory.CreateDirectory(_outputpath);
            }
            // Collects only files one level down. Files directly in the input folder and deeper
            // subfolders are skipped, and the *sumo pattern matches any name ending in sumo.
            DirectoryInfo dir = new DirectoryInfo(_inputpath);
            foreach (DirectoryInfo d in dir.GetDirectories())
            {
                foreach (FileInfo i in d.GetFiles("*sumo"))
                {
                    _sumofiles.Add(new SumoTestFileEntry(i.FullName, d.Name));
                }
            }

            SumoLogger.XLSXLibLogger.LogInfo("TESTING", "MI: starting overThread");
            _overThread.Start();
        }

        private void thread_overThread()
        {
            _running = true;
            SumoLogger.XLSXLibLogger.LogInfo("TESTING", "OT: overThread started");
            // For each file: load it, wait while the event handlers and this loop drive the no-pH
            // and pH runs, then save or discard the project.
            foreach (SumoTestFileEntry sf in _sumofiles)
            {
                _currentTest = sf;
                string path = sf.FullPath;
                // Forces the new-window option off for the load and restores it afterwards. Invoke
                // blocks until LoadNewProject returns on the UI thread, so the restore follows
                // that call.
                string option = INIManager.Instance["OpenProjectInNewWindow"];
                INIManager.Instance["OpenProjectInNewWindow"] = "false";
                SumoSettings.GUISettings.PullExamples = true;
                SumoLogger.XLSXLibLogger.LogInfo("TESTING", "OT: loading " + path);
                _mainform.Invoke((MethodInvoker)(() => _mainform.LoadNewProject(this, new StringEventArgs(path))));
                INIManager.Instance["OpenProjectInNewWindow"] = option;
                SumoLogger.XLSXLibLogger.LogInfo("TESTING", "OT: wait for " + path + " to be tested.");
                _testcaseFinished = false;
                // The output subfolder mirrors the name of the input subfolder.
                string outputdir = Path.Combine(_outputpath, sf.RelativeDirectory);
                if (!Directory.Exists(outputdir))
                {
                    Directory.CreateDirectory(outputdir);
                }
                // Polling loop. Every 100 ms it checks _state, which the event handlers move
                // forward.
                while (!_testcaseFinished)
                {
                    Thread.Sleep(100);
                    // Acts once the model is loaded and cold start is enabled. After another 2 s
                    // it checks on the UI thread that the parameter set and reference TSV exist,
                    // then asks the engine to write ResultTSV for the listed parameters and
                    // presses cold start. The simulation runs even when a file is missing.
                    if (_state == TestState.WaitForColdStart && _project.Environment.Simulate.bt_coldstart.Enabled)
                    {
                        Thread.Sleep(2000);
                        SumoLogger.XLSXLibLogger.LogInfo("TESTING", "OT: pressing cold start");
                        SumoLogger.XLSXLibLogger.LogInfo("TESTING", "SWRESET - cold start");
                        _sw.Restart();
                        _mainform.Invoke(
                            (MethodInvoker)(() =>
                            {
                                if (!SumoFileHandler.Exists(_currentRun.ParameterSet))
                                {
                                    _currentRun.Passed = "parameterset not found";
                                    _currentRun.PassedColor = "red";
                                }
                                else if (!SumoFileHandler.Exists(_currentRun.ReferenceTSV))
                                {
                                    _currentRun.Passed = "reference data not found";
                                    _currentRun.PassedColor = "red";
                                }
                                else
                                {
                                    _project.Engine.SendCommand(string.Format("writetsv \"{0}\" \"{1}\"", _currentRun.ResultTSV, _currentRun.ParameterSet));
                                }
                                _project.Environment.Simulate.bt_coldstart_Click(this, EventArgs.Empty);
                            }));
                        SumoLogger.XLSXLibLogger.LogInfo("TESTING", "OT: waiting for the simulation to finish");
                        _state = TestState.WaitForSimulationOver;
                    }
                    else if (_state == TestState.WaitForReadableTSV)
                    {
                        for (int i = 0; i < 50; i++)
                        {
                            if (_tsvdisabled)
                                break;
                            Thread.Sleep(100);
                        }
                        if (!_tsvdisabled)
                        {
                            _currentRun.Notes += "TSV release timeout (5 sec)";
                        }
                        if (!SumoFileHandler.Exists(_currentRun.ResultTSV))
                        {
                            _currentRun.Passed = "result data not found";
                            _currentRun.PassedColor = "red";
                        }
                        // Then FinishedThisRun either starts the pH run or ends this file.
                        CheckTSVValues();

                        _state = TestState.None;
                        FinishedThisRun();
                    }
                }
                SumoLogger.XLSXLibLogger.LogInfo("TESTING", "OT: wait for engine shutdown");
                // Waits for the engine to stop before saving or moving to the next file.
                while (_project.Engine.IsRunning)
                {
                    Thread.Sleep(100);
                }
                SumoLogger.XLSXLibLogger.LogInfo("TESTING", "OT: check save");
                // Projects that loaded without errors are saved into the output subfolder under
                // their project name. Otherwise the modified flags are cleared, so the project
                // counts as unchanged.
                if (_currentEntry.Save)
                {
                    Thread.Sleep(1000);
                    SumoLogger.XLSXLibLogger.LogInfo("TESTING", "OT: saving");
                    _project.SumoFilePath = Path.Combine(_outputpath, _currentTest.RelativeDirectory, _project.Name + ".sumo");
                    _mainform.Invoke((MethodInvoker)(() => _mainform.mi_save_Click(this, EventArgs.Empty)));
                    SumoLogger.XLSXLibLogger.LogInfo("TESTING", "OT: saved.");
                }
                else
                {
                    SumoLogger.XLSXLibLogger.LogInfo("TESTING", "OT: no save for you!");
                    _project.IsProjectModified = _project.IsPlantModified = false;
                }
                Thread.Sleep(1000);
            }
            SumoLogger.XLSXLibLogger.LogInfo("TESTING", "OT: writing html");
            // The two header rows span 1+1+1+4+1+4 columns, matching the 12 cells of
            // TestEntry.GetTestResultRow.
            StreamWriter sw = new StreamWriter(Path.Combine(_outputpath, "testresults.html"));
            sw.WriteLine("<html><head><meta charset=\"UTF-8\"></html>");
            sw.WriteLine("<body><table border=\"1\">");
            sw.WriteLine("<tr><td rowspan=\"2\">Name</td><td rowspan=\"2\">Loading</td><td rowspan=\"2\"></td>");
            sw.WriteLine("<td colspan=\"4\">without pH</td><td rowspan=\"2\"></td><td colspan=\"4\">with pH</td></tr>");
            sw.WriteLine("<tr><td>Building</td><td>Run time</td><td>Results</td><td>Notes</td>");
            sw.WriteLine("<td>Building</td><td>Run time</td><td>Results</td><td>Notes</td></tr>");
            foreach (TestEntry te in _testentries)
            {
                sw.WriteLine(te.GetTestResultRow());
            }
            sw.WriteLine("</table></body></html>");
            sw.Close();
            // PullExamples is reset and _running is cleared before the prompt, so the handlers
            // stop reacting while the dialog is open.
            SumoSettings.GUISettings.PullExamples = false;
            _running = false;
            SumoLogger.XLSXLibLogger.LogInfo("TESTING", "OT: overThread finished");
            if (SumoMessageBox.Show("Do you want to open the results?", "Testing Finished", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                System.Diagnostics.Process.Start(Path.Combine(_outputpath, "testresults.html"));
            }
        }

        /// <summary>
        /// Runs for each project the host sets up. Only during a batch does it create a TestEntry
        /// and start timing the load. The loading handler is added per project and removes itself,
        /// while the engine handlers are added only once.
        /// </summary>
        public void Init(BasicProject project)
        {
            _project = project;
            if (_running)
            {
                SumoLogger.XLSXLibLogger.LogInfo("TESTING", "EV: init called");
                if (!_describedToEngine)
                {
                    SumoLogger.XLSXLibLogger.LogInfo("TESTING", "EV: describe to engine");
                    _describedToEngine = true;
                    _project.Engine.ModelLoaded += Engine_ModelLoaded;
                    _project.Engine.SimulationFinished += Engine_SimulationFinished;
                }
                _project.LoadingEvent += _project_LoadingEvent;
                // The name starts as the path at init time and is replaced once loading completes.
                _currentEntry = new TestEntry(_project.SumoFilePath);
                // Every project starts with the no-pH run.
                _currentRun = _currentEntry.NoPH;
                _testentries.Add(_currentEntry);
                SumoLogger.XLSXLibLogger.LogInfo("TESTING", "SWRESET - INIT");
                _sw.Restart();
            }
        }

        /// <summary>
        /// Compares the last data row of the result TSV with the reference TSV for each name listed
        /// in the parameter set file. Header rows map column names to indexes; a repeated name
        /// keeps its last index. A name missing from either header, a NaN or a deviation fails the
        /// run. Any exception, such as a missing file or a short row, ends with Passed set to
        /// Exception.
        /// </summary>
        private void CheckTSVValues()
        {
            try
            {
                StreamReader sr_par = new StreamReader(_currentRun.ParameterSet);
                StreamReader sr_res = new StreamReader(_currentRun.ResultTSV);
                StreamReader sr_ref = new StreamReader(_currentRun.ReferenceTSV);
                List<string> compounds = new List<string>();
                Dictionary<string, int> reftsvmap = new Dictionary<string, int>();
                Dictionary<string, int> restsvmap = new Dictionary<string, int>();
                string line;
                while ((line = sr_par.ReadLine()) != null)
                {
                    compounds.Add(line.Trim());
                }
                sr_par.Close();
                line = sr_ref.ReadLine();
                string[] header = line.Split('\t');
                for (int i = 0; i < header.Length; i++)
                {
                    reftsvmap[header[i]] = i;
                }
                line = sr_res.ReadLine();
                header = line.Split('\t');
                for (int i = 0; i < header.Length; i++)
                {
                    restsvmap[header[i]] = i;
                }

                bool doubleNotFound = false;
                foreach (string name in compounds)
                {
                    if (!reftsvmap.ContainsKey(name))
                    {
                        _currentRun.PassedColor = "red";
                        _currentRun.Passed = name + " is missing from reference tsv";
                        doubleNotFound = true;
                        break;
                    }
                    if (!restsvmap.ContainsKey(name))
                    {
                        _currentRun.PassedColor = "red";
                        _currentRun.Passed = name + " is missing from result tsv";
                        doubleNotFound = true;
                        break;
                    }
                }
                if (doubleNotFound)
                {
                    sr_ref.Close();
                    sr_res.Close();
                    return;
                }

                // Seeded with a placeholder. If a file has no non-blank data rows, the split
                // yields one cell, so any compound column past the first is out of range and the
                // catch reports it.
                string resultLine = "a";
                string refLine = "a";
                // Keeps only the last non-blank row written to each file.
                while ((line = sr_res.ReadLine()) != null)
                {
                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        resultLine = line;
                    }   
                }
                while ((line = sr_ref.ReadLine()) != null)
                {
                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        refLine = line;
                    }
                }
                sr_ref.Close();
                sr_res.Close();

                string[] resultSplit = resultLine.Split('\t');
                string[] refSplit = refLine.Split('\t');
                // Compares the first column of each row as text. A mismatch only adds a note and
                // does not fail the run.
                if (refSplit[0] != resultSplit[0])
                {
                    _currentRun.Notes += "Stop Time mismatch";
                }
                foreach (string name in compounds)
                {
                    double refresult = SumoConverter.ToDouble(refSplit[reftsvmap[name]]);
                    double result = SumoConverter.ToDouble(resultSplit[restsvmap[name]]);
                    if (double.IsNaN(refresult))
                    {
                        _currentRun.Passed = "Reference " + name + " is NaN";
                        _currentRun.PassedColor = "red";
                        return;
                    }
                    if (double.IsNaN(result))
                    {
                        _currentRun.Passed = "Result " + name + " is NaN";
                        _currentRun.PassedColor = "red";
                        return;
                    }
                    // A value fails only when the ratio in either direction reaches 1.02 and the
                    // absolute difference reaches 0.001. Ref 100 with result 101.5 gives ratio
                    // 1.015 and passes. Ref 0.01 with result 0.02 gives ratio 2 and difference
                    // 0.01, and fails. Ref 0.0005 with result 0.001 gives ratio 2 but difference
                    // 0.0005, and passes.
                    if ((refresult / result >= 1.02 || result / refresult >= 1.02) && Math.Abs(refresult - result) >= 0.001)
                    {
                        _currentRun.Passed = name + " failed";
                        _currentRun.PassedColor = "red";
                        return;
                    }
                }
                // Reached only when every compound passed. The first failure returns early, and
                // later compounds are not checked.
                _currentRun.Passed = "OK";
                _currentRun.PassedColor = "green";
            } catch (Exception ex)
            {
                _currentRun.Passed = "Exception";
                _currentRun.PassedColor = "red";
                _currentRun.Notes += ex.Message;
            }
        }

        /// <summary>
        /// Runs when the engine reports a finished simulation. Finishes outside
        /// WaitForSimulationOver are only logged. It stops the stopwatch restarted at cold start to
        /// record the run time, and moves to WaitForReadableTSV.
        /// </summary>
        void Engine_SimulationFinished(object sender, EventArgs e)
        {
            if (_state != TestState.WaitForSimulationOver)
            {
                SumoLogger.XLSXLibLogger.LogInfo("TESTING", "EV: unplanned simulation finish");
                return;
            }
            SumoLogger.XLSXLibLogger.LogInfo("TESTING", "EV: simulation finished");
            SumoLogger.XLSXLibLogger.LogInfo("TESTING", "SWSTOP - SIMFINISHED");
            // Cleared before the request, so a flag left from the previous run cannot end the
            // thread's wait early.
            _tsvdisabled = false;
            _state = TestState.WaitForReadableTSV;
            _sw.Stop();
            _currentRun.Running = _sw.Elapsed.ToString();
            // Only when the pre-run file checks passed, registers a callback that sets
            // _tsvdisabled and then sends a bare writetsv. Otherwise the flag stays false and the
            // thread waits the full 5 s.
            if (_currentRun.Passed == "N/A")
            {
                _project.Engine.AddResponse("530047", ()=>_tsvdisabled = true);
                _project.Engine.SendCommand("writetsv");
            }
        }

        /// <summary>
        /// Moves from the no-pH run to the pH run, or marks the test case finished after the pH
        /// run. Called from the polling thread and from the build error and model load handlers.
        /// </summary>
        private void FinishedThisRun()
        {
            SumoLogger.XLSXLibLogger.LogInfo("TESTING", "FTR: called");
            if (_currentRun == _currentEntry.PH)
            {
                SumoLogger.XLSXLibLogger.LogInfo("TESTING", "FTR: testcase finished");
                _testcaseFinished = true;   
            }
            else
            {
                SumoLogger.XLSXLibLogger.LogInfo("TESTING", "FTR: initialize pH");
                // Switches the plant's pH attribute on and marks the plant modified. It then
                // raises two tab-selection events on the UI thread, the second matching the one
                // the loading handler raises to start the first build.
                _project.PlantSetup.Plant.GlobalAttributes["pH"] = new Attribute<bool>("pH", "pH", true);
                _project.IsPlantModified = true;
                _currentRun = _currentEntry.PH;
                SumoLogger.XLSXLibLogger.LogInfo("TESTING", "SWRESET - PH");
                _sw.Restart();
                SumoLogger.XLSXLibLogger.LogInfo("TESTING", "FTR: translate project");
                _mainform.Invoke((MethodInvoker)(() => _mainform.tc_TabPageSelected(this, new DyTabPageSelectedEventArgs(new Point(0, 0), 0, 5, false))));
                _mainform.Invoke((MethodInvoker)(() => _mainform.tc_TabPageSelected(this, new DyTabPageSelectedEventArgs(new Point(0, 0), 5, 0, false))));
            }
        }

        /// <summary>
        /// Acts once per project, when load progress reaches 94, and then unsubscribes.
        /// </summary>
        public void _project_LoadingEvent(object sender, ProgressEventArgs e)
        {
            if (e.Progress == 94)
            {
                SumoLogger.XLSXLibLogger.LogInfo("TESTING", "EV: project loaded");
                _project.LoadingEvent -= _project_LoadingEvent;
                _currentEntry.Name = _project.SumoFilePath;

                SumoLogger.XLSXLibLogger.LogInfo("TESTING", "SWSTOP - PROJECTLOADED");
                _sw.Stop();

                _currentEntry.LoadingColor = "green";
                _currentEntry.Save = true;
                // Load color is green by default and yellow if a warning is seen. The first error
                // makes it red, turns off saving and ends the scan, so a warning followed by an
                // error gives red.
                foreach (BasicError error in _project.ErrorManager.ErrorsList)
                {
                    if(error.ErrorType == BasicErrorTypes.Error)
                    {
                        _currentEntry.LoadingColor = "red";
                        _currentEntry.Save = false;
                        break;
                    }
                    else if (error.ErrorType == BasicErrorTypes.Warning)
                    {
                        _currentEntry.LoadingColor = "yellow";
                        _currentEntry.Save = true;
                    }
                }
                // Load time runs from the restart in Init to the stop above.
                _currentEntry.Loading = _sw.Elapsed.ToString();
                _project.IsPlantModified = true;
                SumoLogger.XLSXLibLogger.LogInfo("TESTING", "SWRESET - EV-PL");
                // Restarted here, so the Building time of the no-pH run covers pH setup, build and
                // model load.
                _sw.Restart();
                // The first build is the run without pH.
                _project.PlantSetup.Plant.GlobalAttributes["pH"] = new Attribute<bool>("pH", "pH", false);
                SumoLogger.XLSXLibLogger.LogInfo("TESTING", "EV-PL: build project");
                // This tab-selection event is the step the log calls building the project. Its
                // outcome arrives through the build error or model loaded handler.
                _mainform.Invoke((MethodInvoker)(() => _mainform.tc_TabPageSelected(this, new DyTabPageSelectedEventArgs(new Point(0, 0), 5, 0, false))));
            }
        }

        /// <summary>
        /// A failed build records the build state as the red Building text. It then moves on to the
        /// pH run or ends the test case, with no simulation.
        /// </summary>
        void Builder_BuildError(object sender, Sumo.Support.EventArguments.BuildErrorArgs e)
        {
            if (!_running || _currentEntry == null)
                return;

            SumoLogger.XLSXLibLogger.LogInfo("TESTING", "SWRESET - BUILDERROR");
            _sw.Stop();

            SumoLogger.XLSXLibLogger.LogInfo("TESTING", "EV: build error");
            _currentRun.BuildingColor = "red";
            _currentRun.Building = e.BuildState.ToString();

            FinishedThisRun();
        }

        /// <summary>
        /// Only logs; the model loaded event drives the run forward instead.
        /// </summary>
        void Builder_BuildFinished(object sender, Sumo.Support.EventArguments.BuildFinishedArgs e)
        {
            if(!_running || _currentEntry == null)
                return;

            SumoLogger.XLSXLibLogger.LogInfo("TESTING", "EV: build finished");

        }

        /// <summary>
        /// Records the build time of the current run. On success it sets the reference, result and
        /// parameter set paths and lets the thread press cold start. On failure it marks the build
        /// red and moves on.
        /// </summary>
        void Engine_ModelLoaded(object sender, Sumo.Support.EventArguments.ModelLoadedArgs e)
        {
            if (!_running || _currentEntry == null)
                return;

            SumoLogger.XLSXLibLogger.LogInfo("TESTING", "SWRESET - MODELLOADED");
            _sw.Stop();

            if (e.Success)
            {
                SumoLogger.XLSXLibLogger.LogInfo("TESTING", "EV: model loaded");
                _currentRun.BuildingColor = "green";
                _currentRun.Building = _sw.Elapsed.ToString();
                if (_currentRun == _currentEntry.NoPH)
                {
                    // Reference and parameter files come from the test's input subfolder, and
                    // results go to the matching output subfolder. For example,
                    // input/X/Plant_basic_ph_off.tsv is compared with
                    // output/X/Plant_result_ph_off.tsv.
                    _currentRun.ReferenceTSV = Path.Combine(_inputpath, _currentTest.RelativeDirectory, _project.Name + "_basic_ph_off.tsv");
                    _currentRun.ResultTSV = Path.Combine(_outputpath, _currentTest.RelativeDirectory, _project.Name + "_result_ph_off.tsv");
                    _currentRun.ParameterSet = Path.Combine(_inputpath, _currentTest.RelativeDirectory, "parameters for testing - ph off.tsv");
                    _state = TestState.WaitForColdStart;
                }
                else
                {
                    _currentRun.ReferenceTSV = Path.Combine(_inputpath, _currentTest.RelativeDirectory, _project.Name + "_basic_ph_on.tsv");
                    _currentRun.ResultTSV = Path.Combine(_outputpath, _currentTest.RelativeDirectory, _project.Name + "_result_ph_on.tsv");
                    _currentRun.ParameterSet = Path.Combine(_inputpath, _currentTest.RelativeDirectory, "parameters for testing - ph on.tsv");
                    _state = TestState.WaitForColdStart;
                }
            }
            else
            {
                SumoLogger.XLSXLibLogger.LogInfo("TESTING", "EV: model failed to load");
                _currentRun.BuildingColor = "red";
                _currentRun.Building = "ModelLoad";
                FinishedThisRun();
            }

        }

        public void Save(string directory)
        {
            
        }

        public void Load(string directory)
        {
            
        }
    }
}
