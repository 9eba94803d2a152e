using System.IO;
using Sumo.Translation;
using Sumo.Translation.Interfaces;
using Xunit;

namespace Sumo.Tests.Stubs
{
    public class SLCompilerTests
    {
        [Fact]
        public void CompileOfInputThatIsGoneFailsWithTheInputMissingMessage()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                string input = Path.Combine(dir, "plant.xml");
                File.WriteAllText(input, "<model><systemsettings/><variabledefinitions/><codeblocks/></model>");
                string current = Directory.GetCurrentDirectory();

                SLCompilerDllWrapper compiler = new SLCompilerDllWrapper();
                Assert.True(compiler.Init());
                compiler.SetInputFile(input);
                compiler.SetOutputFile(Path.Combine(dir, "sumoproject.dll"));
                compiler.SetLinesSplit(0);
                compiler.SetBuildPath(dir);
                compiler.SetSourcePath(dir);
                File.Delete(input);

                Assert.Equal(CompilationResult.Failed, compiler.SLCompile());
                Assert.Equal("Input file does not exist: " + input, compiler.LastError);
                Assert.False(compiler.Running);
                Assert.Equal(current, Directory.GetCurrentDirectory());
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void InitFailsWhenTheCompilerLibraryCannotBeLoaded()
        {
            SLCompilerDllWrapper compiler = new SLCompilerDllWrapper();
            Assert.False(compiler.Init("no_such_compiler.dll"));
            Assert.Equal("Cannot load SLCompiler DLL", compiler.LastError);
        }
    }
}
