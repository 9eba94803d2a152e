using System;
using System.Collections.Generic;
using System.IO;

using Ionic.Zip;
using Sumo.Support.DataManipulation;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;
using Sumo.Support.Conversion;

namespace Sumo.Logic.Plants {
    /// <summary>
    /// A tool for users, executed when double clicking a PU or from the toolbar.
    /// </summary>
    internal class PUTool {
        /// <summary>
        /// Gets or sets the symbol.
        /// </summary>
        /// <value>The symbol.</value>
        public string Symbol { get; set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName { get; set; }
        /// <summary>
        /// Gets or sets the full path.
        /// </summary>
        /// <value>The full path.</value>
        public string FullPath { get; set; }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="paths">The paths.</param>
        /// <returns></returns>
        public bool Init(List<string> paths) {
            // Paths are searched in list order and the first "Tools" folder holding the file wins;
            // FullPath stays empty when none does.
            foreach (string path in paths) {
                string fulltarget = Path.Combine(path, "Tools", this.FileName);
                if (SumoFileHandler.Exists(fulltarget)) {
                    this.FullPath = fulltarget;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the PU specific tool.
        /// </summary>
        /// <param name="pu">The pu.</param>
        /// <returns></returns>
        public string GetPUSpecificTool(ProcUnit pu) {
            // Per unit copies are named from identifier, component name and tool symbol, e.g.
            // "Unit7_Pump_calc" plus the tool file's extension, so every unit of a project gets
            // its own file.
            string name = String.Format("Unit{0}_{1}_{2}", pu.Identifier, pu.Shared.CompName, this.Symbol);
            string fulltarget = Path.Combine(pu.Parent.Project.ProjectDataPath, name) + Path.GetExtension(FileName);
            // An existing copy is kept so edits the user made to it survive; only a missing copy
            // is created from the template.
            if (SumoFileHandler.Exists(fulltarget)) {
                return fulltarget;
            }
            SumoFileHandler.Copy(this.FullPath, fulltarget, true);
            return fulltarget;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PUTool" /> class.
        /// </summary>
        /// <param name="symbol">The symbol.</param>
        /// <param name="name">The name.</param>
        /// <param name="filename">The filename.</param>
        public PUTool(string symbol, string name, string filename) {
            this.Symbol = symbol;
            this.Name = name;
            this.FileName = filename;
            this.FullPath = "";
        }
    }

    /// <summary>
    /// Shared data that crosses the cloning of the prototype.
    /// </summary>
    class SharedPUData {
        /// <summary>
        /// Gets or sets the multi PU.
        /// </summary>
        /// <value>The multi PU.</value>
        public MultiProcessUnit MultiPU { get; set; }
        /// <summary>
        /// Gets the PU tools.
        /// </summary>
        /// <value>The PU tools.</value>
        public List<PUTool> Tools { get; private set; }

        /// <summary>
        /// Gets the image entries.
        /// </summary>
        /// <value>The image entries.</value>
        public List<PUImageEntry> Images { get; private set; }

        /// <summary>
        /// Points to another unit, which doesn't contain a relevant file
        /// </summary>
        /// <value>The proxy for file.</value>
        public string ProxyForFile { get; set; }

        /// <summary>
        /// Gets or sets the name of the Excel file that contains the controller code.
        /// </summary>
        /// <value>The name of the Excel file.</value>
        public string ExcelFile { get; set; }

        /// <summary>
        /// Gets or sets check if the code was modified since last save
        /// </summary>
        /// <value>The m D5 check.</value>
        public string MD5Check { get; set; }

        /// <summary>
        /// Gets the valid models.
        /// </summary>
        /// <value>The valid models.</value>
        public List<string> ValidModels { get; private set; }
        /// <summary>
        /// Gets the invalid models.
        /// </summary>
        /// <value>The invalid models.</value>
        public List<string> InvalidModels { get; private set; }
        /// <summary>
        /// Gets or sets the name of the comp.
        /// </summary>
        /// <value>The name of the comp.</value>
        public string CompName { get; set; }
        /// <summary>
        /// Gets or sets the category.
        /// </summary>
        /// <value>The category.</value>
        public string Category { get; set; }
        /// <summary>
        /// The radius of connectors for this unit.
        /// </summary>
        public float ConnectorRadius { get; set; }

        /// <summary>
        /// Gets or sets the language prefix for looking up strings of this unit.
        /// </summary>
        public string LanguagePrefix { get; set; }

        /// <summary>
        /// Attributes every unit of this component has.
        /// </summary>
        public ProcUnitAttributes CompAttributes { get; private set; }

        /// <summary>
        /// Attributes every process unit has, below those of the component.
        /// </summary>
        public ProcUnitAttributes BaseAttributes { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SharedPUData" /> class.
        /// </summary>
        public SharedPUData() {
            Tools = new List<PUTool>();
            Images = new List<PUImageEntry>();
            ValidModels = new List<string>();
            InvalidModels = new List<string>();
            CompAttributes = new ProcUnitAttributes();
            BaseAttributes = new ProcUnitAttributes();
        }
    }
}
