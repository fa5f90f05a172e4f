using Xunit;

// The program keeps its state in statics (settings path, local cache, app config), as Unity does:
// tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
