/*
 * Tests the main window's message pane (ProjectInfoPanel) and its loading box (LoadingForm)
 * against a BasicProject that the constructor creates in a fresh temporary folder. xUnit makes a
 * new instance for each test and calls Dispose afterwards, which deletes that folder. The message
 * test mixes a broadcast message with the project's own issues. The loading test sends loading
 * steps both from the test thread and from a worker thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Sumo.Engine;
using Sumo.GUI.Basic.Panels;
using Sumo.GUI.Main;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Support;
using Sumo.Support.DataManipulation;
using Sumo.Support.Logging;
using Xunit;

namespace Sumo.Tests.Gui
{
    /// <summary>
    /// Parts of the main window that carry jobs, created as MainForm creates them: the message pane
    /// and the box that shows a project load.
    /// </summary>
    [Collection("Gui")]
    public class MainWindowPartsTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" format gives a dash-free folder name that is unique to each test instance.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "sumo-gui-" + Guid.NewGuid().ToString("N"));
        private readonly BasicProject _project;

        public MainWindowPartsTests()
        {
            var env = new BasicEnvironment();
            env.Engine = new ProtoEngine(null, new SumoCore());
            // The working table is built on the same engine that the environment uses.
            env.WorkingTable = new WorkingTable(env.Engine);
            _project = new BasicProject(env);
            _project.Create("gui", _folder, new ErrorManager());
        }

        public void Dispose()
        {
            // Guarded because the folder may not exist if Create did not write it.
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        [Fact]
        public void MessagePaneListsBroadcastMessagesAndProjectIssuesAndClearsOneCategory()
        {
            using (var window = new Form())
            {
                var pane = new ProjectInfoPanel();
                window.Controls.Add(pane);
                bool closed = false;
                // The flag records the close event, which clicking bt_close must raise.
                pane.ProjectInfoPanelClose += (s, e) => closed = true;
                var built = new SumoMessage(SumoMessageCategory.ModelBuilding, "build failed", "check the plant", BasicErrorTypes.Error);
                // The message is broadcast after the pane is created but before it is populated,
                // and the pane still lists it.
                TextBroadcaster.Broadcast(this, built);
                // The last arguments, 10 and 100, rank the issues; "high", with 100, must come
                // first.
                _project.ErrorManager.AddError(BasicErrorTypes.Warning, "low", "-", 10);
                _project.ErrorManager.AddError(BasicErrorTypes.Error, "high", "fix it", 100);

                pane.PopulateProjectInfo(_project);
                // Populating twice checks that the project issues are replaced rather than
                // appended.
                pane.PopulateProjectInfo(_project);

                Assert.Contains(built, pane.Messages);
                // issues are replaced, not added twice, most urgent first
                Assert.Equal(new[] { "high", "low" }, pane.Messages.Where(m => m.Category == SumoMessageCategory.ProjectIssues).Select(m => m.Message));

                // Clearing the ModelBuilding category removes only the broadcast message; both
                // project issues stay.
                pane.ClearMessages(SumoMessageCategory.ModelBuilding);
                Assert.DoesNotContain(built, pane.Messages);
                Assert.Equal(2, pane.Messages.Count(m => m.Category == SumoMessageCategory.ProjectIssues));

                window.Show();
                // After Show, the grid has one row per message.
                Assert.Equal(pane.Messages.Count, ((DataGridView)pane.Controls.Find("dgv_messages", true).Single()).Rows.Count);
                ((Button)pane.Controls.Find("bt_close", true).Single()).PerformClick();
                Assert.True(closed);
            }
        }

        [Fact]
        public void LoadingBoxFollowsTheProjectsLoadingStepsAndHidesWhenTheLoadIsFinished()
        {
            using (var box = new LoadingForm())
            {
                // ShowLoadingProject makes the box visible at once.
                box.ShowLoadingProject(_project);
                Assert.True(box.Visible);

                _project.Ev_LoadingEvent("Loading Plant", 45);
                // DoEvents runs any queued UI updates before the label and the progress bar are
                // read.
                Application.DoEvents();
                Assert.Equal("Loading Plant", box.Controls.Find("lb_step", true).Single().Text);
                Assert.Equal(45, ((ProgressBar)box.Controls.Find("pb_progress", true).Single()).Value);

                // reported from the loading thread
                var worker = new Thread(() => _project.Ev_LoadingEvent("Load finished", 94));
                worker.Start();
                worker.Join();
                // Pumps messages for up to 50 times 10 ms, about half a second, giving the hide
                // time to reach the UI thread.
                for (int i = 0; i < 50 && box.Visible; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                Assert.False(box.Visible);
                // The box is only hidden, not disposed, so it can be shown again.
                Assert.False(box.IsDisposed);
            }
        }
    }
}
