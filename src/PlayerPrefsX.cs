using UnityEngine;

/// <summary>
/// A Vector3 kept in PlayerPrefs as three floats under the key with _x, _y and _z added.
/// </summary>
public static class PlayerPrefsX
{
    public static bool SetVector3(string key, Vector3 vector)
    {
        PlayerPrefs.SetFloat(key + "_x", vector.x);
        PlayerPrefs.SetFloat(key + "_y", vector.y);
        PlayerPrefs.SetFloat(key + "_z", vector.z);
        PlayerPrefs.Save();
        return true;
    }

    public static Vector3 GetVector3(string key)
    {
        return new Vector3(PlayerPrefs.GetFloat(key + "_x"), PlayerPrefs.GetFloat(key + "_y"), PlayerPrefs.GetFloat(key + "_z"));
    }
}
