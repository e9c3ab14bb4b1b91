using Xunit;

// The stand-in engine is one world with static state: tests run one at a time, each from Engine.Reset().
[assembly: CollectionBehavior(DisableTestParallelization = true)]
