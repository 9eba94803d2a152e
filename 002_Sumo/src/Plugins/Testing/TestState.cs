/*
 * Steps a test run waits through: cold start, end of simulation, readable TSV output, or none.
 */
namespace Sumo.Plugins.Testing
{
    enum TestState { WaitForColdStart, WaitForSimulationOver, WaitForReadableTSV, None }
}
