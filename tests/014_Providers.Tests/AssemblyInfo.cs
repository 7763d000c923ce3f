using Xunit;

// each test starts its own ASP.NET application over the same site folder: one at a time
[assembly: CollectionBehavior( DisableTestParallelization = true )]
