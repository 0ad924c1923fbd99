// Stand-ins for the ad, store and analytics plug-ins (not rebuilt): GoogleMobileAds.Api's banner,
// EasyStoreKit, FlurryAndroid and GA (GameAnalytics). Each prints what it is asked to do.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        private readonly string name;
        private AdSize(string name) { this.name = name; }
        public static readonly AdSize Banner = new AdSize("Banner");
        public static readonly AdSize IABBanner = new AdSize("IABBanner");
        public override string ToString() { return name; }
    }

    public enum AdPosition { Top, Bottom }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        private readonly string description;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            description = size + " banner at " + position + " (" + adUnitId + ")";
        }

        /// <summary>
        /// Only logs; the real BannerView fetches an ad over the network and raises load and
        /// failure events.
        /// </summary>
        public void LoadAd(AdRequest request) { Debug.Log("Ads: LoadAd " + description); }
        public void Show() { Debug.Log("Ads: Show " + description); }
        public void Hide() { Debug.Log("Ads: Hide " + description); }
    }
}

public static class EasyStoreKit
{
    public static string[] Identifiers = new string[0];

    public static void AssignIdentifiers(params string[] identifiers) { Identifiers = identifiers; }
}

public static class FlurryAndroid
{
    /// <summary>
    /// Only logs, as do the Flurry and GA calls below; the real plug-ins report to their analytics
    /// services.
    /// </summary>
    public static void onStartSession(string apiKey, bool locationEnabled, bool logEnabled)
    {
        Debug.Log("Flurry: onStartSession(" + apiKey + ", " + locationEnabled + ", " + logEnabled + ")");
    }

    public static void setUserID(string userId) { Debug.Log("Flurry: setUserID(" + userId + ")"); }

    public static void onEndSession() { Debug.Log("Flurry: onEndSession()"); }

    public static void logEvent(string eventId, Dictionary<string, string> parameters)
    {
        Debug.Log("Flurry: logEvent(" + eventId + ", {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "})");
    }
}

public static class GA
{
    public static class API
    {
        public static class Design
        {
            public static void NewEvent(string eventName, float value)
            {
                Debug.Log("GA: Design.NewEvent(" + eventName + ", " + value.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")");
            }
        }
    }
}
