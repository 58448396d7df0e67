// Stand-in for the UserVoice feedback SDK: init is recorded with its site.
public static class UserVoiceCommon
{
	public static string Site { get; private set; }

	public static void init(string site)
	{
		Site = site;
	}
}
