/*
 * Serializable per-language flags held by a BookInfo; Ru, En, He and Cz default on.
 */
using UnityEngine;

[System.Serializable]
public class LanguageSupport {
	public bool Tr = false;
	public bool Arm = false;
	public bool Kaz = false;
	public bool Ru = true;
	public bool En = true;
	public bool He = true;
	public bool Cz = true;
}
