using Xunit;

// Static state is everywhere (Scene, Wallet, PlayerPrefs): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
