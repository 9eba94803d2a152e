/*
 * Groups a scenario's parameter, input and result setups into one settable object.
 */
namespace Sumo.Logic.Projects.Interfaces
{
    interface IScenarioSetup
    {
        IParametersSetup ParametersSetup { get; set; }
        IInputSetup InputSetup { get; set; }
        IResultsData ResultsData { get; set; }
     }   
}
