/*
 * Checks that CommandWrapper runs a plugin command at each CommandLevel and derives both its undo
 * contexts and its plant-modified events from that level. One project, with a counter on
 * PlantModified, is shared by all rows of an expectation table. For each row a new plugin command
 * is wrapped, then executed, undone and redone through the wrapper. The test then compares the run
 * count, the event count, membership in three contexts and the passed-through message.
 */
using Sumo.Engine;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.SumoExport;
using Sumo.SumoExport.Hidden;
using Xunit;
using UndoContexts = Sumo.Support.DataManipulation.Constants.UndoManager;

namespace Sumo.Tests.Logic
{
    public class CommandWrapperTests
    {
        /// <summary>
        /// A plugin's command: counts its runs and belongs to no context of its own.
        /// </summary>
        private class PluginCommand : ICommand
        {
            /// <summary>
            /// Execute and Redo add one and Undo subtracts one, so a full Execute, Undo, Redo cycle
            /// leaves 1.
            /// </summary>
            public int Runs;
            public bool Undoable() { return true; }
            /// <summary>
            /// Returns false for every context, so any context the wrapper reports must come from
            /// the level it was given.
            /// </summary>
            public bool InContext(object context) { return false; }
            public void Execute() { Runs++; }
            public void Undo() { Runs--; }
            public void Redo() { Runs++; }
            public string Message() { return "plugin"; }
        }

        [Fact]
        public void PluginCommandTakesTheContextsOfItsLevelAndPlantLevelsMarkThePlantModified()
        {
            var engine = new ProtoEngine(null, new SumoCore());
            var env = new BasicEnvironment();
            env.Engine = engine;
            env.WorkingTable = new WorkingTable(engine);
            var project = new BasicProject(env);
            int plantModified = 0;
            project.PlantModified += (s, e) => plantModified++;
            // The order here matches the order of the In arrays in the table below.
            object[] contexts = { UndoContexts.ProjectModifyingCommand, UndoContexts.PlantModifyingCommand, UndoContexts.ModelModifyingCommand };

            // Each level adds one context to the previous one, from none at Detail to all three at
            // ModelModifying. Only the plant and model levels raise PlantModified, once each for
            // Execute, Undo and Redo, which gives 3.
            var expected = new[]
            {
                new { Level = CommandLevel.Detail, In = new[] { false, false, false }, Modified = 0 },
                new { Level = CommandLevel.ProjectModifying, In = new[] { true, false, false }, Modified = 0 },
                new { Level = CommandLevel.PlantModifying, In = new[] { true, true, false }, Modified = 3 },
                new { Level = CommandLevel.ModelModifying, In = new[] { true, true, true }, Modified = 3 },
            };
            foreach (var e in expected)
            {
                var command = new PluginCommand();
                var wrapper = new CommandWrapper(project, e.Level, command);
                // The counter is shared by all rows, so it is reset before each wrapper runs.
                plantModified = 0;

                wrapper.Execute();
                wrapper.Undo();
                wrapper.Redo();

                // A count of 1 shows that the wrapper passed each of the three calls to the
                // wrapped command exactly once.
                Assert.Equal(1, command.Runs);
                Assert.Equal(e.Modified, plantModified);
                for (int i = 0; i < contexts.Length; i++)
                    Assert.Equal(e.In[i], wrapper.InContext(contexts[i]));
                Assert.Equal("plugin", wrapper.Message());
            }
        }
    }
}
