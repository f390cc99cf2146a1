using UnityEngine;

/// <summary>
/// The player's volumes: narration and the other sounds.
/// </summary>
public class CustomPlayerSettings : Singleton<CustomPlayerSettings> {
	public float speechVolume = 1f;
	public float effectVolume = 1f;
}
