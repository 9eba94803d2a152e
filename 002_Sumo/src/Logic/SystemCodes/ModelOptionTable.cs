using System;
using System.Collections.Generic;
using System.Linq;
using Sumo.Support.DataManipulation;
using Sumo.Support.DataManipulation.BinaryLogic;
using System.Windows.Forms;
using Sumo.Support.Undomanager;
using Sumo.Support.Conversion;


namespace Sumo.Logic.SystemCodes
{
    internal class ModelOptionTable
    {
        /// <summary>
        ///Rows of the table (may have several rows if taken from the excel sheet)
        /// </summary>
        public List<ModelOptionParameter> Rows { get; private set; }

        /// <summary>
        /// Table indexed by parameter symbol
        /// </summary>
        public Dictionary<string, ModelOptionParameter> Table{ get; private set; }

        /// <summary>
        /// The name of the table (displayed) in another language.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                // The key has spaces removed and is upper-cased, for example "Gas phase" gives
                // "GASPHASE". The same key builds the button translation keys.
                _translatedName = _name.Replace(" ", "").ToUpperInvariant();
                var t = LanguageSupport.Instance().Translate("@TR_MODELOPTION_TITLE_" + _translatedName);
                // A result that still starts with "@" means there is no translation, so the raw
                // name is shown.
                if (t.StartsWith("@"))
                {
                    NameLabel.Text = _name;
                }
                else
                {
                    NameLabel.Text = t;
                }
            }
        }

        public string TranslatedName
        {
            get
            {
                return _translatedName;
            }
        }

        private string _translatedName="";
        private string _name="";

        /// <summary>
        /// Status bar label in the status bar of the GUI.
        /// </summary>
        public ToolStripStatusLabel StatusLabel { get; set; }

        /// <summary>
        /// A label rendering of the name.
        /// </summary>
        public Label NameLabel { get; set; }
        /// <summary>
        /// Owner of the table
        /// </summary>
        public ModelOptionTableCollection Owner { get; set; }

        /// <summary>
        /// Parameter selected at the moment, may be none
        /// </summary>
        public ModelOptionParameter Selected { get; set; }

      

        /// <summary>
        /// Constructor
        /// </summary>
        public ModelOptionTable()
        {
            NameLabel = new Label();
            this.Rows = new List<ModelOptionParameter>();
            this.Table = new Dictionary<string, ModelOptionParameter>();
        
        }

        /// <summary>
        /// Attempt to choose a new value, depending on condition rules. Notice that
        /// it does not reset anything necessarily!
        /// </summary>
        /// <returns>True if choice resulted in a modified choice</returns>
        public bool MakeYourChoice()
        {
            //Check whether current value is still OK
            if (Selected != null && Selected.ConditionFulfilled())
            {
                foreach (var row in Rows)
                {
                    row.Enabled = row.ConditionFulfilled();
                    if (row != Selected)
                    {
                        // The selected label keeps its color. Only the other labels get recolored.
                        row.Label.ForeColor = row.Enabled ? SumoSettings.GUISettings.NormalColor : SumoSettings.GUISettings.InactiveColor;
                    }
                }
                return false; //no need to change
            }

            //find a default
            ModelOptionParameter def = null;
            bool defok = false;
            // Picks the first option marked default among the fulfilled ones, or the first
            // fulfilled option if none is marked. The result is null when nothing is fulfilled.
            foreach (var row in Rows)
            {
                if (row.ConditionFulfilled())
                {
                    row.Enabled = true;
                    row.Label.ForeColor = SumoSettings.GUISettings.NormalColor;
                    if (!defok)
                    {
                        def = row;
                        if (row.Rule_Default) { defok = true; }
                    }
                }
                else
                {
                    row.Label.ForeColor = SumoSettings.GUISettings.InactiveColor;
                    row.Enabled = false;
                }
            }
            if (Selected != def)
            {
                UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());
                // The change goes through the undo manager, so a selection made automatically can
                // be undone too. def may be null.
                UndoManager.Instance.Execute(new Commands.ChangeModelOptionCommand(Owner.Project, this,def));
                UndoManager.Instance.FinishGroupCommandExecution();
                return true;
            }
            return false;
        }
    }
}
