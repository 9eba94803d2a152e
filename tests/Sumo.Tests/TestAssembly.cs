using Xunit;

// The program keeps its settings, environment, language and engine in static instances, as it runs
// one project at a time: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
