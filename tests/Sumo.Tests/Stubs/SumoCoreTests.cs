/*
 * Checks SumoCore.LoadCore three ways. A library with every expected export loads and sets
 * CoreLoaded. A library lacking csumo_create is refused with that export's name in LastError. A
 * missing file gives a generic load error.
 */
using Sumo.Engine;
using Xunit;

namespace Sumo.Tests.Stubs
{
    public class SumoCoreTests
    {
        [Fact]
        public void LoadCoreBindsEveryExportAndRefusesALibraryWithoutThem()
        {
            SumoCore core = new SumoCore();
            Assert.True(core.LoadCore("sumocore.dll"), core.LastError);
            Assert.True(core.CoreLoaded);
            core.CSumo_Destroy();

            SumoCore other = new SumoCore();
            // The same failed instance is reused, and each call overwrites LastError with its own
            // reason.
            Assert.False(other.LoadCore("slcompiler.dll"));
            Assert.Equal("csumo_create not found", other.LastError);
            Assert.False(other.LoadCore("no_such_core.dll"));
            Assert.Equal("Cannot load DLL", other.LastError);
        }
    }
}
