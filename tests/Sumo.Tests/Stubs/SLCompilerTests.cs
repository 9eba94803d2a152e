/*
 * Checks that SLCompilerDllWrapper.Init returns false and sets a fixed LastError message when the
 * library at the given path cannot be loaded.
 */
using Sumo.Translation;
using Xunit;

namespace Sumo.Tests.Stubs
{
    public class SLCompilerTests
    {
        [Fact]
        public void InitFailsWhenTheCompilerLibraryCannotBeLoaded()
        {
            SLCompilerDllWrapper compiler = new SLCompilerDllWrapper();
            Assert.False(compiler.Init("no_such_compiler.dll"));
            Assert.Equal("Cannot load SLCompiler DLL", compiler.LastError);
        }
    }
}
