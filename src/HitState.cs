using System;

public class HitState
{
	public int timing;
	public bool hasBeenHit;
	public bool shouldBeCleared;
	public HitCause cause;
	public int points;
	public bool removeTrap;
	public bool removeSlime;

	public bool NeedResolving
	{
		get { throw new NotImplementedException(); }
	}
}
