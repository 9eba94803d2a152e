/*
 * Drives File > New and File > Close through MainForm's own handlers on the shared program window.
 * Each test starts from a fresh project with a tank drawn, then checks what replaces the old
 * project. It also checks when the user is asked first and that the replaced project's data folder
 * is removed.
 */
using System;
using System.IO;
using Sumo.Logic.Plants;
using Sumo.Logic.Plants.Commands;
using Sumo.Support.Conversion;
using Sumo.Support.Initialization;
using Xunit;

namespace Sumo.Tests.Jobs
{
    /// <summary>
    /// Tests in one xUnit collection run one at a time, which these need because they share one
    /// program and its window.
    /// </summary>
    [Collection("Program")]
    public class ProjectJobsTests
    {
        private readonly ProgramHarness _p;

        public ProjectJobsTests(ProgramHarness p)
        {
            _p = p;
            _p.NewProject();
        }

        private void DrawTank()
        {
            _p.Draw("Tank", "Tank1");
        }

        [Fact]
        public void NewProjectAfterDrawingGivesAnEmptyDefaultProjectWithThePlantwideTemplateAndTheDefaultModel()
        {
            DrawTank();
            var old = _p.Project;
            // as after a save: New asks nothing
            _p.Ui(() => old.IsProjectModified = false);
            string oldFolder = old.ProjectDataPath;

            _p.Call("mi_newProject_Click", _p.Form, EventArgs.Empty);

            var project = _p.Project;
            Assert.NotSame(old, project);
            Assert.False(Directory.Exists(oldFolder));
            Assert.Equal("Unnamed_plant", project.Name);
            Assert.Empty(project.PlantSetup.Plant.Units);
            Assert.False(project.IsProjectModified);
            // Equal MD5 hashes show the new project's plant-wide code file is a byte-for-byte copy
            // of the class template from the settings.
            Assert.Equal(DConv.MD5ofFile(_p.Get<MixedSettingsMgr>("_settings").GetClassTemplateFilePath()), DConv.MD5ofFile(project.GetPlantWideCodeFilePath()));
            Assert.Equal("Sumo1", project.PlantSetup.Plant.GlobalModel.Name);
        }

        [Fact]
        public void ClosingAChangedProjectAsksFirstCancelKeepsItNoClosesItAndYesSavesAndClosesIt()
        {
            DrawTank();
            var old = _p.Project;

            // Cancel leaves the same project in place with its one tank.
            _p.Answering(() => _p.Call("mi_closeProject_Click", _p.Form, EventArgs.Empty), ProgramHarness.Press("Cancel"));
            Assert.Same(old, _p.Project);
            Assert.Single(old.PlantSetup.Plant.Units);

            // No closes without saving: a new empty project takes over and the old data folder is
            // deleted.
            _p.Answering(() => _p.Call("mi_closeProject_Click", _p.Form, EventArgs.Empty), ProgramHarness.Press("No"));
            Assert.NotSame(old, _p.Project);
            Assert.Empty(_p.Project.PlantSetup.Plant.Units);
            Assert.False(Directory.Exists(old.ProjectDataPath));

            // Yes saves the project where the user chooses, then closes it too.
            DrawTank();
            old = _p.Project;
            string file = Path.Combine(_p.Folder, "closed.sumo");
            // Yes is followed by the save dialog, answered with the file; WaitIdle lets the save
            // and close finish before the file is checked.
            _p.Answering(() => _p.Call("mi_closeProject_Click", _p.Form, EventArgs.Empty), ProgramHarness.Press("Yes"), ProgramHarness.Choose(file));
            _p.WaitIdle();
            Assert.True(File.Exists(file));
            Assert.NotSame(old, _p.Project);
            Assert.Empty(_p.Project.PlantSetup.Plant.Units);
        }
    }
}
