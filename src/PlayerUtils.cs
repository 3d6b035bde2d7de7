/*
 * Thin key-value wrappers over PlayerPrefs for ints and strings. GetInt falls back to 0 when no
 * default is given, while GetString needs an explicit default. The Save methods only set values
 * and never call PlayerPrefs.Save.
 */
using UnityEngine;

/// <summary>
/// Saved values, straight over PlayerPrefs.
/// </summary>
public class PlayerUtils
{
    public static int GetInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static string GetString(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void Save(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static void Save(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }
}
