namespace Sumo.Logic.Projects
{
    using Sumo.Logic.Projects.Interfaces;

    /// <summary>
    /// The scenario of a project; it starts with empty results.
    /// </summary>
    class BasicScenarioSetup : IScenarioSetup
    {
        public IParametersSetup ParametersSetup { get; set; }
        public IInputSetup InputSetup { get; set; }
        public IResultsData ResultsData { get; set; }

        public BasicScenarioSetup()
        {
            ResultsData = new BasicResultsData();
        }
    }
}
