/*
 * Xunit tests that build small scenes with the Program helpers and advance time with Engine.Frame
 * and Engine.Run. They check projectiles, ammo, reloads, barrel spin, transports, enemy movement,
 * damage and played sounds. Each test starts from a freshly loaded "Test" scene, and the
 * constructor resets the static state the tests share. Because that state is static, the assembly
 * attribute turns off parallel test runs.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Weapons, transports and enemies on scenes put together as example/ does, in a new scene each test.
/// </summary>
public class SceneTests {

	/// <summary>
	/// Runs before every test; clearing the played list and the press flag and turning sound on
	/// keeps one test's sounds or input from leaking into the next.
	/// </summary>
	public SceneTests () {
		SceneManager.LoadScene ("Test");
		AudioSource.played.Clear ();
		GameManager.isPressed = false;
		PlayerPrefs.SetString ("SoundOn", "true");
	}

	/// <summary>
	/// Null when nothing has played yet, because LastOrDefault gives null and the ?. stops there.
	/// </summary>
	static string LastSound => AudioSource.played.LastOrDefault ()?.name;

	[Fact]
	public void FireSpawnsAProjectileAndASparkAndCountsTheShot () {
		GameManager player = Program.AddPlayer ();
		Controller turret = Program.AddWeapon ("Turret", "TurretGun", 30);
		Engine.Frame ();
		// Sound is off for the first shot, so the played list must still be empty afterwards.
		PlayerPrefs.SetString ("SoundOn", "false");
		turret.Fire ();
		Vector3 firePoint = turret.firePnt [0].transform.position;
		GameObject projectile = Assert.Single (GameObject.FindGameObjectsWithTag ("Projectile"));
		Assert.Equal (firePoint, projectile.transform.position);
		// The projectile must leave along the root's forward axis at speed 140, within 0.01.
		Assert.True (Vector3.Distance (projectile.GetComponent<Rigidbody> ().velocity, turret.transform.root.forward * 140f) < 0.01f);
		Assert.Equal (firePoint, Assert.Single (GameObject.FindGameObjectsWithTag ("Spark")).transform.position);
		Assert.True (turret.transform.parent.GetComponent<Animation> ().IsPlaying ("Shoot"));
		Assert.Empty (AudioSource.played);
		// One shot out of 30 leaves 29, both in the weapon and in the player's ammo bar.
		Assert.Equal (29, turret.maxAmmo);
		Assert.Equal (29f, player.ammoAmount.value);
		PlayerPrefs.SetString ("SoundOn", "true");
		turret.Fire ();
		Assert.Equal ("Fire", LastSound);
		// The ammo text is only checked after a frame; two shots from 30 read "28".
		Engine.Frame ();
		Assert.Equal ("28", player.Ammo.text);
		Assert.Equal (30f, player.ammoAmount.maxValue);
	}

	/// <summary>
	/// Reads the angle about z as 2·atan2(z, w), which holds only for a pure z rotation, then runs
	/// one frame. It returns the change wrapped into [0, Tau): for example 0.1 after 6.2 gives
	/// -6.1, plus Tau is about 0.18.
	/// </summary>
	static float Turn (Transform barrel) {
		float before = 2f * System.MathF.Atan2 (barrel.rotation.z, barrel.rotation.w);
		Engine.Frame ();
		return ((2f * System.MathF.Atan2 (barrel.rotation.z, barrel.rotation.w) - before) % System.MathF.Tau + System.MathF.Tau) % System.MathF.Tau;
	}

	[Fact]
	public void GunFiresFromEveryPointAndSpinsItsBarrelWhileHeld () {
		Program.AddPlayer ();
		Controller gun = Program.AddWeapon ("Minigun", "Gun", 50);
		gun.Fire ();
		// The sequences are compared in order, so each projectile must sit on the matching fire
		// point.
		Assert.Equal (gun.firePnt.Select (p => p.transform.position), GameObject.FindGameObjectsWithTag ("Projectile").Select (p => p.transform.position));
		Transform barrel = gun.transform.GetChild (1);
		GameManager.isPressed = true;
		float start = Turn (barrel);
		Engine.Run (1f);
		float spinning = Turn (barrel);
		Engine.Run (1.5f);
		float full = Turn (barrel);
		GameManager.isPressed = false;
		Engine.Run (1f);
		float released = Turn (barrel);
		// While held, the per-frame turn grows; after release it falls but stays above zero.
		Assert.True (0f < start && start < spinning && spinning < full && released < full && released > 0f);
		GameManager.isPressed = true;
		Engine.Run (3f);
		// Holding again for three seconds brings the turn back to the same top speed within 0.001.
		Assert.Equal (full, Turn (barrel), 0.001f);
	}

	[Fact]
	public void EmptyWeaponReloadsAfterTwoSecondsAndTheLauncherAfterFour () {
		GameManager player = Program.AddPlayer ();
		Controller handGun = Program.AddWeapon ("HandGun", "Pistol", 1);
		Engine.Frame ();
		handGun.Fire ();
		// The second shot from an empty one-round pistol spawns nothing and shows the reload bar.
		handGun.Fire ();
		Assert.Single (GameObject.FindGameObjectsWithTag ("Projectile"));
		Assert.True (handGun.reloadingBar.activeSelf);
		// Just past two seconds the pistol refills to 40, matching the HandGun entry below.
		Engine.Run (2.05f);
		Assert.Equal (40, handGun.maxAmmo);
		Assert.Equal (40f, player.ammoAmount.value);
		Assert.False (handGun.reloadingBar.activeSelf);
		Assert.Equal ("Reload", LastSound);

		handGun.transform.parent.gameObject.SetActive (false);
		Controller launcher = Program.AddWeapon ("Launcher", "Launcher", 1);
		Engine.Frame ();
		launcher.Fire ();
		// The launcher waits two seconds before its reload starts, then takes two more to refill:
		// 4 seconds in all.
		Engine.Run (1.95f);
		Assert.False (launcher.reloadingBar.activeSelf);
		Assert.Equal ("Fire", LastSound);
		Engine.Run (0.1f);
		Assert.True (launcher.reloadingBar.activeSelf);
		Assert.Equal ("Reload", LastSound);
		Assert.Equal (0, launcher.maxAmmo);
		Engine.Run (2f);
		Assert.Equal (1, launcher.maxAmmo);
		Assert.Equal (1f, player.ammoAmount.value);
		Assert.False (launcher.reloadingBar.activeSelf);
	}

	[Fact]
	public void AmmoBarMaxFollowsTheWeaponsParent () {
		GameManager player = Program.AddPlayer ();
		Controller weapon = Program.AddWeapon ("Turret", "Weapon", 30);
		// Renaming only the parent changes the bar maximum after one frame, e.g. "Minigun" gives
		// 50 and "Launcher" gives 1.
		foreach ((string parent, float max) in new[] { ("Turret", 30f), ("Minigun", 50f), ("Cannon", 30f), ("HandGun", 40f), ("Launcher", 1f) }) {
			weapon.transform.parent.name = parent;
			Engine.Frame ();
			Assert.Equal (max, player.ammoAmount.maxValue);
		}
	}

	[Fact]
	public void TransportStopsAtTheTriggerAndSpreadsItsEnemies () {
		Program.AddPlayer ();
		Transform transport = Program.AddTransport ("boat").transform.parent;
		// Cast<Transform> walks direct children only, so these are enemies parented right under
		// the transport.
		NavMeshAgent[] agents = transport.Cast<Transform> ().Where (c => c.tag == "Enemy").Select (c => c.GetComponent<NavMeshAgent> ()).ToArray ();
		// The transport must still move at 3 seconds and be stopped by 3.5.
		Engine.Run (3f);
		Assert.False (transport.GetComponent<Move> ().isStop);
		Engine.Run (0.5f);
		Assert.True (transport.GetComponent<Move> ().isStop);
		Assert.True (transport.GetComponent<Animator> ().enabled);
		Vector3 stopped = transport.position;
		// For 0.7 seconds after stopping, the transport holds still and its enemies' agents stay
		// off; by 0.9 they are on.
		Engine.Run (0.7f);
		Assert.Equal (stopped, transport.position);
		Assert.DoesNotContain (agents, a => a.enabled);
		Engine.Run (0.2f);
		Vector3[] markers = GameObject.FindGameObjectsWithTag ("EnemyPos").Select (m => m.transform.position).ToArray ();
		Assert.All (agents, a => Assert.True (a.enabled && a.GetComponent<Enemy2Control> ().enabled && markers.Contains (a.destination)));
		// With these two checks, the first three enemies get different markers.
		Assert.NotEqual (agents [0].destination, agents [1].destination);
		Assert.NotEqual (agents [1].destination, agents [2].destination);
	}

	[Fact]
	public void ShipArrivalSendsItsTankTowardThePlayer () {
		GameManager player = Program.AddPlayer ();
		CheckDestination ship = Program.AddTransport ("ship");
		NavMeshAgent tank = ship.transform.GetChild (0).GetComponent<NavMeshAgent> ();
		Engine.Run (3.5f);
		Assert.True (tank.enabled && tank.GetComponent<TankControl> ().enabled);
		Assert.False (ship.transform.parent.GetComponent<Animator> ().enabled);
		// The destination is only checked after one more frame.
		Engine.Frame ();
		Assert.Equal (player.transform.position, tank.destination);
		float distance = tank.remainingDistance;
		Engine.Run (1f);
		// In one second the tank must close more than 3 units.
		Assert.True (tank.remainingDistance < distance - 3f);
	}

	[Fact]
	public void EnemyWalksToItsPlaceThenAttacksOnceASecond () {
		GameManager player = Program.AddPlayer ();
		Enemy2Control enemy = Program.AddEnemy (null, new Vector3 (0f, 0f, 20f));
		NavMeshAgent nav = enemy.GetComponent<NavMeshAgent> ();
		// The test turns the agent and the control on itself before moving.
		nav.enabled = enemy.enabled = true;
		nav.SetDestination (new Vector3 (5f, 0f, 20f));
		// The target is 5 units away with a stopping distance of 2.
		nav.stoppingDistance = 2f;
		Engine.Run (0.5f);
		Assert.True (enemy.GetComponent<Animation> ().IsPlaying ("Walk"));
		Assert.Equal (100f, player.health.value);
		Engine.Run (0.5f);
		Assert.True (nav.isStopped);
		Assert.True (enemy.GetComponent<Animation> ().IsPlaying ("Attack"));
		// The first hit at arrival costs 5 health.
		Assert.Equal (95f, player.health.value);
		Assert.True (Vector3.Dot (enemy.transform.forward, (player.transform.position - enemy.transform.position).normalized) > 0.99f);
		Engine.Run (3.05f);
		// By 4.05 seconds health is 80, four hits of 5, while "Attack" was heard twice.
		Assert.Equal (80f, player.health.value);
		Assert.Equal (2, AudioSource.played.Count (c => c.name == "Attack"));
		enemy.Deadth ();
		// After death, no more damage lands.
		Engine.Run (1.9f);
		Assert.Equal (80f, player.health.value);
	}

	[Fact]
	public void DeadEnemyIsUntaggedAndLeavesTheSceneTwoSecondsLater () {
		Program.AddPlayer ();
		Enemy2Control enemy = Program.AddEnemy (null, Vector3.zero);
		enemy.Deadth ();
		Assert.True (enemy.GetComponent<Animation> ().IsPlaying ("Die"));
		Assert.Equal ("Die", LastSound);
		Assert.Empty (GameObject.FindGameObjectsWithTag ("Enemy"));
		Engine.Run (1.95f);
		// One collider is still at the origin at 1.95 seconds; by 2.05 it is gone.
		Assert.Single (Physics.OverlapSphere (Vector3.zero, 0.1f));
		Engine.Run (0.1f);
		Assert.Empty (Physics.OverlapSphere (Vector3.zero, 0.1f));
	}

	[Fact]
	public void EnemyBumpingIntoAnotherSendsItTowardThePlayer () {
		GameManager player = Program.AddPlayer ();
		Enemy2Control enemy = Program.AddEnemy (null, new Vector3 (0f, 0f, 10f));
		NavMeshAgent other = Program.AddEnemy (null, new Vector3 (3f, 0f, 10f)).GetComponent<NavMeshAgent> ();
		NavMeshAgent nav = enemy.GetComponent<NavMeshAgent> ();
		nav.enabled = enemy.enabled = true;
		// The two enemies start 3 units apart on z = 10, and the first is sent straight at the
		// second.
		nav.SetDestination (other.transform.position);
		Engine.Run (1f);
		Assert.Equal (player.transform.position, other.destination);
		// The bumped enemy heads for the player with a stopping distance from 20 to 39.
		Assert.InRange (other.stoppingDistance, 20f, 39f);
	}
}
