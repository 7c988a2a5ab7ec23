using Xunit;

// All tests share one database (and one site): they run one class at a time, so that no test
// sees rows another one is making or removing.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
