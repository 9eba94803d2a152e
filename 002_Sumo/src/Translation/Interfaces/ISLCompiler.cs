using Sumo.Support;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;

using Utl;


namespace Sumo.Translation.Interfaces
{
    /// <summary>
    /// Provides property LastError which returns compilation error messages
    /// </summary>
    interface ISLCompiler
    {
        void SetInputFile(string path);
        void SetOutputFile(string path);
        /// <summary>
        /// Message from compiler, contains vital info if build fails along with SumoLogger log files
        /// </summary>
        string LastError { get; set; }

        void SetLinesSplit(int linesSplit);
        void SetBuildPath(string path);
        /// <summary>
        /// Sets the folder with the project's source data
        /// </summary>
        /// <param name="path">Project's data folder</param>
        void SetSourcePath(string path);

        /// <summary>
        /// The builder treats Aborted without its own abort request as a silent stop and judges
        /// success by the output file existing. An output file left after a failed compile would
        /// therefore count as success.
        /// </summary>
        CompilationResult SLCompile();
        /// <summary>
        ///  If the process has already ended, nothing happens.
        ///  Does not clean temporary folders.
        ///  The output dll is deleted if exists.
        /// </summary>
        void Abort();

        bool Running { get; }
    }
}
