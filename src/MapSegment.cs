/*
 * A component that holds one serialized string, path, and no logic.
 */
using UnityEngine;

public class MapSegment : MonoBehaviour
{
	public string path;
}
