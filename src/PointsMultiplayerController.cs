/*
 * Keeps a timed points multiplier in PlayerPrefs. SetMultiplayer stores the value with an expiry
 * of now plus maxDuration seconds. GetMultiplayer returns that value until the expiry passes;
 * after that it deletes both keys and reports -1. Only SetReskinDetails sets maxDuration, so it
 * has to run first; before it the duration is zero and the expiry is the current time.
 */
using UnityEngine;
using System;

public static class PointsMultiplayerController 
{
    private const string pointsMultiplierActiveKey = "pointsMultActive";
    private const string pointsMultiplierExpiryKey = "pointsMultExpiry";
    public static int timeInMinutesFor2X = 10;
    private static float maxDuration;
    public static int GetMultiplayer()
    {
        if (PlayerPrefs.HasKey(pointsMultiplierExpiryKey))
        {
            DateTime expiryDate = GetExpiryDateTime();
            // Compare is non-negative while the expiry is now or later, so the multiplier still
            // counts at the exact expiry moment.
            int diff = DateTime.Compare(expiryDate, DateTime.Now);
            if (diff >= 0)
                return PlayerPrefs.GetInt(pointsMultiplierActiveKey, -1);
            else
            {
                PlayerPrefs.DeleteKey(pointsMultiplierActiveKey);
                PlayerPrefs.DeleteKey(pointsMultiplierExpiryKey);
                return -1;
            }
        }

        return -1;
    }

    public static void SetMultiplayer(int multiplier)
    {
        DateTime expiryDate = DateTime.Now.AddSeconds(maxDuration);
        PlayerPrefs.SetInt(pointsMultiplierActiveKey, multiplier);
        // Saved with ToString and read back with DateTime.Parse in GetExpiryDateTime, both under
        // the current culture.
        PlayerPrefs.SetString(pointsMultiplierExpiryKey, expiryDate.ToString());
        PlayerPrefs.Save();
    }

    public static DateTime GetExpiryDateTime()
    {
        if (PlayerPrefs.HasKey(pointsMultiplierExpiryKey))
        {
            return DateTime.Parse(PlayerPrefs.GetString(pointsMultiplierExpiryKey));
        }

        return DateTime.Now;
    }

    public static void SetReskinDetails(int bonusTime)
    {
        timeInMinutesFor2X = bonusTime;
        // Converts minutes to seconds, e.g. 10 minutes become 600 seconds of multiplier time.
        maxDuration = timeInMinutesFor2X * 60f;
    }

}
