using System;
using UnityEngine;

/// <summary>
/// Dates in PlayerPrefs, kept as their ticks in a string.
/// </summary>
public static class PlayerPrefsUtils
{
	public static bool HasDateTime(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public static DateTime GetDateTime(string key)
	{
		if (!HasDateTime(key))
			return DateTime.MinValue;
		return new DateTime(long.Parse(PlayerPrefs.GetString(key)));
	}

	public static void SetDateTime(string key, DateTime value)
	{
		PlayerPrefs.SetString(key, value.Ticks.ToString());
	}
}
