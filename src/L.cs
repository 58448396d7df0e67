/*
 * Looks up localized text by key in Resources/Localization.json under the app's base directory,
 * read once on first use; a key that is not found comes back unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

public static class L
{
	private static Dictionary<string, string> table;

	public static string Get(string key)
	{
		table ??= JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.json")));
		return table.TryGetValue(key, out string text) ? text : key;
	}
}
