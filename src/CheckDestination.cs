/*
 * When this object enters a trigger tagged "stop", the parent's Move is halted. An object named
 * "ship" then enables its first child's NavMeshAgent and TankControl. Any other object starts the
 * parent's Animator and, a second later, sends each "Enemy" child to a random "EnemyPos" point.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class CheckDestination : MonoBehaviour {

	GameObject[] ePos;
	public int pos;
	int val = 0;

	List<int> usedValues;

	static int lastRandomNumber = 0;

	void Start () {
		
	}

	void OnTriggerEnter(Collider other){
		if (other.gameObject.tag == "stop") {
			transform.parent.GetComponent<Move> ().isStop = true;
			if (gameObject.name == "ship") {
				transform.GetChild (0).GetComponent<NavMeshAgent> ().enabled = true;
				transform.GetChild (0).transform.GetComponent<TankControl> ().enabled = true;
			} else {
				transform.parent.GetComponent<Animator> ().enabled = true;
				Invoke ("MoveNow", 1f);
			}
		}
	}

	void MoveNow(){
		ePos = GameObject.FindGameObjectsWithTag ("EnemyPos");
		foreach (Transform child in transform.parent) {
			if (child.tag == "Enemy") {
				// The number returned must be a valid index into ePos, which was filled just
				// above.
				pos = RandomGeneration.GetRandomNumber ();
				child.GetComponent<NavMeshAgent> ().enabled = true;
				child.GetComponent<NavMeshAgent> ().SetDestination(ePos[pos].transform.position);
				child.GetComponent<Enemy2Control> ().enabled = true;
			}
		}
	}
}
