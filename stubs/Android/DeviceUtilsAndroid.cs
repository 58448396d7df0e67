// Stand-in for the Android device-settings plugin: answers from the device seed StubData/Android/device.json.
using System;
using System.IO;
using System.Text.Json;

/// <summary>
/// Reads the file once and caches it, so its values never change, unlike live Android settings.
/// </summary>
public static class DeviceUtilsAndroid
{
	static JsonElement? seed;

	internal static JsonElement Seed
	{
		get
		{
			seed ??= JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StubData", "Android", "device.json"))).RootElement;
			return seed.Value;
		}
	}

	public static int getAccelerometerRotation()
	{
		return Seed.GetProperty("accelerometerRotation").GetInt32();
	}

	public static int getUserRotation(int defaultValue)
	{
		return Seed.TryGetProperty("userRotation", out JsonElement e) ? e.GetInt32() : defaultValue;
	}
}
