using Xunit;

// Database.Instance, the configuration and the hosted stand-in services are shared by all tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
