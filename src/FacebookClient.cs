using System;
using System.Collections;

public class FacebookClient
{
	private readonly string appId;
	private readonly string appNamespace;
	private readonly string urlSuffix;
	private readonly string redirectUrl;
	private readonly string openGraphVersion;

	public FacebookClient(string appId, string appNamespace, string urlSuffix, string redirectUrl, string openGraphVersion)
	{
		this.appId = appId;
		this.appNamespace = appNamespace;
		this.urlSuffix = urlSuffix;
		this.redirectUrl = redirectUrl;
		this.openGraphVersion = openGraphVersion;
	}

	public bool IsInitialized { get { throw new NotImplementedException(); } }
	public bool IsSessionValid { get { throw new NotImplementedException(); } }
	public FacebookUser CachedMe { get; private set; }

	public IEnumerator Update()
	{
		throw new NotImplementedException();
	}
}
