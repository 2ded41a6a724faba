/*
 * Tests AdsManager and ActivateInteraction by driving the ad network classes through the engine's
 * frame loop by hand. AdsStartUp, an xUnit class fixture built once, empties the scene, takes
 * AdsManager.defaultManager and runs two frames while Capture keeps the console text, so the
 * start-up test can check print order. xUnit builds AdsTests anew for each test; its constructor
 * turns fill back on, requests an interstitial if AdMob has none and runs 1.1 s so earlier ads
 * close and reload. All tests share one AdsManager, the networks' static state and PlayerPrefs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GoogleMobileAds.Api;
using Heyzap;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Starts AdsManager's one instance for the whole run and keeps what it printed meanwhile.
/// </summary>
public class AdsStartUp {

	public readonly string output;

	public AdsStartUp () {
		SceneManager.LoadScene ("Menu");
		output = AdsTests.Capture (() => {
			Assert.NotNull (AdsManager.defaultManager);
			// The second frame runs timers that callbacks in the first one queued.
			Engine.Frame ();
			Engine.Frame ();
		});
	}
}

/// <summary>
/// AdsManager and ActivateInteraction over the ad network stand-ins. Each test begins once the ads
/// shown before it have closed and loaded again, a failed interstitial requested anew.
/// </summary>
public class AdsTests : IClassFixture<AdsStartUp> {

	readonly AdsStartUp startUp;
	readonly AdsManager ads = AdsManager.defaultManager;

	public AdsTests (AdsStartUp startUp) {
		this.startUp = startUp;
		MobileAds.noFill = false;
		if (!ads.AdmobAvailable ()) {
			ads.ShowAdmobInterstitial ();
		}
		// Shown ads close one second after Show and reload on the frames after, so 1.1 s covers
		// both.
		Engine.Run (1.1f);
	}

	/// <summary>
	/// The finally restores the console even when the action throws, as a failed assertion does.
	/// </summary>
	public static string Capture (Action action) {
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter ();
		Console.SetOut (output);
		try {
			action ();
		} finally {
			Console.SetOut (console);
		}
		return output.ToString ();
	}

	/// <summary>
	/// Trim also drops a trailing \r, so a line matches with either line ending.
	/// </summary>
	static int Count (string text, string line) => text.Split ('\n').Count (l => l.Trim () == line);

	static string Scene => SceneManager.GetActiveScene ().name;

	/// <summary>
	/// Read by reflection, so it depends on the private field keeping the name bannerView.
	/// </summary>
	static BannerView Banner => (BannerView)typeof (AdsManager).GetField ("bannerView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue (AdsManager.defaultManager);

	[Fact]
	public void StartUpLoadsAdMobFirstThenStartsTheOtherNetworksOnce () {
		string output = startUp.output;
		Assert.True (output.IndexOf ("AdMob InterstitialAd YOUR_ADMOB_LOADING_INTERSTITIAL_ID loaded") < output.IndexOf ("Unity Ads initialized"));
		Assert.Equal (1, Count (output, "Unity Ads initialized"));
		Assert.Equal (1, Count (output, "Heyzap started"));
		Assert.Contains ("AdMob RewardBasedVideoAd YOUR_ADMOB_REWARDED_ID loaded", output);
		Assert.False (Banner.visible);
		string later = Capture (() => {
			ads.ShowAdmobInterstitial ();
			Engine.Run (1.1f);
		});
		Assert.Contains ("AdMob InterstitialAd YOUR_ADMOB_INTERSTITIAL_ID loaded", later);
		Assert.DoesNotContain ("started", later);
		Assert.DoesNotContain ("initialized", later);
	}

	[Fact]
	public void PreLevelAndFailureAdsTakeTurnsAndFallBack () {
		ads.ShowPreLevelAd ();
		Assert.False (ads.AdmobAvailable ());
		Assert.True (Advertisement.IsReady ());
		// With the interstitial used, the failure ad is expected to take Unity's default video.
		ads.ShowFailureAd ();
		Assert.False (Advertisement.IsReady ());

		Engine.Run (1.1f);
		ads.ShowUnityAd ();
		Assert.False (Advertisement.IsReady ());
		ads.ShowPreLevelAd ();
		Assert.False (ads.AdmobAvailable ());

		// With no fill every AdMob load fails; ShowPreLevelAd is then expected to request again,
		// loaded one frame after fill is back.
		MobileAds.noFill = true;
		Engine.Run (1.1f);
		ads.ShowFailureAd ();
		Assert.False (Advertisement.IsReady ());
		MobileAds.noFill = false;
		ads.ShowPreLevelAd ();
		Engine.Frame ();
		Assert.True (ads.AdmobAvailable ());
	}

	[Fact]
	public void VictoryPauseAndQuitAdsFallBackToAnotherNetwork () {
		ads.ShowVictoryAd ();
		Assert.False (Advertisement.IsReady ());
		// Each second call finds the first network's ad used and must fall back; a shown Heyzap ad
		// is fetched again a frame later.
		ads.ShowVictoryAd ();
		Assert.False (HZInterstitialAd.IsAvailable ());
		Engine.Frame ();
		ads.ShowPauseAd ();
		Assert.False (Advertisement.IsReady ("rewardedVideo"));
		ads.ShowPauseAd ();
		Assert.False (HZInterstitialAd.IsAvailable ());
		Engine.Run (1.1f);
		ads.ShowQuitAd ();
		Assert.False (HZIncentivizedAd.IsAvailable ());
		ads.ShowQuitAd ();
		Assert.False (Advertisement.IsReady ());
		ads.ShowHeyzapInterstitial ();
		Assert.False (HZInterstitialAd.IsAvailable ());
	}

	[Fact]
	public void InterstitialLoadsTheNextSceneWhenItClosesOrFails () {
		SceneManager.LoadScene ("Level1");
		ads.ShowAdmobInterstitial ("Level2");
		Assert.False (ads.AdmobAvailable ());
		// Still Level1 at 0.9 s since the ad closes at 1 s; the 2 s limit ends the loop if the
		// scene never changes.
		Engine.Run (0.9f);
		Assert.Equal ("Level1", Scene);
		while (Scene != "Level2" && Time.timeSinceLevelLoad < 2f) {
			Engine.Frame ();
		}
		Assert.Equal ("Level2", Scene);
		string shown = Capture (() => {
			ads.ShowAdmobInterstitial ("Level3");
			Engine.Frame ();
		});
		Assert.Contains ("YOUR_ADMOB_INTERSTITIAL_ID shown", shown);
		Assert.Equal ("Level2", Scene);
		// With no fill the reload after closing fails, so the Level4 request has nothing to show
		// and is expected to load its scene within a frame.
		MobileAds.noFill = true;
		Engine.Run (1.1f);
		Assert.Equal ("Level3", Scene);
		ads.ShowAdmobInterstitial ("Level4");
		Engine.Frame ();
		MobileAds.noFill = false;
		Assert.Equal ("Level4", Scene);
	}

	[Fact]
	public void RewardedVideosAddCoinsOnlyWhenWatched () {
		int coins = PlayerPrefs.GetInt ("TotCoin");
		ads.ShowAdmobRewarded ();
		ads.ShowUnityRewarded ();
		Assert.False (ads.AdmobRewardedAvalaible () || ads.rewardedVideoAvailable ());
		// This pair finds nothing ready and must add no coins; 1.05 s lets the first two videos
		// finish, 500 coins in all.
		ads.ShowAdmobRewarded ();
		ads.ShowUnityRewarded ();
		Engine.Run (1.05f);
		Assert.Equal (coins + 500, PlayerPrefs.GetInt ("TotCoin"));
		Engine.Frame ();
		Assert.True (ads.AdmobRewardedAvalaible () && ads.rewardedVideoAvailable ());
	}

	[Fact]
	public void BannerShowsAndHides () {
		ads.ShowBanner ();
		Assert.True (Banner.visible);
		ads.HideBanner ();
		Assert.False (Banner.visible);
	}

	[Fact]
	public void AdButtonsMarkTheAdsThatAreNotReady () {
		ActivateInteraction buttons = Program.Add<ActivateInteraction> ("AdButtons", Vector3.zero);
		buttons.adbtn = Enumerable.Range (0, 3).Select (i => Program.Add<Transform> ("Button", Vector3.zero).gameObject).ToArray ();
		GameObject[] marks = buttons.adbtn.Select (b => Program.Add<Transform> ("NotReady", Vector3.zero, b.transform).gameObject).ToArray ();
		// With every ad ready one frame clears all marks; the three shows below are expected to
		// set all three.
		Engine.Frame ();
		Assert.DoesNotContain (marks, m => m.activeSelf);
		ads.ShowAdmobInterstitial ();
		ads.ShowPauseAd ();
		ads.ShowAdmobRewarded ();
		Engine.Frame ();
		Assert.All (marks, m => Assert.True (m.activeSelf));
		Engine.Run (1.1f);
		Assert.DoesNotContain (marks, m => m.activeSelf);
	}
}
