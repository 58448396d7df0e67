/// <summary>
/// What a cell takes from the hits of one turn, merged by Hex.CalculateHitState.
/// </summary>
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
		get { return hasBeenHit; }
	}
}
