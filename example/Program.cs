// The start. Unity would load the scripts from a scene; this does that host's part and no more: it builds
// one small scene in code, as a scene file would, and runs the engine stand-in's frame loop over it.
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program {

	/// <summary>
	/// The position is a world position: Transform here stores world positions, and setting parent
	/// afterwards only links the child, so the object stays where placed and then moves with its
	/// parent.
	/// </summary>
	public static T Add<T> (string name, Vector3 position, Transform parent = null) where T : Component, new () {
		GameObject gameObject = new GameObject (name);
		gameObject.transform.position = position;
		gameObject.transform.parent = parent;
		return gameObject.AddComponent<T> ();
	}

	/// <summary>A prefab, kept out of the scene as an asset is; Instantiate puts its copies in.</summary>
	static GameObject Prefab<T> (string name) where T : Component, new () {
		// Tagged with its own name and left inactive, so tag lookups and the frame loop skip it;
		// Instantiate gives active clones the same tag, so Main's "Projectile" count sees only
		// fired copies.
		GameObject prefab = Add<T> (name, Vector3.zero).gameObject;
		prefab.tag = name;
		prefab.SetActive (false);
		return prefab;
	}

	/// <summary>The main camera, which is the player, with the GameManager and its bars.</summary>
	public static GameManager AddPlayer () {
		GameManager manager = Add<Camera> ("Main Camera", new Vector3 (0f, 0f, 40f)).gameObject.AddComponent<GameManager> ();
		// Camera.main and lookups by the MainCamera tag find this object.
		manager.tag = "MainCamera";
		manager.ammoAmount = Add<Slider> ("AmmoBar", Vector3.zero);
		manager.health = Add<Slider> ("HealthBar", Vector3.zero);
		// maxValue is raised first because Slider clamps each value into minValue..maxValue; with
		// the default maximum of 1, setting 100 first would leave the bar at 1.
		manager.health.maxValue = 100f;
		manager.health.value = 100f;
		manager.Ammo = Add<Text> ("AmmoText", Vector3.zero);
		return manager;
	}

	/// <summary>A weapon under a parent with the given name: two fire points, the barrel as second child.</summary>
	public static Controller AddWeapon (string parentName, string name, int ammo) {
		Transform parent = Add<Animation> (parentName, new Vector3 (0f, 1f, 35f)).transform;
		Controller weapon = Add<Controller> (name, parent.position, parent);
		Add<Transform> ("FirePoint", new Vector3 (0f, 1f, 34f), weapon.transform);
		Add<Transform> ("Barrel", parent.position, weapon.transform);
		// GetChild(0) is FirePoint; FirePoint2 goes in as the third child, so Barrel keeps index
		// 1.
		weapon.firePnt = new[] { weapon.transform.GetChild (0).gameObject, Add<Transform> ("FirePoint2", new Vector3 (1f, 1f, 34f), weapon.transform).gameObject };
		// LookRotation of (0, 0, -1) gives a yaw of atan2(0, -1) = 180 degrees, so the parent
		// faces -z toward the EnemyPos markers at z 30; Transform doesn't pass rotation to
		// children.
		parent.rotation = Quaternion.LookRotation (new Vector3 (0f, 0f, -1f));
		weapon.spawn = Prefab<Rigidbody> ("Projectile");
		weapon.sparkEffect = Prefab<Transform> ("Spark");
		weapon.reloadingBar = new GameObject ("ReloadBar");
		weapon.reloadingBar.SetActive (false);
		weapon.fireSnd = new AudioClip { name = "Fire" };
		weapon.reloadSnd = new AudioClip { name = "Reload" };
		weapon.maxAmmo = ammo;
		return weapon;
	}

	/// <summary>An enemy as the scene holds it: its NavMeshAgent and Enemy2Control wait disabled.</summary>
	public static Enemy2Control AddEnemy (Transform parent, Vector3 position) {
		Enemy2Control enemy = Add<Enemy2Control> ("Enemy", position, parent);
		enemy.tag = "Enemy";
		enemy.gameObject.AddComponent<Animation> ();
		enemy.gameObject.AddComponent<Collider> ();
		// Disabled, the agent and the script are left out of Engine.Live: no Start, Update or
		// movement for them until enabled, and Report shows no destination.
		enemy.gameObject.AddComponent<NavMeshAgent> ().enabled = false;
		enemy.enabled = false;
		for (int i = 0; i < 7; i++) {
			Add<Transform> ("Part" + i, position, enemy.transform);
		}
		enemy.transform.GetChild (6).gameObject.AddComponent<Renderer> ();
		enemy.body = Enumerable.Range (0, 5).Select (i => new Texture { name = "Body" + i }).ToArray ();
		enemy.moveAnim = new AnimationClip { name = "Walk" };
		enemy.attackAnim = new[] { new AnimationClip { name = "Attack" } };
		enemy.deathAnim = new[] { new AnimationClip { name = "Die" } };
		enemy.attackSnd = new AudioClip { name = "Attack" };
		enemy.dieSnd = new[] { new AudioClip { name = "Die" } };
		enemy.damage = 5f;
		return enemy;
	}

	/// <summary>A transport heading for the "stop" trigger at z 20, with the three EnemyPos markers
	/// before the player. A "ship" carries a tank as its first child, other transports three enemies.</summary>
	public static CheckDestination AddTransport (string name) {
		Move transport = Add<Move> ("Transport", Vector3.zero);
		transport.speed = 5f;
		transport.gameObject.AddComponent<Animator> ().enabled = false;
		// The transport moves along +z at 5 per second; this radius-1 collider starts at z 2 and
		// meets the radius-0.5 stop trigger once centres are 1.5 apart, at z 18.5, about 3.3 s in,
		// when both get OnTriggerEnter.
		CheckDestination check = Add<CheckDestination> (name, new Vector3 (0f, 0f, 2f), transport.transform);
		check.gameObject.AddComponent<Collider> ().radius = 1f;
		if (name == "ship") {
			NavMeshAgent tank = Add<NavMeshAgent> ("Tank", new Vector3 (0f, 0f, 2f), check.transform);
			tank.enabled = false;
			tank.gameObject.AddComponent<TankControl> ().enabled = false;
		} else {
			for (int i = -1; i <= 1; i++) {
				// As children of the transport, these three at x -2, 0 and 2 shift by the same
				// amount at each of its moves.
				AddEnemy (transport.transform, new Vector3 (2f * i, 0f, 0f));
			}
		}
		for (int i = -1; i <= 1; i++) {
			// Unparented, so they stay put; RandomGeneration counts them by tag, giving indices 0
			// to 2.
			Add<Transform> ("EnemyPos", new Vector3 (4f * i, 0f, 30f)).tag = "EnemyPos";
		}
		Collider stop = Add<Collider> ("Stop", new Vector3 (0f, 0f, 20f));
		stop.tag = "stop";
		stop.isTrigger = true;
		return check;
	}

	static void Report (GameManager player, Controller weapon, Move transport) {
		// Only active enemies are listed, with a destination only while their agent is enabled;
		// TotCoin reads 0 until stored.
		string enemies = string.Join (", ", GameObject.FindGameObjectsWithTag ("Enemy").Select (e => e.transform.position + (e.GetComponent<NavMeshAgent> ().enabled ? " to " + e.GetComponent<NavMeshAgent> ().destination : "")));
		MonoBehaviour.print ($"{Time.timeSinceLevelLoad:0.0}s: ammo {player.Ammo.text}{(weapon.reloadingBar.activeSelf ? " reloading" : "")}, transport at {transport.transform.position}{(transport.isStop ? " stopped" : "")}, enemies {enemies}, health {player.health.value}, coins {PlayerPrefs.GetInt ("TotCoin")}");
	}

	static void Badges (ActivateInteraction buttons) {
		// A button counts as marked while its first child, the NotReady object Main adds, is
		// active.
		MonoBehaviour.print ("Ad buttons marked not ready: " + string.Join (", ", buttons.adbtn.Where (b => b.transform.GetChild (0).gameObject.activeSelf).Select (b => b.name)));
	}

	public static void Main () {
		PlayerPrefs.SetString ("SoundOn", "true");
		// Loading empties Engine.objects and resets the level clock, so it must come before the
		// scene is built or the new objects would be dropped.
		SceneManager.LoadScene ("Level1");
		GameManager player = AddPlayer ();
		Controller turret = AddWeapon ("Turret", "TurretGun", 30);
		Move transport = AddTransport ("boat").transform.parent.GetComponent<Move> ();
		ActivateInteraction buttons = Add<ActivateInteraction> ("AdButtons", Vector3.zero);
		buttons.adbtn = new[] { "Interstitial", "UnityVideo", "Rewarded" }.Select (n => Add<Transform> (n + "Button", Vector3.zero).gameObject).ToArray ();
		foreach (GameObject button in buttons.adbtn) {
			Add<Transform> ("NotReady", Vector3.zero, button.transform);
		}
		AdsManager ads = AdsManager.defaultManager;
		Engine.Frame ();
		Badges (buttons);

		MonoBehaviour.print ("Holding fire");
		GameManager.isPressed = true;
		// 35 frames of 0.02 s hold fire for 0.7 s, Fire called before each frame.
		for (int frame = 0; frame < 35; frame++) {
			turret.Fire ();
			Engine.Frame ();
		}
		GameManager.isPressed = false;
		MonoBehaviour.print ($"Fire released: {GameObject.FindGameObjectsWithTag ("Projectile").Length} projectiles flying");
		for (int second = 1; second <= 12; second++) {
			// Run stops at end minus 0.001 so float drift in the 0.02 s steps can't add a 51st
			// frame: each second is 50 frames.
			Engine.Run (1f);
			Report (player, turret, transport);
			if (second == 5) {
				Badges (buttons);
				ads.ShowAdmobRewarded ();
				ads.ShowUnityRewarded ();
			} else if (second == 9) {
				MonoBehaviour.print ("A projectile hits an enemy");
				GameObject.FindGameObjectWithTag ("Enemy").GetComponent<Enemy2Control> ().Deadth ();
			} else if (second == 10) {
				ads.ShowPreLevelAd ();
				ads.ShowVictoryAd ();
				ads.ShowQuitAd ();
				Engine.Frame ();
				Badges (buttons);
			}
		}
		ads.ShowAdmobInterstitial ("Level2");
		Engine.Run (1.1f);
		// PlayerPrefs is static and LoadScene leaves it alone, so coins carry into Level2.
		MonoBehaviour.print ($"Scene {SceneManager.GetActiveScene ().name}, coins {PlayerPrefs.GetInt ("TotCoin")}");
	}
}
