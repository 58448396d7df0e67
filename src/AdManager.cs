using System;

public class AdManager
{
	public void RequestSceneTransitionInterstitial()
	{
		throw new NotImplementedException();
	}
}
