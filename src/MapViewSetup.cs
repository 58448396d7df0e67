using UnityEngine;

public class MapViewSetup : ScriptableObject
{
}
