using System.Linq;
using Sumo.Logic.Plants;
using Sumo.GUI.Basic.TableViews.StateVariableDescriptors;
using Sumo.Logic.SystemCodes;
namespace Sumo.Logic.Models
{
    /// <summary>
    /// State variable: a variable that has a dynamic response in the unit operation (e.g., concentration of a species)
    /// </summary>
    internal class StateVariable
    {
        /// <summary>
        /// Symbol of the variable.
        /// </summary>
        public string SumoSymbol { get; set; }
        /// <summary>
        /// Symbol is the key used in the model file and the project XML, while SumoSymbol is the
        /// internal name.
        /// </summary>
        public string Symbol { get; set; }

        /// <summary>
        /// Name of the variable.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// G, L or S depending on its phase.
        /// </summary>
        public string Phase { get; set; }

        /// <summary>
        /// The selected handling in the Excel file.
        /// </summary>
        public string Handling { get; set; }

        /// <summary>
        /// The current handling to use for this particular state variable
        /// </summary>
        public string ChosenHandling { get; set; }

        /// <summary>
        /// The view descriptor of this state variable
        /// </summary>
        public StateVariableRow View { get; set; }
        public StateVariableRow LocalView { get; set; }

        /// <summary>
        /// The model point where the option selected is stored
        /// </summary>
        public ModelOptionParameter HandlingSet { get; set; }
        
        /// <summary>
        /// Returns the handling to use for this StateVariable
        /// </summary>
        /// <param name="table">The WorkingTable to obtain the Gas Phase handling from</param>
        public string CurrentHandling(WorkingTable table)
        {
            if (ChosenHandling != "default") { return ChosenHandling; }
            else
            {
                // The phase is compared case-sensitively with "G".
                if (table.GasPhase == "default" || this.Phase !="G") { return this.Handling ; }
                else { return table.GasPhase; }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public StateVariable()
        {
            ChosenHandling = "default";
        }
    }
}
