using UnityEngine;

/// <summary>
/// Drives the transport along its forward until CheckDestination sets isStop.
/// </summary>
public class Move : MonoBehaviour {

	public float speed;
	public bool isStop;

	void Update () {
		if (!isStop) {
			transform.position += transform.forward * (speed * Time.deltaTime);
		}
	}
}
