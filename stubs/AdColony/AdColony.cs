// Stand-in for the AdColony video ad SDK (global namespace, as the SDK's plug-in is). Every
// configured zone has an ad; showing one plays it at once and reports it watched to the
// callbacks that the game set.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AdColony
{
    public static Action OnVideoStarted;
    public static Action<bool> OnVideoFinished;
    public static Action<bool, string, int> OnV4VCResult;
    public static Action<bool, string> OnAdAvailabilityChange;

    private static readonly HashSet<string> _zones = new HashSet<string>();

    public static void Configure(string appVersion, string appId, string[] zoneIds)
    {
        _zones.Clear();
        _zones.UnionWith(zoneIds);
        foreach (string zoneId in zoneIds)
            OnAdAvailabilityChange?.Invoke(true, zoneId);
    }

    public static bool IsV4VCAvailable(string zoneId)
    {
        return _zones.Contains(zoneId);
    }

    // Plays a video ad of the zone.
    public static void ShowVideoAd(string zoneId)
    {
        Play(zoneId);
    }

    // Plays a rewarded ad of the zone and reports the reward (1 of the zone's reward); with
    // showPrePopup the SDK would ask first, which the stand-in skips.
    public static void ShowV4VC(bool showPrePopup, string zoneId)
    {
        if (Play(zoneId))
            OnV4VCResult?.Invoke(true, "reward", 1);
    }

    public static void OfferV4VC(bool showPostPopup, string zoneId)
    {
        ShowV4VC(false, zoneId);
    }

    private static bool Play(string zoneId)
    {
        bool shown = IsV4VCAvailable(zoneId);
        Debug.Log("AdColony: " + (shown ? "ad watched in zone " : "no ad in zone ") + zoneId);
        if (shown)
            OnVideoStarted?.Invoke();
        OnVideoFinished?.Invoke(shown);
        return shown;
    }
}
