// Stand-in for Unity Ads, an ad service that can't be had here: only the members that src/ calls. Its
// placements are ready a frame after Initialize; a shown ad is printed and finishes a second later on the
// engine stand-in's loop, as for a user who watches it to the end, and its placement is ready again after.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements {
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		const string defaultPlacement = "video";
		static readonly HashSet<string> ready = new HashSet<string> ();

		public static void Initialize (string gameId, bool testMode) {
			MonoBehaviour.print ("Unity Ads initialized");
			Engine.Later (() => ready.UnionWith (new[] { defaultPlacement, "rewardedVideo" }));
		}

		public static bool IsReady (string placementId = defaultPlacement) => ready.Contains (placementId);

		public static void Show (string placementId = defaultPlacement, ShowOptions showOptions = null) {
			MonoBehaviour.print ($"Unity Ads {placementId} shown");
			ready.Remove (placementId);
			Engine.Later (() => {
				ready.Add (placementId);
				showOptions?.resultCallback?.Invoke (ShowResult.Finished);
			}, 1f);
		}
	}
}
