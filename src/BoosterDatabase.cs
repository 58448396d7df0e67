using UnityEngine;

public class BoosterDatabase : ScriptableObject
{
}
