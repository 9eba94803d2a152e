/*
 * Runs the Simulate panel's start, pause, continue, steady-state and algebraic buttons on a model
 * built from the drawn plant. Panel places the panel in a shown form and wires it to the engine's
 * events. Field and Click reach the panel's private controls and handlers by reflection. The runs
 * happen on the core's thread, so each step pumps messages until the engine stops and the buttons
 * are enabled again. The tests then check times, core values, the time chart and the saved system
 * state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Sumo.Engine;
using Sumo.GUI.Charts.Timecharts;
using Sumo.GUI.Charts.Timecharts.CustomCharts;
using Sumo.GUI.Panels.Simulation;
using Sumo.Logic.Plants;
using Sumo.Support.DataManipulation;
using Xunit;

namespace Sumo.Tests.Jobs
{
    /// <summary>
    /// The Simulate panel's buttons on a model built from a drawn plant, the panel joined to the
    /// engine as MainForm.SplashInit joins it, with a time chart on the panel.
    /// </summary>
    public class SimulateJobsTests
    {
        private static T Field<T>(Simulate sim, string name)
        {
            // Reads a public or private instance field of the panel by name; a missing name
            // throws.
            return (T)typeof(Simulate).GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sim);
        }

        private static void Click(Simulate sim, string handler)
        {
            // Calls a private click handler with the panel as sender and empty arguments, as the
            // button's Click would.
            typeof(Simulate).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sim, new object[] { sim, EventArgs.Empty });
        }

        private static Simulate Panel(JobsProgram program, Form window)
        {
            Simulate sim = new Simulate { Dock = DockStyle.Fill };
            window.Controls.Add(sim);
            // The window is shown so the panel's handle exists, since the core's thread Invokes
            // onto the panel and Control.Invoke needs a handle.
            window.Show();
            sim.Init(program.Table, program.Engine);
            sim.Project = program.Project;
            program.Environment.Simulate = sim;
            // The panel hears model load, unload, system-state load and the start and end of each
            // core callback, the events that enable its buttons and feed its charts.
            program.Engine.ModelInitialized += sim.OnModelInitialized;
            program.Engine.ModelUnloaded += sim.OnModelUnloaded;
            program.Engine.SystemStateLoaded += sim.OnEngineSystemStateLoaded;
            program.Engine.CallbackStarted += sim.OnCallbackStarted;
            program.Engine.CallbackEnded += sim.OnCallbackEnded;
            return sim;
        }

        /// <summary>
        /// Lets the end of a run finish on the panel (the core's thread Invokes onto it) before
        /// this thread sends the core a command that waits for the core's thread.
        /// </summary>
        private static void Settle()
        {
            // The condition never holds, so this simply pumps messages for the full 300 ms.
            JobsProgram.Pump(() => false, 300);
        }

        private static Parameter TankVolume(JobsProgram program)
        {
            ProcUnit tank = program.Table.Units.Values.Single(u => u.Name == "Tank1");
            // Searches all of Tank1's parameter tables for symbol V; Single fails if there is none
            // or more than one.
            return tank.Parameters.Tables.SelectMany(t => t.Table.Values).Single(p => p.Symbol == "V");
        }

        [Fact]
        public void ColdStartPauseContinueWithNewTimesAndHotStartFeedTheTimeChart()
        {
            using (JobsProgram program = new JobsProgram())
            using (Form window = new Form())
            {
                Simulate sim = Panel(program, window);
                program.DrawPlant();
                // charted before the build, a unit's and a pipe's variable: the model load points them at the core's
                TimeChartTab tab = new TimeChartTab(program.Project, 1);
                TimeLine line = tab.Chart.AddSimulatedParameter(VariableItem.Create(program.Engine, program.Table, "Sumo__Plant__Tank1__V"), -1);
                TimeLine flow = tab.Chart.AddSimulatedParameter(VariableItem.Create(program.Engine, program.Table, "Sumo__Plant__Pipe2__Q"), -1);
                sim.GetChartTabs().TabPages.Add(tab);
                Assert.True(program.Build());
                Control coldstart = Field<Control>(sim, "bt_coldstart");
                Assert.True(JobsProgram.Pump(() => coldstart.Enabled));
                // The plant's volume is changed after the build, so the value the cold start uses,
                // 1234, can be seen at the chart's end.
                TankVolume(program).Value = "1234";
                TextBox stoptime = Field<TextBox>(sim, "Txt_StopTime");
                TextBox datacomm = Field<TextBox>(sim, "Txt_DataComm");
                ComboBox dcunit = Field<ComboBox>(sim, "cb_dcunit");
                stoptime.Text = "1";
                datacomm.Text = "1";
                // Index 4 of the communication unit is the seconds of the comment above.
                dcunit.SelectedIndex = 4;

                // a day in seconds, paused on the way
                Click(sim, "bt_coldstart_Click");
                // Each line must gather more than 20 points before the run is paused.
                Assert.True(JobsProgram.Pump(() => line.Points.Count > 20 && flow.Points.Count > 20));
                Click(sim, "bt_pause_Click");
                Assert.True(JobsProgram.Pump(() => coldstart.Enabled && !program.Engine.IsRunning));
                double paused = program.Engine.GetCurrentSimTimeInDays();
                // The pause falls after at least 20 seconds (20/86400 of a day) and before the
                // day's end.
                Assert.InRange(paused, 20.0 / 86400, 0.999);
                Assert.Equal("Cold start", sim.LastSimulation.StartType);

                // continued to two days in hours
                stoptime.Text = "2";
                // Index 2 is hours: the assertion below reads DataComm as 3600000, one hour in
                // milliseconds.
                dcunit.SelectedIndex = 2;
                // Pressing pause again while paused continues the run, now with the new stop time
                // and interval.
                Click(sim, "bt_pause_Click");
                Assert.True(JobsProgram.Pump(() => !program.Engine.IsRunning && coldstart.Enabled && Field<Control>(sim, "bt_hotstart").Enabled));
                Assert.Equal(2.0, program.Engine.GetCurrentSimTimeInDays());
                // The core holds times in milliseconds: two days are 2 × 86400000.
                Assert.Equal(2.0 * 86400000, program.Engine.GetCurrentValue("Sumo__StopTime"));
                Assert.Equal(3600000.0, program.Engine.GetCurrentValue("Sumo__DataComm"));
                Assert.Equal("Continue", sim.LastSimulation.StartType);
                Assert.Equal("2", program.Project.CurrentScenario.ResultsData.StopTime);
                // the chart has the cold start's volume from the plant, up to the new stop time
                Assert.Equal(2.0, line.Points.end.value.X);
                Assert.Equal(1234.0, line.Points.end.value.Y);
                Assert.Equal(program.Engine.GetCurrentValue("Sumo__Plant__Pipe2__Q"), flow.Points.end.value.Y);

                // a hot start runs from the initial conditions again, to the stop time now set
                stoptime.Text = "0.5";
                Click(sim, "bt_hotstart_Click");
                Assert.True(JobsProgram.Pump(() => !program.Engine.IsRunning && coldstart.Enabled));
                Assert.Equal(0.5, program.Engine.GetCurrentSimTimeInDays());
                Assert.Equal("Hot start", sim.LastSimulation.StartType);
                Assert.Equal(0.5, line.Points.end.value.X);
            }
        }
    

        [Fact]
        public void SteadyStateStartChainsAHotStartAlgebraicStartRunsAloneAndTheSystemStateComesBack()
        {
            using (JobsProgram program = new JobsProgram())
            using (Form window = new Form())
            {
                Simulate sim = Panel(program, window);
                program.DrawPlant();
                Assert.True(program.Build());
                Control coldstart = Field<Control>(sim, "bt_coldstart");
                Assert.True(JobsProgram.Pump(() => coldstart.Enabled));
                List<string> modes = new List<string>();
                program.Engine.CoreMessageArrived += (s, e) => { if (e.Code == "530020") modes.Add(e.Message); };
                Field<TextBox>(sim, "Txt_StopTime").Text = "3";
                Field<ComboBox>(sim, "cb_stunit").SelectedIndex = 2;

                // the steady run (stop time 0) is followed by a dynamic run to the stop time, 3 h
                Click(sim, "bt_steadystatestart_Click");
                // Waits for both mode messages and for the run to end.
                Assert.True(JobsProgram.Pump(() => modes.Count == 2 && !program.Engine.IsRunning && coldstart.Enabled));
                // Settles before sending the core commands below, which wait for the core's
                // thread.
                Settle();
                Assert.Equal(new[] { "mode: steady", "mode: dynamic" }, modes);
                // Worked case: stop time 3 in hours (index 2) is 3/24 = 0.125 days.
                Assert.Equal(0.125, program.Engine.GetCurrentSimTimeInDays());
                Assert.Equal("Hot start", sim.LastSimulation.StartType);

                // the system state of that run, saved and loaded back over a changed core
                program.Engine.Core.CSumo_Command_Send("set Sumo__Plant__Tank1__V 1234");
                Assert.True(JobsProgram.Pump(() => program.Engine.GetCurrentValue("Sumo__Plant__Tank1__V") == 1234));
                string state = program.Project.GetSystemStatesPath();
                program.Engine.SaveSystemState(state);
                Assert.True(File.Exists(state));
                program.Engine.Core.CSumo_Command_Send("set Sumo__Plant__Tank1__V 5");
                Assert.True(JobsProgram.Pump(() => program.Engine.GetCurrentValue("Sumo__Plant__Tank1__V") == 5));
                modes.Clear();
                Click(sim, "bt_startalgebraic_Click");
                Assert.True(JobsProgram.Pump(() => modes.Count == 1 && !program.Engine.IsRunning && coldstart.Enabled));
                Settle();
                Assert.Equal("mode: algebraic", modes.Single());
                // The algebraic start runs alone, with one mode message, and does not advance
                // time.
                Assert.Equal(0.0, program.Engine.GetCurrentSimTimeInDays());

                // HasRun is cleared so the wait below sees the panel react to the loaded state.
                sim.HasRun = false;
                program.Engine.LoadSystemState(state);
                Assert.True(JobsProgram.Pump(() => sim.HasRun));
                Assert.Equal(1234.0, program.Engine.GetCurrentValue("Sumo__Plant__Tank1__V"));
                // The loaded state brings back both the saved volume and the saved time of 0.125
                // days, and the hot start becomes available.
                Assert.Equal(0.125, program.Engine.GetCurrentSimTimeInDays());
                Assert.True(Field<Control>(sim, "bt_hotstart").Enabled);
            }
        }
    }
}
