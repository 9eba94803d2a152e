/*
 * Builds the monitor's DisplayParameterTree in two ways over a ChartProject whose engine knows the
 * variable names given to its constructor. FillRawInfo builds the tree from the engine's variables
 * alone. FillInfo followed by Finalize builds it from the plant and then keeps only what the
 * engine knows. QuickJump maps plant objects (units, pipes) to their tree nodes.
 */
using System.Drawing;
using System.Linq;
using Sumo.Logic.Plants;
using Sumo.Logic.Plants.Commands;
using Sumo.Support.DataManipulation;
using Sumo.Tests.Charts;
using Xunit;

namespace Sumo.Tests.Gui
{
    /// <summary>
    /// The monitor's variable trees over a plant whose model the engine loaded (core stand-in).
    /// </summary>
    [Collection("Gui")]
    public class VariableTreeTests
    {
        /// <summary>
        /// The unit gets inlet and outlet connectors and is added through AddUnitCommand; its
        /// location is never set, since the trees do not use it.
        /// </summary>
        private static ProcUnit Unit(ChartProject p, int id, string name)
        {
            var pu = new ProcUnit();
            pu.Identifier = id;
            pu.Name = name;
            pu.Connectors.Add(new Connector(pu, "in", "L", ConIO.Inp, new PointF(0, 0.5f)));
            pu.Connectors.Add(new Connector(pu, "out", "L", ConIO.Outp, new PointF(1, 0.5f)));
            new AddUnitCommand(p.Project, p.Project.PlantSetup.Plant, pu).Execute();
            return pu;
        }

        /// <summary>
        /// Single throws when no child, or more than one child, has the name, so every lookup also
        /// checks that the name is unique.
        /// </summary>
        private static DisplayTreeNode Child(DisplayTreeNode node, string name)
        {
            return node.Children.Single(c => c.FormattedName == name);
        }

        [Fact]
        public void RawTreeSplitsTheModelsVariablesByNamespaceAndJumpsFromAUnitToItsNamespace()
        {
            // The engine knows three variables; the assertions expect them under full names that
            // start with Sumo__Plant__.
            using (var p = new ChartProject("Tank__Q", "Tank__V", "T"))
            {
                WorkingTable table = p.Project.PlantSetup.Plant;
                ProcUnit tank = Unit(p, 1, "Tank");

                var raw = new DisplayParameterTree();
                raw.FillRawInfo(p.Environment.Engine, table);

                // The raw tree splits names at double underscores: Sumo, then Plant, then Tank,
                // then Q.
                DisplayTreeNode plant = Child(Child(raw.Root, "Sumo"), "Plant");
                DisplayTreeNode tankNode = Child(plant, "Tank");
                Assert.Equal(new[] { "Sumo__Plant__Tank__Q", "Sumo__Plant__Tank__V" }, tankNode.Children.Select(c => c.SumoName));
                Assert.All(tankNode.Children, c => Assert.Equal(DisplayNodeType.Variable, c.Category));
                // "T", which has no unit part, becomes a leaf directly under Plant.
                Assert.Equal("Sumo__Plant__T", Child(plant, "T").SumoName);
                // The tank unit jumps to the node that holds its variables.
                Assert.Same(tankNode, raw.QuickJump[tank]);
                Assert.Same(plant, tankNode.GetParent());
            }
        }

        [Fact]
        public void PlantTreeKeepsWhatTheLoadedModelKnowsAndGivesPipesTheirVariables()
        {
            using (var p = new ChartProject("Tank__Q", "P1__Q", "P1__TSS"))
            {
                WorkingTable table = p.Project.PlantSetup.Plant;
                ProcUnit a = Unit(p, 1, "Tank");
                ProcUnit b = Unit(p, 2, "Out");
                // Pipe P1 runs from Tank's outlet to Out's inlet and is registered through
                // PipeConnectCommand.
                var pipe = new Pipe();
                pipe.Identifier = 10;
                pipe.Output = a.Connectors.Find(c => c.OriginalName == "out");
                pipe.Input = b.Connectors.Find(c => c.OriginalName == "in");
                pipe.Name = "P1";
                new PipeConnectCommand(p.Project, table, pipe).Execute();

                var tree = new DisplayParameterTree();
                tree.FillInfo(table, null);
                // a plant-wide equation adds its variable where GeneralEquation puts it
                DisplayTreeNode plantwide = tree.Root.Children[0].Children[0];
                plantwide.Children.Add(new DisplayTreeNode { Category = DisplayNodeType.Variable, FormattedName = "gone", SumoName = "Sumo__Plant__gone", Parent = plantwide });
                // Finalize keeps only the variables the engine knows, so P1 gets exactly Q and
                // TSS.
                tree.Finalize(p.Environment.Engine);

                DisplayTreeNode pipeNode = tree.QuickJump[pipe];
                Assert.Equal(DisplayNodeType.Pipe, pipeNode.Category);
                Assert.Equal(new[] { "Sumo__Plant__P1__Q", "Sumo__Plant__P1__TSS" }, pipeNode.Children.Select(c => c.SumoName));
                Assert.Equal(DisplayNodeType.ProcUnit, tree.QuickJump[a].Category);
                // The unit's node carries the unit object in Tag.
                Assert.Same(a, tree.QuickJump[a].Tag);
                // the unknown variable went, and with it its emptied table
                Assert.DoesNotContain(plantwide, tree.Root.Children[0].Children);
            }
        }
    }
}
