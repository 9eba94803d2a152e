using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using Sumo.Logic.Models;
using Sumo.Logic.Plants;
using Sumo.Logic.Plants.Commands;
using Sumo.Plugins.PUConverter;
using Sumo.Plugins.RecycleChecker;
using Xunit;

namespace Sumo.Tests.Charts
{
    public class PluginTests
    {
        [Fact]
        public void PUConverterMapsEachTsvNameOntoTheExistingUnitAndModel()
        {
            string known = "Known" + Guid.NewGuid().ToString("N");
            ProcUnit unit = new ProcUnit();
            Model model = new Model();
            UnitPalette.Instance().Units[known] = unit;
            ModelPalette.Instance().AddModel(known, model);
            string tsv = Path.GetTempFileName();
            File.WriteAllText(tsv, "PU_" + known + "\t" + known + "\n\n  PC_" + known + "\tNoSuchUnit\n");
            try
            {
                // The TSV load that GUILoaded runs at startup and the Debug menu item runs on a chosen file.
                typeof(PUConverterMain).GetMethod("LoadTSV", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new PUConverterMain(), new object[] { tsv });

                Assert.Same(unit, UnitPalette.Instance().Units["pu_" + known]);
                Assert.Same(model, ModelPalette.Instance().GetModel("PU_" + known));
                Assert.False(UnitPalette.Instance().Units.ContainsKey("PC_" + known));
                Assert.Null(ModelPalette.Instance().GetModel("PC_" + known));
            }
            finally
            {
                File.Delete(tsv);
            }
        }

        /// <summary>
        /// A unit of the plant with the given connectors, added as AddUnitCommand adds it.
        /// </summary>
        private static ProcUnit AddUnit(ChartProject cp, string name, int inputs, int outputs)
        {
            ProcUnit unit = new ProcUnit();
            unit.Shared.MultiPU = new MultiProcessUnit { CompName = name };
            unit.Name = name;
            unit.Identifier = cp.Project.PlantSetup.Plant.NextPID;
            for (int i = 0; i < inputs; i++)
                unit.Connectors.Add(new Connector(unit, "in" + i, "L", ConIO.Inp, PointF.Empty));
            for (int i = 0; i < outputs; i++)
                unit.Connectors.Add(new Connector(unit, "out" + i, "L", ConIO.Outp, PointF.Empty));
            new AddUnitCommand(cp.Project, cp.Project.PlantSetup.Plant, unit).Execute();
            return unit;
        }

        /// <summary>
        /// Connects the first free output of one unit to the first free input of another, as
        /// PipeConnectCommand does.
        /// </summary>
        private static void Connect(ChartProject cp, ProcUnit from, ProcUnit to)
        {
            Pipe pipe = new Pipe();
            pipe.Output = from.Connectors.First(c => c.CType == ConIO.Outp && c.Pipes.Count == 0);
            pipe.Input = to.Connectors.First(c => c.CType == ConIO.Inp && c.Pipes.Count == 0);
            pipe.Identifier = cp.Project.PlantSetup.Plant.NextPID;
            new PipeConnectCommand(cp.Project, cp.Project.PlantSetup.Plant, pipe).Execute();
        }

        /// <summary>
        /// Influent -> Tank -> Effluent, and two units that feed each other in a loop without exit.
        /// </summary>
        private static ProcUnit[] LoopPlant(ChartProject cp, int loopOutputs)
        {
            ProcUnit influent = AddUnit(cp, "Influent", 0, 1);
            ProcUnit tank = AddUnit(cp, "Tank", 1, 1);
            ProcUnit effluent = AddUnit(cp, "Effluent", 1, 0);
            ProcUnit loop1 = AddUnit(cp, "LoopA", 1, 1);
            ProcUnit loop2 = AddUnit(cp, "LoopB", 1, loopOutputs);
            Connect(cp, influent, tank);
            Connect(cp, tank, effluent);
            Connect(cp, loop1, loop2);
            Connect(cp, loop2, loop1);
            return new[] { loop1, loop2 };
        }

        [Fact]
        public void RecycleCheckerFindsTheUnitsWithNoWayOut()
        {
            using (ChartProject cp = new ChartProject())
            {
                ProcUnit[] loop = LoopPlant(cp, 1);
                RecycleCheckerMain checker = new RecycleCheckerMain();
                checker.Init(cp.Project);

                checker.Explore();

                Assert.Equal(loop.OrderBy(u => u.Name), checker.NoWayOutUnits.OrderBy(u => u.Name));
            }
        }

        [Fact]
        public void RecycleCheckerTakesAnOpenOutputAsAWayOut()
        {
            using (ChartProject cp = new ChartProject())
            {
                LoopPlant(cp, 2);
                RecycleCheckerMain checker = new RecycleCheckerMain();
                checker.Init(cp.Project);

                checker.Explore();

                Assert.Empty(checker.NoWayOutUnits);
            }
        }
    }
}
