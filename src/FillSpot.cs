/// <summary>
/// A frozen babee (PieceType.FrozenBabee): every splash or cascade fills it by one, from its cell's
/// startFill up to fillAmount, and when full it is freed.
/// </summary>
public class FillSpot : Piece
{
	private int fill;
	private int fillAmount;

	public int TurnsLeft
	{
		get { return fillAmount - fill; }
	}

	public override void UpdateFromCellInfo(Level.CellInfo info)
	{
		fill = info.startFill;
		fillAmount = info.fillAmount;
	}

	public override void ApplyHitState()
	{
		fill++;
	}

	public override bool CanBeRemoved(HitCause cause)
	{
		return TurnsLeft <= 0;
	}
}
