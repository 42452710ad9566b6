using GoogleMobileAds.Api;
using System;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Client interface for InterstitialAd.
    /// </summary>
    public interface IInterstitialClient
    {
        // Raised when an ad is estimated to have finished loading.
        event EventHandler<EventArgs> OnAdLoaded;

        // Raised when an ad fails to load into the interstitial.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Raised when the ad is shown as a result of
        // Interstitial.Show() being called.
        event EventHandler<EventArgs> OnAdOpening;

        // Raised when the interstitial is closed.
        event EventHandler<EventArgs> OnAdClosed;

        // Raised when the ad click caused the user to leave the application.
        event EventHandler<EventArgs> OnAdLeavingApplication;

        /// <summary>
        /// Creates an interstitial.
        /// </summary>
        /// <param name="adUnitId">Ad unit identifier.</param>
        void CreateInterstitialAd(string adUnitId);

        /// <summary>
        /// Loads the ad.
        /// </summary>
        /// <param name="request">Ad request.</param>
        void LoadAd(AdRequest request);

        /// <summary>
        /// Checks if the interstitial is loaded and ready to be displayed.
        /// </summary>
        /// <returns><c>true</c>, if the interstitial is loaded,
        /// <c>false</c> otherwise.</returns>
        bool IsLoaded();

        /// <summary>
        /// Shows the interstitial ad.
        /// </summary>
        void ShowInterstitial();

        /// <summary>
        /// Destroys the interstitial.
        /// </summary>
        void DestroyInterstitial();
    }
}
