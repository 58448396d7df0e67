using UnityEngine;

/// <summary>
/// The cell's hexagon: fill colour and the border drawn on its open sides. MarkAsChanged applies the
/// values set since the last change.
/// </summary>
public class HexCellMesh : MonoBehaviour
{
	public float borderSize;
	public Vector2 shadowOffset;
	public Color shadowColor;
	public bool[] borders = new bool[6];
	public Color vertexColor;

	public Color Color { get; set; }
	public float Alpha { get; set; }

	public void MarkAsChanged()
	{
		vertexColor = new Color(Color.r, Color.g, Color.b, Alpha);
	}
}
