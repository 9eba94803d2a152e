/*
 * Checks that an email-type autosave record is placed in a per-test temporary directory set
 * through the global INIManager, and that it can be found, renamed and deleted by project name.
 * The constructor creates the directory and writes both settings before any AutoSaveInfo is made,
 * and Dispose removes the directory with everything in it. The single test also writes files with
 * similar names that a search for the project must skip.
 */
using System;
using System.IO;
using System.Linq;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Initialization;
using Xunit;

namespace Sumo.Tests.Logic
{
    public class AutoSaveInfoTests : IDisposable
    {
        private readonly string _dir;

        public AutoSaveInfoTests()
        {
            _dir = Path.Combine(Path.GetTempPath(), "sumo-autosave-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
            // INIManager.Instance is shared state, so every test instance overwrites these two
            // keys with its own fresh directory before it builds an autosave.
            INIManager.Instance["AutoSave_Directory"] = _dir;
            INIManager.Instance["AutoSave_Type"] = "email";
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void AutosavesAreNamedFoundRenamedAndOpenUnderTheProjectName()
        {
            var asi = new AutoSaveInfo("Plant");
            File.WriteAllText(asi.FileName, "");
            // These files differ from a real autosave in a longer project name, a missing
            // timestamp and a different extension, and the Single assertion below requires all of
            // them to be skipped.
            File.WriteAllText(Path.Combine(_dir, "Plant2.20260101_000000000.sumo"), "");
            File.WriteAllText(Path.Combine(_dir, "Plant.backup.sumo"), "");
            File.WriteAllText(Path.Combine(_dir, "Plant.20260101_000000000.txt"), "");

            Assert.Equal(SaveType.Email, asi.SaveType);
            Assert.Equal(_dir, Path.GetDirectoryName(asi.FileName));
            Assert.EndsWith(".msumo", asi.FileName);
            var project = new BasicProject(null);
            project.SumoFilePath = asi.FileName;
            Assert.Equal("Plant", project.Name);

            var found = AutoSaveInfo.RestoreInfosFromDirectory("Plant").ToList();
            Assert.Single(found);
            Assert.Equal(asi.FileName, found[0].FileName);
            Assert.Equal(SaveType.Email, found[0].SaveType);

            string old = asi.FileName;
            // Renaming moves the file on disk, so a search then finds it only under the new
            // project name.
            asi.Rename("Reactor");
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(asi.FileName));
            Assert.Empty(AutoSaveInfo.RestoreInfosFromDirectory("Plant"));
            Assert.Single(AutoSaveInfo.RestoreInfosFromDirectory("Reactor"));

            // After deletion, nothing is left to find under either name.
            asi.Delete();
            Assert.Empty(AutoSaveInfo.RestoreInfosFromDirectory("Reactor"));
        }
    }
}
