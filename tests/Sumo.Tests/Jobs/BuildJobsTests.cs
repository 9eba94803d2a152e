/*
 * Runs the model build through JobsProgram on a plant drawn from the shipped units. The first test
 * calls Build and records the builder's events in order, then checks the variables the engine now
 * holds. The second test marks one unit as not working, starts the builder directly and waits for
 * BuildError, which arrives from another thread. It then checks that the unit's name is in the
 * error, that the same error was broadcast as a ModelBuilding message, and that no model was
 * produced.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Sumo.Logic.Projects;
using Sumo.Support;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using Sumo.Support.Logging;
using Sumo.Translation;
using Xunit;

namespace Sumo.Tests.Jobs
{
    /// <summary>
    /// The build job: BackgroundModelBuilder.Start as MainForm.Rebuild starts it, on a plant drawn
    /// from the shipped units.
    /// </summary>
    public class BuildJobsTests
    {
        [Fact]
        public void DrawnPlantIsTranslatedCompiledAndLoadedIntoTheCore()
        {
            using (JobsProgram program = new JobsProgram())
            {
                program.DrawPlant();
                List<string> events = new List<string>();
                // The events are recorded in the order they fire, and the list is joined into the
                // assertion message so a failed build shows its error.
                program.Builder.BuildStarted += (s, e) => events.Add("started");
                program.Builder.BuildFinished += (s, e) => events.Add("finished " + Path.GetFileName(e.ModelFilePath));
                program.Builder.BuildError += (s, e) => events.Add("error " + e.Error);

                Assert.True(program.Build(), string.Join("\n", events));

                // Exactly "started" and then "finished" must fire, with no error, and the finished
                // event names the project's model DLL.
                Assert.Equal(new[] { "started", "finished " + Path.GetFileName(program.Project.ModelDllPath) }, events);
                Assert.False(program.Builder.BuildingInProgress);
                Assert.True(program.Engine.DynamicModel);
                // the core holds the variables of the drawn plant, named as WorkingTable names them
                Assert.Contains("Sumo__Plant__Tank1__XB", program.Engine.Variables.Keys);
                Assert.Contains("Sumo__Plant__Pipe2__Q", program.Engine.Variables.Keys);
                Assert.Contains("Sumo__Plant__Tank1__Sumo1__muH", program.Engine.Variables.Keys);
                // No variable name may contain "Tank2".
                Assert.DoesNotContain(program.Engine.Variables.Keys, k => k.Contains("Tank2"));
            }
        }

        [Fact]
        public void UnitThatDoesNotWorkStopsTheTranslationWithItsNameReported()
        {
            using (JobsProgram program = new JobsProgram())
            {
                program.DrawPlant();
                // Tank1 is marked as not working before the build starts.
                program.Table.Units.Values.Single(u => u.Name == "Tank1").NotWorking = true;
                List<SumoMessage> messages = new List<SumoMessage>();
                System.EventHandler<MessageBroadcasterArgs> listen = (s, e) => messages.Add(e.Message);
                BuildErrorArgs error = null;
                // The error is raised asynchronously, so the test waits on this event; WaitOne
                // returns false after 30 seconds and fails the assertion.
                ManualResetEvent failed = new ManualResetEvent(false);
                program.Builder.BuildError += (s, e) => { error = e; failed.Set(); };
                // The listener is attached before Start so the ModelBuilding message is not
                // missed. The event is static, so the listener is removed in finally to keep it
                // from collecting messages in later tests.
                TextBroadcaster.BroadcastingMsg += listen;
                try
                {
                    // Input and output files are set before Start.
                    program.Builder.InputFile = program.Project.ModelXmlPath;
                    program.Builder.OutputFile = program.Project.ModelDllPath;
                    program.Builder.Start(program.Project, program.Table);
                    Assert.True(failed.WaitOne(30000));
                }
                finally
                {
                    TextBroadcaster.BroadcastingMsg -= listen;
                }

                // The error reports the Translation stage, which shows the build stopped before
                // compiling.
                Assert.Equal(BuildState.Translation, error.BuildState);
                Assert.Contains("Tank1", error.Error);
                SumoMessage shown = messages.Single(m => m.Category == SumoMessageCategory.ModelBuilding);
                Assert.Equal(BasicErrorTypes.Error, shown.MessageType);
                Assert.Equal(error.Error, shown.Message);
                // Neither a loaded model nor a DLL file is left behind.
                Assert.False(program.Engine.IsModelLoaded);
                Assert.False(File.Exists(program.Project.ModelDllPath));
            }
        }
    }
}
