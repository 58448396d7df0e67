/// <summary>
/// Describes a downloadable bundle by file name, URL and version.
/// </summary>
public class AssetBundleManagerBase
{
	public class AssetBundleInfo
	{
		public string Filename { get; set; }
		public string URL { get; set; }
		public int Version { get; set; }
	}
}
