using Xunit;

// The data tests share one firm database on the SQL Server stand-in, so test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
