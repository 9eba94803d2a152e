/*
 * Represents one selectable option in a model option table, shown as a clickable label. ParseRules
 * reads the semicolon-separated Rule text into flags and registers the label's translation;
 * ParseConditions turns the Condition text into a logic tree that ConditionFulfilled evaluates, so
 * it must run before the first evaluation. The label's fore colour doubles as the selected marker:
 * changing it swaps the label text, and clicks become undoable commands or special-value events on
 * the owner.
 */
using System;
using Sumo.Logic.SystemCodes.Commands;
using Sumo.Support.Undomanager;
using System.Windows.Forms;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.DataManipulation.BinaryLogic;

namespace Sumo.Logic.SystemCodes
{
    internal class ModelOptionParameter
    {
        public String Symbol { get; set; }
        public String Name { get; set; }
        public String Value { get; set; }
        public String Condition { get; set; }
        public string Rule { get; set; }
        public bool Rule_Default { get; set; }
        public string Rule_Buildgroup { get; set; }
        public string Rule_SelectedShow { get; set; }
        public bool Rule_Hidden { get; set; }

        public ModelOptionTable Table { get; set; }
        public Label Label { get; set; }

        /// <summary>
        /// Checked by Label_Click, so a disabled option ignores clicks.
        /// </summary>
        public bool Enabled { get; set; } // is it enabled

        /// <summary>
        /// The label and its handlers are created here, so every option owns its label from the
        /// start.
        /// </summary>
        public ModelOptionParameter()
        {
            Label = new Label();
            Label.Click += Label_Click;
            Label.ForeColorChanged += Label_ForeColorChanged;
            this.Rule_Hidden = false;
        }

        /// <summary>
        /// Only options carrying a "selected" rule change their text on selection.
        /// </summary>
        private void Label_ForeColorChanged(object sender, EventArgs e)
        {
            // problem for Excel files that don't have translation
            if (string.IsNullOrWhiteSpace(Rule_SelectedShow)) { return; }
            // The selected colour marks the chosen option; any other colour restores the plain
            // translated text.
            if (Label.ForeColor != SumoSettings.GUISettings.SelectedColor)
            {
                LanguageSupport.Instance().AddControl(Label, LanguageSupport.ControlText, "@TR_MODELOPTION_BUTTON_" + Table.TranslatedName + "_" + this.Symbol.ToUpperInvariant());
            }
            else
            {

                string modelname = "";
                string condition = Rule_SelectedShow.ToLowerInvariant();
                // Only the value "model", in any case, fills in the global model's name as the
                // translation argument; any other value passes an empty string.
                switch (condition)
                {
                    case "model":
                        modelname = Table.Owner.Project.PlantSetup.Plant.GlobalModel.Name;
                        break;
                    default:
                        modelname = "";
                        break;
                }
                Label.Text = LanguageSupport.Instance().Translate("@TR_MODELOPTION_BUTTON_" + Table.TranslatedName + "_" + this.Symbol.ToUpperInvariant() + "_SELECTED", modelname);

            }
        }

        private void Label_Click(object sender, EventArgs e)
        {
            if (Enabled)
            {
                // A click on the option already selected does nothing, except for "advancedmodel",
                // which is acted on every time.
                if (Table.Selected != this || Value.ToLowerInvariant() == "advancedmodel")
                {
                    // "advancedmodel" and values starting with "model " are passed to the owner as
                    // special values instead of becoming an option change.
                    if (Value.ToLowerInvariant() == "advancedmodel" || Value.ToLowerInvariant().StartsWith("model " ))
                    {
                        Table.Owner.Ev_SpecialValue(Value);
                    }
                    else
                    {
                        // The change is wrapped in a group command so it can be undone as one
                        // step.
                        UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());
                        UndoManager.Instance.Execute(new ChangeModelOptionCommand(Table.Owner.Project, Table, this));
                        UndoManager.Instance.FinishGroupCommandExecution();
                    }
                }
            }
        }

        /// <summary>
        /// Keywords are matched case-insensitively and unknown ones are skipped. For example
        /// "Default; Selected model" sets Rule_Default and sets Rule_SelectedShow to "model".
        /// </summary>
        public void ParseRules()
        {
            if (!string.IsNullOrWhiteSpace(Rule))
            {
                Rule = Rule.Trim();
                string[] tub = Rule.Split(';');
                foreach (var t in tub)
                {
                    string t2 = t.Trim();
                    if (t2.ToLowerInvariant() == "default")
                    {
                        Rule_Default = true;
                    }
                    else if (t2.ToLowerInvariant().StartsWith("buildgroup "))
                    {
                        // The value 11 is the length of "buildgroup " including its space, so only
                        // the text after the keyword is kept.
                        Rule_Buildgroup = t2.Substring(11);
                    }
                    else if (t2.ToLowerInvariant().StartsWith("selected "))
                    {
                        // The value 9 is the length of "selected " including its space.
                        Rule_SelectedShow = t2.Substring(9);
                    }
                    else if (t2.ToLowerInvariant() == "hidden")
                    {
                        Rule_Hidden = true;
                    }
                }
            }
            LanguageSupport.Instance().AddControl(Label, LanguageSupport.ControlText, "@TR_MODELOPTION_BUTTON_" + Table.TranslatedName + "_" + this.Symbol.ToUpperInvariant());
        }

        /// <summary>
        /// The syntax is alternatives joined by '|', each an AND of atoms joined by '&amp;', each
        /// atom "table/symbol". "a/x&amp;b/y|c/z" means (a selects x and b selects y) or c selects
        /// z. Every table named must already be in the owner's collection, or an ArgumentException
        /// is thrown.
        /// </summary>
        public void ParseConditions()
        {
            this.Condition = this.Condition.Trim();
            if (string.IsNullOrEmpty(this.Condition))
            {
                // An empty condition always holds.
                _conditionCalculator = new LogicTrue();
                return;
            }

            LogicOr lor = new LogicOr();
            string[] orparams = this.Condition.Split('|');
            foreach (var cond in orparams)
            {
                string[] andparams = cond.Split('&');
                LogicAnd land = new LogicAnd();
                foreach (var atom in andparams)
                {
                    string[] par = atom.Split('/');//choosingm1/eqn_inlet_advancedmixing
                    if (par.Length == 2) //its the normal conditin with two args model/model2.ph
                    {
                        if (!Table.Owner.Tables.ContainsKey(par[0]))
                            throw new ArgumentException(string.Format("{0} Condition: There is no '{1}' table in Model options.", this.Symbol, par[0]));
                        else if (!Table.Owner.Tables[par[0]].Table.ContainsKey(par[1]))
                            throw new ArgumentException(string.Format("{0} Condition: There is no '{2}' symbol in '{1}' table in Model options.", this.Symbol, par[0], par[1]));
                        ModelOptionCondition moc = new ModelOptionCondition(Table.Owner.Tables[par[0]],
                                                        Table.Owner.Tables[par[0]].Table[par[1]]);

                        land.Arguments.Add(moc);
                    }// for pH its special - we can distingust
                    else
                    {
                        // An atom without exactly one slash adds a pH check only when it equals
                        // this literal, ignoring case; any other such atom adds nothing to the AND
                        // group.
                        if (atom.ToLowerInvariant() == "modelSumoFileHandler.ph".ToLowerInvariant())
                        {
                            land.Arguments.Add(new ModelOptionConditionPh());
                        }
                    }
                }
                lor.Arguments.Add(land);
            }
            _conditionCalculator = lor;
        }

        public bool ConditionFulfilled()
        {
            return _conditionCalculator.GetValue(null);
        }

        private ILogicMethod _conditionCalculator;
    }
}
