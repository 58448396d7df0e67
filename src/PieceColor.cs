/// <summary>
/// Piece colours; Unknown is zero and Red to Orange follow as one to six.
/// </summary>
public enum PieceColor
{
	Unknown,
	Red,
	Green,
	Blue,
	Yellow,
	Purple,
	Orange
}
