/// <summary>
/// A rock takes startHits hits (splash or cascade) before it breaks; its sprite shows the hits left.
/// </summary>
public class Rock : Piece
{
	public int startHits = 2;

	public int HitsLeft { get; set; }

	public override void ResetHitState()
	{
		HitsLeft = startHits;
		UpdateSprite();
	}

	public override void ApplyHitState()
	{
		HitsLeft--;
		UpdateSprite();
	}

	public override bool CanBeRemoved(HitCause cause)
	{
		return HitsLeft <= 0;
	}

	public void UpdateSprite()
	{
		GetComponent<UISprite>().SpriteName = "Rock" + HitsLeft;
	}
}
