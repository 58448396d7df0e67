using System;
using System.Collections;

public class ChallengeGateDot : ChallengeLevelDot
{
	public IEnumerator ShowView(Action onUpdated)
	{
		throw new System.NotImplementedException();
	}
}
