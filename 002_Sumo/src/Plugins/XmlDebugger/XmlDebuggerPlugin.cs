namespace Sumo.Plugins.XmlDebugger
{
    using System;
    using System.Windows.Forms;

    using Sumo.GUI.Main;
    using Sumo.Logic.Projects.V1;
    using Sumo.Plugins.Interfaces;
    using Sumo.Support.Initialization;

    using SumoXMLDebugger;

    /// <summary>
    /// Starts the XML debugger: adds Debug > "XML Debugger", which shows the one debugger form,
    /// set to the current project.
    /// </summary>
    internal class XmlDebuggerPlugin : ISumoPlugin
    {
        /// <summary>
        /// Closing the form only hides it, so the one instance is shown again on every click.
        /// </summary>
        private XmlDebuggerForm _form;

        private ToolStripMenuItem mi_main = new ToolStripMenuItem("XML Debugger");

        public XmlDebuggerForm Form
        {
            get
            {
                if (_form == null)
                {
                    _form = new XmlDebuggerForm();
                }
                return _form;
            }
        }

        public void SetDefaultINI(INIManager inimanager)
        {
        }

        public void GUILoaded(MainForm mainform)
        {
            mainform.mi_debug.DropDownItems.Add(mi_main);
            mi_main.Click += this.mi_main_Click;
        }

        public void Init(BasicProject project)
        {
            this.Form.Init(project);
        }

        private void mi_main_Click(object sender, EventArgs e)
        {
            this.Form.Show();
        }

        public void Save(string directory)
        {
        }

        public void Load(string directory)
        {
        }
    }
}
