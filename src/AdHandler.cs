using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rewarded ads through the ads SDK.
/// </summary>
public static class AdHandler
{
    /// <summary>
    /// Shows a rewarded ad: granted when watched to the end; a_onNotReady when no ad is ready,
    /// a_onSkipped when the player leaves it early.
    /// </summary>
    public static void ShowRewardedAd(string a_placement, string a_rewardType, System.Action a_onGranted, System.Action a_onNotReady, System.Action a_onSkipped, KeyValuePair<string, string> a_extra = default(KeyValuePair<string, string>))
    {
        if (!FGLEnhance.IsRewardedAdReady(a_rewardType))
        {
            Debug.Log("No rewarded ad ready for " + a_placement);
            a_onNotReady();
            return;
        }
        Debug.Log("Rewarded ad for " + a_placement + (a_extra.Key != null ? " (" + a_extra.Key + " " + a_extra.Value + ")" : string.Empty));
        FGLEnhance.ShowRewardedAd(a_placement, (bool a_watched) =>
        {
            if (a_watched)
            {
                a_onGranted();
            }
            else
            {
                a_onSkipped();
            }
        });
    }
}
