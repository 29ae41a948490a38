using Xunit;

// The game keeps its tables, clock and scene in static state, as the engine does, so tests run
// one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
