using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Enabled by CheckDestination when its ship arrives; sends the tank toward the player.
/// </summary>
public class TankControl : MonoBehaviour {

	void Start () {
		GetComponent<NavMeshAgent> ().SetDestination (GameObject.FindGameObjectWithTag ("MainCamera").transform.position);
	}
}
