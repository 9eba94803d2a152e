/*
 * Builds a general equation tab for a ratio whose numerator sums M_XTSS over units only and whose
 * denominator sums F_XTSS over ports only. A single mark list lets one port be marked as
 * controlled; while exactly one mark exists, the extra-equations callback emits _control and
 * _target parameters and an if/else block that assigns that port's Q target. The handlers keep the
 * parameter's Checkable flag in step with whether a mark exists and push the control flag and
 * target to a loaded engine. When control is switched off, they write the unit's own Q target
 * parameter back to the engine.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Sumo.Support.DataManipulation;
using ProcessCodeReader;
using Sumo.Support.Conversion;
using Sumo.Logic.Plants;
using Sumo.Support.Undomanager;

namespace Sumo.GUI.Basic.EquationDefinitions.Generalized
{
    class SRTScheme : IEqScheme
    {
        #region IEqScheme Members

        public string Name
        {
            get
            {
                return "SRT";
            }
        }

        public GeneralEquationTab CreateEq(Logic.Projects.V1.BasicProject project, string name)
        {
            GeneralEquationTab tab = new GeneralEquationTab(project, name);
            EqDivision div = new EqDivision(tab.Chart, null);

            EqSum upsum = new EqSum(tab.Chart, div);
            EqSum lowsum = new EqSum(tab.Chart, div);

            div.Upper = upsum;
            div.Lower = lowsum;
            // The numerator accepts units only and the denominator ports only, and each is then
            // fixed to its variable.
            upsum.AllowPorts = false;
            lowsum.AllowUnits = false;
            upsum.SetParameters(new string[] { "M_XTSS" });
            lowsum.SetParameters(new string[] { "F_XTSS" });

            tab.Chart.RootElement = div;


            ControlledMark controlPrototype = new ControlledMark(tab.Chart);
            // The list is created with 1, and the code below acts only when it holds exactly one
            // mark.
            tab.Chart.Marks[controlPrototype] = new MaxedList<IEqMark>(1);


            // Not checkable until a mark exists; Chart_CommandDone switches Checkable on once the
            // first mark list is non-empty. The value 20 matches the Default of the _target model
            // parameter below.
            EqParameter srt = new EqParameter();
            srt.Checkable = false;
            srt.Checked = false;
            srt.RawText = "@TR_PLANTWIDE_GENERALEQUATION_SRTTARGET";
            srt.Value = 20;
            srt.ValueChanged += SrtTarget_ValueChanged;
            srt.CheckedChanged += SrtTarget_CheckedChanged;
            // UpdateEngine and Chart_CommandDone read Parameters[0], so this must remain the first
            // parameter.
            tab.Chart.Parameters.Add(srt);

            tab.Chart.CommandDone += Chart_CommandDone;
            tab.Chart.ModelSuccessfullyLoaded += Chart_ModelSuccessfullyLoaded;

            Parameter qTarget = new Parameter();
            qTarget.Symbol = name + "_target";
            qTarget.Name = "";
            qTarget.Unit = "d";

            Action<List<SumoCode>, List<SumoCode>> extraEq = (param, code) =>
            {
                // Emits nothing unless exactly one port is marked, so a chart with no mark adds no
                // control code.
                if (tab.Chart.Marks[controlPrototype].Count == 1)
                {
                    IEqMark mark = tab.Chart.Marks[controlPrototype][0];

                    string kw_info = "$info";
                    string kw_source2 = "Codelocation(DataComm)";
                    string kw_name = "$name";

                    // Example: unit U1 and connector 2 give the block name "U1 2 ifblock" and the
                    // target symbol U1..Q2_target.
                    string pame = mark.AttachedTo.Unit.CalculatedSumoName + " " +
                        mark.AttachedTo.Connector + " ifblock";

                    SumoCode ifmain = new SumoCode();
                    ifmain.SetProperty("$type", "if block");
                    ifmain.SetProperty("Operator", "if");
                    ifmain.SetProperty("Condition", string.Format("{0}_control", tab.Chart.SumoName));
                    ifmain.SetProperty(kw_info, kw_source2);
                    ifmain.SetProperty(kw_name, pame);

                    SumoCode ifmainif = new SumoCode();
                    ifmainif.SetProperty("Unit", mark.AttachedTo.GetMeasurementUnit());
                    ifmainif.SetProperty(kw_info, kw_source2);
                    ifmainif.SetProperty(kw_name, pame);

                    List<string> prms = new List<string>();
                    prms.Add(mark.Name);

                    // With chart S, numerator code N, denominator code D and port solids P, this
                    // gives ((N/S_target)-D)/P; both sums are generated with the mark's name as
                    // their parameter list.
                    string exp = string.Format("(({0}/{1}_target)-{2})/{3}",
                            upsum.GetElementCode(prms),
                            tab.Chart.SumoName,
                            lowsum.GetElementCode(prms),
                            HumanToAsciiConversion.SumoName(mark.AttachedTo.GetConnector(), "XTSS"));

                    ifmainif.SetProperty("Expression", exp);
                    ifmainif.SetProperty("Symbol", string.Format("{0}..Q{1}_target", mark.AttachedTo.Unit.CalculatedSumoName, mark.AttachedTo.Connector));
                    ifmainif.SetProperty("$type", "if block");

                    // When control is off, the else branch assigns the target to itself, leaving
                    // the unit's own value in place.
                    SumoCode ifmainelse = new SumoCode();
                    ifmainelse.SetProperty("$type", "if block");
                    ifmainelse.SetProperty("Operator", "else");
                    ifmainelse.SetProperty(kw_info, kw_source2);
                    ifmainelse.SetProperty(kw_name, pame);

                    SumoCode ifmainelseelse = new SumoCode();
                    ifmainelseelse.SetProperty("$type", "if block");
                    ifmainelseelse.SetProperty("Expression", string.Format("{0}..Q{1}_target", mark.AttachedTo.Unit.CalculatedSumoName, mark.AttachedTo.Connector));
                    ifmainelseelse.SetProperty("Symbol", string.Format("{0}..Q{1}_target", mark.AttachedTo.Unit.CalculatedSumoName, mark.AttachedTo.Connector));
                    ifmainelseelse.SetProperty(kw_info, kw_source2);
                    ifmainelseelse.SetProperty(kw_name, pame);

                    // PARAMS
                    SumoCode srt_param = new SumoCode();
                    srt_param.SetProperty("Unit", "d");
                    srt_param.SetProperty("Default", "20");
                    srt_param.SetProperty("Symbol", string.Format("{0}_target", tab.Chart.SumoName));

                    // Control defaults to 0, so the computed target applies only after the engine
                    // sets _control to 1.
                    SumoCode con_param = new SumoCode();
                    con_param.SetProperty("Unit", "");
                    con_param.SetProperty("Rule", "Boolean");
                    con_param.SetProperty("Default", "0");
                    con_param.SetProperty("Symbol", string.Format("{0}_control", tab.Chart.SumoName));

                    param.Add(con_param);
                    param.Add(srt_param);

                    code.Add(ifmain);
                    code.Add(ifmainif);
                    code.Add(ifmainelse);
                    code.Add(ifmainelseelse);
                }
            };

            tab.Chart.ExtraEquations.Add(extraEq);

            return tab;
        }

        /// <summary>
        /// Writes the unit's stored Q&lt;connector&gt;_target parameter value back into the engine,
        /// so the engine holds the configured value again. It is skipped when there is no engine,
        /// no loaded model or no single mark, or when the unit has no such parameter.
        /// </summary>
        private void RestoreQTarget(GeneralEquation tab, ControlledMark controlPrototype)
        {
            if (tab.Engine == null) return;
            if (!tab.Engine.IsModelLoaded) return;

            if (tab.Marks[controlPrototype].Count == 1)
            {
                IEqMark mark = tab.Marks[controlPrototype][0];
                string target = string.Format("{0}..Q{1}_target", mark.AttachedTo.Unit.CalculatedSumoName, mark.AttachedTo.Connector);
                string targetVar = string.Format("Q{0}_target", mark.AttachedTo.Connector);
                if (mark.AttachedTo.Unit.Parameters.ParameterByCppSymbol.ContainsKey(targetVar))
                {
                    tab.Engine.SendCommand(string.Format("set {0} {1}", target,
                        mark.AttachedTo.Unit.Parameters.ParameterByCppSymbol[targetVar].Value));
                }
            }
        }

        /// <summary>
        /// UpdateEngine sends control 0 first, and only then is the target restored. Only the first
        /// key of Marks is examined, cast to ControlledMark, and in this scheme that key is the
        /// control prototype.
        /// </summary>
        private void SrtTarget_CheckedChanged(object sender, EventArgs e)
        {
            EqParameter parameter = sender as EqParameter;
            this.UpdateEngine(parameter.Parent);
            if (!parameter.Checked)
            {
                foreach (KeyValuePair<IEqMark, MaxedList<IEqMark>> v in parameter.Parent.Marks)
                {
                    this.RestoreQTarget(parameter.Parent, v.Key as ControlledMark);
                    break;
                }
            }
        }

        private void SrtTarget_ValueChanged(object sender, EventArgs e)
        {
            EqParameter parameter = sender as EqParameter;
            this.UpdateEngine(parameter.Parent);
        }

        private void UpdateEngine(GeneralEquation tab)
        {
            if (tab.Engine == null) return;
            if (!tab.Engine.IsModelLoaded) return;

            if (tab.Project.IsPlantModified) return;

            // Only the first mark list decides. With no mark nothing is sent, because the _control
            // and _target parameters are generated only when a mark exists.
            bool hasMark = false;
            foreach (KeyValuePair<IEqMark, MaxedList<IEqMark>> v in tab.Marks)
            {
                hasMark = v.Value.Count > 0;
                break;
            }

            if (hasMark)
            {
                // Example: SumoName S, checked, value 20 sends "set Sumo__Plant__S_control 1; set
                // Sumo__Plant__S_target" followed by the converted 20.
                tab.Engine.SendCommand(string.Format("set Sumo__Plant__{0}_control {1}; set Sumo__Plant__{0}_target {2}",
                    tab.SumoName, tab.Parameters[0].Checked ? "1" : "0",
                    SumoConverter.ToString(tab.Parameters[0].Value)));
            }
        }

        private void Chart_ModelSuccessfullyLoaded(object sender, EventArgs e)
        {
            GeneralEquation tab = sender as GeneralEquation;
            this.UpdateEngine(tab);
        }


        /// <summary>
        /// After each chart command, the parameter becomes checkable exactly when the first mark
        /// list is non-empty.
        /// </summary>
        private void Chart_CommandDone(object sender, UndoableCommandEventArgs e)
        {
            GeneralEquation tab = sender as GeneralEquation;

            foreach (KeyValuePair<IEqMark, MaxedList<IEqMark>> v in tab.Marks)
            {
                tab.Parameters[0].Checkable = v.Value.Count > 0;
                break;
            }
        }

        #endregion
    }
}
