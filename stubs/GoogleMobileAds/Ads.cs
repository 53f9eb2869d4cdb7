// Stand-in for the Google Mobile Ads (AdMob) plugin (a plain stand-in: the ad service is not
// rebuilt). Every load succeeds; Show plays the ad at once and raises what a watched ad raises,
// each printed. A shown ad is used up until LoadAd runs again.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { Debug.Log("[AdMob] initialized, app id '" + appId + "'"); }
    }

    public class AdRequest
    {
        AdRequest() { }

        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Top }

    public class Reward : EventArgs
    {
        public Reward(string type, double amount) { Type = type; Amount = amount; }
        public string Type { get; private set; }
        public double Amount { get; private set; }
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("[AdMob] banner loaded");
            // Raised at once and never failing here; the AdMob plugin loads over the network and
            // reports later.
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }

        public void Show() { Debug.Log("[AdMob] banner shown"); }

        public void Hide() { Debug.Log("[AdMob] banner hidden"); }
    }

    public class InterstitialAd
    {
        bool loaded;

        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            Debug.Log("[AdMob] interstitial loaded");
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) { Debug.Log("[AdMob] interstitial not loaded: nothing shown"); return; }
            loaded = false;
            Debug.Log("[AdMob] interstitial shown");
            Debug.Log("[AdMob] interstitial closed");
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }

        /// <summary>Releases the ad: it can no longer be shown.</summary>
        public void Destroy() { loaded = false; }
    }

    public class RewardBasedVideoAd
    {
        static readonly RewardBasedVideoAd instance = new RewardBasedVideoAd();
        bool loaded;

        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdCompleted;

        RewardBasedVideoAd() { }

        public static RewardBasedVideoAd Instance { get { return instance; } }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            // Set at once here; in the plugin IsLoaded stays false until a network load finishes,
            // and loading can fail.
            loaded = true;
            Debug.Log("[AdMob] rewarded video loaded");
        }

        public bool IsLoaded() { return loaded; }

        /// <summary>Watched to the end: rewarded, completed, then closed.</summary>
        public void Show()
        {
            if (!loaded) { Debug.Log("[AdMob] rewarded video not loaded: nothing shown"); return; }
            loaded = false;
            Debug.Log("[AdMob] rewarded video shown");
            var reward = new Reward("reward", 1);
            Debug.Log("[AdMob] rewarded video rewarded " + reward.Amount + " " + reward.Type);
            // Here the three events fire at once within Show; the plugin raises them later, while
            // and after the ad plays.
            if (OnAdRewarded != null) OnAdRewarded(this, reward);
            Debug.Log("[AdMob] rewarded video completed");
            if (OnAdCompleted != null) OnAdCompleted(this, EventArgs.Empty);
            Debug.Log("[AdMob] rewarded video closed");
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }
    }
}
