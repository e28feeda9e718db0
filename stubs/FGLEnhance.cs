// Stand-in for the FGL Enhance ads SDK: no ad service is reached. An ad is ready and, shown, plays
// to the end; a test may make it not ready or skipped.
using System;
using UnityEngine;

public static class FGLEnhance
{
    /// <summary>Test side: whether a rewarded ad is ready.</summary>
    public static bool RewardedAdReady = true;

    /// <summary>Test side: whether the player skips the ad before its end.</summary>
    public static bool SkipRewardedAd = false;

    public static bool IsRewardedAdReady(string a_placement)
    {
        return RewardedAdReady;
    }

    /// <summary>Plays the ad and reports whether it was watched to the end.</summary>
    public static void ShowRewardedAd(string a_placement, Action<bool> a_onDone)
    {
        Debug.Log("Ad: rewarded ad " + a_placement + (SkipRewardedAd ? " skipped" : " played to the end"));
        a_onDone(!SkipRewardedAd);
    }
}
