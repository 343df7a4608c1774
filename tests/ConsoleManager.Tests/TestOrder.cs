using Xunit;

// The program keeps its settings and its database connection in statics (CMSystem, CMConnection):
// test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
