/*
 * Checks the plant editing commands (add, remove, rename, rotate, connect and disconnect pipes) on
 * a working table, along with the table's rules for unit names and pipe connections. The
 * constructor wires one engine, environment, project and working table together, starts a new
 * document for the project, and only then counts PlantModified events, so events raised during
 * setup are not counted. Helpers build units with three connectors and add them by running
 * AddUnitCommand directly. Each test then runs commands through Execute, Undo and Redo and checks
 * the table, the connectors or the event counter.
 */
using System;
using System.Drawing;
using Sumo.Engine;
using Sumo.Logic.Plants;
using Sumo.Logic.Plants.Commands;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Xunit;
using UndoContexts = Sumo.Support.DataManipulation.Constants.UndoManager;

namespace Sumo.Tests.Logic
{
    /// <summary>
    /// Plant edits run through their own commands on a working table, the way the drawing board
    /// has the undo manager run them.
    /// </summary>
    public class PlantEditTests
    {
        private readonly WorkingTable _table;
        private readonly BasicProject _project;
        private int _plantModified;

        public PlantEditTests()
        {
            var engine = new ProtoEngine(null, new SumoCore());
            var env = new BasicEnvironment();
            env.Engine = engine;
            env.WorkingTable = new WorkingTable(engine);
            _project = new BasicProject(env);
            _project.PlantSetup = new BasicPlantSetup();
            // The project's plant setup and the environment share the same working table, so a
            // command given the project and a command given the table act on one plant.
            _project.PlantSetup.Plant = env.WorkingTable;
            _table = env.WorkingTable;
            _table.NewDocument(_project);
            // The handler is added after NewDocument, so only events from the tests themselves are
            // counted.
            _project.PlantModified += (s, e) => _plantModified++;
        }

        /// <summary>
        /// Every unit gets the same three connectors: an input "in" and an output "out" with the
        /// same kind code, and an output "gas" with a different kind code, which the connection
        /// rules test uses.
        /// </summary>
        private ProcUnit Unit(int id, string name)
        {
            var pu = new ProcUnit();
            pu.Identifier = id;
            pu.Name = name;
            pu.Connectors.Add(new Connector(pu, "in", "L", ConIO.Inp, new PointF(0, 0.5f)));
            pu.Connectors.Add(new Connector(pu, "out", "L", ConIO.Outp, new PointF(1, 0.5f)));
            pu.Connectors.Add(new Connector(pu, "gas", "G", ConIO.Outp, new PointF(0.5f, 0)));
            return pu;
        }

        private static Connector Port(ProcUnit pu, string name)
        {
            // Looks connectors up by OriginalName and returns null when no connector has that
            // name.
            return pu.Connectors.Find(c => c.OriginalName == name);
        }

        private ProcUnit Added(int id, string name)
        {
            var pu = Unit(id, name);
            // The command runs outside any undo history, and it also raises PlantModified, which
            // tests that count events must reset or include.
            new AddUnitCommand(_project, _table, pu).Execute();
            return pu;
        }

        [Fact]
        public void AddUnitExecutesUndoesAndRedoes()
        {
            var pu = Unit(7, "Tank");
            var cmd = new AddUnitCommand(_project, _table, pu);

            cmd.Execute();
            Assert.Same(pu, _table.GetUnitByID(7));
            Assert.Same(_table, pu.Parent);
            cmd.Undo();
            Assert.Empty(_table.Units);
            cmd.Redo();
            Assert.Same(pu, _table.GetUnitByID(7));
            // Execute, Undo and Redo each raise PlantModified once, which makes 3.
            Assert.Equal(3, _plantModified);
        }

        [Fact]
        public void PipeConnectAndDisconnectExecuteUndoAndRedo()
        {
            var a = Added(1, "A");
            var b = Added(2, "B");
            var pipe = new Pipe();
            pipe.Identifier = 10;
            // The pipe goes from A's output to B's input, and connecting it adds it to both
            // connectors' pipe lists.
            pipe.Output = Port(a, "out");
            pipe.Input = Port(b, "in");
            var connect = new PipeConnectCommand(_project, _table, pipe);

            connect.Execute();
            Assert.Same(pipe, _table.GetPipeByID(10));
            Assert.Contains(pipe, Port(a, "out").Pipes);
            Assert.Contains(pipe, Port(b, "in").Pipes);

            var disconnect = new PipeDisconnectCommand(_project, _table, pipe);
            disconnect.Execute();
            Assert.Null(_table.GetPipeByID(10));
            Assert.Empty(Port(a, "out").Pipes);
            Assert.Empty(Port(b, "in").Pipes);
            // Undoing the disconnect puts the pipe back both in the table and on the connectors.
            disconnect.Undo();
            Assert.Same(pipe, _table.GetPipeByID(10));
            Assert.Contains(pipe, Port(b, "in").Pipes);
            disconnect.Redo();
            Assert.Null(_table.GetPipeByID(10));
            Assert.Empty(Port(a, "out").Pipes);
        }

        [Fact]
        public void RenameUndoesToTheNameTheUnitHadWhenTheCommandWasMade()
        {
            var pu = Added(1, "Tank");
            // The command stores the current name "Tank" when it is created, and Undo restores
            // that name.
            var cmd = new ChangeUnitNameCommand(_project, pu, "Reactor");

            cmd.Execute();
            Assert.Equal("Reactor", pu.Name);
            cmd.Undo();
            Assert.Equal("Tank", pu.Name);
            cmd.Redo();
            Assert.Equal("Reactor", pu.Name);
        }

        [Fact]
        public void RotateExecutesUndoesAndRedoesWithoutChangingThePlant()
        {
            var pu = Added(1, "Tank");
            // The starting value is set directly, not through a command, and the counter is reset
            // afterwards so the events from Added are not counted.
            pu.Rotates = 2;
            _plantModified = 0;
            var cmd = new RotateUnitCommand(_project, pu, 3);

            cmd.Execute();
            // Rotating by 3 from 2 gives 1, so the count wraps round instead of reaching 5.
            Assert.Equal(1, pu.Rotates);
            cmd.Undo();
            Assert.Equal(2, pu.Rotates);
            cmd.Redo();
            Assert.Equal(1, pu.Rotates);
            // Rotation changes only the project, so none of the three calls raises PlantModified.
            Assert.Equal(0, _plantModified);
        }

        [Fact]
        public void RemoveUnitExecutesUndoesAndRedoes()
        {
            var pu = Added(4, "Tank");
            var cmd = new RemoveUnitCommand(_project, _table, pu);

            cmd.Execute();
            Assert.Null(_table.GetUnitByID(4));
            cmd.Undo();
            Assert.Same(pu, _table.GetUnitByID(4));
            cmd.Redo();
            Assert.Null(_table.GetUnitByID(4));
        }

        [Fact]
        public void PlantCommandsCountAsPlantAndProjectChangesOtherProjectCommandsOnlyAsProjectChanges()
        {
            var pu = Added(1, "Tank");
            var rename = new ChangeUnitNameCommand(_project, pu, "Reactor");
            var rotate = new RotateUnitCommand(_project, pu, 1);

            // A rename is a plant change and therefore also a project change, but not a model
            // change. A rotation is only a project change, and it also reports true for a null
            // context.
            Assert.True(rename.InContext(UndoContexts.PlantModifyingCommand));
            Assert.True(rename.InContext(UndoContexts.ProjectModifyingCommand));
            Assert.False(rename.InContext(UndoContexts.ModelModifyingCommand));
            Assert.False(rotate.InContext(UndoContexts.PlantModifyingCommand));
            Assert.True(rotate.InContext(UndoContexts.ProjectModifyingCommand));
            Assert.True(rotate.InContext(null));
        }

        [Fact]
        public void NameChecks()
        {
            var tank = Added(1, "Tank");
            var other = Added(2, "Other");

            // Renaming to the unit's own name is reported as SameAsPrev, not Valid, and taking
            // another unit's name is reported as ProcUnitName.
            Assert.Equal(AllowedNameResult.Valid, _table.AllowedName("Reactor", tank));
            Assert.Equal(AllowedNameResult.SameAsPrev, _table.AllowedName("Tank", tank));
            Assert.Equal(AllowedNameResult.NoNameGiven, _table.AllowedName("", tank));
            Assert.Equal(AllowedNameResult.ProcUnitName, _table.AllowedName("Other", tank));
            // An underscore at either end is StartsWithSpecial, while a double underscore or a
            // space inside the name is InvalidCharacter.
            Assert.Equal(AllowedNameResult.StartsWithSpecial, _table.AllowedName("_Tank", tank));
            Assert.Equal(AllowedNameResult.StartsWithSpecial, _table.AllowedName("Tank_", tank));
            Assert.Equal(AllowedNameResult.InvalidCharacter, _table.AllowedName("Ta__nk", tank));
            Assert.Equal(AllowedNameResult.InvalidCharacter, _table.AllowedName("Ta nk", tank));
        }

        [Fact]
        public void PipeConnectionRules()
        {
            var a = Added(1, "A");
            var b = Added(2, "B");

            // Connect returns null when it refuses a pair: input to input, output to output, and
            // the gas output to a liquid input all fail.
            Assert.Null(_table.Connect(Port(a, "in"), Port(b, "in")));
            Assert.Null(_table.Connect(Port(a, "out"), Port(b, "out")));
            Assert.Null(_table.Connect(Port(a, "gas"), Port(b, "in")));

            var pipe = new Pipe();
            pipe.Identifier = 10;
            pipe.Output = Port(a, "out");
            pipe.Input = Port(b, "in");
            new PipeConnectCommand(_project, _table, pipe).Execute();
            var c = Added(3, "C");
            // Once a connector carries a pipe, Connect refuses a second pipe on it, whether the
            // connector is the output or the input end.
            Assert.Null(_table.Connect(Port(a, "out"), Port(c, "in")));
            Assert.Null(_table.Connect(Port(c, "out"), Port(b, "in")));
            // Refused connections add nothing, so only the pipe made by the command remains.
            Assert.Single(_table.Pipes);
        }
    }
}
