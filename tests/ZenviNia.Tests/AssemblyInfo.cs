// The program keeps its model, document and plug-ins in static state, as its hosts do: tests run
// one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
