/*
 * Every frame, hides or shows the first child of each of three ad buttons, so that child is
 * visible only while that button's ad is not ready.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class ActivateInteraction : MonoBehaviour {

	/// <summary>
	/// Index 0 follows the AdMob interstitial, 1 the Unity "rewardedVideo" placement and 2 the
	/// AdMob rewarded video.
	/// </summary>
	public GameObject[] adbtn;
	public float delay = 10f;

	void Update () {
		if (AdsManager.defaultManager.AdmobAvailable ()) {
			adbtn [0].transform.GetChild (0).gameObject.SetActive (false);
		} else {
			adbtn [0].transform.GetChild (0).gameObject.SetActive (true);
		}

		if (Advertisement.IsReady ("rewardedVideo")) {
			adbtn [1].transform.GetChild (0).gameObject.SetActive (false);
		} else {
			adbtn [1].transform.GetChild (0).gameObject.SetActive (true);
		}

		if (AdsManager.defaultManager.AdmobRewardedAvalaible ()) {
			adbtn [2].transform.GetChild (0).gameObject.SetActive (false);
		} else {
			adbtn [2].transform.GetChild (0).gameObject.SetActive (true);
		}
	}
}
