/// <summary>
/// Tournament ranks in ascending order, so comparing the values compares the ranks.
/// </summary>
public enum TournamentRank
{
	None,
	Bronze,
	Silver,
	Gold
}
