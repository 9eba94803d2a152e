/*
 * Builds a general equation tab in which one flow variable of a unit is computed as a proportion
 * of a base flow, and produces the model code and engine commands for it. CreateEq wires a
 * flow-dependence chart element, one checkable proportion parameter with default 0.5, a choice
 * list for the calculated variable, and an extra-equations callback that emits two model
 * parameters and an if/else block when the model is built. The parameter and model-loaded handlers
 * push the control flag and the proportion to a loaded engine. Changing the calculated drop area's
 * target rebuilds the choice list from the new unit's Q parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Sumo.Support;
using Sumo.Support.DataManipulation;
using ProcessCodeReader;
using Sumo.Support.Conversion;
using Sumo.Support.Logging;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;

namespace Sumo.GUI.Basic.EquationDefinitions.Generalized
{
    class FlowDependenceScheme : IEqScheme
    {
        #region IEqScheme Members

        public string Name
        {
            get
            {
                return "FlowDependence";
            }
        }

        public GeneralEquationTab CreateEq(Logic.Projects.V1.BasicProject project, string name)
        {
            GeneralEquationTab tab = new GeneralEquationTab(project, name);
            EqFlowDependence div = new EqFlowDependence(tab.Chart, null);

            div.SetParameters(new string[] { "Q", "Q" });

            tab.Chart.RootElement = div;
            tab.Chart.ShowTitle = false;

            // add a single parameter, proportion percentage
            EqParameter proportion = new EqParameter();
            // The parameter starts checkable and checked; the value 0.5 matches the Default
            // written for the _prop model parameter below.
            proportion.Checkable = true;
            proportion.Checked = true;
            proportion.RawText = "@TR_PLANTWIDE_GENERALEQUATION_FLOWDEPENDECEPARAM";
            proportion.Value = 0.5;
            // Handlers are attached after the initial values are set, so building the tab causes
            // no engine updates.
            proportion.ValueChanged += Proportion_ValueChanged;
            proportion.CheckedChanged += Proportion_CheckedChanged;
            // UpdateEngine reads Parameters[0], so this must stay the chart's first parameter.
            tab.Chart.Parameters.Add(proportion);

            tab.Chart.ModelSuccessfullyLoaded += Chart_ModelSuccessfullyLoaded;

            // The callback applies the chosen symbol to the calculated element;
            // Calculated_TargetChanged later rebuilds this list and reaches it as
            // VariableChoices[0].
            tab.VariableChoices.Add(new VariableChoices("@TR_PLANTWIDE_GENERALEQUATION_FLOWDEPENDECE_CALCVAR", true,
                (string s) =>
                {
                    div.Calculated.SetParameters(new string[] { s });
                }));

            // The handler receives the drop area as sender; see Calculated_TargetChanged.
            div.Calculated.TargetChanged += Calculated_TargetChanged;

            // extra equations
            Action<List<SumoCode>, List<SumoCode>> mathAppend = (param, code) =>
            {
                string kw_info = "$info";
                string kw_source2 = "Codelocation(Integrated)";
                string kw_name = "$name";

                // All four generated code entries carry this same $name.
                string pame = tab.Chart.SumoName + " ifblock";

                // The generated block reads: if <chart>_control, calculated = <prefix>_prop *
                // base; else calculated = calculated, so the variable keeps its own value while
                // control is off.
                SumoCode ifmain = new SumoCode();
                ifmain.SetProperty("$type", "if block");
                ifmain.SetProperty("Operator", "if");
                ifmain.SetProperty("Condition", string.Format("{0}_control", tab.Chart.SumoName));
                ifmain.SetProperty(kw_info, kw_source2);
                ifmain.SetProperty(kw_name, pame);

                SumoCode ifmainelse = new SumoCode();
                ifmainelse.SetProperty("$type", "if block");
                ifmainelse.SetProperty("Operator", "else");
                ifmainelse.SetProperty(kw_info, kw_source2);
                ifmainelse.SetProperty(kw_name, pame);

                // SET UNIT
                SumoCode body = new SumoCode();
                body.SetProperty("Unit", div.Calculated.GetMeasurementUnit());
                body.SetProperty(kw_info, kw_source2);

                // With SumoName P and base element code B, the expression becomes "P_prop * B".
                string exp = string.Format("{0}_prop * {1}", tab.SumoName, div.Base.GetElementCode(new List<string>()));
                body.SetProperty("Expression", exp);
                body.SetProperty("Symbol", div.Calculated.GetElementCode(new List<string>()));
                body.SetProperty("$type", "if block");
                body.SetProperty(kw_name, pame);

                SumoCode ifmainelsebody = new SumoCode();
                ifmainelsebody.SetProperty("$type", "if block");
                ifmainelsebody.SetProperty("Expression", string.Format(div.Calculated.GetElementCode(new List<string>()), new object[] { }));
                ifmainelsebody.SetProperty("Symbol", string.Format(div.Calculated.GetElementCode(new List<string>()), new object[] { }));
                ifmainelsebody.SetProperty(kw_name, pame);

                // PARAMS
                SumoCode prop_param = new SumoCode();
                prop_param.SetProperty("Unit", "-");
                prop_param.SetProperty("Default", "0.5");
                prop_param.SetProperty("Symbol", string.Format("{0}_prop", tab.Chart.SumoName));

                SumoCode con_param = new SumoCode();
                con_param.SetProperty("Unit", "");
                con_param.SetProperty("Rule", "Boolean");
                con_param.SetProperty("Default", "0");
                con_param.SetProperty("Symbol", string.Format("{0}_control", tab.Chart.SumoName));

                // The control parameter is added before the proportion, and the code entries are
                // appended in the order if, body, else, else body.
                param.Add(con_param);
                param.Add(prop_param);

                code.Add(ifmain);
                code.Add(body);
                code.Add(ifmainelse);
                code.Add(ifmainelsebody);

                // Broadcasts a warning without stopping code generation when the base unit can be
                // reached downstream of the calculated unit, a flow loop between the two.
                if (this.IsConnected(div.Calculated.Target.Unit, div.Base.Target.Unit))
                {
                    TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.ModelBuilding,
                        LanguageSupport.Instance().Translate("@WARNING_PLANTWIDE_GENERALEQUATION_FLOWDEPENDENCE_LOOP", tab.Title),
                        LanguageSupport.Instance().Translate("@WARNING_PLANTWIDE_GENERALEQUATION_FLOWDEPENDENCE_LOOP_SUGGESTION"),
                        BasicErrorTypes.Warning));
                }
            };
            tab.Chart.ExtraEquations.Add(mathAppend);
            return tab;
        }

        private void Calculated_TargetChanged(object sender, EventArgs e)
        {
            // The sender is cast directly, so this handler expects only EqDropArea senders.
            EqDropArea panel = (EqDropArea)sender;
            // Runs only when a target is set; a cleared target leaves the choices as they are.
            if (panel.Target != null)
            {
                // The unit's parameters are refreshed first, so ParameterByCppSymbol below lists
                // the current ones.
                panel.Target.Unit.Parent.Project.Environment.UnitExpander.UpdateUnitParameters(panel.Target.Unit.Parent, panel.Target.Unit);

                // Remembers the current choice as a symbol: an index past the end of Choices means
                // the custom entry, otherwise it is the selected choice's symbol.
                int selected = panel.Tab.VariableChoices[0].SelectedIndex;
                string newChoice = selected >= panel.Tab.VariableChoices[0].Choices.Count ?
                    panel.Tab.VariableChoices[0].CustomChoice :
                    panel.Tab.VariableChoices[0].Choices[selected].CppSumoSymbol;

                // Rebuilds the list from parameters whose symbol starts with Q only, and reselects
                // the remembered symbol if the new unit has it.
                panel.Tab.VariableChoices[0].Choices.Clear();
                panel.Tab.VariableChoices[0].SelectedIndex = -1;
                panel.Tab.VariableChoices[0].CustomChoice = newChoice;
                foreach (var kvp in panel.Target.Unit.Parameters.ParameterByCppSymbol)
                {
                    if (kvp.Key.StartsWith("Q"))
                    {
                        panel.Tab.VariableChoices[0].Choices.Add(new VariableChoice(kvp.Key, kvp.Value.Name));
                        if (kvp.Key == newChoice)
                        {
                            panel.Tab.VariableChoices[0].SelectedIndex = panel.Tab.VariableChoices[0].Choices.Count - 1;
                        }
                    }
                }

                // An empty remembered choice selects the first entry. A non-empty one not found
                // among the new Q parameters selects index Choices.Count, the custom slot, and
                // stays as CustomChoice; with choices Q1 and Q2 and remembered Qx, the index is 2.
                if (String.IsNullOrEmpty(newChoice))
                {
                    panel.Tab.VariableChoices[0].SelectedIndex = 0;
                }
                else if (panel.Tab.VariableChoices[0].SelectedIndex == -1)
                {
                    panel.Tab.VariableChoices[0].SelectedIndex = panel.Tab.VariableChoices[0].Choices.Count;
                }

                panel.Tab.Reinit();
            }
        }

        /// <summary>
        /// Both parameter handlers depend on Parent having been set on the parameter.
        /// </summary>
        private void Proportion_CheckedChanged(object sender, EventArgs e)
        {
            EqParameter parameter = sender as EqParameter;
            this.UpdateEngine(parameter.Parent);
        }

        private void Proportion_ValueChanged(object sender, EventArgs e)
        {
            EqParameter parameter = sender as EqParameter;
            this.UpdateEngine(parameter.Parent);
        }

        /// <summary>
        /// Sends nothing when there is no engine, no loaded model, or the plant is marked as
        /// modified.
        /// </summary>
        private void UpdateEngine(GeneralEquation tab)
        {
            if (tab.Engine == null) return;
            if (!tab.Engine.IsModelLoaded) return;

            if (tab.Project.IsPlantModified) return;

            // Example: SumoName FD1 with the box checked sends "set Sumo__Plant__FD1_control 1"
            // followed by setting FD1_prop to the converted value.
            tab.Engine.SendCommand(string.Format("set Sumo__Plant__{0}_control {1}; set Sumo__Plant__{0}_prop {2}",
                tab.SumoName, tab.Parameters[0].Checked ? "1" : "0",
                SumoConverter.ToString(tab.Parameters[0].Value)));
        }

        /// <summary>
        /// Pushes the current parameter values once the model is loaded, because changes made
        /// before loading were skipped by UpdateEngine.
        /// </summary>
        private void Chart_ModelSuccessfullyLoaded(object sender, EventArgs e)
        {
            GeneralEquation tab = sender as GeneralEquation;
            this.UpdateEngine(tab);
        }

        /// <summary>
        /// Breadth-first search along output connectors only, returning true when to is reached;
        /// from itself is tested first, so from == to gives true. The found set stops a unit from
        /// being queued twice, so cycles in the plant still end.
        /// </summary>
        private bool IsConnected(ProcUnit from, ProcUnit to)
        {
            HashSet<ProcUnit> found = new HashSet<ProcUnit>();
            Queue<ProcUnit> q = new Queue<ProcUnit>();
            q.Enqueue(from);
            while (q.Count > 0)
            {
                ProcUnit u = q.Dequeue();
                if ((object)u == (object)to) return true;
                foreach (var conn in u.Connectors)
                {
                    if (conn.CType != ConIO.Outp) continue;
                    foreach (var pipe in conn.Pipes)
                    {
                        // Each pipe leads from this output connector to the unit that owns the
                        // connector at its other end.
                        ProcUnit other = pipe.OtherConnector(conn).Owner;
                        if (!found.Contains(other))
                        {
                            found.Add(other);
                            q.Enqueue(other);
                        }
                    }
                }
            }

            return false;
        }

        #endregion
    }
}
