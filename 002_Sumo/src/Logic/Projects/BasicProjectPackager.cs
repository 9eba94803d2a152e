using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using Ionic.Zip;

namespace Sumo.Logic.Projects
{
    using Sumo.Support.EventArguments;
    using Sumo.Support.Logging;

    /// <summary>
    /// Packs the project data folder into a project archive (.sumo, .dsumo or .msumo, all zip
    /// files) and unpacks an archive into a data folder. A debug save keeps every file and
    /// folder; a normal save leaves out subfolders, logs and the model XML; an email save also
    /// leaves out the model DLL.
    /// </summary>
    internal class BasicProjectPackager
    {
        public const string PlantImageName = "plant.png";

        public PackageStatus PackageStatus { get; protected set; }

        /// <summary>
        /// Raised when an archive is written or has failed, on the thread that packed it.
        /// </summary>
        public event EventHandler<SaveEventArgs> CreateArchiveFinished;

        /// <summary>
        /// Writes the archive next to its target first and then moves it over the target, so a
        /// failed save leaves an older archive as it was.
        /// </summary>
        public void CreateArchive(string dataDir, string archivePath, SaveType savetype, bool onSameThread)
        {
            this.PackageStatus = PackageStatus.Packing;
            if (onSameThread)
            {
                this.Pack(dataDir, archivePath, savetype);
                return;
            }
            Thread thread = new Thread(() => this.Pack(dataDir, archivePath, savetype));
            thread.Name = "Project packager";
            thread.IsBackground = true;
            thread.Start();
        }

        private void Pack(string dataDir, string archivePath, SaveType savetype)
        {
            string tmpPath = archivePath + ".tmp";
            bool succeed;
            try
            {
                using (ZipFile zip = new ZipFile())
                {
                    if (savetype == SaveType.Email)
                        zip.CompressionLevel = Ionic.Zlib.CompressionLevel.BestCompression;
                    if (savetype == SaveType.Debug)
                        zip.AddDirectory(dataDir, "");
                    else
                    {
                        foreach (string file in Directory.GetFiles(dataDir))
                        {
                            if (IsPacked(Path.GetFileName(file), savetype))
                                zip.AddFile(file, "");
                        }
                    }
                    zip.Save(tmpPath);
                }
                if (SumoFileHandler.Exists(archivePath))
                    SumoFileHandler.Delete(archivePath);
                SumoFileHandler.Move(tmpPath, archivePath);
                succeed = true;
            }
            catch (Exception e)
            {
                SumoLogger.LogError(LogCategory.PROJECT, "Unable to write project archive " + archivePath + ": " + e.Message);
                SumoLogger.LogException(e);
                if (SumoFileHandler.Exists(tmpPath))
                    SumoFileHandler.Delete(tmpPath);
                succeed = false;
            }

            this.PackageStatus = succeed ? PackageStatus.Succeeded : PackageStatus.Failed;
            if (this.CreateArchiveFinished != null)
                this.CreateArchiveFinished(this, new SaveEventArgs(succeed));
        }

        private static bool IsPacked(string fileName, SaveType savetype)
        {
            switch (FileType(fileName))
            {
                case BasicProjectFileTypes.ModelXMLFile:
                case BasicProjectFileTypes.LogFile:
                    return savetype == SaveType.Debug;
                case BasicProjectFileTypes.ModelDLLFile:
                    return savetype != SaveType.Email;
                default:
                    return true;
            }
        }

        /// <summary>
        /// The kind of a data folder file, from its name; 0 for files of no listed kind.
        /// </summary>
        public static BasicProjectFileTypes FileType(string fileName)
        {
            string name = fileName.ToLowerInvariant();
            switch (name)
            {
                case "sumoproject.proj": return BasicProjectFileTypes.ProjectFile;
                case "sumoproject.plant": return BasicProjectFileTypes.PlantFile;
                case "sumoproject.xml": return BasicProjectFileTypes.ModelXMLFile;
                case "sumoproject.dll": return BasicProjectFileTypes.ModelDLLFile;
                case "plantwide.xlsx": return BasicProjectFileTypes.PlantWideCodeFile;
                case "systemstate.xml": return BasicProjectFileTypes.SystemStates;
            }
            if (name.EndsWith(".log"))
                return BasicProjectFileTypes.LogFile;
            if (name.EndsWith(".scs"))
                return BasicProjectFileTypes.PlantUserScriptFile;
            return 0;
        }

        /// <summary>
        /// Unpacks every file of the archive into dataDir, overwriting files of the same name.
        /// </summary>
        public void ExtractArchive(string archivePath, string dataDir)
        {
            using (ZipFile zip = ZipFile.Read(archivePath))
            {
                zip.ExtractAll(dataDir, ExtractExistingFileAction.OverwriteSilently);
            }
        }

        /// <summary>
        /// The plant image stored in a project archive, or null when the archive holds none.
        /// </summary>
        public static Image GetProjectImage(string sumoPath)
        {
            using (ZipFile zip = ZipFile.Read(sumoPath))
            {
                ZipEntry entry = zip[PlantImageName];
                if (entry == null)
                    return null;
                using (MemoryStream ms = new MemoryStream())
                {
                    entry.Extract(ms);
                    ms.Position = 0;
                    // The bitmap is copied so that it does not depend on the stream.
                    using (Image img = Image.FromStream(ms))
                    {
                        return new Bitmap(img);
                    }
                }
            }
        }
    }
}
