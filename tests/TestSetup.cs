using System.Reflection;
using Xunit;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: RemoveTestDataFolders]

/// Each test's save folders are removed when the test ends.
public class RemoveTestDataFoldersAttribute : BeforeAfterTestAttribute
{
	public override void After(MethodInfo methodUnderTest)
	{
		TestGame.RemoveDataFolders();
	}
}
