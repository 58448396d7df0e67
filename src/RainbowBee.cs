/// <summary>
/// A flower (PieceType.Flower) goes with larvae of any colour, so a chain may run through it. It
/// closes while a move resolves and opens in the next colour.
/// </summary>
public class RainbowBee : Piece
{
	public override bool CompatibleWithColor(PieceColor c)
	{
		return true;
	}

	public void PreMove()
	{
		GetComponent<SkeletonAnimation>().AnimationName = "close";
	}

	public void PostMove()
	{
		PieceColor = PieceColor.Red + ((int)PieceColor - (int)PieceColor.Red + 1) % Director.Session.Level.numEnabledColors;
		GetComponent<SkeletonAnimation>().AnimationName = "open";
	}
}
