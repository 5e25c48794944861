// Stand-in for the VoodooSauce ad SDK, which can't be had here: no ad is shown; each call logs its
// placement, an interstitial closes at once and a rewarded video counts as watched.
using System;
using UnityEngine;

public static class VoodooSauce
{
    public static void ShowInterstitial(Action onClosed, bool ignoreConditions, string placement)
    {
        Debug.Log("VoodooSauce: interstitial " + placement);
        onClosed();
    }

    public static void HideCrossPromo()
    {
        Debug.Log("VoodooSauce: cross promo hidden");
    }

    public static void ShowRewardedVideo(Action<bool> onComplete, string placement)
    {
        Debug.Log("VoodooSauce: rewarded video " + placement);
        onComplete(true);
    }
}
