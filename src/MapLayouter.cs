/*
 * Holds a list of textures in coOpImages and has no behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapLayouter : MonoBehaviour
{
	public List<Texture2D> coOpImages;
}
