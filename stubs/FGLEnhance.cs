// Stand-in for the FGL Enhance ads SDK: no ad service is reached. An ad is always ready and, shown,
// plays to the end; a test may make the player skip it.
using System;
using UnityEngine;

public static class FGLEnhance
{
    /// <summary>Test side: whether the player skips the ad before its end.</summary>
    public static bool SkipRewardedAd = false;

    public static bool IsRewardedAdReady(string a_placement)
    {
        return true;
    }

    /// <summary>Plays the ad and reports whether it was watched to the end.</summary>
    public static void ShowRewardedAd(string a_placement, Action<bool> a_onDone)
    {
        Debug.Log("Ad: rewarded ad " + a_placement + (SkipRewardedAd ? " skipped" : " played to the end"));
        a_onDone(!SkipRewardedAd);
    }
}
