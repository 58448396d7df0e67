using System;

public class FacebookRequestManager
{
	private readonly Func<FacebookRequestData, bool> pruneFilter;

	public FacebookRequestManager(Func<FacebookRequestData, bool> pruneFilter)
	{
		this.pruneFilter = pruneFilter;
	}
}
