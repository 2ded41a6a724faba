/*
 * A single lazily created manager runs three ad networks: AdMob, Unity Ads and Heyzap. Its
 * constructor starts AdMob, loads the first interstitial and rewarded video, and wires up their
 * event handlers. Unity Ads, Heyzap and the banner start later, once each, from the first
 * interstitial load or load-failure event. Every Show method picks whichever network is ready, in
 * a fixed or alternating order. An interstitial can carry a pending scene that loads when the ad
 * closes or fails. Rewarded results reach a stored callback that adds coins to PlayerPrefs.
 */
using System;
using UnityEngine;
using Heyzap;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class AdsManager {
	/// <summary>
	/// Held for the whole run and created on first access to defaultManager.
	/// </summary>
	private static AdsManager _manager = null;

	public string admobAppID = "YOUR_ADMOB_APP_ID";
	public string admobBannerID = "YOUR_ADMOB_BANNER_ID";

	public string admobInterstitialID = "YOUR_ADMOB_INTERSTITIAL_ID";
	public string admobLoadingInterstitialID = "YOUR_ADMOB_LOADING_INTERSTITIAL_ID";

	public string admobRewardedID = "YOUR_ADMOB_REWARDED_ID";

	public string heyzapPublisherID = "YOUR_HEYZAP_PUBLISHER_ID";

	public string unityGameID = "YOUR_UNITY_GAME_ID";

	private bool testMode = false;

	/// <summary>
	/// Scene to open once the current interstitial closes or fails to load. It is cleared after
	/// use.
	/// </summary>
	private string SceneToLoad = string.Empty;

	BannerView bannerView;
	InterstitialAd interstitial;
	RewardBasedVideoAd rewardBasedVideo;

	/// <summary>
	/// Callback for the AdMob rewarded video now on screen. ShowAdmobRewardedVideo sets it, and the
	/// failed, closed and rewarded handlers call it.
	/// </summary>
	System.Action<RewardedAdResult> _handler;

	/// <summary>
	/// Set after an interstitial fails to load, so later Show calls request a fresh one.
	/// RequestInterstitial clears it.
	/// </summary>
	bool shouldFetchNewAd = false;

	/// <summary>
	/// These one-shot guards stop Unity Ads, Heyzap and the banner from starting more than once,
	/// whichever interstitial event comes first.
	/// </summary>
	bool UnityInitialized = false;
	bool HeyzapInitialized = false;
	bool bannerInitialized = false;

	/// <summary>
	/// Each counter flips between 0 and 1 on every call of its Show method, which alternates the
	/// preferred network.
	/// </summary>
	private int preLevel = 0, failed = 0;

	private AdsManager(){
		if (testMode) {
			admobAppID = "ca-app-pub-3940256099942544~3347511713";
			admobBannerID = "ca-app-pub-3940256099942544/6300978111";
			admobInterstitialID = "ca-app-pub-3940256099942544/1033173712";
			admobLoadingInterstitialID = "ca-app-pub-3940256099942544/1033173712";
			admobRewardedID = "ca-app-pub-3940256099942544/5224354917";

		}

		// AdMob must be initialized before the interstitial and rewarded requests below.
		MobileAds.Initialize (admobAppID);

		RequestInterstitial ();

		// The constructor runs once, so handlers attach to this shared rewarded-video object only
		// once.
		this.rewardBasedVideo = RewardBasedVideoAd.Instance;

		// Called when an ad request has successfully loaded.
		this.rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
		// Called when an ad request failed to load.
		this.rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
		// Called when an ad is shown.
		this.rewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened;
		// Called when the ad starts to play.
		this.rewardBasedVideo.OnAdStarted += this.HandleRewardBasedVideoStarted;
		// Called when the user should be rewarded for watching a video.
		this.rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
		// Called when the ad is closed.
		this.rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
		// Called when the ad click caused the user to leave the application.
		this.rewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoLeftApplication;

		this.RequestRewardBasedVideo ();
	}

	/// <summary>
	/// The first access builds the manager, which starts AdMob loading as a side effect. Every
	/// later access returns the same object.
	/// </summary>
	public static AdsManager defaultManager{
		get{
			if (_manager == null) {
				_manager = new AdsManager ();
			}

			return _manager;
		}
	}

	#region AdMob
	#region Banner
	/// <summary>
	/// bannerView stays null until this runs, and this runs only from the first interstitial load
	/// or failure handler.
	/// </summary>
	void RequestBanner(){
		// Create a smart banner at the top of the screen.
		bannerView = new BannerView (admobBannerID, AdSize.SmartBanner, AdPosition.Top);

		AdRequest request = new AdRequest.Builder ().Build ();

		// Load the banner with the request.
		bannerView.LoadAd (request);

		bannerView.Hide (); //Do not need to show the banner right after loading it
	}
	#endregion

	#region Interstital
	/// <summary>
	/// The first call uses the loading-screen ID and then empties it, so every later request uses
	/// admobInterstitialID. For example, the constructor's request uses the loading ID and the
	/// reload after a close uses the regular one. Handlers attach to each new instance and are
	/// detached again before Destroy.
	/// </summary>
	void RequestInterstitial(){
		shouldFetchNewAd = false;
		// Initialize an InterstitialAd.
		if (admobLoadingInterstitialID.Length > 0) {
			interstitial = new InterstitialAd (admobLoadingInterstitialID);
			admobLoadingInterstitialID = string.Empty;
		} else {
			interstitial = new InterstitialAd (admobInterstitialID);
		}
			
		// Called when an ad request failed to load.
		this.interstitial.OnAdFailedToLoad += this.HandleOnAdFailedToLoad;
		// Called when the ad is closed.
		this.interstitial.OnAdClosed += this.HandleOnAdClosed;

		this.interstitial.OnAdLoaded += this.HandleOnAdLoaded;

		// Create an empty ad request.
		AdRequest request = new AdRequest.Builder().Build();
		// Load the interstitial with the request.
		this.interstitial.LoadAd(request);
	}

	/// <summary>
	/// With preLevel 0, AdMob is tried first and Unity second, and preLevel becomes 1. The next
	/// call prefers Unity. The counter flips even when no ad is shown.
	/// </summary>
	public void ShowPreLevelAd(){
		if (preLevel == 0) {
			if (interstitial != null && interstitial.IsLoaded ()) {
				interstitial.Show ();
			} else if (Advertisement.IsReady ()) {
				Advertisement.Show ();
			} else if (shouldFetchNewAd) {
				RequestInterstitial ();
			}
		} else {
			if (Advertisement.IsReady ()) {
				Advertisement.Show ();
			} else if (interstitial != null && interstitial.IsLoaded ()) {
				interstitial.Show ();
			} else if (shouldFetchNewAd) {
				RequestInterstitial ();
			}
		}

		preLevel = (preLevel == 0) ? 1 : 0;
	}

	/// <summary>
	/// This follows the same alternation as ShowPreLevelAd but keeps its own counter.
	/// </summary>
	public void ShowFailureAd(){
		if (failed == 0) {
			if (interstitial != null && interstitial.IsLoaded ()) {
				interstitial.Show ();
			} else if (Advertisement.IsReady ()) {
				Advertisement.Show ();
			} else if (shouldFetchNewAd) {
				RequestInterstitial ();
			}
		} else {
			if (Advertisement.IsReady ()) {
				Advertisement.Show ();
			} else if (interstitial != null && interstitial.IsLoaded ()) {
				interstitial.Show ();
			} else if (shouldFetchNewAd) {
				RequestInterstitial ();
			}
		}

		failed = (failed == 0)? 1: 0;
	}

	/// <summary>
	/// Only Unity's default placement and the Heyzap interstitial are tried here, not AdMob.
	/// </summary>
	public void ShowVictoryAd(){
		if (Advertisement.IsReady ()) {
			Advertisement.Show ();
		} else if (Heyzap.HZInterstitialAd.IsAvailable()) {
			Heyzap.HZInterstitialAd.Show ();
		}
	}

	public void ShowPauseAd(){
		if (Advertisement.IsReady ("rewardedVideo")) {
			Advertisement.Show ("rewardedVideo");
		} else if (Heyzap.HZInterstitialAd.IsAvailable()) {
			Heyzap.HZInterstitialAd.Show ();
		} 
	}

	/// <summary>
	/// Heyzap's incentivized ad comes first, and Unity's default placement is the fallback.
	/// </summary>
	public void ShowQuitAd(){
		if (Heyzap.HZIncentivizedAd.IsAvailable()) {
			Heyzap.HZIncentivizedAd.Show ();
		} else if (Advertisement.IsReady ()) {
			Advertisement.Show ();
		}
	}

	public bool AdmobRewardedAvalaible(){
		return rewardBasedVideo.IsLoaded ();
	}

	/// <summary>
	/// Outside the editor, the scene loads in HandleOnAdClosed after the ad closes. In the editor,
	/// it loads right after Show. If no ad is loaded and no refetch is due, the scene stays stored,
	/// and HandleOnAdLoaded later shows the interstitial as soon as it arrives.
	/// </summary>
	public void ShowAdmobInterstitial(string targetScene = ""){
		SceneToLoad = targetScene;

		if(interstitial != null && interstitial.IsLoaded()){
			interstitial.Show();

			if (Application.isEditor && SceneToLoad.Length > 0) {
				SceneManager.LoadScene (SceneToLoad);
				SceneToLoad = string.Empty;
			}
		} else if (shouldFetchNewAd) {
			RequestInterstitial ();
		}
	}

	/// <summary>
	/// Detaches and destroys the failed ad, then loads any pending scene so navigation is not
	/// blocked. It starts the other networks on first use and marks that a new request is needed.
	/// It does not re-request by itself; the next Show call does that.
	/// </summary>
	public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args){
		// Handle the ad failed to load event.
		if (interstitial != null) {
			this.interstitial.OnAdFailedToLoad -= this.HandleOnAdFailedToLoad;
			// Called when the ad is closed.
			this.interstitial.OnAdClosed -= this.HandleOnAdClosed;

			this.interstitial.OnAdLoaded -= this.HandleOnAdLoaded;
			this.interstitial.Destroy ();

			if (SceneToLoad.Length > 0) {
				SceneManager.LoadScene (SceneToLoad);
			}
		}

		if (!UnityInitialized) {
			UnityInitialized = true;
			
			UnityEngine.Advertisements.Advertisement.Initialize(unityGameID, testMode);
		}

		if (!HeyzapInitialized) {
			HeyzapInitialized = true;
			// In the editor Heyzap is skipped but the flag is still set, so it is never started
			// later in that run.
			if (!Application.isEditor) {
				HeyzapAds.Start (heyzapPublisherID, 0);
			}
		}

		if (!bannerInitialized) {
			bannerInitialized = true;
			RequestBanner ();
		}

		SceneToLoad = string.Empty;

		shouldFetchNewAd = true;
	}

	/// <summary>
	/// Loads the pending scene after the ad closes, then requests the next interstitial right away.
	/// </summary>
	public void HandleOnAdClosed(object sender, System.EventArgs args){
		if (interstitial != null) {
			this.interstitial.OnAdFailedToLoad -= this.HandleOnAdFailedToLoad;
			// Called when the ad is closed.
			this.interstitial.OnAdClosed -= this.HandleOnAdClosed;

			this.interstitial.OnAdLoaded -= this.HandleOnAdLoaded;
			this.interstitial.Destroy ();

			if (SceneToLoad.Length > 0) {
				UnityEngine.SceneManagement.SceneManager.LoadScene (SceneToLoad);
			}
		}

		SceneToLoad = string.Empty;

		RequestInterstitial ();
	}

	/// <summary>
	/// Unlike the failure path, this path also fetches Heyzap interstitial and video ads once
	/// Heyzap starts.
	/// </summary>
	public void HandleOnAdLoaded(object sender, System.EventArgs args){
		if (!UnityInitialized) {
			UnityInitialized = true;

			UnityEngine.Advertisements.Advertisement.Initialize(unityGameID, testMode);
		}

		if (!HeyzapInitialized) {
			HeyzapInitialized = true;
			if (!Application.isEditor) {
				HeyzapAds.Start (heyzapPublisherID, 0);
				HZInterstitialAd.Fetch ();
				HZVideoAd.Fetch ();
			}
		}

		if (!bannerInitialized) {
			bannerInitialized = true;
			RequestBanner ();
		}

		// A non-empty SceneToLoad means ShowAdmobInterstitial was called before this ad was ready,
		// so the ad is shown now.
		if (SceneToLoad.Length > 0 && interstitial != null && interstitial.IsLoaded ()) {
			interstitial.Show ();
		}
	}
	#endregion

	#region Reward Video
	/// <summary>
	/// The ad unit ID is read when each request is made.
	/// </summary>
	private void RequestRewardBasedVideo(){
		AdRequest request = new AdRequest.Builder().Build();
		rewardBasedVideo.LoadAd(request, admobRewardedID);
	}

	public void HandleRewardBasedVideoLoaded(object sender, EventArgs args){
		MonoBehaviour.print ("HandleRewardBasedVideoLoaded event received");
	}

	public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args){
		if (_handler != null) {
			_handler.Invoke (RewardedAdResult.Failed);
		}
	}

	public void HandleRewardBasedVideoOpened(object sender, EventArgs args){
		MonoBehaviour.print ("HandleRewardBasedVideoOpened event received");
	}

	public void HandleRewardBasedVideoStarted(object sender, EventArgs args){
		MonoBehaviour.print ("HandleRewardBasedVideoStarted event received");
	}

	/// <summary>
	/// Reports Skipped, then loads the next rewarded video so one is ready again.
	/// </summary>
	public void HandleRewardBasedVideoClosed(object sender, EventArgs args){
		_handler.Invoke (RewardedAdResult.Skipped);

		RequestRewardBasedVideo ();
	}

	/// <summary>
	/// Reports Finished, which in AdCallbackhandler grants 200 coins, then reloads.
	/// </summary>
	public void HandleRewardBasedVideoRewarded(object sender, Reward args){
		_handler.Invoke (RewardedAdResult.Finished);

		RequestRewardBasedVideo ();
	}

	public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args){
		MonoBehaviour.print ("HandleRewardBasedVideoLeftApplication event received");
	}
	#endregion
	#endregion

	#region Heyzap
	public void ShowHeyzapInterstitial(){
		if (Heyzap.HZInterstitialAd.IsAvailable ()) {
			Heyzap.HZInterstitialAd.Show ();
		}
	}
	#endregion

	#region UnityAdd
	public void ShowUnityAd(){
		if (Advertisement.IsReady ()) {
			Advertisement.Show ();
		}
	}

	/// <summary>
	/// The callback is stored only when a video is actually shown. Otherwise the call does nothing.
	/// </summary>
	public  void ShowAdmobRewardedVideo( System.Action<RewardedAdResult> handler){
		if (rewardBasedVideo.IsLoaded ()) {
			rewardBasedVideo.Show ();
			_handler = handler;
		}
	}

	/// <summary>
	/// Results arrive in AdCallbackhandler(ShowResult) through the ShowOptions callback.
	/// </summary>
	public void ShowUnityRewardedVideo(Action<ShowResult> handler){
		ShowOptions options = new ShowOptions
		{
			resultCallback = AdCallbackhandler
		};

		if(Advertisement.IsReady("rewardedVideo"))
		{
			Advertisement.Show("rewardedVideo", options);            
		}
	}

	/// <summary>
	/// Only Finished pays out. It adds 300 to "TotCoin", which GetInt reads as 0 when the key is
	/// missing. For example, 1000 becomes 1300.
	/// </summary>
	void AdCallbackhandler(ShowResult result)
	{
		switch(result)
		{
		case ShowResult.Finished:
			PlayerPrefs.SetInt ("TotCoin", PlayerPrefs.GetInt ("TotCoin") + 300);
			break;
		case ShowResult.Skipped:
			break;
		case ShowResult.Failed:
			break;
		}
	}

	/// <summary>
	/// A finished AdMob rewarded video adds 200 to "TotCoin".
	/// </summary>
	void AdCallbackhandler(RewardedAdResult result)
	{
		switch(result)
		{
		case RewardedAdResult.Finished:
			PlayerPrefs.SetInt ("TotCoin", PlayerPrefs.GetInt ("TotCoin") + 200);
			break;
		case RewardedAdResult.Skipped:
			break;
		case RewardedAdResult.Failed:
			break;
		}
	}

	/// <summary>
	/// The delegate type picks the ShowResult overload of AdCallbackhandler. ShowAdmobRewarded
	/// below gets the RewardedAdResult overload the same way.
	/// </summary>
	public void ShowUnityRewarded(){

		ShowUnityRewardedVideo (AdCallbackhandler);
	}

	public void ShowAdmobRewarded(){
		ShowAdmobRewardedVideo (AdCallbackhandler);
	}
	#endregion

	#region Misc
	/// <summary>
	/// Reports whether the current AdMob interstitial has loaded.
	/// </summary>
	public bool AdmobAvailable(){
		return (interstitial != null && interstitial.IsLoaded());
	}

	public bool rewardedVideoAvailable(){
		return Advertisement.IsReady ("rewardedVideo");
	}

	/// <summary>
	/// Both banner methods need RequestBanner to have run first, because bannerView is null until
	/// then.
	/// </summary>
	public void ShowBanner(){
		bannerView.Show ();
	}

	public void HideBanner(){
		bannerView.Hide ();
	}
	#endregion
}
