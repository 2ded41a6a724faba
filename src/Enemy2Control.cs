/*
 * Controls one navmesh enemy. While it has distance to cover, it plays its move animation. Once
 * within stopping distance, it turns toward the main camera and attacks once per second, damaging
 * the player through GameManager. Nearby or colliding enemies are redirected toward the player so
 * they don't crowd one spot. Deadth plays a death animation and sound, untags the enemy and
 * destroys it after 2 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Enemy2Control : MonoBehaviour {

	NavMeshAgent nav;
	GameObject player;
	GameObject[] ePos;

	public AnimationClip moveAnim;

	public AudioClip attackSnd;
	public AudioClip[] dieSnd;

	public AnimationClip[] attackAnim;
	public AnimationClip[] deathAnim;

	public Texture[] body;

	public GameObject blood;

	bool isAttack, canPlayAttackSnd;
	public bool isStop, isDead;

	public float damage;

	static int lastRandomNumber = 0;
	Vector3 targetDir, newDir;
	float step;

	public int pos;

	bool isTurn;
	RaycastHit hit;

	void Start () {
		nav = GetComponent<NavMeshAgent> ();
		player = GameObject.FindGameObjectWithTag ("MainCamera");
		// The integer Random.Range excludes its upper bound, so the index is 0–4 and body needs at
		// least five textures. Child 6 must have a Renderer.
		transform.GetChild (6).GetComponent<Renderer> ().materials[0].mainTexture = body [Random.Range (0, 5)];

		isAttack = false;
		canPlayAttackSnd = true;
		isDead = false;
		isStop = false;
		isTurn = false;
	}

	void Update () {
		if ((nav.remainingDistance > nav.stoppingDistance) && !isDead) {
			nav.isStopped = false;
			GetComponent<Animation> ().CrossFade (moveAnim.name);
		} else if ((nav.remainingDistance <= nav.stoppingDistance) && !isAttack && !isDead) {
			Collider[] colliders = Physics.OverlapSphere(transform.position, 1f);
			foreach(Collider enemy in colliders){
				// Once 5 s of the level have passed, enemies within 1 unit are sent toward the
				// player. Each one gets a stopping distance of 30–39 and is marked isStop so it is
				// redirected only once.
				if (enemy.tag == "Enemy" && !isStop && Time.timeSinceLevelLoad > 5f && Vector3.Distance(transform.position, enemy.transform.position) <= 1f) {
					enemy.transform.GetComponent<NavMeshAgent> ().SetDestination (player.transform.position);
					enemy.transform.GetComponent<NavMeshAgent> ().stoppingDistance = Random.Range (30, 40);
					enemy.transform.GetComponent<Enemy2Control> ().isStop = true;	
				}
			}
			nav.updateRotation = false;
			nav.isStopped = true;

			targetDir = player.transform.position - transform.position;

			// A maximum turn of 2 radians lets one frame cover most of the turn toward the player.
			newDir = Vector3.RotateTowards(transform.forward, targetDir, 2f, 0);
			transform.rotation = Quaternion.LookRotation(newDir);

			// The coroutine sets isAttack before its first yield, so no new attack begins until
			// the 1 s wait ends. Damage is therefore applied once per second.
			StartCoroutine (Attack ());
		} else if (isDead) {
			nav.isStopped = true;
		}
	}

	void ResumeNow(){
		isStop = false;
	}

	IEnumerator Attack(){
		isAttack = true;
			
		// Attack Animation
		if (!isDead) {
			GetComponent<Animation> ().CrossFade(attackAnim[Random.Range(0, attackAnim.Length)].name);
		}

		// AttackSound limits the attack clip to one play every 2 s, even though attacks come every
		// second.
		if (canPlayAttackSnd) {
			if (PlayerPrefs.GetString ("SoundOn") == "true") {
				AudioSource.PlayClipAtPoint (attackSnd, Camera.main.transform.position);
			}
			StartCoroutine (AttackSound ());
		}

		Camera.main.transform.GetComponent<GameManager> ().PlayerHealth (damage);

		yield return new WaitForSeconds (1f);
		isAttack = false;
	}

	public void Deadth(){
		print ("death called");
		isDead = true;
		GetComponent<Animation> ().CrossFade (deathAnim [Random.Range (0, deathAnim.Length)].name);
		if (PlayerPrefs.GetString ("SoundOn") == "true") {
			AudioSource.PlayClipAtPoint (dieSnd [Random.Range (0, dieSnd.Length)], Camera.main.transform.position);
		}
		// Removing the "Enemy" tag makes overlap and collision checks ignore this enemy during its
		// 2 s death animation.
		transform.tag = "Untagged";
		Destroy (this.gameObject, 2f);
	}

	IEnumerator AttackSound (){
		canPlayAttackSnd = false;
		yield return new WaitForSeconds (2f);
		canPlayAttackSnd = true;
	}

	void OnCollisionEnter(Collision other){
		if (other.collider.gameObject.tag == "Enemy") {
			other.collider.gameObject.transform.GetComponent<NavMeshAgent> ().SetDestination (player.transform.position);
			// A colliding enemy gets a stopping distance of 20–39, as the integer Random.Range
			// excludes 40.
			other.collider.gameObject.transform.GetComponent<NavMeshAgent> ().stoppingDistance = Random.Range (20, 40);
		}
	}
}
