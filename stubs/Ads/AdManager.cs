// Stand-in for the ads plugin: prints what it is asked; a rewarded video is always ready (the game grants it on desktop).
using UnityEngine;

public static class AdManager
{
    static System.Action rewardVideoCompletion;

    public static void Init()
    {
        Debug.Log("Ads initialised");
    }

    public static void ShowInterstial(bool showImmediately = true)
    {
        Debug.Log("Interstitial shown");
    }

    public static bool ShowRewardedVideo()
    {
        Debug.Log("Rewarded video shown");
        return true;
    }

    public static void RegisterRewardVideoCompletion(System.Action onComplete)
    {
        rewardVideoCompletion = onComplete;
    }

    public static void UnRegisterRewardVideoCompletion()
    {
        rewardVideoCompletion = null;
    }
}
