// Stand-in for the PlayerPrefsX plug-in: a long kept in PlayerPrefs, 0 when it is missing.
using System.Globalization;
using UnityEngine;

public static class PlayerPrefsX
{
    public static long GetLong(string key)
    {
        long value;
        return long.TryParse(PlayerPrefs.GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
    }

    public static void SetLong(string key, long value)
    {
        PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
    }
}
