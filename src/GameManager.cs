using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on the main camera; holds the fire button's state and the ammo and health bars.
/// </summary>
public class GameManager : MonoBehaviour {

	public static bool isPressed;

	public Slider ammoAmount;
	public Slider health;
	public Text Ammo;

	public void DecAmmoBar (int ammo) {
		ammoAmount.value = ammo;
	}

	public void PlayerHealth (float damage) {
		health.value -= damage;
	}
}
