/*
 * A compiler contract: setters for the input, output, build and source paths and the line split,
 * SLCompile returning success, failure or abort, plus Running, Abort and LastError.
 */
namespace Sumo.Translation.Interfaces
{
    internal enum CompilationResult
    {
        Succeed,
        Failed,
        Aborted
    }

    internal interface ISLCompiler
    {
        string LastError { get; }

        void SetInputFile(string path);

        void SetOutputFile(string path);

        void SetLinesSplit(int linesSplit);

        void SetBuildPath(string path);

        void SetSourcePath(string path);

        CompilationResult SLCompile();

        bool Running { get; }

        void Abort();
    }
}
