namespace Sumo.Plugins.PUConverter
{
    using System;
    using System.IO;
    using System.Windows.Forms;

    using Sumo.GUI.Main;
    using Sumo.Logic.Models;
    using Sumo.Logic.Plants;
    using Sumo.Logic.Projects.V1;
    using Sumo.Plugins.Interfaces;
    using Sumo.Support.Initialization;

    /// <summary>
    /// Provider for a plugin that converts conventional installationnames
    /// into Pumping Units names. Requires a TSV-file to be specified in the 
    /// INI-file:
    /// PCConverter_Basefile = (PC)|(PU)[TAB](Pumping Unit name)
    /// </summary>
    internal class PUConverterMain : ISumoPlugin
    {
        /// <summary>
        /// The TSV requirement.
        /// </summary>
        /// <param name="inimanager"></param>
        public void SetDefaultINI(INIManager inimanager)
        {
            inimanager.AddCommentedValue(
                    "PCConverter_Basefile", "processcode_changes.tsv", "The TSV file containing the Process Code name changes");
        }

        /// <summary>
        /// Adds the debug menu.
        /// </summary>
        /// <param name="mainform"></param>
        public void GUILoaded(MainForm mainform)
        {
            // The menu entry is added before the startup load, so it is present even when the
            // configured file fails to load.
            mainform.mi_debug.DropDownItems.Add(mi_main);

            // running when the button is clicked
            mi_main.Click += this.mi_main_Click;

            // running this at startup as well
            this.LoadTSV(INIManager.Instance["PCConverter_Basefile"]);
        }

        /// <summary>
        /// Method to change the name of the UnitPalette and Model by TSV-file.
        /// </summary>
        /// <param name="filename"></param>
        private void LoadTSV(string filename)
        {
            // This is declared outside the try so the finally block can close it. It stays null
            // when the constructor throws, which is why the close is guarded.
            StreamReader content = null;
            try
            {
                content = new StreamReader(filename);
                string line;
                while ((line = content.ReadLine()) != null)
                {
                    // Rejecting blank lines
                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        // Trim removes only the outer whitespace, so tabs inside the line still
                        // separate the columns.
                        line = line.Trim();
                        // A line without a tab gives a one-element array, and lineContent[1] then
                        // throws. The catch below ends the whole load there, so lines already
                        // applied stay registered and the rest of the file is skipped.
                        string[] lineContent = line.Split('\t');

                        // Adding and copying PC installation to UnitPalette
                        if (UnitPalette.Instance().Units.ContainsKey(lineContent[1]))
                        {
                            // Each pair maps column 0, the new name, onto column 1, an existing
                            // entry. The indexer overwrites a name that is already present, so a
                            // later line for the same name wins.
                            UnitPalette.Instance().Units[lineContent[0]] = UnitPalette.Instance().Units[lineContent[1]];
                        }

                        // Adding and copying PC installation to Model
                        Model m = ModelPalette.Instance().GetModel(lineContent[1]);
                        if (m != null)
                        {
                            ModelPalette.Instance().AddModel(lineContent[0], m);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, including a missing or unreadable file, is swallowed without
                // telling the user. The finally block still closes the reader.
                return;
            }
            finally
            {
                // Close StreamReader when done
                if (content != null)
                {
                    content.Close();
                }
            }
        }

        /// <summary>
        /// Debug menu.
        /// </summary>
        private ToolStripMenuItem mi_main = new ToolStripMenuItem("Initialize PUConverter");

        /// <summary>
        /// Method running when debug menu is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mi_main_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "*.tsv|*tsv";
            // When the dialog is cancelled, nothing is loaded and the existing aliases are kept.
            if (ofd.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // Run method for uploading the TSV-file
            this.LoadTSV(ofd.FileName);
        }

        public void Save(string directory)
        {
        }

        public void Load(string directory)
        {
        }

        public void Init(BasicProject project)
        {
        }
    }
}
