/*
 * Concrete equation tab that hosts one GeneralEquation control filling the whole tab and forwards
 * every abstract member to it. Title keeps the tab caption and the chart's title equal. FromXML
 * loads the chart first and then pushes the loaded title back through Title, so the caption
 * matches what was read.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects.V1;
using Sumo.Support.DataManipulation;

namespace Sumo.GUI.Basic.EquationDefinitions
{
    internal class GeneralEquationTab
        : EquationTab
    {
        public GeneralEquation Chart { get; private set; }

        public override string Title
        {
            get
            {
                return Text;
            }
            set
            {
                // Setting Text on a control must happen on its UI thread, so calls from other
                // threads are marshalled with Invoke. Both assignments happen in the same step.
                if (InvokeRequired)
                    Invoke(new MethodInvoker(() => Text = Chart.Title = value));
                else
                    Text = Chart.Title = value;
            }
        }

        public List<VariableChoices> VariableChoices { get {return Chart.VariableChoices;} }

        public override List<Parameter> DynamicParameters { get { return Chart.DynamicParameters; } }

        public GeneralEquationTab(BasicProject project, string title)
            : base(project)
        {
            // The constructor title seeds the tab text, the chart title and the SumoName alike.
            // Afterwards SumoName only changes through its own setter, so it can drift away from
            // Title.
            Text = title;
            Chart = new GeneralEquation(project);
            Chart.Title = title;
            Chart.SumoName = title;

            Controls.Add(Chart);
            Chart.Dock = DockStyle.Fill;
        }

        public override string SumoName
        {
            get
            {
                return Chart.SumoName;
            }
            set
            {
                Chart.SumoName = value;
            }
        }

        public override void AddToTree(DisplayParameterTree dpt)
        {
            Chart.AddToTree(dpt);
        }

        public override void Init()
        {
            Chart.Init();
        }

        public override void FromXML(XmlNode node)
        {
            Chart.FromXml(node, _project.PlantSetup.Plant);
            // Going through the Title setter, instead of only the chart, refreshes the tab caption
            // as well.
            Title = Chart.Title;
        }

        public override void ObjectXML(IStringBuilder sbuilder, string tab)
        {
            Chart.ObjectXML(sbuilder, tab);
        }

        public override void CreatePlantWideCode(List<ProcessCodeReader.SumoCode> param, List<ProcessCodeReader.SumoCode> code)
        {
            Chart.CreatePlantWideCode(param, code);
        }

        public override void OnSuccessfulModelLoad(Sumo.Engine.ProtoEngine engine)
        {
            Chart.OnSuccessfulModelLoad(engine);
        }
    }
}
