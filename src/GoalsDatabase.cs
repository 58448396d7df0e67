/*
 * A ScriptableObject asset type that declares no fields or methods.
 */
using UnityEngine;

public class GoalsDatabase : ScriptableObject
{
}
