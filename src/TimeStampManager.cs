/// <summary>
/// An empty class; TournamentManager takes one in its constructor.
/// </summary>
public class TimeStampManager
{
}
