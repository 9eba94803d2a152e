/*
 * Output tab that hosts a SankeyContainer chart. It wires the tab's scrollbars to the chart and
 * passes engine updates, listener registration and refreshes on to it. It saves itself as a
 * <sankeytab> element with name and id attributes around the chart's own XML, and FromXML reads
 * that shape back. Clone writes this tab to XML, reads it into a new tab, keeps the identifier and
 * then calls the chart's system-state-loaded handler so the copy shows data. Dropping exactly one
 * variable sets the chart's symbol, unit and decimals.
 */
namespace Sumo.GUI.Charts.SankeyCharts {
    using Sumo.Engine;
    using Sumo.Logic.Projects.V1;
    using Sumo.Support.Conversion;
    using Sumo.Support.DataManipulation;
    using Sumo.Support.EventArguments;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Xml;

    internal class SankeyTab : OutputTab
    {
        private IContainer components;

        public SankeyContainer Chart { get; set; }

        /// <summary>
        /// The chart fills the tab; zooming to the plant view waits for the Load event.
        /// </summary>
        public SankeyTab(BasicProject project) : base(project)
        {
            this.InitializeComponent();
            this.Chart = new SankeyContainer(project) {
                Dock = DockStyle.Fill,
                Visible = true
            };
            this.Chart.SetScrollBars(this.hbar, this.vbar);
            base.Controls.Add(this.Chart);
            this.Text = "Sankey";
            this.ShowScrollbars = true;
            base.Load += new EventHandler(this.SankeyTab_Load);
        }

        /// <summary>
        /// Left empty, so nothing happens for this tab.
        /// </summary>
        public override void CheckArrays(ProtoEngine engine)
        {
        }

        public override object Clone()
        {
            IStringBuilder sbuilder = new Sumo.Support.DataManipulation.StringBuilderWrap();
            SankeyTab tab = new SankeyTab(this._project);
            int identifier = base.Identifier;
            this.ObjectXML(sbuilder, "");
            XmlDocument document = new XmlDocument();
            document.LoadXml(sbuilder.ToString());
            // ObjectXML writes <sankeytab> as the only root element, so ChildNodes[0] is that
            // element.
            tab.FromXML(document.ChildNodes[0]);
            tab.Identifier = identifier;
            // The copy gets a system-state-loaded call so it fills with current data rather than
            // waiting for the next engine event.
            tab.Chart.Engine_SystemStateLoaded(this, new StringEventArgs("sankeytab clone"));
            return tab;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Accepts a drag only when it carries exactly one variable.
        /// </summary>
        public override bool EnableDrop(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(VariableItemsArgs)))
            {
                VariableItemsArgs data = (VariableItemsArgs) e.Data.GetData(typeof(VariableItemsArgs));
                if (data == null)
                {
                    return false;
                }
                return (data.Variables.Count == 1);
            }
            return false;
        }

        public override void ExecuteDrop(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(VariableItemsArgs)))
            {
                VariableItemsArgs data = (VariableItemsArgs) e.Data.GetData(typeof(VariableItemsArgs));
                if (data.Variables.Count == 1)
                {
                    // The symbol, unit and decimals all come from the same dropped variable, and
                    // then the chart is asked to refresh.
                    this.Chart.SankeySymbol = data.Variables[0].SumoSymbol;
                    this.Chart.MUnit = data.Variables[0].ReferredVariable.Unit;
                    this.Chart.Formatter.Decimals = data.Variables[0].PreferredDecimals;
                    this.Chart.PleaseRefresh(true);
                }
            }
        }

        /// <summary>
        /// Requires a name attribute. The chart is restored only when the element has exactly one
        /// child node, which is the single child ObjectXML writes.
        /// </summary>
        public override void FromXML(XmlNode node)
        {
            base.Text = node.Attributes["name"].Value;
            base.Identifier = ProjectXmlHelper.ReadParamInt(node, "id", base.Identifier);
            if (node.ChildNodes.Count == 1)
            {
                XmlNode node2 = node.ChildNodes[0];
                this.Chart.FromXML(node2, base._project.PlantSetup.Plant);
            }
        }

        private void InitializeComponent()
        {
            this.components = new Container();
        }

        private void SankeyTab_Load(object sender, EventArgs e)
        {
            this.Chart.ZoomToPlantView();
        }

        /// <summary>
        /// tab is an indentation prefix; the chart's XML is written with the same prefix between
        /// the open and close tags.
        /// </summary>
        public override void ObjectXML(IStringBuilder sbuilder, string tab)
        {
            sbuilder.Append(tab + "<sankeytab");
            ProjectXmlHelper.AddXmlParam(sbuilder, "name", this.Text);
            ProjectXmlHelper.AddXmlParam(sbuilder, "id", base.Identifier.ToString());
            sbuilder.Append(">\n");
            this.Chart.ObjectXML(sbuilder, tab);
            sbuilder.Append(tab + "</sankeytab>\n");
        }

        public override void RegisterListeners()
        {
            this.Chart.RegisterListeners();
        }

        /// <summary>
        /// Refresh has to run on the control's UI thread, so a call from another thread is
        /// marshalled through Invoke.
        /// </summary>
        public override void Reset()
        {
            if (base.InvokeRequired)
            {
                base.Invoke(new MethodInvoker(delegate {
                    base.Refresh();
                }));
            }
            else
            {
                base.Refresh();
            }
        }

        public override void StartUpdate()
        {
        }

        /// <summary>
        /// Repaints only when the chart's Redraw flag is set and it is visible.
        /// </summary>
        public override void StopUpdate()
        {
            if (this.Chart.Redraw && this.Chart.Visible)
            {
                this.Chart.PleaseRefresh(false);
            }
        }

        public override void UnregisterListeners()
        {
            this.Chart.UnregisterListeners();
        }

        public override void UpdateFromEngine(ProtoEngine engine)
        {
            this.Chart.UpdateFromEngine(engine);
        }
    }
}
