using UnityEngine;

/// <summary>
/// Picks an index into the EnemyPos markers, never the last one picked where there are two or more,
/// so that the enemies spread.
/// </summary>
public static class RandomGeneration {

	static int lastRandomNumber = -1;

	public static int GetRandomNumber () {
		int count = GameObject.FindGameObjectsWithTag ("EnemyPos").Length;
		int number = Random.Range (0, count);
		while (count > 1 && number == lastRandomNumber) {
			number = Random.Range (0, count);
		}
		lastRandomNumber = number;
		return number;
	}
}
