using UnityEngine;

public class ChallengeLevelDot : MonoBehaviour
{
	public bool IsUnlocked
	{
		get { throw new System.NotImplementedException(); }
	}

	public bool IsGate
	{
		get { return this is ChallengeGateDot; }
	}

	public bool IsCompleted
	{
		get { throw new System.NotImplementedException(); }
	}

	public int DotId
	{
		get { throw new System.NotImplementedException(); }
	}

	public void UpdateUI()
	{
		throw new System.NotImplementedException();
	}
}
