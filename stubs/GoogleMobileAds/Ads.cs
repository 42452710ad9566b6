// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): no ad network is reached. An
// interstitial loads at once, or fails to load (OnAdFailedToLoad) while GAME_AD_NO_FILL=1 says the network has no
// ad to serve; Show prints that an ad was shown and raises OnAdOpening, then OnAdClosed.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) => Debug.Log("Ads initialised: " + appId);
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    public class InterstitialAd
    {
        private readonly string adUnitId;
        private bool loaded;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            loaded = Environment.GetEnvironmentVariable("GAME_AD_NO_FILL") != "1";
            if (loaded) return;
            Debug.Log("Ad failed to load: interstitial " + adUnitId);
            OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (!loaded) return;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            Debug.Log("Ad shown: interstitial " + adUnitId + (AudioListener.pause ? " (audio paused)" : string.Empty));
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            loaded = false;
            Debug.Log("Ad destroyed: interstitial " + adUnitId);
        }
    }

    /// <summary>
    /// Nothing here loads a reward video.
    /// </summary>
    public class RewardBasedVideoAd
    {
        public bool IsLoaded() => false;

        public void Show() => Debug.Log("Ad shown: reward video");
    }
}
