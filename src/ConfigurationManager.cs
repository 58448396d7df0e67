/*
 * Holds the game configuration. It is restored from PlayerPrefs at construction, where "{}" gives
 * defaults, and replaced when LoadConfigurationCr gets the server's reply. The raw JSON is saved
 * first so the next start uses it.
 */
using System.Collections;
using System.Text.Json;
using UnityEngine;

public class ConfigurationManager
{
	private const string PREFS_KEY = "Configuration";

	public ConfigurationManager(CloudClient cloudClient)
	{
		Config = JsonSerializer.Deserialize<Config>(PlayerPrefs.GetString(PREFS_KEY, "{}"), JsonSerializerOptions.Web);
	}

	public Config Config { get; private set; }

	public IEnumerator LoadConfigurationCr()
	{
		yield return TactileRequest.Send("getConfiguration", new object(), response =>
		{
			PlayerPrefs.SetString(PREFS_KEY, response.ToJsonString());
			Config = response.Deserialize<Config>(JsonSerializerOptions.Web);
		});
	}
}
