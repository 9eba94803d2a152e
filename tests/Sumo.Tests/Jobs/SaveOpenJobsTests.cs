/*
 * Exercises File > Save, Save As, Save as email, Open, autosave with its restore, the
 * recent-projects list and the Examples menu through MainForm's own handlers. SaveAs answers the
 * save dialog with a chosen path, and Open loads a file into a fresh project. Plant reads the
 * opened project back as sorted strings of units and pipe ends, compared with Drawn, the standard
 * plant. Waiting for idle after each save or load lets the background work finish before files or
 * the project are checked.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
using Sumo.Support.EventArguments;
using Sumo.Support.Initialization;
using Xunit;

namespace Sumo.Tests.Jobs
{
    /// <summary>
    /// File > Save, Save As, Save as email, Open, autosave and its restore, the recent list and the Examples menu, each
    /// from MainForm's own handlers on the program's own window.
    /// </summary>
    [Collection("Program")]
    public class SaveOpenJobsTests
    {
        private readonly ProgramHarness _p;

        public SaveOpenJobsTests(ProgramHarness p)
        {
            _p = p;
            _p.NewProject();
        }

        private void SaveAs(string menuHandler, string path)
        {
            // The handler's save dialog is answered with the path, and WaitIdle lets the save
            // finish before anything reads the file.
            _p.Answering(() => _p.Call(menuHandler, _p.Form, EventArgs.Empty), ProgramHarness.Choose(path));
            _p.WaitIdle();
        }

        private void Open(string path)
        {
            // A fresh project is made first, so whatever is compared afterwards can only come from
            // the loaded file.
            _p.NewProject();
            _p.Call("LoadNewProject", _p.Form, new StringEventArgs(path));
            _p.WaitIdle();
        }

        /// <summary>The drawn plant as the opened project holds it: unit names and each pipe's ends.</summary>
        private string[] Plant()
        {
            return _p.Ui(() =>
            {
                WorkingTable table = _p.Project.PlantSetup.Plant;
                // Each unit is its name and component; each pipe is written as the unit and
                // connector it leaves, then the unit and connector it enters, e.g.
                // "Pipe1:Influent1.out>Tank1.in". The list is sorted so the comparison ignores
                // table order.
                return table.Units.Values.Select(u => u.Name + ":" + u.Shared.CompName)
                    .Concat(table.Pipes.Values.Select(p => p.Name + ":" + p.Output.Owner.Name + "." + p.Output.OriginalName + ">" + p.Input.Owner.Name + "." + p.Input.OriginalName))
                    .OrderBy(x => x).ToArray();
            });
        }

        /// <summary>
        /// The standard drawn plant in the sorted form Plant returns.
        /// </summary>
        private static readonly string[] Drawn =
        {
            "Effluent1:Effluent", "Influent1:Influent", "Pipe1:Influent1.out>Tank1.in", "Pipe2:Tank1.out>Effluent1.in", "Tank1:Tank",
        };

        [Fact]
        public void SaveAsThenSaveAndOpenBringBackThePlantModelAndSettingsAndListTheFileFirstInRecentProjects()
        {
            _p.DrawPlant();
            // Pipe names are toggled so the test can check this display setting comes back after
            // reopening.
            _p.Call("mi_showPipenames_Click", _p.Form, EventArgs.Empty);
            bool pipeNames = _p.Ui(() => _p.Get<ToolStripMenuItem>("mi_pipenames").Checked);
            string path = Path.Combine(_p.Folder, "Reactor.sumo");

            SaveAs("mi_saveAs_Click", path);

            Assert.True(File.Exists(path));
            Assert.Equal("Reactor", _p.Project.Name);
            Assert.False(_p.Ui(() => _p.Project.IsProjectModified));
            // After Save As, the saved path is the first line of the recent-projects file.
            Assert.Equal(path, File.ReadAllLines(_p.RecentFile).First());

            // a plain Save now writes to the same file, without asking
            _p.Ui(() => _p.Project.IsProjectModified = true);
            DateTime before = File.GetLastWriteTimeUtc(path);
            // The pause lets the second write time differ from the first even where file times are
            // coarse.
            System.Threading.Thread.Sleep(1100);
            _p.Call("mi_save_Click", _p.Form, EventArgs.Empty);
            _p.WaitIdle();
            Assert.True(File.GetLastWriteTimeUtc(path) > before);

            Open(path);

            Assert.Equal("Reactor", _p.Project.Name);
            Assert.Equal(path, _p.Project.SumoFilePath);
            Assert.Equal(Drawn, Plant());
            Assert.Equal("Sumo1", _p.Ui(() => _p.Project.PlantSetup.Plant.GlobalModel.Name));
            Assert.Equal(pipeNames, _p.Ui(() => _p.Get<ToolStripMenuItem>("mi_pipenames").Checked));
            Assert.Empty(_p.Project.ErrorManager.ErrorsList);
            // An opened file counts as already saved, so _firstSave is false.
            Assert.False(_p.Get<bool>("_firstSave"));
            Assert.False(_p.Ui(() => _p.Project.IsProjectModified));
        }

        [Fact]
        public void SaveAsEmailAndSaveAsDebugFollowTheChosenExtensionAndEachOpens()
        {
            _p.DrawPlant();
            string email = Path.Combine(_p.Folder, "Mail.msumo");
            string debug = Path.Combine(_p.Folder, "Debug.dsumo");

            SaveAs("mi_saveasemail_Click", email);
            SaveAs("mi_saveAs_Click", debug);

            // an email archive leaves out the plant image (and the model files) that the others keep
            Assert.Null(BasicProjectPackager.GetProjectImage(email));
            Assert.NotNull(BasicProjectPackager.GetProjectImage(debug));
            Open(email);
            Assert.Equal("Mail", _p.Project.Name);
            Assert.Equal(Drawn, Plant());
            Open(debug);
            Assert.Equal("Debug", _p.Project.Name);
            Assert.Equal(Drawn, Plant());
        }

        [Fact]
        public void AutosaveKeepsTheNewestCountAndOpeningTheOlderFileOffersTheAutosaveWhichRestoresTheChanges()
        {
            // Worked case: with a count of 2, three autosave ticks leave exactly two autosave
            // files.
            INIManager.Instance["AutoSave_Count"] = "2";
            _p.DrawPlant();
            string path = Path.Combine(_p.Folder, "Basin.sumo");
            SaveAs("mi_saveAs_Click", path);
            // The saved file is backdated five minutes so every autosave is newer than it.
            File.SetLastWriteTime(path, DateTime.Now.AddMinutes(-5));
            _p.Draw("Tank", "Tank2");

            for (int i = 0; i < 3; i++)
            {
                _p.Call("tm_autosave_Tick", _p.Form, EventArgs.Empty);
                _p.WaitIdle();
                // Keeps the three autosaves apart in time.
                System.Threading.Thread.Sleep(20);
            }

            string[] autosaves = Directory.GetFiles(_p.AutoSaveFolder);
            Assert.Equal(2, autosaves.Length);
            // Autosaves are named after the project and written as .msumo archives.
            Assert.All(autosaves, a => Assert.StartsWith("Basin.", Path.GetFileName(a)));
            Assert.All(autosaves, a => Assert.EndsWith(".msumo", a));
            Assert.True(_p.Ui(() => _p.Project.IsProjectModified));

            _p.NewProject();
            // _lcount counts loads; opening the file and then restoring the autosave must raise it
            // by at least 2.
            int loads = _p.Get<int>("_lcount");
            _p.Call("LoadNewProject", _p.Form, new StringEventArgs(path));
            // Yes accepts the offered autosave.
            _p.Answer(ProgramHarness.Press("Yes"));
            // the file's load, then the autosave's
            Assert.True(_p.WaitFor(() => _p.Get<int>("_lcount") >= loads + 2));
            _p.WaitIdle();

            Assert.Equal("Basin", _p.Project.Name);
            Assert.Contains("Tank2:Tank", Plant());
            // The restored plant is the drawn one plus Tank2, which was only in the autosave.
            Assert.Equal(Drawn.Length + 1, Plant().Length);
        }

        [Fact]
        public void RecentProjectsPutTheLastFileFirstOnceAndKeepAtMostTheMaximum()
        {
            string max = INIManager.Instance["RecentProjects_Max"];
            INIManager.Instance["RecentProjects_Max"] = "3";
            try
            {
                // Worked case: the list holds a blank line and " b.sumo " with padding. Saving
                // b.sumo gives b, a, c, so the blank is dropped and the padded entry counts as b
                // and moves to the front. Saving d.sumo then gives d, b, a, because the maximum of
                // 3 drops the oldest, c.
                File.WriteAllLines(_p.RecentFile, new[] { "a.sumo", "", "  b.sumo  ", "c.sumo" });
                _p.Call("SavedProject", "b.sumo");
                Assert.Equal(new[] { "b.sumo", "a.sumo", "c.sumo" }, File.ReadAllLines(_p.RecentFile));
                _p.Call("SavedProject", "d.sumo");
                Assert.Equal(new[] { "d.sumo", "b.sumo", "a.sumo" }, File.ReadAllLines(_p.RecentFile));
            }
            finally
            {
                INIManager.Instance["RecentProjects_Max"] = max;
            }
        }

        [Fact]
        public void AnExampleFromTheExamplesFolderOpensFromItsMenuItem()
        {
            _p.DrawPlant();
            // One example folder holds a saved project and another is empty; only the first may be
            // listed.
            string folder = Path.Combine(_p.Folder, "Examples", "Twin tanks");
            Directory.CreateDirectory(folder);
            SaveAs("mi_saveAs_Click", Path.Combine(folder, "Twin tanks.sumo"));
            Directory.CreateDirectory(Path.Combine(_p.Folder, "Examples", "Empty"));
            _p.NewProject();

            _p.Ui(() => _p.Form.Examples.LoadExamples(Path.Combine(_p.Folder, "Examples"), Path.Combine(_p.Folder, "Viewed Examples")));
            Assert.Equal(new[] { "Twin tanks" }, _p.Form.Examples.Examples.Keys);
            // A new menu item whose text is the example's name is passed as the sender, just as
            // the menu would pass it.
            _p.Call("mi_examples_Click", new ToolStripMenuItem("Twin tanks"), EventArgs.Empty);
            _p.WaitIdle();

            Assert.Equal("Twin tanks", _p.Project.Name);
            Assert.Equal(Drawn, Plant());
        }
    }
}
