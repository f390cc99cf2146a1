/*
 * Passes each call straight to Unity's PlayerPrefs and adds nothing of its own. GetString on a key
 * that was never set gives an empty string, which matches no non-empty id in IsItemActivated.
 */
using UnityEngine;

/// <summary>
/// The app's saved settings, kept through PlayerPrefs.
/// </summary>
public static class SPlayerPrefs {
	public static string GetString(string key) { return PlayerPrefs.GetString(key); }
	public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
	public static float GetFloat(string key, float defaultValue) { return PlayerPrefs.GetFloat(key, defaultValue); }
	public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
	public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(key); }
	public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }
}
