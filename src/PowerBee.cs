using System;
using System.Collections;
using UnityEngine;

public class PowerBee : Piece
{
	public bool CanBeRotated
	{
		set { throw new NotImplementedException(); }
	}

	public IEnumerator AnimateFlyout(int index, float tweenX)
	{
		throw new NotImplementedException();
	}

	public IEnumerator AnimateFlyin(Vector3 target)
	{
		throw new NotImplementedException();
	}
}
