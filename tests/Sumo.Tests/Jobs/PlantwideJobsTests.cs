using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using ProcessCodeReader;
using Sumo.GUI.Basic.Drawingboards;
using Sumo.GUI.Basic.EquationDefinitions;
using Sumo.GUI.Basic.EquationDefinitions.Commands;
using Sumo.GUI.Basic.EquationDefinitions.Generalized;
using Sumo.GUI.Basic.Panels;
using Sumo.GUI.Panels.PlantWide;
using Sumo.GUI.Panels.PlantWide.Commands;
using Sumo.Logic.Plants;
using Sumo.SumoExport;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using Sumo.Tests.Translator;
using Xunit;

namespace Sumo.Tests.Jobs
{
    /// <summary>
    /// Job 4, plantwide code: the plantwide panel of the environment, with the drawing board
    /// joined to it as MainForm.tc_TabPageSelected joins it, on the default project with a drawn
    /// plant. Tabs, elements and marks are changed with the commands the panel and the equation
    /// make, run through their own Execute, Undo and Redo (the undo manager asks the licence);
    /// what the model builder hands the translator comes from the tabs left.
    /// </summary>
    public class PlantwideJobsTests
    {
        /// <summary>
        /// Runs the commands an equation makes for one drop (GeneralEquation_DragDrop).
        /// </summary>
        private static List<ICommand> Drop(IEqElement area, params object[] dropped)
        {
            var commands = new List<ICommand>();
            foreach (object o in dropped)
            {
                DropDrawingboardObjectArgs args = o is ProcUnit ? new DropDrawingboardObjectArgs((ProcUnit)o) : new DropDrawingboardObjectArgs((Connector)o);
                Assert.True(area.WillAcceptDrop(args));
                area.ObjectDropped(args, commands);
            }
            foreach (ICommand c in commands)
                c.Execute();
            return commands;
        }

        /// <summary>
        /// The code the model builder collects from the plantwide tabs for the translator.
        /// </summary>
        private static List<SumoCode> Code(PlantWideCode panel, List<SumoCode> param = null)
        {
            var code = new List<SumoCode>();
            foreach (EquationTab page in panel.GetPages())
                page.CreatePlantWideCode(param ?? new List<SumoCode>(), code);
            return code;
        }

        [Fact]
        public void EquationTabsAreAddedRenamedDeletedAndTheirElementsAndMarksReachTheBuild()
        {
            using (var p = new JobsProgram())
            using (var window = new Form { ClientSize = new Size(1000, 700) })
            {
                p.DrawPlant();
                WorkingTable table = p.Table;
                ProcUnit tank = table.GetUnitByVisibleName("Tank1");
                // as MainForm.SplashInit gives the environment its DPI handler
                p.Environment.DPIHandler = SumoSettings.GUISettings.DPIHandler;
                PlantWideCode panel = p.Environment.PlantWide;
                panel.Dock = DockStyle.Fill;
                window.Controls.Add(panel);
                var board = new BasicDrawingBoard();
                p.Environment.DrawingBoard = board;
                board.Init(table);
                panel.ConnectBDBToPanel(board);
                window.Show();
                var tc = (DyPanelTC)typeof(PlantWideCode).GetField("tc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);

                // a tab of each scheme, made as the scheme buttons make them (CreateTabFromScheme)
                GeneralEquationTab Add(string scheme)
                {
                    IEqScheme s = SchemeStore.GetScheme(scheme);
                    GeneralEquationTab tab = s.CreateEq(p.Project, s.Name + "1");
                    tab.Chart.Scheme = scheme;
                    var before = panel.GetPages();
                    JobsProgram.Run(new CommandAddEquationTab(p.Project, tab, tc),
                        () => Assert.Equal(before.Concat(new[] { tab }), panel.GetPages()),
                        () => Assert.Equal(before, panel.GetPages()));
                    Assert.Same(tab, tc.SelectedTab);
                    return tab;
                }
                GeneralEquationTab sum = Add("SUM");
                GeneralEquationTab ratio = Add("RATIO");
                GeneralEquationTab srt = Add("SRT");
                GeneralEquationTab flow = Add("FLOWDEPENDENCE");
                Assert.Equal(new[] { "SUM1", "RATIO1", "SRT1", "FlowDependence1" }, panel.GetPages().Select(t => t.Title));

                // the tank's volume summed: its variable chosen, the tank dropped from the board
                sum.VariableChoices[0].Action("V");
                var sumRoot = (EqSum)sum.Chart.RootElement;
                Assert.Empty(Code(panel));
                ICommand added = Drop(sumRoot, tank).Single();
                Assert.Equal("(Tank1..V)", Code(panel).Single().GetProperty("Expression"));
                added.Undo();
                Assert.Empty(Code(panel));
                added.Redo();

                // the tank's biomass over its volume
                ratio.VariableChoices[0].Action("XB");
                ratio.VariableChoices[1].Action("V");
                var division = (EqDivision)ratio.Chart.RootElement;
                Drop(division.Upper, tank);
                Drop(division.Lower, tank);
                Assert.Equal(new[] { "SUM1=(Tank1..V)", "RATIO1=((Tank1..XB)/(Tank1..V))" },
                    Code(panel).Select(c => c.GetProperty("Symbol") + "=" + c.GetProperty("Expression")));

                // the retention time of the tank's solids; its outlet dropped on the outflow: the tank has the outlet's
                // target flow Qout_target, so the port can be controlled, and the drop marks it (no port is controlled
                // yet); unmarked, marked, cleared
                Drop(((EqDivision)srt.Chart.RootElement).Upper, tank);
                var srtLower = (EqSum)((EqDivision)srt.Chart.RootElement).Lower;
                Drop(srtLower, tank.GetConnector("out"));
                var outlet = (EqUnitOrPort)srtLower.Elements.Single();
                Assert.Equal("out", outlet.Connector);
                IEqMark controlled = srt.Chart.Marks.Keys.Single();
                Assert.True(outlet.MarkableWithSomething);
                Assert.Same(outlet, srt.Chart.Marks[controlled].Single().AttachedTo);
                Assert.Equal(Markable_e.Marked, controlled.Markable(outlet));
                JobsProgram.Run(new RemoveMarkCommand(p.Project, outlet, controlled, srt.Chart),
                    () => Assert.Equal(Markable_e.Enabled, controlled.Markable(outlet)),
                    () => Assert.Same(outlet, srt.Chart.Marks[controlled].Single().AttachedTo));
                new AddMarkCommand(p.Project, outlet, controlled, srt.Chart).Execute();
                JobsProgram.Run(new ClearMarksCommand(p.Project, controlled, srt.Chart),
                    () => Assert.Empty(srt.Chart.Marks[controlled]),
                    () => Assert.Same(outlet, outlet.Marks.Single().AttachedTo));

                // renamed (tb_renametab_KeyPress): the title changes, the code keeps its symbol
                JobsProgram.Run(new RenamePlantwideTabCommand(p.Project, panel, sum, "Volume"),
                    () => Assert.Equal("Volume", sum.Text),
                    () => Assert.Equal("SUM1", sum.Text));
                Assert.Equal("SUM1", Code(panel).First().GetProperty("Symbol"));

                // deleted (mi_delete_Click): the ratio leaves the code the build gets
                JobsProgram.Run(new DeletePlantwideTabCommand(p.Project, panel, ratio),
                    () => Assert.Equal(new EquationTab[] { sum, srt, flow }, panel.GetPages()),
                    () => Assert.Equal(new EquationTab[] { sum, ratio, srt, flow }, panel.GetPages()));
                Assert.Equal(new[] { "SUM1", "SRT1" }, Code(panel).Select(c => c.GetProperty("Symbol")));

                // the outlet marked from the port's menu (GeneralEquation.mi_mark_Click)
                typeof(GeneralEquation).GetField("_menuElement", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(srt.Chart, outlet);
                typeof(GeneralEquation).GetMethod("mi_mark_Click", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(srt.Chart, new object[] { new ToolStripMenuItem { Tag = controlled }, EventArgs.Empty });
                Assert.Equal(Markable_e.Marked, controlled.Markable(outlet));

                // the build translates what the tabs left (BackgroundModelBuilder.doBuild), the control of the outlet too
                Assert.True(p.Build());
                XDocument model = XDocument.Load(p.Project.ModelXmlPath);
                string code = ProcessCodeTree.Code(model, "DataComm", "1");
                Assert.Contains("Sumo__Plant__SUM1 = (Sumo__Plant__Tank1__V);", code);
                Assert.Contains("if(Sumo__Plant__SRT1_control){\n    Sumo__Plant__Tank1__Qout_target = (((Sumo__Plant__Tank1__M_XTSS)/(Sumo__Plant__SRT1_target", code);
                Assert.Null(ProcessCodeTree.VariableType(model, "Sumo__Plant__RATIO1"));
            }
        }
    }
}
