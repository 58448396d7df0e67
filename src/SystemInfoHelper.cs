/// <summary>
/// Gives the bundle version as a constant string returned by the getter.
/// </summary>
public static class SystemInfoHelper
{
	public static string BundleVersion
	{
		get { return "1.0.0"; }
	}
}
