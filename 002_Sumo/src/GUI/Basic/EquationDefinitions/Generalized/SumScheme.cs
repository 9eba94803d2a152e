/*
 * Builds the simplest general equation tab: a single sum as the root element, whose variable is
 * set through one variable choice. No parameters, marks or extra model equations are attached.
 */
using System.Windows.Forms;
using Sumo.Support.DataManipulation;
using Sumo.Support.Conversion;
using Sumo.Support.Undomanager;
using ProcessCodeReader;

namespace Sumo.GUI.Basic.EquationDefinitions.Generalized
{
    class SumScheme : IEqScheme
    {
        #region IEqScheme Members

        public string Name
        {
            get
            {
                return "SUM";
            }
        }

        public GeneralEquationTab CreateEq(Logic.Projects.V1.BasicProject project, string name)
        {
            GeneralEquationTab tab = new GeneralEquationTab(project, name);
            EqSum sum = new EqSum(tab.Chart, null);
            // The lambda captures sum, so each chosen symbol replaces the sum's parameters with
            // that one symbol.
            VariableChoices choice = new VariableChoices("variable", true, (string s) =>
            {
                sum.SetParameters(new string[] { s });
            });
            tab.Chart.RootElement = sum;
            tab.VariableChoices.Add(choice);
            return tab;
        }

        #endregion
    }
}
