// The formula is a static singleton, so its tests do not run in parallel.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
