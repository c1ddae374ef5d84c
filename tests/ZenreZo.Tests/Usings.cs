global using Xunit;

// Each test runs the whole client against its own stand-in; one at a time keeps their waits honest on a small machine.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
