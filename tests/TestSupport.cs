using Xunit;

// The SDK keeps its session in the registry, PlayerPrefs and static state, as in the Unity Editor: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
