[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
[assembly: Xunit.TestCollectionOrderer("SOLRANEX.Tests.App.AppFirst", "SOLRANEX.Tests")]
