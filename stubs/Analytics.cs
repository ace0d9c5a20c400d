// Stand-in for the analytics plug-in (Analytics, GoogleUniversalAnalytics): hits are recorded
// and logged, never sent; the player's opt-out is kept in PlayerPrefs and stops them.
using System.Collections.Generic;
using UnityEngine;

public class GoogleUniversalAnalytics
{
    private static GoogleUniversalAnalytics _instance;
    public static GoogleUniversalAnalytics Instance { get { return _instance ?? (_instance = new GoogleUniversalAnalytics()); } }

    public List<string> hits = new List<string>();

    public void sendEventHit(string category, string action, string label = null, int value = -1)
    {
        if (PlayerPrefs.GetInt(Analytics.OptOutKey) == 1) return;
        string hit = category + "/" + action + (string.IsNullOrEmpty(label) ? "" : "/" + label) + (value < 0 ? "" : "/" + value);
        hits.Add(hit);
        Debug.Log("Analytics hit " + hit);
    }
}

public class Analytics
{
    internal const string OptOutKey = "GoogleUniversalAnalytics_optOut";
    private static Analytics _instance;
    public static Analytics Instance { get { return _instance ?? (_instance = new Analytics()); } }
    public static GoogleUniversalAnalytics gua { get { return GoogleUniversalAnalytics.Instance; } }

    public static void setPlayerPref_disableAnalyticsByUserOptOut(bool disable)
    {
        PlayerPrefs.SetInt(OptOutKey, disable ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void OnLevelFirstPlay(string level) { gua.sendEventHit("Level", "FirstPlay", level); }
    public void OnCoinsUsed(string level, int coins) { gua.sendEventHit("Coins", "Used", level, coins); }
    public void OnQuit(int rewardsWatched) { gua.sendEventHit("Behavior", "Quit", "rewards", rewardsWatched); }
}
