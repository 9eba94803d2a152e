/*
 * Writes a system code workbook with TestWorkbook.Write and parses it with SystemCodeParser. The
 * test then checks what each sheet became: name conversions, unit conversions, model options,
 * species, constants and settings. It also checks that parsing a path that does not exist returns
 * null and sets LastError. The workbook file is deleted in finally whatever the outcome.
 */
using System.IO;
using System.Linq;
using Sumo.Logic.SystemCodes;
using Sumo.Support.Conversion;
using Sumo.Support.Initialization;
using Xunit;
using static Sumo.Tests.Reader.TestWorkbook;

namespace Sumo.Tests.Core
{
    public class SystemCodeTests
    {
        [Fact]
        public void SystemCodeWorkbookIsParsedIntoNameConversionsUnitsOptionsSpeciesAndParameters()
        {
            // Every sheet starts with an empty row, then a row that names the group (on Model
            // options it reads "Option", the table name "Aeration" and "ShowIndicator"), then a
            // header row and the data rows.
            string path = Write(
                Sheet("Sumoconv", new string[] { }, new[] { null, "Names" }, new[] { "Human", "ASCII" }, new[] { "µ", "u" }, new[] { "°C", "degC" }),
                Sheet("Unit conv", new string[] { }, new[] { null, "Concentration" }, new[] { "Variable type", "in code", "SI", "US" },
                    new[] { "unit", "g/m3", "g/m3", "lb/MG" }, new[] { "conversion factor", "1", "1", "8.345" }),
                Sheet("Model options", new string[] { }, new[] { "Option", "Aeration", "ShowIndicator" }, new[] { "Symbol", "Name", "Value", "Rule", "Condition" },
                    new[] { "DO", "DO control", "1", "default" }, new[] { "AIR", "Air flow", "2", "hidden", "Aeration/DO" }),
                Sheet("Species", new string[] { }, new[] { null, "Species" }, new[] { "Symbol", "Name", "ASCII", "Unit" }, new[] { "SO", "Oxygen", "SO", "g/m3" }),
                Sheet("Constants", new string[] { }, new[] { null, "Physical" }, new[] { "Symbol", "Name", "Default", "Unit" }, new[] { "g", "Gravity", "9.81", "m/s2" }),
                Sheet("System settings", new string[] { }, new[] { null, "Solver" }, new[] { "Symbol", "Name", "Default", "Unit" }, new[] { "Tol", "Tolerance", "0.001", "-" }));
            try
            {
                // The global settings are set before parsing, so the parser starts from the same
                // state in every test.
                GlobalSumo.Settings.SetSettings(null);
                var parser = new SystemCodeParser();
                ISystemCode sys = parser.Parse(path);

                Assert.Equal(SystemCodeParser.EverythingOk, parser.LastError);
                // MD5Check must equal the file's MD5 as DConv computes it, which ties the parsed
                // code to the exact file.
                Assert.Equal(DConv.MD5ofFile(path), sys.MD5Check);
                Assert.Equal("u", sys.SumoConv["µ"]);
                // Translate is static, yet it already uses the Sumoconv pairs this parse loaded:
                // "µ" becomes "u", "°C" becomes "degC", and spaces become the separator "_". So
                // "µmax at 20°C" turns into "umax_at_20degC".
                Assert.Equal("umax_at_20degC", HumanToAsciiConversion.Translate("µmax at 20°C", "_"));
                // FromNative with 10 gives 83.45, which is 10 times the US factor 8.345, compared
                // to six decimals.
                Assert.Equal(83.45, sys.UnitConverter.FromNative(10, "lb/MG", "g/m3"), 6);

                ModelOptionTable aeration = sys.ModelOptions.Tables["Aeration"];
                // Rows keep the sheet's order, and the Rule text "default" or "hidden" becomes the
                // matching Rule_ flag.
                Assert.Equal(new[] { "DO", "AIR" }, aeration.Rows.Select(r => r.Symbol));
                Assert.True(aeration.Table["DO"].Rule_Default);
                Assert.True(aeration.Table["AIR"].Rule_Hidden);
                Assert.NotNull(aeration.StatusLabel);

                Assert.Equal("Oxygen", sys.SpeciesConv.Parameters["SO"].Name);
                Assert.Equal("9.81", sys.Constants.ParameterBySymbol["g"].Value);
                Assert.Equal("0.001", sys.Settings.ParameterBySymbol["Tol"].Value);

                // A parse of a path that does not exist returns null instead of throwing.
                Assert.Null(parser.Parse(path + ".missing"));
                Assert.Equal(SystemCodeParser.SystemCodeNotFound, parser.LastError);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
