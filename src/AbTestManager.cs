using System;

public class AbTestManager
{
	public void RequestEngagement()
	{
		throw new NotImplementedException();
	}
}
