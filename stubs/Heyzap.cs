// Stand-in for Heyzap, an ad service that can't be had here: only the members that AdsManager calls.
// Started with no flags, it fetches by itself: each kind of ad is available a frame after Start and again
// a frame after each one shown, on the engine stand-in's loop; a shown ad is printed.
using UnityEngine;

namespace Heyzap {
	public static class HeyzapAds {
		public static void Start (string publisherId, int options) {
			MonoBehaviour.print ("Heyzap started");
			HZInterstitialAd.Fetch ();
			HZVideoAd.Fetch ();
			HZIncentivizedAd.Fetch ();
		}
	}

	/// <summary>What each kind of Heyzap ad does, with an availability of its own.</summary>
	public class HZAd<T> {
		static bool available;

		public static void Fetch () => Engine.Later (() => available = true);

		public static bool IsAvailable () => available;

		public static void Show () {
			MonoBehaviour.print ($"Heyzap {typeof (T).Name} shown");
			available = false;
			Fetch ();
		}
	}

	public class HZInterstitialAd : HZAd<HZInterstitialAd> { }

	public class HZVideoAd : HZAd<HZVideoAd> { }

	public class HZIncentivizedAd : HZAd<HZIncentivizedAd> { }
}
