using GoogleMobileAds.Api;
using System;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Client interface for NativeExpressAdView.
    /// </summary>
    public interface INativeExpressAdClient
    {
        // Raised when the ad is estimated to have finished loading.
        event EventHandler<EventArgs> OnAdLoaded;

        // Raised when an ad fails to load into the native express ad view.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Raised when the user is about to return to the application after
        // clicking on the ad.
        event EventHandler<EventArgs> OnAdOpening;

        // Raised when the user returned from the ad to the application.
        event EventHandler<EventArgs> OnAdClosed;

        // Raised when the ad click caused the user to leave the application.
        event EventHandler<EventArgs> OnAdLeavingApplication;

        /// <summary>
        /// Creates a native express AdView.
        /// </summary>
        /// <param name="adUnitId">Ad unit identifier.</param>
        /// <param name="adSize">Ad size.</param>
        /// <param name="position">Ad position.</param>
        void CreateNativeExpressAdView(string adUnitId, AdSize adSize, AdPosition position);

        /// <summary>
        /// Creates a native express AdView.
        /// </summary>
        /// <param name="adUnitId">Ad unit identifier.</param>
        /// <param name="adSize">Ad size.</param>
        /// <param name="x">The x position where the ad will be placed in terms
        /// of points (1/160th of an inch).</param>
        /// <param name="y">The y position where the ad will be placed in terms
        /// of points (1/160th of an inch).</param>
        void CreateNativeExpressAdView(string adUnitId, AdSize adSize, int x, int y);

        /// <summary>
        /// Loads the native express ad.
        /// </summary>
        /// <param name="request">Request.</param>
        void LoadAd(AdRequest request);

        /// <summary>
        /// Shows the N E A.
        /// </summary>
        void ShowNativeExpressAdView();

        /// <summary>
        /// Hides the N E A.
        /// </summary>
        void HideNativeExpressAdView();

        /// <summary>
        /// Destroys the N E A.
        /// </summary>
        void DestroyNativeExpressAdView();
    }
}
