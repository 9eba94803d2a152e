/*
 * Checks that BasicProjectPackager packs a project data folder into an archive, unpacks it again,
 * reads the plant image out of it, and keeps the files that the SaveType calls for. Each test
 * instance gets its own temporary root, which Dispose deletes. MakeDataFolder fills a folder with
 * project files, build files and a plant image, and Unpack extracts an archive and returns its
 * file list in a form that can be compared directly. Other tests cover a save on a background
 * thread, which reports only through CreateArchiveFinished, and a failed save, which must keep the
 * previous archive.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using Sumo.Logic.Projects;
using Sumo.Support.EventArguments;
using Xunit;

namespace Sumo.Tests.Logic
{
    public class ProjectPackagerTests : IDisposable
    {
        private readonly string _root;

        public ProjectPackagerTests()
        {
            // A GUID in the name keeps parallel test runs from sharing a folder.
            _root = Path.Combine(Path.GetTempPath(), "sumo-packager-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_root);
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// A data folder as a saved project leaves it, with a 30 x 20 plant image.
        /// </summary>
        private string MakeDataFolder()
        {
            string dir = Path.Combine(_root, "data");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "sumoproject.proj"), "<SumoProject Version=\"1\">\n</SumoProject>\n");
            File.WriteAllText(Path.Combine(dir, "sumoproject.plant"), "<plantdefinition name=\"p\" version=\"4.2\"/>\n");
            File.WriteAllBytes(Path.Combine(dir, "plantwide.xlsx"), new byte[] { 80, 75, 1, 2 });
            File.WriteAllText(Path.Combine(dir, "sumoproject.xml"), "<model/>");
            File.WriteAllBytes(Path.Combine(dir, "sumoproject.dll"), new byte[] { 77, 90 });
            File.WriteAllText(Path.Combine(dir, "build.log"), "log");
            Directory.CreateDirectory(Path.Combine(dir, "src"));
            File.WriteAllText(Path.Combine(dir, "src", "model.cpp"), "int x;");
            // One red pixel at (3, 4) lets the test tell the image read back from the archive
            // apart from an empty bitmap of the same size.
            using (var bmp = new Bitmap(30, 20))
            {
                bmp.SetPixel(3, 4, Color.Red);
                bmp.Save(Path.Combine(dir, "plant.png"), ImageFormat.Png);
            }
            return dir;
        }

        /// <summary>
        /// Returns paths relative to dir, with forward slashes, sorted ordinally, so the result
        /// does not depend on the platform's separator or on the order the file system lists
        /// entries. The Substring(dir.Length + 1) call also drops the separator after dir.
        /// </summary>
        private static string[] Unpack(BasicProjectPackager packager, string archive, string dir)
        {
            Directory.CreateDirectory(dir);
            packager.ExtractArchive(archive, dir);
            string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
            for (int i = 0; i < files.Length; i++)
                files[i] = files[i].Substring(dir.Length + 1).Replace('\\', '/');
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        [Fact]
        public void DataFolderIsPackedToSumoArchiveUnpackedAgainAndItsPlantImageRead()
        {
            string data = MakeDataFolder();
            string archive = Path.Combine(_root, "plant.sumo");
            var packager = new BasicProjectPackager();
            SaveEventArgs finished = null;
            packager.CreateArchiveFinished += (s, e) => finished = e;

            // Passing true makes the call finish before it returns, unlike the background test,
            // which passes false and waits for the event.
            packager.CreateArchive(data, archive, SaveType.Normal, true);

            Assert.Equal(PackageStatus.Succeeded, packager.PackageStatus);
            Assert.True(finished.Succeed);
            string unpacked = Path.Combine(_root, "unpacked");
            // A normal save keeps the project, plant, spreadsheet, library and image files, and
            // leaves out the XML model, the log and the src folder.
            Assert.Equal(new[] { "plant.png", "plantwide.xlsx", "sumoproject.dll", "sumoproject.plant", "sumoproject.proj" },
                Unpack(new BasicProjectPackager(), archive, unpacked));
            Assert.Equal(File.ReadAllText(Path.Combine(data, "sumoproject.proj")), File.ReadAllText(Path.Combine(unpacked, "sumoproject.proj")));
            Assert.Equal(File.ReadAllBytes(Path.Combine(data, "plantwide.xlsx")), File.ReadAllBytes(Path.Combine(unpacked, "plantwide.xlsx")));

            // GetProjectImage is static and reads directly from the archive path, so no packager
            // or extraction is needed.
            using (var image = (Bitmap)BasicProjectPackager.GetProjectImage(archive))
            {
                Assert.Equal(new Size(30, 20), image.Size);
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(3, 4).ToArgb());
            }
        }

        [Fact]
        public void SaveTypeDecidesWhatTheArchiveKeeps()
        {
            string data = MakeDataFolder();
            var packager = new BasicProjectPackager();
            string debug = Path.Combine(_root, "plant.dsumo");
            string email = Path.Combine(_root, "plant.msumo");

            packager.CreateArchive(data, debug, SaveType.Debug, true);
            packager.CreateArchive(data, email, SaveType.Email, true);

            // A debug save keeps everything, including the nested src/model.cpp, while an email
            // save also drops the library compared with a normal save.
            Assert.Equal(new[] { "build.log", "plant.png", "plantwide.xlsx", "src/model.cpp", "sumoproject.dll", "sumoproject.plant", "sumoproject.proj", "sumoproject.xml" },
                Unpack(packager, debug, Path.Combine(_root, "debug")));
            Assert.Equal(new[] { "plant.png", "plantwide.xlsx", "sumoproject.plant", "sumoproject.proj" },
                Unpack(packager, email, Path.Combine(_root, "email")));
        }

        [Fact]
        public void ArchiveWithoutPlantImageGivesNoImage()
        {
            string data = MakeDataFolder();
            File.Delete(Path.Combine(data, "plant.png"));
            string archive = Path.Combine(_root, "plant.sumo");
            new BasicProjectPackager().CreateArchive(data, archive, SaveType.Normal, true);

            // With no plant.png in the archive, the image lookup returns null and does not throw.
            Assert.Null(BasicProjectPackager.GetProjectImage(archive));
        }

        [Fact]
        public void BackgroundSaveReportsThroughTheEvent()
        {
            string data = MakeDataFolder();
            string archive = Path.Combine(_root, "plant.sumo");
            var packager = new BasicProjectPackager();
            var done = new ManualResetEventSlim();
            SaveEventArgs finished = null;
            packager.CreateArchiveFinished += (s, e) => { finished = e; done.Set(); };

            packager.CreateArchive(data, archive, SaveType.Normal, false);

            // The 30-second limit makes a save that never finishes fail the test instead of
            // blocking it.
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            Assert.True(finished.Succeed);
            Assert.Equal(PackageStatus.Succeeded, packager.PackageStatus);
            Assert.True(File.Exists(archive));
        }

        [Fact]
        public void FailedSaveLeavesTheOlderArchiveAndReportsFailure()
        {
            string data = MakeDataFolder();
            string archive = Path.Combine(_root, "plant.sumo");
            var packager = new BasicProjectPackager();
            packager.CreateArchive(data, archive, SaveType.Normal, true);
            byte[] before = File.ReadAllBytes(archive);
            SaveEventArgs finished = null;
            packager.CreateArchiveFinished += (s, e) => finished = e;

            // The source folder does not exist, so packing fails after an archive already exists
            // at the target path.
            packager.CreateArchive(Path.Combine(_root, "missing"), archive, SaveType.Normal, true);

            Assert.Equal(PackageStatus.Failed, packager.PackageStatus);
            Assert.False(finished.Succeed);
            // The old archive is still there byte for byte, and no archive.tmp file is left
            // behind.
            Assert.Equal(before, File.ReadAllBytes(archive));
            Assert.False(File.Exists(archive + ".tmp"));
        }
    }
}
