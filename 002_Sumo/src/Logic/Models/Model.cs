using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.Interfaces;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.Initialization;
using ProcessCodeReader;

namespace Sumo.Logic.Models
{
    /// <summary>
    /// This class defines a model for a given type of unit operation. It contains:
    /// - Process code that will be executed to solve centically the unit operation (or part of it)
    /// - Any number of parameter and state variables associated to the unit operation
    /// Proxy model: it is a model whose file might not have been read yet, but we can read associated information.
    /// </summary>
    internal class Model : IComparable
    {
        /// <summary>
        /// It is loaded
        /// </summary>
        public bool Loaded = false;

        /// <summary>
        /// Name of the model
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Category field
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// Model's parameters
        /// </summary>
        public ParameterCollection Parameters { get; set; }

        /// <summary>
        /// The three-level group of state variables (handling: Kinetic-Saturated-Inert) assigned to this model in case this 
        /// model is the main model for the unit operation.
        /// </summary>
        public StateVariableTable StateVariables { get; private set; }

        /// <summary>
        /// A list of tables of calculated variables, each table corresponding to a phase (G/S/L)
        /// We might make this a map, so we can select particular dependent variables.
        /// </summary>
        public List<IParameterTable> CalculatedVariables { get; private set; }

        /// <summary>
        /// If there is no actual file known, we recur to a file only for its information.
        /// Opportunistic loading.
        /// </summary>
        public string ProxyForFile { get; set; }

        /// <summary>
        /// Excel file that originated this model
        /// </summary>
        public string ExcelFile { get; set; }

        /// <summary>
        /// The original model, a clone of which is this model.
        /// </summary>
        public Model Original { get; set; }

        /// <summary>
        /// The models clone of this model
        /// </summary>
        public List<Model> Clones { get; private set; }

        /// <summary>
        /// This flag is true if every parameter in the model is set to the default value,
        /// meaning it is irrelevant to save the models resulting from a pure instantiation
        /// of the model.
        /// </summary>
        public bool SavedFlag { get; set; }

        /// <summary>
        /// Set to true by LoadModel when the file has at least one Translation table.
        /// </summary>
        public bool HasTranslation { get; set; }

        /// <summary>
        /// This is an MD5 of the file that instantiated this model.
        /// </summary>
        public string MD5Check { get; set; }

        /// <summary>
        /// Set by LoadModel and true only when the file has a non-empty "pH" code sheet.
        /// ModelOptionConditionPh reads it from the global model.
        /// </summary>
        public bool pHModel;

        /// <summary>
        /// Constructor
        /// </summary>
        public Model()
        {
            Parameters = null;
            CalculatedVariables = new List<IParameterTable>();
            Original = null;
            SavedFlag = false;
            Clones = new List<Model>();
            MD5Check = "";
            HasTranslation = false;
        }

        /// <summary>
        /// Loads the model on first use. Unlike ModelPalette.EnsureLoad, this does not update the
        /// unit expander's model parameters.
        /// </summary>
        public bool EnsureLoaded()
        {
           if (Loaded) return true;
           else
               return LoadModel(ProxyForFile, Category);
            
        }

        /// <summary>
        /// Load a model from Excel file
        /// </summary>
        /// <param name="path">The path to the model Excel file</param>
        /// <returns>True if model loading went well, false otherwise</returns>
        public bool LoadModel(string path,string category)
        {
            // An empty path gives the "none" model. It has a state variable table but Parameters
            // is left as it is, which is null unless set elsewhere.
            if (String.IsNullOrEmpty(path))
            {
                // Empty model.
                this.Name = "none";
                this.StateVariables = new StateVariableTable();
                return true;
            }
            // The name is the file name without ".xlsm", for example "C:\\m\\Asm1.xlsm" gives
            // "Asm1". Both kinds of slash count as separators.
            string[] paths = path.Replace("\\","/").Split('/');
            this.Name = paths[paths.Length - 1].Replace(".xlsm", "");
            this.Category = category; 
            // The hash is saved in the project through ObjectXML as md5check.
            MD5Check = DConv.MD5ofFile(path);
            this.Parameters=new ParameterCollection("Model Parameters","@FILE_" + path);
            SourceCode pc_description = GlobalSumo.Settings.ProcessCode.GetSourceCode(path);

            this.StateVariables = (StateVariableTable)StateVariableTable.LoadSheet(pc_description.GetCode("Components"));
            // LoadSheet returns null when the sheet is empty or has duplicate symbols. An empty
            // table keeps StateVariables non-null for ObjectXML and FromXML.
            if (this.StateVariables == null)
            {
                this.StateVariables = new StateVariableTable();
            }

            if(pc_description.GetCode("pH").Count>0)
            {
                pHModel=true;
            }
            else
            {
                pHModel=false;
            }
            // The file's translations are registered under the same "@FILE_" key that the
            // parameter collection uses.
            LanguageSupport.Instance().AddFileBasedLanguage("@FILE_" + path, pc_description.GetCode("Translation"));

            
            foreach (SumoTableOf<SumoCode> o in pc_description.GetTablesOf("Translation"))
            {
                // Every translation table gets the property $name set to "Translation".
                o.Header.SetProperty("$name", "Translation");
                HasTranslation = true;
            }
                        
            // Loaded is only set once the whole load has succeeded, so a load that throws is
            // retried on the next EnsureLoaded.
            Loaded = true;
            return true;
        }


        /// <summary>
        /// Output the xml of this process unit as state in a project file
        /// </summary>
        /// <param name="sb">instance of String builder where the XML will be appended to</param>
        /// <param name="tab">indentation level</param>
        public void ObjectXML(IStringBuilder sbuilder, string tab)
        {
            // Loads the model first if it is only a proxy, so that StateVariables and Parameters
            // exist before they are written.
            ModelPalette.Instance().EnsureLoad(this);

            sbuilder.Append(tab);
            ProjectXmlHelper.StartXmlTag(sbuilder, "model");
            ProjectXmlHelper.AddXmlParam(sbuilder, "name", Name);
            ProjectXmlHelper.AddXmlParam(sbuilder, "md5check", MD5Check);
            sbuilder.Append(">\n");
            foreach (StateVariable sv in StateVariables.Rows)
            {
                sbuilder.Append(tab + "  ");
                ProjectXmlHelper.StartXmlTag(sbuilder, "statevariable");
                ProjectXmlHelper.AddXmlParam(sbuilder, "symbol", sv.Symbol);
                ProjectXmlHelper.AddXmlParam(sbuilder, "handling", sv.ChosenHandling);
                sbuilder.Append("/>\n");
            }
            Parameters.ObjectXml(sbuilder,tab+"  ");
            sbuilder.Append(tab);
            ProjectXmlHelper.CloseXmlTag(sbuilder, "model");
            // Records that this model has been written out.
            SavedFlag = true;
        }

        /// <summary>
        /// Parse all the params on this node and add them to the unit
        /// </summary>
        /// <param name="node"> the node to parse </param>
        public void FromXML(System.Xml.XmlNode node, BasicProjectErrorManager errors)
        {
            foreach (System.Xml.XmlNode n in node.ChildNodes)
            {
                if (n.Name == "statevariable")
                {
                    // Throws if the saved symbol is not in the current table. Symbols are matched
                    // case-sensitively.
                    this.StateVariables.Table[n.Attributes["symbol"].Value].ChosenHandling =
                        n.Attributes["handling"].Value;
                }
                else
                {
                    // Every child node that is not a state variable is passed on as parameter
                    // data.
                    Parameters.UpdateParametersFromXMLNode(n, errors, Name,true);
                }
            }
        }

        /// <summary>
        /// Satisfy the compareto contract
        /// </summary>
        /// <param name="obj">the object to compare</param>
        /// <returns>an int</returns>
        public int CompareTo(object obj)
        {
            // Every pair of models compares as equal, so sorting does not order models.
            return 0;
        }
    }
}
