/*
 * Checks translation rules one at a time. Each test writes Tank1's Parameters and Code sheets into
 * a fresh ProcessCodeTree and translates the demo plant in-process. It then searches the model XML
 * for the exact C++ lines and variable types the rule should produce. TankParameters and TankCode
 * supply a base tank that each test extends with its own lines or tables. Expected names are built
 * from the Tank prefix.
 */
using System.Linq;
using System.Xml.Linq;
using Utl;
using Xunit;
using static Sumo.Tests.Translator.ProcessCodeTree;

namespace Sumo.Tests.Translator
{
    /// <summary>
    /// The rules a translation rests on, each on the demo plant (an influent feeding Tank1 over
    /// connection C1) with Tank1's sheets replaced. The translator keeps shared state, so these
    /// tests run one after the other.
    /// </summary>
    [Collection("Translator")]
    public class TranslationRuleTests
    {
        /// <summary>
        /// The C-name prefix for Tank1's symbols: plant, then unit, joined by double underscores
        /// and ending with a separator.
        /// </summary>
        private const string Tank = "Sumo__Plant1__Tank1__";

        /// <summary>
        /// The base Parameters sheet: volume V, dimension n = 3 for the array rules, and PAR
        /// pulling M1's default model parameters.
        /// </summary>
        private static readonly object[][] TankParameters =
        {
            new object[] { "", "Tank" }, ParameterHeader,
            new object[] { "V", "Volume", 1000, "m3", 0, 1e6, "" },
            new object[] { "n", "Layers", 3, "-", 1, 10, "Dimension" },
            new object[] { "PAR", "Model parameters", "M1.Parameters.Default", "", "", "", "" }
        };

        /// <summary>
        /// The tank's Code sheet: a DataComm table with the given lines after the inflow line,
        /// then the initial state.
        /// </summary>
        private static object[][] TankCode(params object[][] dataCommLines)
        {
            // The base Code sheet. Q reads the in port's Q and the given lines follow it. The null
            // row ends the DataComm table. A ZeroTime table then sets SV from M1's default
            // components.
            return new[] { new object[] { "", "Flows", "Codelocation(DataComm,1)" }, CodeHeader, new object[] { "Q", "Flow", "in..Q", "m3/d", "" } }
                .Concat(dataCommLines)
                .Concat(new[]
                {
                    null,
                    new object[] { "", "Initial state", "Codelocation(ZeroTime,1)" }, CodeHeader,
                    new object[] { "SV", "Initial concentrations", "M1.Components.Default", "g/m3", "" }
                }).ToArray();
        }

        /// <summary>
        /// Each call copies the build folder afresh, so tests never see each other's workbooks. The
        /// tree is deleted on return, after the XML is already loaded in memory.
        /// </summary>
        private static XDocument TranslateTank(object[][] parameters, object[][] code, bool noSort = false)
        {
            using (var tree = new ProcessCodeTree())
            {
                tree.WriteTank(parameters, code);
                return tree.Translate(noSort);
            }
        }

        [Fact]
        public void SymbolExpansionWritesALinePerStateVariableAndParameterAndHonoursExempt()
        {
            // An Integrated table is appended after the base code; its single dSV_dt line is
            // expanded once per state variable.
            var code = TankCode().Concat(new[]
            {
                null,
                new object[] { "", "Balances", "Codelocation(Integrated,1)" }, CodeHeader,
                new object[] { "dSV_dt", "Decay", "-SV", "g/m3/d", "Exempt(XB)" }
            }).ToArray();

            var model = TranslateTank(TankParameters, code);

            var integrated = Code(model, "Integrated", "1");
            // With components SO, SS and XB, dSV_dt = -SV yields dSO_dt and dSS_dt, and Exempt(XB)
            // drops the dXB_dt line.
            Assert.Contains(Tank + "dSO_dt = -" + Tank + "SO;", integrated);
            Assert.Contains(Tank + "dSS_dt = -" + Tank + "SS;", integrated);
            Assert.DoesNotContain("dXB_dt", integrated);
            Assert.Equal("StateVariable", VariableType(model, Tank + "SO"));
            // The exempted XB is typed SystemState instead of StateVariable.
            Assert.Equal("SystemState", VariableType(model, Tank + "XB"));
            var setValues = Code(model, "LoadBlock", "setvalues");
            // PAR expands into one Sumo1__ parameter per model parameter, each set to its default
            // in the setvalues section.
            Assert.Contains(Tank + "Sumo1__muH = 6;", setValues);
            Assert.Contains(Tank + "Sumo1__KS = 20;", setValues);
            Assert.Contains(Tank + "Sumo1__Y = 0.67;", setValues);
        }

        [Fact]
        public void ArrayRuleLoopsOverTheDimension()
        {
            // h[] with rule [n] is an array over n, and top reads its first element.
            var model = TranslateTank(TankParameters, TankCode(
                new object[] { "h[]", "Layer volume", "V/n", "m3", "[n]" },
                new object[] { "top", "Top layer", "h[1]", "m3", "" }));

            var dataComm = Code(model, "DataComm", "1");
            // The [n] rule becomes a zero-based loop while i is below n. The divisor gets
            // SmallNumber added, so V/n turns into V/(n+SmallNumber).
            Assert.Contains("for (int i = 0; i < " + Tank + "n; i += 1)\n{\n" + Tank + "h(i) = " + Tank + "V/(" + Tank + "n+Sumo__SmallNumber);\n}\n", dataComm);
            // The one-based h[1] in the sheet becomes h(1-1) in C++.
            Assert.Contains(Tank + "top = " + Tank + "h(1-1);", dataComm);
            var h = model.Descendants("variable").Single(v => (string)v.Attribute("cname") == Tank + "h");
            Assert.Equal("REALARRAY", (string)h.Attribute("datatype"));
            Assert.Equal("Dimension", VariableType(model, Tank + "n"));
            // n is typed Dimension, and its value 3 is set in the dimensions section of LoadBlock.
            Assert.Contains(Tank + "n = 3;", Code(model, "LoadBlock", "dimensions"));
        }

        [Fact]
        public void ArrayTableLoopsOverTheRangeOfEachExpressionColumn()
        {
            // An Array table whose header gives each expression column an index range: i(1 to 1)
            // for the first column and i(2 to n) for the second.
            var code = TankCode().Concat(new[]
            {
                null,
                new object[] { "Array", "Profile", "Codelocation(DataComm,1)" },
                new object[] { "Symbol", "Name", "Expression i(1 to 1)", "Expression i(2 to n)", "Unit", "Rule" },
                new object[] { "h[]", "Layer volume", "V", "h[i-1]*2", "m3", "[n]" }
            }).ToArray();

            var model = TranslateTank(TankParameters, code);

            var dataComm = Code(model, "DataComm", "1");
            // The range 1 to 1 becomes a loop from 0 while below 1. The range 2 to n becomes a
            // loop from 1 while below n. The sheet's h[i-1] is written h(i-1), with no further
            // shift.
            Assert.Contains("for (int i = 0; i < 1; i += 1)\n{\n" + Tank + "h(i) = " + Tank + "V;\n}\n", dataComm);
            Assert.Contains("for (int i = 1; i < " + Tank + "n; i += 1)\n{\n" + Tank + "h(i) = " + Tank + "h(i-1)*2;\n}\n", dataComm);
        }

        [Fact]
        public void MinAndMaxRulesBoundTheExpression()
        {
            var model = TranslateTank(TankParameters, TankCode(
                new object[] { "low", "Bounded above", "Q*2", "m3/d", "<=50" },
                new object[] { "high", "Bounded below", "Q-200", "m3/d", ">=0" }));

            var dataComm = Code(model, "DataComm", "1");
            // The rule <=50 wraps the expression in Min(...,50), and >=0 wraps it in Max(...,0).
            Assert.Contains(Tank + "low = Min(" + Tank + "Q*2,50);", dataComm);
            Assert.Contains(Tank + "high = Max(" + Tank + "Q-200,0);", dataComm);
        }

        [Fact]
        public void SumRuleAddsATermPerStateVariable()
        {
            var model = TranslateTank(TankParameters, TankCode(
                new object[] { "total", "Total mass", "V*SV", "g", "sum(SV)" }));

            // sum(SV) repeats V*SV once for each of SO, SS and XB, wrapping each term in
            // parentheses and joining the terms with +.
            Assert.Contains(Tank + "total = (" + Tank + "V*" + Tank + "SO)+(" + Tank + "V*" + Tank + "SS)+(" + Tank + "V*" + Tank + "XB);",
                Code(model, "DataComm", "1"));
        }

        [Theory]
        [InlineData("Group(growth)", new[] { "muH", "KS" })]
        [InlineData("Group(yield)", new[] { "Y" })]
        [InlineData("Unit(1/d)", new[] { "muH" })]
        public void TableRulesSelectModelParametersByTableHeaderOrColumn(string rule, string[] expected)
        {
            // The tank without n, with the rule under test on the PAR row.
            var parameters = new[]
            {
                new object[] { "", "Tank" }, ParameterHeader,
                new object[] { "V", "Volume", 1000, "m3", 0, 1e6, "" },
                new object[] { "PAR", "Model parameters", "M1.Parameters.Default", "", "", "", rule }
            };

            var model = TranslateTank(parameters, TankCode());

            // Collects Tank1's Sumo1 parameters in document order with the prefix removed, so the
            // names compare as muH, KS and Y.
            var parameterNames = model.Descendants("variable")
                .Where(v => (string)v.Attribute("type") == "Parameter" && ((string)v.Attribute("cname")).StartsWith(Tank + "Sumo1__"))
                .Select(v => ((string)v.Attribute("cname")).Substring((Tank + "Sumo1__").Length));
            // The order counts: Group(growth) must yield muH before KS.
            Assert.Equal(expected, parameterNames);
        }

        [Fact]
        public void SortingOrdersByDependencyAndNoSortKeepsTheSheetOrder()
        {
            // b uses a but is listed first, so only sorting can move a ahead of it.
            var code = TankCode(
                new object[] { "b", "Second", "a*2", "-", "" },
                new object[] { "a", "First", "Q+1", "-", "" });

            var sorted = TranslateTank(TankParameters, code);
            var unsorted = TranslateTank(TankParameters, code, noSort: true);

            string a = Tank + "a = ", b = Tank + "b = ";
            var sortedCode = Code(sorted, "DataComm", "1");
            // Sorted output sets a before b; with noSort the sheet order, b then a, is kept.
            Assert.True(sortedCode.IndexOf(a) < sortedCode.IndexOf(b), sortedCode);
            var unsortedCode = Code(unsorted, "DataComm", "1");
            Assert.True(unsortedCode.IndexOf(b) < unsortedCode.IndexOf(a), unsortedCode);
        }

        [Fact]
        public void CppCodeIsSortedByTheInputsAndOutputsItDeclares()
        {
            // The C++ Code table declares input Q and output y, and NAMESPACE__ in its text
            // becomes the unit prefix. A blank row and the base tank code follow, where z uses y.
            var code = new[]
            {
                new object[] { "C++ Code", "Doubling", "Codelocation(DataComm,1)" }, new object[] { "Inputs", "Outputs", "Expression", "Unit", "Rule" },
                new object[] { "Q", "y", "NAMESPACE__y = 2*NAMESPACE__Q;", "m3/d", "" }
            }.Concat(new object[][] { null }).Concat(TankCode(new object[] { "z", "Uses y", "y+1", "m3/d", "" })).ToArray();

            var model = TranslateTank(TankParameters, code);

            var dataComm = Code(model, "DataComm", "1");
            var cpp = dataComm.IndexOf(Tank + "y = 2*" + Tank + "Q;");
            // Although the C++ table comes first in the sheet, its line is placed after Q is set
            // and before z is computed.
            Assert.True(dataComm.IndexOf(Tank + "Q = ") < cpp && cpp < dataComm.IndexOf(Tank + "z = "), dataComm);
            // The declared output y is typed Algebraic.
            Assert.Equal("Algebraic", VariableType(model, Tank + "y"));
        }

        [Fact]
        public void AnAlgebraicLoopInsideAnIfBranchIsSolvedInItsOwnLoopSection()
        {
            // In the if branch, a and b depend on each other and form a loop; the else branch sets
            // both to 0.
            var code = new[]
            {
                new object[] { "if block", "", "", "Recycle", "Codelocation(DataComm,1)" }, new object[] { "Operator", "Condition", "Symbol", "Name", "Expression", "Unit", "Rule" },
                new object[] { "if", "Q > 0" },
                new object[] { "", "", "a", "Loop start", "b+1", "-", "" },
                new object[] { "", "", "b", "Loop end", "a/2", "-", "" },
                new object[] { "else" },
                new object[] { "", "", "a", "No flow", "0", "-", "" },
                new object[] { "", "", "b", "No flow", "0", "-", "" }
            }.Concat(new object[][] { null }).Concat(TankCode()).ToArray();

            var model = TranslateTank(TankParameters, code);

            var dataComm = Code(model, "DataComm", "1");
            // The condition Q > 0 becomes Q>0 with the prefix, and the branch body becomes a
            // single call_AlgebraicLoop_1_ode() call.
            Assert.Contains("if(" + Tank + "Q>0){\n    call_AlgebraicLoop_1_ode();\n}\n", dataComm);
            // The loop's line for b is not left in DataComm.
            Assert.DoesNotContain(Tank + "b = " + Tank + "a/2;", dataComm);
            var loop = Code(model, "AlgebraicLoop", "1");
            // AlgebraicLoop section 1 first computes b from a, then a_error as a minus a's own
            // expression b+1.
            Assert.Contains(Tank + "b = " + Tank + "a/2;\n" + Tank + "a_error = " + Tank + "a - (" + Tank + "b+1);", loop);
        }

        [Fact]
        public void UnitsAndPortsGetTheirNamespaces()
        {
            // Writing to out..Q sends the tank's Q to its out port.
            var model = TranslateTank(TankParameters, TankCode(
                new object[] { "out..Q", "Outflow", "Q", "m3/d", "" }));

            var q = model.Descendants("variable").Single(v => (string)v.Attribute("cname") == Tank + "Q");
            // A unit variable's namespace is the unit prefix without its trailing separator, and
            // its name is the sheet symbol.
            Assert.Equal("Sumo__Plant1__Tank1", (string)q.Attribute("namespace"));
            Assert.Equal("Q", (string)q.Attribute("name"));
            // A port gets its own namespace: the unit prefix followed directly by the port name,
            // here Tank1out.
            var outflow = model.Descendants("variable").Single(v => (string)v.Attribute("cname") == "Sumo__Plant1__Tank1out__Q");
            Assert.Equal("Sumo__Plant1__Tank1out", (string)outflow.Attribute("namespace"));
            Assert.Contains("Sumo__Plant1__Tank1out__Q = " + Tank + "Q;", Code(model, "DataComm", "1"));
            // The influent unit's Qin is typed Parameter.
            Assert.Equal("Parameter", VariableType(model, "Sumo__Plant1__Inf__Qin"));
        }

        [Fact]
        public void ConnectionJoinsTheOutPortOfOneUnitToTheInPortOfTheNext()
        {
            // Translates the unchanged plant first, then again with the connection left out of the
            // plant class.
            using (var tree = new ProcessCodeTree())
            {
                var model = tree.Translate();

                var dataComm = Code(model, "DataComm", "1");
                Assert.Contains("Sumo__Plant1__C1__Q = Sumo__Plant1__Inf__Qin;", dataComm);
                Assert.Contains(Tank + "Q = Sumo__Plant1__C1__Q;", dataComm);
                // The connection's value is computed before Tank1 reads it.
                Assert.True(dataComm.IndexOf("Sumo__Plant1__C1__Q = ") < dataComm.IndexOf(Tank + "Q = "));

                // Without the connection, the tank's inflow port leads nowhere.
                WriteWorkbook(System.IO.Path.Combine(tree.ProcessCodePath, "Plant classes", "Plant.xlsx"),
                    ("Unit", new[] { new object[] { "Model", "Models" }, new object[] { "Symbol", "Name", "Valid" }, new object[] { "M1", "Model 1" } }),
                    ("Structure", new[]
                    {
                        new object[] { "", "Units" }, new object[] { "Unit component", "Unit name", "Models" },
                        new object[] { "Influent", "Inf", "M1" }, new object[] { "Tank", "Tank1", "M1" }
                    }));
                // Translation now throws GUIFriendlyException, and its Data names the unconnected
                // port "in" under CurrentPrefix.
                var ex = Assert.Throws<GUIFriendlyException>(() => tree.Translate());
                Assert.Equal("in", ex.Data[ExDataKey.CurrentPrefix]);
            }
        }
    }
}
