using Xunit;

// The program keeps one App, one database connection and one ConnectionManager per process:
// the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
