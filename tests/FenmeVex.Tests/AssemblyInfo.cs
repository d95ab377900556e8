using Xunit;

// RestAPI installs its status mapping for the Rx layer in a static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
