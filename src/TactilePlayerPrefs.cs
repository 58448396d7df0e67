/*
 * Stores booleans in PlayerPrefs as the ints 1 and 0; any non-zero int reads as true, and every
 * set is saved at once.
 */
using UnityEngine;

public static class TactilePlayerPrefs
{
	public static bool GetBool(string key, bool defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
	}

	public static void SetBool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
		PlayerPrefs.Save();
	}
}
