/*
 * Scans each immediate subfolder of a base folder and registers it as a non-editable example when
 * it holds a project file, keyed by folder name in Examples.
 */
using System.Collections.Generic;
using System.IO;
using Sumo.Logic.Projects;

namespace Sumo.Support.Examples
{
    class ExampleCollection   
    {
        public Dictionary<string, Example> Examples { get; private set; }

        public ExampleCollection()
        {
            Examples = new Dictionary<string, Example>();
        }

        public void LoadExamples(string basedir, string viewdir)
        {
            DirectoryInfo di = new DirectoryInfo(basedir);
            DirectoryInfo[] dirs = di.GetDirectories();

            foreach (DirectoryInfo dir in dirs)
            {
                Example example = new Example();
                example.DirPath = dir.FullName;
                example.Editable = false;
                // Backslashes become slashes only to find the last separator; the swap keeps
                // character positions, so the index fits the original string, e.g. C:\Ex\Tank
                // gives Tank.
                example.Name = example.DirPath.Substring(example.DirPath.Replace('\\', '/').LastIndexOf('/') + 1);

                FileInfo[] fi = dir.GetFiles("*.sumo");
                if (fi == null || fi.Length == 0)
                    continue;

                example.FullPath = fi[0].FullName;
                // Add throws on a duplicate name, for instance when the same folder is loaded
                // twice; the image is fetched after adding, so the entry stays even if that call
                // throws.
                Examples.Add(example.Name, example);

                example.Image = BasicProjectPackager.GetProjectImage(example.FullPath);
            }
        }
    }
}
