/*
 * Plain data describing one hit: its cause and timing, details of the drag chain that made it, and
 * a list of cascading pieces.
 */
using System.Collections.Generic;

public class HitInfo
{
	public HitCause cause;
	public PieceColor dragChainColor;
	public int dragChainIndex;
	public int timing;
	public bool preview;
	public int dragChainLength;
	public int dragChainTrappedLength;
	public int powerBeesInChain;
	public List<Piece> cascadingPieces;
	public bool afterMath;
}
