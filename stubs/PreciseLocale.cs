// Stand-in for the Precise Locale plugin: the device's region, from the process locale (env LANG).
using System;
using System.Text.RegularExpressions;

namespace GameExtensions
{
	public static class PreciseLocale
	{
		// de_DE.UTF-8 gives "DE"; C, POSIX or unset give "".
		public static string GetRegion()
		{
			return Regex.Match(Environment.GetEnvironmentVariable("LANG") ?? "", "_([A-Za-z]{2})").Groups[1].Value.ToUpperInvariant();
		}
	}
}
