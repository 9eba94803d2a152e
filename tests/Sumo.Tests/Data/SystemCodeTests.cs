using System.IO;
using System.Linq;
using Sumo.Logic.SystemCodes;
using Sumo.Support.Initialization;
using Sumo.Tests.Translator;
using Xunit;

namespace Sumo.Tests.Data
{
    public class SystemCodeTests
    {
        /// <summary>
        /// The shipped systemcode.xlsx read by SystemCodeParser, as Sumo reads it at start.
        /// </summary>
        [Fact]
        public void ShippedSystemCodeIsParsed()
        {
            GlobalSumo.Settings.SetSettings(null);
            var parser = new SystemCodeParser();

            var systemCode = parser.Parse(Path.Combine(ProcessCodeTree.ShippedBuildFolder, "Process code", "System files", "systemcode.xlsx"));

            Assert.Equal(SystemCodeParser.EverythingOk, parser.LastError);
            Assert.Equal(new[] { "SO", "SS", "XB" }, systemCode.SpeciesConv.Parameters.Keys.OrderBy(k => k));
            Assert.Empty(systemCode.SumoConv);
            Assert.Empty(systemCode.ModelOptions.List);
            Assert.Contains("SI", systemCode.UnitConverter.UnitSystems);
            Assert.Contains("in code", systemCode.UnitConverter.UnitSystems);
            Assert.Equal("1E-20", systemCode.Settings.ParameterBySymbol["SmallNumber"].DefaultValue);
            Assert.Empty(systemCode.Constants.ParameterBySymbol);
        }
    }
}
