// Stand-in for the EncryptedPlayerPrefs helper: PlayerPrefs values guarded by a check hash; own code.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>Each value is kept under its key with a SHA-256 check under key + "_h";
/// a missing or wrong check makes Get return the default.</summary>
public static class EncryptedPlayerPrefs
{
    const string sSalt = "runner-prefs-7c1f";

    static string Hash(string _sKey, string _sValue)
    {
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(_sKey + _sValue + sSalt)));
    }

    static bool Valid(string _sKey, string _sValue)
    {
        return PlayerPrefs.GetString(_sKey + "_h", "") == Hash(_sKey, _sValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.SetString(key + "_h", Hash(key, value.ToString(CultureInfo.InvariantCulture)));
    }

    public static int GetInt(string key, int defaultValue)
    {
        int iValue = PlayerPrefs.GetInt(key, defaultValue);
        return Valid(key, iValue.ToString(CultureInfo.InvariantCulture)) ? iValue : defaultValue;
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.SetString(key + "_h", Hash(key, value));
    }

    public static string GetString(string key, string defaultValue)
    {
        string sValue = PlayerPrefs.GetString(key, defaultValue);
        return Valid(key, sValue) ? sValue : defaultValue;
    }
}
