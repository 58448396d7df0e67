using System;
using System.Collections;

public class LavaPool : Piece
{
	public int TurnsLeftToLive { get; private set; }

	public void CountDownLife()
	{
		throw new NotImplementedException();
	}

	public void RefreshLife()
	{
		throw new NotImplementedException();
	}

	public IEnumerator AnimateFadeOut()
	{
		throw new NotImplementedException();
	}
}
