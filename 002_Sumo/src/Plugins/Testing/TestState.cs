namespace Sumo.Plugins.Testing
{
    using Sumo.Logic.Projects.EventArguments;    // REMOVABLE

    /// <summary>
    /// None comes last, after the waiting states.
    /// </summary>
    enum TestState { WaitForColdStart, WaitForSimulationOver, WaitForReadableTSV, None }
}
