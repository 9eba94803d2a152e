/*
 * Builds a general equation tab whose root is a division of two sums, each with its own variable
 * choice: the numerator choice sets the upper sum's variable and the denominator choice the lower
 * one. Neither sum is limited to units or ports, and no marks, parameters or extra equations are
 * added.
 */
using Sumo.Support.DataManipulation;
using Sumo.Logic.Projects.V1;
using System.Windows.Forms;
using Sumo.Support.Conversion;
using Sumo.Support.Undomanager;
using Sumo.Logic.Plants;
using Sumo.GUI.Basic.EquationDefinitions.Commands;
using ProcessCodeReader;
using Sumo.Logic.Projects;

namespace Sumo.GUI.Basic.EquationDefinitions.Generalized
{
    class RatioScheme : IEqScheme
    {
        #region IEqScheme Members

        public string Name
        {
            get
            {
                return "RATIO";
            }
        }

        public GeneralEquationTab CreateEq(Logic.Projects.V1.BasicProject project, string name)
        {
            GeneralEquationTab tab = new GeneralEquationTab(project, name);
            EqDivision div = new EqDivision(tab.Chart, null);

            // Both sums are created with the division as parent and then assigned as its upper and
            // lower parts.
            EqSum upsum = new EqSum(tab.Chart, div);
            EqSum lowsum = new EqSum(tab.Chart, div);

            div.Upper = upsum;
            div.Lower = lowsum;

            tab.Chart.RootElement = div;

            // Choices are added numerator first, so VariableChoices[0] drives the upper sum and
            // [1] the lower.
            VariableChoices up = new VariableChoices("numerator", true, (string s) =>
            {
                upsum.SetParameters(new string[] { s });
            });
            VariableChoices low = new VariableChoices("denominator", true, (string s) =>
            {
                lowsum.SetParameters(new string[] { s });
            });
            tab.VariableChoices.Add(up);
            tab.VariableChoices.Add(low);

            return tab;
        }

        #endregion
    }
}
