using Xunit;

// Logging writes through the process-wide Trace listeners, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
