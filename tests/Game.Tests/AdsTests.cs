/*
 * Checks how ads and the ad-removal purchase behave online and offline. Offline is switched on
 * through GAME_OFFLINE and a fill failure through GAME_AD_NO_FILL, and results are read from the
 * lines the engine printed, PlayerPrefs, Info.pro and the objects left in the scene.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class AdsTests : EngineTest
    {
        static void GoOffline()
        {
            // The variable is set before StandInEngine.Reset; EngineTest's constructor clears it
            // again for the next test.
            Environment.SetEnvironmentVariable("GAME_OFFLINE", "1");
            StandInEngine.Reset();
        }

        static string Communique() => Find("Canvas/Communique/Text").GetComponent<Text>().text;

        /// <summary>
        /// A DNA of 1 wins the running mission; GameTests reaches the same win with 0.6 then 0.4.
        /// </summary>
        static void WinMission() => Do("call Controller SetDNA 1", "frames 2");

        [Theory]
        [InlineData(false, false)]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void WonMissionShowsAnInterstitialOnlineAndTheBannerOffline(bool offline, bool noFill)
        {
            if (offline) GoOffline();
            if (noFill) Environment.SetEnvironmentVariable("GAME_AD_NO_FILL", "1");
            PlayNewCreature(false);
            WinMission();
            Assert.Equal("关卡完成", Find("Canvas/GameOver/Text").GetComponent<Text>().text);
            Assert.Equal(1, Progress.mission);
            // An ad that fails to load is not shown, but destroyed all the same.
            Assert.Equal(!offline && !noFill, printed.Contains("Ad shown: interstitial YOUR_INTERSTITIAL_AD_UNIT_ID (audio paused)"));
            // Online the interstitial is destroyed whether or not it filled, and audio ends
            // unpaused either way; the banner appears only offline.
            Assert.Equal(!offline, printed.Contains("Ad destroyed: interstitial YOUR_INTERSTITIAL_AD_UNIT_ID"));
            Assert.False(AudioListener.pause);
            Assert.Equal(offline, Find("Banner(Clone)") != null);
            AssertNoErrors();
        }

        [Theory]
        [InlineData(false, "Failure: Payment Declined")]
        [InlineData(true, "Internet Connection Required")]
        public void ShopAnswersUnpaidAndADuplicateCompletesOnlyOnline(bool offline, string answer)
        {
            if (offline) GoOffline();
            StartGame();
            Do("frames 1", "call Canvas/Main/Top/Shop PurchaseProduct", "frames 2");
            Assert.Equal(answer, Communique());
            Assert.False(PlayerPrefs.HasKey("adsremoved"));
            Assert.False(Info.pro);
            Assert.NotNull(Find("Canvas/Main/DeveloperAd(Clone)"));

            // DuplicateTransaction is fed straight to the RemoveAds failure handler with an empty
            // Product: online it completes the removal, offline the earlier answer stays and the
            // developer ad remains.
            Find("Canvas/Main/Top/Shop").GetComponent<RemoveAds>().OnFailure(new Product(), PurchaseFailureReason.DuplicateTransaction);
            Do("frames 2");
            Assert.Equal(offline ? answer : "Thank you very much for your support!", Communique());
            Assert.Equal(!offline, PlayerPrefs.HasKey("adsremoved"));
            Assert.Equal(offline, Find("Canvas/Main/DeveloperAd(Clone)") != null);
            AssertNoErrors();
        }

        [Fact]
        public void PaidAnswerRemovesAdsAndTheNextStartIsAdFree()
        {
            StartGame();
            Do("frames 1");
            // A paid answer removes ads at once: the flag is saved as 1, and the developer ad and
            // the Shop button both go.
            Find("Canvas/Main/Top/Shop").GetComponent<IAPButton>().AnswerPaid();
            Do("frames 5");
            Assert.Equal(1, PlayerPrefs.GetInt("adsremoved"));
            Assert.Equal("Thank you very much for your support!", Communique());
            Assert.Null(Find("Canvas/Main/DeveloperAd(Clone)"));
            Assert.Null(Find("Canvas/Main/Top/Shop"));

            // A new start on the same save: no developer ad, no interstitial after a win.
            Info.pro = false;
            // Same save folder, fresh engine and Info.pro cleared, so only the new start itself
            // can set pro again.
            StandInEngine.Reset();
            StartGame();
            Do("frames 1");
            Assert.True(Info.pro);
            Assert.Null(Find("Canvas/Main/DeveloperAd(Clone)"));
            // 1 + 69 frames match the 70 that PlayNewCreature waits; the rest repeats its
            // default-legs set-up.
            Do("frames 69", "call BodyShape ApplyChanges", "frames 2", "drag 100 700 1522 378", "call Editor Finish", "frames 2");
            WinMission();
            Assert.Equal(1, Progress.mission);
            Assert.DoesNotContain(printed, line => line.StartsWith("Ad shown"));
            Assert.Null(Find("Banner(Clone)"));
            AssertNoErrors();
        }
    }
}
