using UnityEngine;

public class SingingBabees : MonoBehaviour
{
	public void SetMultiTrack(MultiTrack track)
	{
		throw new System.NotImplementedException();
	}

	public void SetNumBabees(int n)
	{
		throw new System.NotImplementedException();
	}

	public void StartSinging()
	{
		throw new System.NotImplementedException();
	}

	public bool AnySinging()
	{
		throw new System.NotImplementedException();
	}

	public void StopSinging()
	{
		throw new System.NotImplementedException();
	}
}
