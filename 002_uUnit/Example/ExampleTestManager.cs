using System.Reflection;

/// <summary>
/// Runs the tests of this assembly; a scene would hold it on a GameObject.
/// </summary>
public class ExampleTestManager : TestManagerBase
{
	protected override Assembly[] TestAssembly
	{
		get { return new[] { typeof(ExampleTestManager).Assembly }; }
	}
}
