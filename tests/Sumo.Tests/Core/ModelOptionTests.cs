/*
 * Checks that choosing a model option runs its lines on the plant and that undo and redo switch
 * the choice back and forth. Option builds rows for one option table, LoadSheet groups them into a
 * table, and ChangeModelOptionCommand applies one row. The test checks the core values, attributes
 * and gas phase the rows set, and counts PlantModified events.
 */
using System.Collections.Generic;
using ProcessCodeReader;
using Sumo.Engine;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Logic.SystemCodes;
using Sumo.Logic.SystemCodes.Commands;
using Xunit;

namespace Sumo.Tests.Core
{
    public class ModelOptionTests
    {
        /// <summary>
        /// A row of the system code's model option sheet.
        /// </summary>
        internal static SumoCode Option(string table, string symbol, string value, string rule)
        {
            // Value holds the option's lines to apply, separated by semicolons; Rule marks the row
            // that is the default.
            var code = new SumoCode();
            code.SetProperty("$name", table);
            code.SetProperty("$info", "ShowIndicator");
            code.SetProperty("Symbol", symbol);
            code.SetProperty("Name", symbol);
            code.SetProperty("Value", value);
            code.SetProperty("Rule", rule);
            return code;
        }

        [Fact]
        public void ChosenModelOptionAppliesItsLinesToThePlantAndUndoRestoresThePreviousChoice()
        {
            var engine = new ProtoEngine(null, new SumoCore());
            var env = new BasicEnvironment();
            env.Engine = engine;
            env.WorkingTable = new WorkingTable(engine);
            var project = new BasicProject(env);
            project.PlantSetup = new BasicPlantSetup();
            project.PlantSetup.Plant = env.WorkingTable;
            WorkingTable plant = env.WorkingTable;
            plant.NewDocument(project);

            var options = new ModelOptionTableCollection();
            // Both rows share the table name Aeration, so they become one table keyed by symbol.
            options.LoadSheet(new List<SumoCode>
            {
                Option("Aeration", "DO", "coreset Sumo__Plant__DOsp 2; attribute Aerated true", "default"),
                Option("Aeration", "OFF", "coreset Sumo__Plant__DOsp 0; attribute Aerated false; smtgasphase NoGas", null),
            });
            ModelOptionTable aeration = options.Tables["Aeration"];
            int modified = 0;
            project.PlantModified += (s, e) => modified++;

            var chooseDo = new ChangeModelOptionCommand(project, aeration, aeration.Table["DO"]);
            chooseDo.Execute();
            Assert.Same(aeration.Table["DO"], aeration.Selected);
            Assert.Equal("2", plant.CoreSet["Sumo__Plant__DOsp"]);
            Assert.True(plant.GlobalAttributes["Aerated"].Value);
            // The status label shows a translation key built from the table and symbol in upper
            // case.
            Assert.Equal("@TR_MODELOPTION_SHORT_AERATION_DO", aeration.StatusLabel.Text);

            var chooseOff = new ChangeModelOptionCommand(project, aeration, aeration.Table["OFF"]);
            chooseOff.Execute();
            Assert.Equal("0", plant.CoreSet["Sumo__Plant__DOsp"]);
            Assert.False(plant.GlobalAttributes["Aerated"].Value);
            // The test expects "smtgasphase NoGas" to leave GasPhase in lower case.
            Assert.Equal("nogas", plant.GasPhase);

            // Undo puts back the DO row's values, not just the selection.
            chooseOff.Undo();
            Assert.Same(aeration.Table["DO"], aeration.Selected);
            Assert.Equal("2", plant.CoreSet["Sumo__Plant__DOsp"]);
            Assert.True(plant.GlobalAttributes["Aerated"].Value);
            chooseOff.Redo();
            Assert.Same(aeration.Table["OFF"], aeration.Selected);
            // Four events for four operations: two executes, one undo and one redo.
            Assert.Equal(4, modified);
        }
    }
}
