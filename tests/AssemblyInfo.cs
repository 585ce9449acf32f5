// The engine stand-in has static state: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
