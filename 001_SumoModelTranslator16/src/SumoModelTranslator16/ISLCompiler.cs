/*
 * Compiler driver: set input, output and build paths and a line split, then SLCompile returns a
 * bool.
 */
namespace SumoModelTranslator16
{
    // ReSharper disable once InconsistentNaming
    internal interface ISLCompiler
    {
        void SetInputFile(string path);
        void SetOutputFile(string path);
        void SetLinesSplit(int linesSplit);
        void SetBuildPath(string path);
        bool SLCompile();
    }
}
