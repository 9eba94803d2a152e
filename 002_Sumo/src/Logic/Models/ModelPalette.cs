using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Sumo.Logic.Projects;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.Logging;
using Sumo.Support;

namespace Sumo.Logic.Models
{
    /// <summary>
    /// This is a container for every model available to Sumo. Every model is counted uniquely
    /// by its name. There is a singleton implemented for this class.
    /// </summary>
    internal class ModelPalette
    {

        /// <summary>
        /// Has to be set before EnsureLoad is called, because EnsureLoad uses its UnitExpander.
        /// </summary>
        public BasicEnvironment Environment { get; set; }
        public event EventHandler<ModelEventArgs> ModelLoaded;
        public event EventHandler AllModelsLoaded;
        /// <summary>
        /// Get the names of the models in this palette.
        /// </summary>
        /// <returns> The names. </returns>
        public List<string> GetModelNames()
        {
            // "none" is always in the palette but is left out of the names shown to the user.
            List<string> res = new List<string>(_models.Keys);
            res.Remove("none");
            return res;
        }

        /// <summary>
        /// Get a model, given its name.
        /// </summary>
        /// <param name="name"> The name of the model </param>
        /// <returns> The model or null </returns>
        public Model GetModel(string name)
        {
            if (_models.ContainsKey(name))
            {
                return _models[name];
            }
            return null;
        }

        /// <summary>
        /// Add a model to the palette
        /// </summary>
        /// <param name="name"> name of the model </param>
        /// <param name="m"> the model </param>
        public void AddModel(string name, Model m)
        {
            // If the name is already taken, the first model is kept and the new one is ignored
            // without any message.
            if (!_models.ContainsKey(name))
            {
                _models[name] = m;
            }
        }

        /// <summary>
        /// A dictionary keeping all models, indexed by their name
        /// </summary>
        private CaselessDictionary<Model> _models = new CaselessDictionary<Model>();

        /// <summary>
        /// Private constructor
        /// </summary>
        private ModelPalette()
        {
        }

        /// <summary>
        /// An event handler to notify the GUI of a change in the composition of the palette.
        /// </summary>
        /// <param name="m">the loaded model</param>
        private void Ev_ModelLoaded(Model m)
        {
            if (this.ModelLoaded != null)
            {
                this.ModelLoaded(this, new ModelEventArgs(m));
            }
        }
        /// <summary>
        /// An event handler to notify the GUI of a change in the composition of the palette.
        /// </summary>
        private void Ev_AllModelsLoaded()
        {
            if (this.AllModelsLoaded != null)
            {
                this.AllModelsLoaded(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Obtain the singleton.
        /// </summary>
        /// <returns></returns>
        public static ModelPalette Instance()
        {
            return _instance;
        }

        /// <summary>
        /// Singleton
        /// </summary>
        private static ModelPalette _instance = new ModelPalette();

        /// <summary>
        /// Scan the paths specified for the *.xlsm files to be introduced in the model palette. Any existing
        /// models in the palette will be deleted.
        /// </summary>
        /// <param name="directories">The vector of directory names</param>
        public void LoadPalette(List<string> directories)
        {
            // The palette is rebuilt from scratch, and "none" is added first so that a file cannot
            // take its name.
            _models.Clear();
            
            // Add the model 'none'
            Model nonem = new Model();
            nonem.Name = "none";
            nonem.Parameters = new ParameterCollection("Model Parameters","");
            _models.Add("none", nonem);

            foreach (string directoryName in directories)
            {
                if (System.IO.Directory.Exists(directoryName))
                {
                    System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(directoryName);
                    System.IO.FileInfo[] files = di.GetFiles("*.xlsm");
                    foreach (var fileInfo in files)
                    {
                        // Ignore all hidden and lock files
                        if (SumoFileHandler.IgnoreFile(fileInfo)) continue;
                        // Files at the top level get an empty category.
                        LoadProxyModel(fileInfo.FullName, "");
                    }

                    // Used to cut the parent path away. The category is the name of a direct
                    // subfolder, for example "...\\models\\Sludge" gives "Sludge". Only one level
                    // of subfolders is scanned.
                    int reldir = di.FullName.Length;
                    System.IO.DirectoryInfo[] subdirs = di.GetDirectories();
                    foreach (var dir in subdirs)
                    {
                        // Files in subfolders are not passed through IgnoreFile, unlike the
                        // top-level files.
                        files = dir.GetFiles("*.xlsm");
                        foreach (var fileInfo in files)
                        {
                            LoadProxyModel(fileInfo.FullName, dir.FullName.Substring(reldir+1));
                        }
                    }
                }
            }
            // Raised once, after every directory has been scanned.
            Ev_AllModelsLoaded();
        }

        /// <summary>
        /// Registers an unloaded model under its file name. The file itself is read later, through
        /// EnsureLoad or EnsureLoaded.
        /// </summary>
        public  void LoadProxyModel(string path, string category)
        {
            Model m = new Model();
            m.ProxyForFile = path;
            m.ExcelFile = path;
            m.Category = category;
            string[] paths = path.Replace("\\", "/").Split('/');
            m.Name = paths[paths.Length - 1].Replace(".xlsm", "");
            // The first file found with a given name wins. Later duplicates are only reported as
            // Info, and ModelLoaded is not raised for them.
            if (_models.ContainsKey(m.Name))
            {
                TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Initialization,
                        LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_MODELPALETTE_MODELDUPLICATE", m.Category, m.Name, _models[m.Name].Category),
                        LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_MODELPALETTE_MODELDUPLICATE_SUGGESTION"),
                        BasicErrorTypes.Info));
            }
            else
            {
                _models.Add(m.Name, m);
                Ev_ModelLoaded(m);
            }
        }

        /// <summary>
        /// Attempt a just-in-time loading of a model
        /// </summary>
        /// <param name="m"> the model </param>
        public bool EnsureLoad(Model m)
        {
            // Models that are already loaded still get their parameters updated by the unit
            // expander.
            bool res = true;
            if (!m.Loaded)
            {
                res = m.LoadModel(m.ProxyForFile, m.Category);
            }
            if (res)
            {
                Environment.UnitExpander.UpdateModelParameters(m);
            }
            return res;
        }
        /// <summary>
        /// Go through all the parameters and set them to the default value
        /// </summary>
        public void ResetAll()
        {
            //start from the models and go through all the parameters and reset everything to default
            foreach (Model m in _models.Values)
            {
                // Proxy models that were never loaded have null Parameters and are skipped.
                if (m.Parameters != null)
                {
                    foreach (ParameterTable t in m.Parameters.Tables)
                    {
                        foreach (Parameter p in t.Rows)
                        {
                            p.Value = p.DefaultValue;
                        }
                    }
                }
            }
        }
        

    }

    /// <summary>
    /// An event args for handling model events
    /// </summary>
    internal class ModelEventArgs : EventArgs
    {
        public Model Model { get; set; }
        public ModelEventArgs(Model model)
        {
            this.Model = model;
        }
    }
}
