/*
 * Builds a plant with a tank piped into a clarifier and checks two things: its tab-separated
 * export and the ASCII core names of its parts. The tank's inlet has no pipe, so the export is
 * expected to add an empty input unit and connection for it. xUnit runs the constructor before
 * each test, so each one gets a freshly built plant.
 */
using System.Drawing;
using System.IO;
using Sumo.Engine;
using Sumo.Logic.Plants;
using Sumo.Logic.Plants.Commands;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;
using Xunit;

namespace Sumo.Tests.Core
{
    public class PlantExportTests
    {
        /// <summary>
        /// Gives each unit an "in" and an "out" connector. A label is set and shown only when one
        /// is passed; the clarifier, without one, is exported with its name as its label.
        /// </summary>
        private static ProcUnit Unit(int id, string name, string compName, string label)
        {
            var pu = new ProcUnit();
            pu.Identifier = id;
            pu.Name = name;
            pu.Shared = new SharedPUData { CompName = compName, Category = "REACTORS" };
            pu.Connectors.Add(new Connector(pu, "in", "L", ConIO.Inp, new PointF(0, 0.5f)));
            pu.Connectors.Add(new Connector(pu, "out", "L", ConIO.Outp, new PointF(1, 0.5f)));
            if (label != null)
            {
                pu.Label.Text = label;
                pu.Label.Visible = true;
            }
            return pu;
        }

        private readonly WorkingTable _table;
        private readonly ProcUnit _tank;
        private readonly ProcUnit _clarifier;
        private readonly Pipe _pipe;

        /// <summary>
        /// A tank feeding a clarifier, with the tank's inlet left open.
        /// </summary>
        public PlantExportTests()
        {
            var engine = new ProtoEngine(null, new SumoCore());
            var env = new BasicEnvironment();
            env.Engine = engine;
            env.WorkingTable = new WorkingTable(engine);
            var project = new BasicProject(env);
            project.PlantSetup = new BasicPlantSetup();
            project.PlantSetup.Plant = env.WorkingTable;
            _table = env.WorkingTable;
            _table.NewDocument(project);

            _tank = Unit(1, "Tank1", "Tank", "Aeration tank");
            // The tank's Aerated attribute becomes the True in its Aerated column in the export.
            _tank.Attributes.PULevelAttributes["Aerated"] = new Attribute<bool> { Value = true };
            _clarifier = Unit(2, "Clar1", "Clarifier", null);
            new AddUnitCommand(project, _table, _tank).Execute();
            new AddUnitCommand(project, _table, _clarifier).Execute();
            _pipe = new Pipe();
            _pipe.Identifier = 10;
            // The pipe runs from the tank's "out" connector to the clarifier's "in" connector,
            // which leaves the tank's "in" open.
            _pipe.Output = _tank.Connectors.Find(c => c.OriginalName == "out");
            _pipe.Input = _clarifier.Connectors.Find(c => c.OriginalName == "in");
            new PipeConnectCommand(project, _table, _pipe).Execute();
        }

        [Fact]
        public void PlantIsWrittenAsTabSeparatedUnitsAndConnections()
        {
            string file = Path.GetTempFileName();
            try
            {
                _table.SaveToSV(file, "\t");
                string[] lines = File.ReadAllLines(file);

                // IndexOf returns -1 when the exact header line is missing; units > 0 also
                // requires that it is not the file's first line.
                int units = System.Array.IndexOf(lines, "Unit components\tUnit name\tLabel\tPosition\tAerated\tMODELS");
                Assert.True(units > 0);
                Assert.StartsWith("Tank\tTank1\tAeration tank\t", lines[units + 1]);
                // The row ends with a separator, so a trailing tab follows MODEL_1.
                Assert.EndsWith("\tTrue\tMODEL_1\t", lines[units + 1]);
                Assert.StartsWith("Clarifier\tClar1\tClar1\t", lines[units + 2]);
                // the tank's open inlet is fed by an empty input
                Assert.StartsWith("EmptyInput\tEmptyInput1\tEmptyInput1\t{Not Present}\t", lines[units + 3]);

                int internals = System.Array.IndexOf(lines, "Internal connections");
                Assert.Equal("Symbol\tLabel\tFrom\tTo", lines[internals + 1]);
                // A pipe row lists its symbol, its label, and its ends as unit..connector, from
                // the tank's out to the clarifier's in.
                Assert.Equal(_pipe.CalculatedSumoName + "\t" + _pipe.Label.Text + "\tTank1..out\tClar1..in", lines[internals + 2]);
                // The added connection links the empty input's "empty" connector to the tank's
                // open inlet.
                Assert.Equal("EmptyInputConnection1\tEmptyInputConnection1\tEmptyInput1..empty\tTank1..in", lines[internals + 3]);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void CoreNamesOfUnitsPipesAndConnectorsAreAsciiUnderThePlant()
        {
            // A unit parameter is named under the plant as Sumo__Plant__, the unit name, "__" and
            // the parameter.
            Assert.Equal("Sumo__Plant__Tank1__Q", HumanToAsciiConversion.SumoName(_tank, "Q"));
            Assert.Equal("Sumo__Plant__" + _pipe.CalculatedSumoName + "__XTSS", _pipe.GetParameterSumoName("XTSS"));
            // a piped connector stands for its pipe, an open one for itself under its unit
            Assert.Equal(HumanToAsciiConversion.SumoName(_pipe), HumanToAsciiConversion.SumoName(_pipe.Output));
            // The open connector's name is the unit name followed by the connector name with no
            // separator (Tank1in).
            Assert.Equal("Sumo__Plant__Tank1in", HumanToAsciiConversion.SumoName(_tank.Connectors.Find(c => c.OriginalName == "in")));
            Assert.Equal("Grit_chamber_2", HumanToAsciiConversion.Translate("Grit chamber.2", "_"));
            // With an empty replacement the space is simply dropped.
            Assert.Equal("Gritchamber", HumanToAsciiConversion.Translate("Grit chamber", ""));
        }
    }
}
