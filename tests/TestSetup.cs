using Xunit;

// The framework and the add-in keep static state (one framework, one add-in per process): run the tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
