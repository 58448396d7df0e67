/// <summary>
/// The kinds of hit a piece can take; Piece.hitBy lists the ones that land on it.
/// </summary>
public enum HitCause
{
	DragChain,
	SplashDamage,
	Cascade
}
