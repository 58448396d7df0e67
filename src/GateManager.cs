using System;

public class GateManager
{
	public bool IsGateActive { get { throw new NotImplementedException(); } }

	public bool IsUserAlreadyAGateKeyGiver(string facebookId)
	{
		throw new NotImplementedException();
	}
}
