using Xunit;

// The suite's classes keep process-wide state (the global logger, the engine stand-in's licence, fixed ports):
// tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
