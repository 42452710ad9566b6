/*
 * Shows interstitial ads through the Google Mobile Ads SDK and handles the revive reward.
 * Interstitial does nothing for pro users and spawns the banner object when offline. Otherwise it
 * loads an ad and starts a coroutine that shows it once loaded. RewardVideo calls ResumeGame at
 * once without loading an ad. EnableGameOverWindow restores the game-over window only while the
 * loading text is shown.
 */
using System;
using System.Collections;
using GoogleMobileAds.Api;
using UnityEngine;

public class Plug : MonoBehaviour {
    private string adUnitId;
    private string rewardId;
    public GameObject banner;

    private void Awake() {
        // Registers itself so Controller can reach it through Library.plug.
        Library.plug = this;

        string appId = "YOUR_ADMOB_APP_ID";

        adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        rewardId = "YOUR_REWARDED_AD_UNIT_ID";

        MobileAds.Initialize(appId);
    }

    public void Interstital() {
        if (Info.pro) return;

        if (Application.internetReachability == NetworkReachability.NotReachable) {
            Instantiate(banner);
        } else {
            var interstitial = new InterstitialAd(adUnitId);
            // All audio stays paused while the ad is open. The ad is destroyed once it closes.
            interstitial.OnAdOpening += HandleOnAdOpened;
            interstitial.OnAdClosed += HandleOnAdClosed;
            interstitial.OnAdClosed += (sender, args) => interstitial.Destroy();
            // A failed load ends the polling, destroys the ad and runs the failure handler.
            var failed = false;
            interstitial.OnAdFailedToLoad += (sender, args) => { failed = true; interstitial.Destroy(); };
            interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;

            AdRequest request = new AdRequest.Builder().Build();
            interstitial.LoadAd(request);

            // The failed flag is captured by both the failure handler and this lambda, so the
            // coroutine sees a failure reported later.
            StartCoroutine(CheckingInterstital(interstitial, () => failed));
        }
    }

    public void RewardVideo() => HandleOnAdRewarded(null, null);

    #region enumerator: CheckingInterstital / CheckingReward
    private IEnumerator CheckingInterstital(InterstitialAd interstitial, Func<bool> failed) {
        // Polls every frame until the ad is loaded or has failed to load. A loaded ad is shown.
        yield return new WaitWhile(() => !interstitial.IsLoaded() && !failed());

        if (failed()) yield break;
        interstitial.Show();
    }

    private IEnumerator CheckingReward(RewardBasedVideoAd rewardVideo) {
        yield return new WaitWhile(() => !rewardVideo.IsLoaded());

        rewardVideo.Show();

        // Real time keeps running while Time.timeScale is 0 on the game-over screen.
        yield return new WaitForSecondsRealtime(1.0f);

        EnableGameOverWindow();
    }
    #endregion

    #region methods: HandleOnAdOpened / HandleOnAdClosed / HandleOnAdFailedToLoad / HandleOnAdRewarded / EnableGameOverWindow
    public void HandleOnAdOpened(object sender, EventArgs args) => AudioListener.pause = true;
    public void HandleOnAdClosed(object sender, EventArgs args) => AudioListener.pause = false;
    public void HandleOnAdFailedToLoad(object sender, EventArgs args) => EnableGameOverWindow();
    public void HandleOnAdRewarded(object sender, EventArgs args) => Library.controller.ResumeGame();

    private static void EnableGameOverWindow() {
        // Returns unless the loading text is active, so it only undoes the state set up by
        // Controller.RewardVideo.
        if (!Library.controller.loadingText.activeSelf) return;

        Library.controller.gameOver.SetActive(true);
        Library.controller.loadingText.SetActive(false);
    }
    #endregion
}
