using System;
using UnityEngine;

public class HexCellMesh : MonoBehaviour
{
	public float borderSize;
	public Vector2 shadowOffset;
	public Color shadowColor;

	public Color Color { get; set; }
	public float Alpha { get; set; }

	public void MarkAsChanged()
	{
		throw new NotImplementedException();
	}
}
