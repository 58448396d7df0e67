using System;

public class Rock : Piece
{
	public int HitsLeft { get; set; }

	public void UpdateSprite()
	{
		throw new NotImplementedException();
	}
}
