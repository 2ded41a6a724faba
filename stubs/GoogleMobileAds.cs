// Stand-in for Google Mobile Ads (AdMob), an ad service that can't be had here: only the members that
// AdsManager calls. A load answers on the next frame of the engine stand-in's loop; a shown ad is printed,
// is no longer loaded and closes a second later, as for a user who watches it to the end.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api {
	public static class MobileAds {
		/// <summary>A switch for tests and tries: while true the network has no ad to give.</summary>
		public static bool noFill;

		public static void Initialize (string appId) { }
	}

	public class AdRequest {
		public class Builder {
			public AdRequest Build () => new AdRequest ();
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs { }

	public class Reward : EventArgs { }

	public enum AdSize { SmartBanner }

	public enum AdPosition { Top }

	public class BannerView {
		public bool visible;

		public BannerView (string adUnitId, AdSize adSize, AdPosition position) { }

		public void LoadAd (AdRequest request) { }

		public void Show () => visible = true;

		public void Hide () => visible = false;
	}

	/// <summary>What the interstitial and the rewarded video share: loading, showing and closing.</summary>
	public class FullScreenAd {
		protected string adUnitId;
		bool loaded;

		public event EventHandler<EventArgs> OnAdLoaded, OnAdClosed;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		public bool IsLoaded () => loaded;

		protected void Load () => Engine.Later (() => {
			MonoBehaviour.print ($"AdMob {GetType ().Name} {adUnitId} {(MobileAds.noFill ? "failed to load" : "loaded")}");
			loaded = !MobileAds.noFill;
			if (loaded) {
				OnAdLoaded?.Invoke (this, EventArgs.Empty);
			} else {
				OnAdFailedToLoad?.Invoke (this, new AdFailedToLoadEventArgs ());
			}
		});

		public void Show () {
			MonoBehaviour.print ($"AdMob {GetType ().Name} {adUnitId} shown");
			loaded = false;
			Engine.Later (Watched, 1f);
		}

		public void Destroy () => loaded = false;

		protected virtual void Watched () => OnAdClosed?.Invoke (this, EventArgs.Empty);
	}

	public class InterstitialAd : FullScreenAd {
		public InterstitialAd (string adUnitId) { this.adUnitId = adUnitId; }

		public void LoadAd (AdRequest request) => Load ();
	}

	public class RewardBasedVideoAd : FullScreenAd {
		public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd ();

		public event EventHandler<EventArgs> OnAdOpening, OnAdStarted, OnAdLeavingApplication;
		public event EventHandler<Reward> OnAdRewarded;

		public void LoadAd (AdRequest request, string adUnitId) {
			this.adUnitId = adUnitId;
			Load ();
		}

		protected override void Watched () {
			OnAdOpening?.Invoke (this, EventArgs.Empty);
			OnAdStarted?.Invoke (this, EventArgs.Empty);
			OnAdRewarded?.Invoke (this, new Reward ());
			base.Watched ();
		}
	}
}
