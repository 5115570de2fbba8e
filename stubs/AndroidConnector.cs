// Stand-in for the Android device's installer query: the store that installed the app is env ANDROID_INSTALLER, else none.
using System;

public static class AndroidConnector
{
	public static string AndroidInstallerPackage()
	{
		return Environment.GetEnvironmentVariable("ANDROID_INSTALLER");
	}
}
