/*
 * Stores string arrays and lists in PreviewLabs.PlayerPrefs as one string joined by a separator
 * character, and reads them back by splitting on it; the separator defaults to newline.
 */
using System.Collections.Generic;
using System;
using PreviewLabs;
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public static class PlayerPrefsX
{
	public static bool SetStringArray(string key, char separator, params string[] stringArray)
	{
		// An empty array is not stored and returns false, so any previously saved value stays.
		if (stringArray.Length == 0)
		{
			return false;
		}
		try
		{
			PlayerPrefs.SetString(key, string.Join(separator.ToString(), stringArray));
		}
		catch (Exception ex)
		{
			Debug.LogWarning("Exception : " + ex);
			return false;
		}
		return true;
	}

	public static bool SetStringList(string key, char separator, List<string> stringList)
	{
		return SetStringArray(key, separator, stringList.ToArray());
	}

	public static bool SetStringList(string key, List<string> stringList)
	{
		return SetStringList(key, '\n', stringList);
	}

	public static string[] GetStringArray(string key, char separator = '\n')
	{
		if (PlayerPrefs.HasKey(key))
		{
			// Elements that contain the separator split apart on read: ["a,b","c"] saved with ','
			// comes back as three items.
			return PlayerPrefs.GetString(key).Split(separator);
		}
		return new string[0];
	}

	public static List<string> GetStringList(string key, char separator = '\n')
	{
		return new List<string>(GetStringArray(key, separator));
	}
}
