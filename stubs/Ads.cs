// Stand-in for the mobile ads plug-in (Advertisements, BannerPosition, MobileAds.ScreenWriter).
// No ad network is reached: ads are available once initialised, the banner is state the host
// shows, an interstitial counts as shown and closes, a rewarded video reports it was watched.
using System;
using UnityEngine;

public enum BannerPosition { TOP, BOTTOM }

public class Advertisements
{
    private static Advertisements _instance;
    public static Advertisements Instance { get { return _instance ?? (_instance = new Advertisements()); } }

    public bool debug;
    public bool initialized;
    public bool bannerShown;
    public BannerPosition bannerPosition;
    public int interstitialsShown;
    public int rewardedVideosShown;

    public void Initialize() { initialized = true; Debug.Log("Ads initialised"); }

    public bool IsBannerAvailable() { return initialized; }
    public void ShowBanner(BannerPosition position) { if (initialized) { bannerShown = true; bannerPosition = position; } }
    public void HideBanner() { bannerShown = false; }

    public bool IsInterstitialAvailable() { return initialized; }
    public void ShowInterstitial(Action closed)
    {
        if (!initialized) return;
        interstitialsShown++;
        if (closed != null) closed();
    }

    public bool IsRewardVideoAvailable() { return initialized; }
    public void ShowRewardedVideo(Action<bool> completed)
    {
        bool shown = initialized;
        if (shown) rewardedVideosShown++;
        if (completed != null) completed(shown);
    }
}

namespace MobileAds
{
    public static class ScreenWriter
    {
        public static void Write(string text) { Debug.Log(text); }
    }
}
