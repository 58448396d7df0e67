using System;
using System.Collections;

public partial class GameBoard
{
	IEnumerator CollectFlowers()
	{
		throw new NotImplementedException();
	}
}
