using System;
using System.Collections;

public class Factory : Piece
{
	public PieceType GetPieceToSpawn(Hex cell)
	{
		throw new NotImplementedException();
	}

	public IEnumerator AnimatePieceTravel(Piece piece)
	{
		throw new NotImplementedException();
	}
}
