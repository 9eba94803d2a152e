using System;
using System.Collections.Generic;
using System.IO;

namespace Sumo.Logic.Projects
{
    using Sumo.Support.Initialization;
    using Sumo.Support.Logging;

    /// <summary>
    /// One autosave file in the INI folder AutoSave_Directory. Its name is the project name, a dot,
    /// a time stamp of digits and '_', and the extension of the save type (AutoSave_Type), so
    /// BasicProject.Name strips the stamp again when the file is opened.
    /// </summary>
    class AutoSaveInfo
    {
        private const string StampFormat = "yyyyMMdd_HHmmssfff";

        public string FileName { get; private set; }
        public SaveType SaveType { get; private set; }
        public DateTime TimeStamp { get; private set; }

        private string _stamp;

        public AutoSaveInfo(string projectName)
        {
            this.TimeStamp = DateTime.Now;
            this._stamp = this.TimeStamp.ToString(StampFormat);
            this.SaveType = ParseSaveType(INIManager.Instance.Value("AutoSave_Type"));
            this.FileName = BuildFileName(projectName, this._stamp, this.SaveType);
        }

        private AutoSaveInfo(string fileName, string stamp, SaveType savetype)
        {
            this.FileName = fileName;
            this._stamp = stamp;
            this.SaveType = savetype;
            this.TimeStamp = File.GetLastWriteTime(fileName);
        }

        /// <summary>
        /// Gives the autosave the name of the renamed project, moving the file if it exists.
        /// </summary>
        public void Rename(string projectName)
        {
            string newname = BuildFileName(projectName, this._stamp, this.SaveType);
            if (SumoFileHandler.Exists(this.FileName))
                SumoFileHandler.Move(this.FileName, newname);
            this.FileName = newname;
        }

        public void Delete()
        {
            if (SumoFileHandler.Exists(this.FileName))
                SumoFileHandler.Delete(this.FileName);
        }

        /// <summary>
        /// The autosaves of a project found in the autosave folder.
        /// </summary>
        public static IEnumerable<AutoSaveInfo> RestoreInfosFromDirectory(string projectName)
        {
            var infos = new List<AutoSaveInfo>();
            string dir = INIManager.Instance.Value("AutoSave_Directory");
            if (!Directory.Exists(dir))
                return infos;

            foreach (string file in Directory.GetFiles(dir, projectName + ".*"))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                if (name.Length <= projectName.Length + 1 || !name.StartsWith(projectName + "."))
                    continue;
                string stamp = name.Substring(projectName.Length + 1);
                // Only a stamp and nothing more may follow the project name.
                if (Support.DataManipulation.Constants.Loading.AutosaveSuffix.Replace(name, "") != projectName)
                    continue;
                SaveType savetype;
                if (!SaveTypeFromExtension(Path.GetExtension(file), out savetype))
                    continue;
                infos.Add(new AutoSaveInfo(file, stamp, savetype));
            }
            return infos;
        }

        private static string BuildFileName(string projectName, string stamp, SaveType savetype)
        {
            return Path.Combine(INIManager.Instance.Value("AutoSave_Directory"), projectName + "." + stamp + Extension(savetype));
        }

        private static SaveType ParseSaveType(string value)
        {
            switch ((value ?? "").Trim().ToLowerInvariant())
            {
                case "debug": return SaveType.Debug;
                case "email": return SaveType.Email;
                default: return SaveType.Normal;
            }
        }

        private static string Extension(SaveType savetype)
        {
            switch (savetype)
            {
                case SaveType.Debug: return ".dsumo";
                case SaveType.Email: return ".msumo";
                default: return ".sumo";
            }
        }

        private static bool SaveTypeFromExtension(string extension, out SaveType savetype)
        {
            foreach (SaveType st in Enum.GetValues(typeof(SaveType)))
            {
                if (string.Equals(Extension(st), extension, StringComparison.OrdinalIgnoreCase))
                {
                    savetype = st;
                    return true;
                }
            }
            savetype = SaveType.Normal;
            return false;
        }
    }
}
