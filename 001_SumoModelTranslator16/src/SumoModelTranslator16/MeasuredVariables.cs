/*
 * Collects the assignments of a model's measured-variable tables into one flat list, either from
 * every table or only from tables of one parameter type, and passes a rule list to every
 * assignment table and Newton-Raphson table.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace SumoModelTranslator16
{
    /// <summary>
    /// The measured (calculated) variables of a model: assignment tables, each typed kinetic,
    /// stoichiometric or equilibrium, and Newton-Raphson tables.
    /// </summary>
    [ComVisible(false)]
    public class MeasuredVariables : CodeContainer
    {
        public List<SimpleAssignment> GetMeasuredVariables()
        {
            // The list follows table order, then row order within each table.
            return AssignmentBlocks.SelectMany(ab => ab.Assignments).ToList();
        }

        public List<SimpleAssignment> GetMeasuredVariables(ParameterType type)
        {
            // Each table's type is read from its assignment list, so only tables whose type equals
            // the one given contribute rows.
            return AssignmentBlocks.Where(ab => ab.Assignments.Type == type).SelectMany(ab => ab.Assignments).ToList();
        }

        public void ApplyRules(IList<string> rules)
        {
            foreach (var assignmentBlock in AssignmentBlocks)
            {
                assignmentBlock.ApplyRules(rules);
            }
            // The Newton-Raphson tables get the same rules as the assignment tables.
            foreach (var nrBlock in NRBlocks)
            {
                nrBlock.ApplyRules(rules);
            }
        }
    }
}
