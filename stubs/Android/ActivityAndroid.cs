// Stand-in for the Android activity plugin: installed packages come from the device seed; launching prints a line.
using System;
using System.Linq;

public static class ActivityAndroid
{
	public static bool isPackageInstalled(string packageName)
	{
		return DeviceUtilsAndroid.Seed.GetProperty("installedPackages").EnumerateArray().Any(p => p.GetString() == packageName);
	}

	public static void launchOtherApp(string packageName)
	{
		Console.WriteLine("launch " + packageName);
	}
}
