/*
 * Drives one weapon: it spins the "Gun" barrel, spawns projectiles, counts down ammo and reloads
 * after a delay. The parent's name selects the magazine size, which appears both in the HUD slider
 * maximum and in the reload refill. Every frame it writes the ammo count to the GameManager on the
 * main camera. Fire is called from outside, and reloading runs through Invoke-scheduled methods.
 */
using UnityEngine;

public class Controller : MonoBehaviour {
		
	public GameObject[] firePnt;
	public GameObject spawn;
	public GameObject sparkEffect;
	public GameObject cartridgeEffect;
	public GameObject reloadingBar;
	public AudioClip fireSnd;
	public AudioClip reloadSnd;
	public bool isAvalaible;
	public bool haveWeapon;
	public int maxAmmo;

	public float timer;

	GameObject inst;

	void Start () {
		timer = 0f;
	}

	void Update () {
		// While the fire button is held, timer climbs until it reaches 2 or just past it. Each
		// frame turns the barrel by 10 × timer degrees, so at timer 2 it turns 20° per frame. On
		// release, timer winds down and the spin slows.
		if (transform.gameObject.name == "Gun" && maxAmmo > 0) {
			if (GameManager.isPressed) {
				if (timer < 2) {
					timer += Time.deltaTime;
				}

				transform.GetChild (1).transform.Rotate (0f, 0f, 10f * timer);
			} else {
				if (timer > 0f) {
					timer -= Time.deltaTime;
					transform.GetChild (1).transform.Rotate (0f, 0f, 10f * timer);
				}
			}
		}


		// These per-weapon capacities must match the values in ReloadingAmmo, or the slider and
		// the refilled ammo will disagree.
		if (transform.parent.name == "Turret") {
			Camera.main.transform.GetComponent<GameManager> ().ammoAmount.maxValue = 30;
		} else if (transform.parent.name == "Minigun") {
			Camera.main.transform.GetComponent<GameManager> ().ammoAmount.maxValue = 50;
		} else if (transform.parent.name == "Cannon") {
			Camera.main.transform.GetComponent<GameManager> ().ammoAmount.maxValue = 30;
		} else if (transform.parent.name == "HandGun") {
			Camera.main.transform.GetComponent<GameManager> ().ammoAmount.maxValue = 40;
		} else if (transform.parent.name == "Launcher") {
			Camera.main.transform.GetComponent<GameManager> ().ammoAmount.maxValue = 1;
		}
		Camera.main.transform.GetComponent<GameManager> ().Ammo.text = maxAmmo.ToString ();
	}

	/// <summary>
	/// Does nothing while maxAmmo is 0, so firing is blocked until ReloadingAmmo refills it.
	/// </summary>
	public void Fire(){
		if (maxAmmo > 0) {
			if (transform.gameObject.name == "Gun") {
				// A "Gun" fires one projectile from every fire point, with no rotation, pushed
				// along the root's forward direction.
				for (int i = 0; i < firePnt.Length; i++) {
					inst = (GameObject)Instantiate (spawn, firePnt [i].transform.position, Quaternion.identity);
					inst.GetComponent<Rigidbody> ().AddForce (transform.root.forward * 6000);
				}
			} else {
				transform.parent.GetComponent<Animation> ().CrossFade ("Shoot");
				inst = (GameObject)Instantiate (spawn, firePnt [0].transform.position, transform.root.rotation);
				if (transform.gameObject.name != "Launcher") {
					inst.GetComponent<Rigidbody> ().AddForce (transform.root.forward * 7000);
				} else {
					// The Launcher pushes along its own forward direction with less force. Other
					// weapons use the root's forward.
					inst.GetComponent<Rigidbody> ().AddForce (transform.forward * 5000);
				}
			}


			Instantiate (sparkEffect, firePnt [0].transform.position, transform.root.rotation);
			if (PlayerPrefs.GetString ("SoundOn") == "true") {
				AudioSource.PlayClipAtPoint (fireSnd, Camera.main.transform.position);
			}
			maxAmmo -= 1;

			// After the last round, the Launcher waits 2 s before DelayInReload shows the bar,
			// then 2 s more before refilling, so 4 s in total. Other weapons show the bar at once
			// and refill after 2 s. The reload sound plays at 2 s in both cases.
			if (maxAmmo < 1) {
				if (transform.gameObject.name == "Launcher") {
					Invoke ("DelayInReload", 2f);
				} else {
					reloadingBar.SetActive (true);
					Invoke ("ReloadingAmmo", 2f);
				}
				Invoke ("PlayReloadSnd", 2f);
			}
			Camera.main.transform.GetComponent<GameManager> ().DecAmmoBar (maxAmmo);
		}
	}

	void DelayInReload(){
		reloadingBar.SetActive (true);
		Invoke ("ReloadingAmmo", 2f);
	}

	void PlayReloadSnd(){
		if (PlayerPrefs.GetString ("SoundOn") == "true") {
			AudioSource.PlayClipAtPoint (reloadSnd, Camera.main.transform.position);
		}
	}

	/// <summary>
	/// Refills ammo and the slider to the parent's capacity and hides the reloading bar. A parent
	/// name not listed here leaves ammo at 0.
	/// </summary>
	void ReloadingAmmo(){
		if (transform.parent.name == "Turret") {
			maxAmmo = 30;
			Camera.main.transform.GetComponent<GameManager> ().ammoAmount.value = 30;
		} else if (transform.parent.name == "Minigun") {
			maxAmmo = 50;
			Camera.main.transform.GetComponent<GameManager> ().ammoAmount.value = 50;
		} else if (transform.parent.name == "Cannon") {
			maxAmmo = 30;
			Camera.main.transform.GetComponent<GameManager> ().ammoAmount.value = 30;
		} else if (transform.parent.name == "HandGun") {
			maxAmmo = 40;
			Camera.main.transform.GetComponent<GameManager> ().ammoAmount.value = 40;
		}  else if (transform.parent.name == "Launcher") {
			maxAmmo = 1;
			Camera.main.transform.GetComponent<GameManager> ().ammoAmount.value = 1;
		}
		reloadingBar.SetActive (false);
	}
}
