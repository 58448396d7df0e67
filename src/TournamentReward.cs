using UnityEngine;

public class TournamentReward : MonoBehaviour
{
	public void Init(string rewardKey, int amount)
	{
		throw new System.NotImplementedException();
	}
}
