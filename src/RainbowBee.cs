using System;

public class RainbowBee : Piece
{
	public void PreMove()
	{
		throw new NotImplementedException();
	}

	public void PostMove()
	{
		throw new NotImplementedException();
	}
}
