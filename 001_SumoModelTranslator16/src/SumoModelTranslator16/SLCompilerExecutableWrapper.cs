using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace SumoModelTranslator16
{
    /// <summary>
    /// Runs the outside model compiler, slcompiler.exe in the build folder, which turns the model
    /// XML into the model library: "slcompiler.exe -i input.xml -o model.dll -s linesSplit".
    /// </summary>
    [ComVisible(false)]
    internal class SLCompilerExecutableWrapper : ISLCompiler
    {
        public const string ExecutableName = "slcompiler.exe";

        private string inputFile;
        private string outputFile;
        private int linesSplit;
        private string buildPath;

        public void SetInputFile(string path)
        {
            inputFile = path;
        }

        public void SetOutputFile(string path)
        {
            outputFile = path;
        }

        public void SetLinesSplit(int linesSplit)
        {
            this.linesSplit = linesSplit;
        }

        public void SetBuildPath(string path)
        {
            buildPath = path;
        }

        /// <summary>
        /// True when the compiler ran and ended with exit code 0.
        /// </summary>
        public bool SLCompile()
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(buildPath, ExecutableName),
                Arguments = string.Format("-i \"{0}\" -o \"{1}\" -s {2}", inputFile, outputFile, linesSplit),
                WorkingDirectory = buildPath,
                UseShellExecute = false,
                CreateNoWindow = true
            };
            using (var process = Process.Start(startInfo))
            {
                process.WaitForExit();
                return process.ExitCode == 0;
            }
        }
    }
}
