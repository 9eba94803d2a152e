/*
 * Starts the SMT console program under mono as a child process and checks its exit code, its
 * combined output and the model XML it writes. One test translates the shipped plant with the
 * shipped process code and checks the model's sections, variable types, dependencies and generated
 * code lines. The others check two failures. No arguments print the usage with exit code 1. A
 * plant file that is not a workbook is logged as an error and leaves no output file.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Sumo.Tests.Translator
{
    /// <summary>
    /// The SMT console program, run as a separate process the way a user starts it.
    /// </summary>
    public class SmtConsoleTests
    {
        /// <summary>
        /// Returns the exit code together with all of stdout followed by all of stderr.
        /// </summary>
        private static (int ExitCode, string Output) RunSmt(params string[] args)
        {
            // The test assemblies may run from a shadow copy, so SMT.exe is taken from the output
            // folder, where its libraries are.
            var smt = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "SMT.exe");
            // Each argument is wrapped in double quotes so that a path containing spaces reaches
            // SMT as a single argument.
            var startInfo = new ProcessStartInfo("mono", "\"" + smt + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (var process = Process.Start(startInfo))
            {
                // Both streams are read to the end before WaitForExit. The returned text puts
                // stdout ahead of stderr, not in the order the lines were written.
                var output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output);
            }
        }

        [Fact]
        public void ShippedPlantTranslatesToModelXml()
        {
            var build = ProcessCodeTree.ShippedBuildFolder;
            var output = Path.Combine(Path.GetTempPath(), "smt-console-" + System.Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                // Arguments are the plant workbook, the output path, then -addpath followed by the
                // process-code folder to search.
                var result = RunSmt(Path.Combine(build, "Plants", "plant.xlsx"), output, "-addpath", Path.Combine(build, "Process code"));

                // The combined output is the failure message, so a translator error shows up in
                // the test report.
                Assert.True(result.ExitCode == 0, result.Output);
                var model = XDocument.Load(output);
                // The root must hold exactly these three child elements, in this order.
                Assert.Equal(new[] { "systemsettings", "variabledefinitions", "codeblocks" }, model.Root.Elements().Select(e => e.Name.LocalName));
                Assert.Equal("StateVariable", ProcessCodeTree.VariableType(model, "Sumo__Plant1__Tank1__SO"));
                // The dependsOn attribute of SO names its derivative dSO_dt, which links the state
                // variable to its derivative.
                Assert.Equal("Sumo__Plant1__Tank1__dSO_dt", (string)model.Descendants("variable")
                    .Single(v => (string)v.Attribute("cname") == "Sumo__Plant1__Tank1__SO").Attribute("dependsOn"));
                Assert.Equal("Derivative", ProcessCodeTree.VariableType(model, "Sumo__Plant1__Tank1__dXB_dt"));
                Assert.Equal("Parameter", ProcessCodeTree.VariableType(model, "Sumo__Plant1__Tank1__Sumo1__muH"));
                Assert.Contains("Sumo__Plant1__Tank1__Sumo1__muH = 6;", ProcessCodeTree.Code(model, "LoadBlock", "setvalues"));
                Assert.Contains("Sumo__Plant1__Tank1__SS = 50;", ProcessCodeTree.Code(model, "ZeroTime", "1"));
                // In the derivative, C1's SO is the inflow value, and SmallNumber is added to the
                // volume in the denominator.
                Assert.Contains("Sumo__Plant1__Tank1__dSO_dt = Sumo__Plant1__Tank1__Q/(Sumo__Plant1__Tank1__V+Sumo__SmallNumber)*(Sumo__Plant1__C1__SO-Sumo__Plant1__Tank1__SO);",
                    ProcessCodeTree.Code(model, "Integrated", "1"));
                Assert.Equal("1", (string)model.Descendants("systemparameter").Single(p => (string)p.Attribute("name") == "IntegratedModel").Attribute("value"));
            }
            finally
            {
                // The output is deleted even when an assertion fails, so reruns start clean.
                File.Delete(output);
            }
        }

        [Fact]
        public void NoArgumentsPrintTheUsageAndFail()
        {
            var result = RunSmt();

            Assert.Equal(1, result.ExitCode);
            Assert.Contains("Usage", result.Output);
        }

        [Fact]
        public void UnreadablePlantFileIsLoggedAndFails()
        {
            var folder = Path.Combine(Path.GetTempPath(), "smt-bad-" + System.Guid.NewGuid().ToString("N"));
            var plant = Path.Combine(folder, "Plants", "plant.xlsx");
            Directory.CreateDirectory(Path.GetDirectoryName(plant));
            // The file has a .xlsx name but plain-text content, so opening it as a workbook fails.
            File.WriteAllText(plant, "not a workbook");
            try
            {
                var result = RunSmt(plant, Path.Combine(folder, "out.xml"), "-addpath", Path.Combine(ProcessCodeTree.ShippedBuildFolder, "Process code"));

                Assert.Equal(1, result.ExitCode);
                // The failure must appear as a logged error line, not only as a nonzero exit code.
                Assert.Contains(" - Error - ", result.Output);
                Assert.False(File.Exists(Path.Combine(folder, "out.xml")));
            }
            finally
            {
                // Deletes the whole temp folder, plant included, whatever the test's result.
                Directory.Delete(folder, true);
            }
        }
    }
}
